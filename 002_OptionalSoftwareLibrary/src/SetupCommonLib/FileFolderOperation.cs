using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SetupCommonLib
{
    /// <summary>
    /// Opens files and folders that the installer writes to the users who need them.
    /// </summary>
    public static class FileFolderOperation
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int chmod(string path, int mode);

        /// <summary>Gives Everyone full control of the file; where there are no ACLs (Mono on Unix), read and write through the file mode.</summary>
        public static void FileAccessControlEveryone(string filePath)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                chmod(filePath, Convert.ToInt32("666", 8));
                return;
            }
            FileSecurity security = File.GetAccessControl(filePath);
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl, AccessControlType.Allow));
            File.SetAccessControl(filePath, security);
        }

        /// <summary>Gives the Administrators group full control of the folder and what it holds.</summary>
        public static void DirectoryAccessControlAdmin(string folderPath)
        {
            DirectorySecurity security = Directory.GetAccessControl(folderPath);
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(folderPath, security);
        }
    }
}

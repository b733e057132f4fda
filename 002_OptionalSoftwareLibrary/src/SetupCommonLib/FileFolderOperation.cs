using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SetupCommonLib
{
    /// <summary>
    /// Opens files and folders that the installer writes to the users who need them.
    /// </summary>
    public static class FileFolderOperation
    {
        /// <summary>Gives Everyone full control of the file.</summary>
        public static void FileAccessControlEveryone(string filePath)
        {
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

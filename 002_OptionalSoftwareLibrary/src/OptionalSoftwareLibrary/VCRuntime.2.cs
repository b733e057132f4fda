/*
 * Runs the bundled VC++ runtime redistributables from the VCRuntime folder beside the running
 * assembly, each quietly with /q, waiting for each one to finish. RuntimeInstall runs the 2005
 * packages only when the OS major version is below 6, and then the 2010 packages. On a 64-bit OS
 * it adds the x64 package of each. The overall result is true only if every attempted package
 * started and exited. IsFolderExist reports whether the folder is present, and IsInstalled always
 * returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace OptionalSoftwareLibrary
{
    /// <summary>
    /// VC++ Runtimeをインストールします
    /// </summary>
    public class VCRuntime
    {
        #region const Value
        /// <summary>
        /// These paths are relative; each use combines them with the running assembly's folder.
        /// </summary>
        private static class InConstants
        {
            public const string RUNTIME_FOLDER = "VCRuntime";
            public const string RUNTIME_2005_X86_PATH = @"VCRuntime\2005\vcredist32.exe";
            public const string RUNTIME_2005_X64_PATH = @"VCRuntime\2005\vcredist64.exe";
            public const string RUNTIME_2010_X86_PATH = @"VCRuntime\2010\vcredist32.exe";
            public const string RUNTIME_2010_X64_PATH = @"VCRuntime\2010\vcredist64.exe";
        }
        #endregion

        /// <summary>
        /// インストールを実行して、結果を取得する
        /// </summary>
        /// <returns>成功か</returns>
        public static bool RuntimeInstall()
        {
            // Starts true and can only be lowered. After one package fails, later successes cannot
            // raise it again, but the remaining packages still run.
            bool runtimeResult = true;
            bool tempResult = false;

            // コマンドライン引数
            string commandLineParams = @"/q";

            // Example: at major version 5 on a 64-bit OS four packages run (2005 x86, 2005 x64,
            // 2010 x86, 2010 x64); at major 6 or later only the two 2010 packages run.
            if (Environment.OSVersion.Version.Major < 6)
            {
                tempResult = VCRuntime.Execute(
                    Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                 InConstants.RUNTIME_2005_X86_PATH),
                    commandLineParams);

                if (runtimeResult)
                {
                    runtimeResult = tempResult;
                }

                if (Environment.Is64BitOperatingSystem)
                {
                    tempResult = VCRuntime.Execute(
                        Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                     InConstants.RUNTIME_2005_X64_PATH),
                        commandLineParams);

                    if (runtimeResult)
                    {
                        runtimeResult = tempResult;
                    }
                }
            }

            tempResult = VCRuntime.Execute(
                Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                 InConstants.RUNTIME_2010_X86_PATH),
                commandLineParams);

            if (runtimeResult)
            {
                runtimeResult = tempResult;
            }

            // This tests the OS rather than the process, so the x64 package is attempted even from
            // a 32-bit process.
            if (Environment.Is64BitOperatingSystem)
            {
                tempResult = VCRuntime.Execute(
                Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                 InConstants.RUNTIME_2010_X64_PATH),
                commandLineParams);

                if (runtimeResult)
                {
                    runtimeResult = tempResult;
                }
            }

            return runtimeResult;
        }

        /// <summary>
        /// 製品本体が同梱されているかどうかを確認する
        /// </summary>
        /// <returns>同梱されているか</returns>
        public static bool IsInstalled()
        {
            //常にFalse返却
            return false;
        }

        /// <summary>
        /// VC++フォルダ存在確認
        /// </summary>
        /// <returns>存在確認結果</returns>
        public static bool IsFolderExist()
        {
            bool result = false;

            string folderPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), 
                                             InConstants.RUNTIME_FOLDER);
            // Only the folder's existence is checked, not its contents.
            if (Directory.Exists(folderPath))
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 指定したファイルを指定した引数で起動
        /// </summary>
        /// <param name="filePath">起動されるファイルのパス</param>
        /// <param name="arguments">引数</param>
        /// <returns>起動の成否</returns>
        private static bool Execute(string filePath, string arguments)
        {
            bool result = false;

            // A missing package file makes Execute return false without starting anything, and
            // RuntimeInstall counts that as a failure.
            if (File.Exists(filePath))
            {
                Process process = null;

                // There is no catch here, so an exception from Process.Start or WaitForExit leaves
                // RuntimeInstall after the finally block closes any started process.
                try
                {
                    process = Process.Start(filePath, arguments);
                    process.WaitForExit();

                    // Success means the process started and exited; its exit code is not examined.
                    result = true;
                }
                finally
                {
                    if (process != null)
                    {
                        process.Close();
                    }
                }
            }

            return result;
        }
    }
}

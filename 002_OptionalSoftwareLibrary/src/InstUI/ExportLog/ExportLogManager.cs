/*
 * The install log. InitializeExportLogManager opens the log file (InstUI.log in the temp folder,
 * or the path in the INSTUI_LOG setting) and WriteLog appends one time-stamped line to it.
 * Writing never throws: a log that can't be written is skipped.
 */
using System;
using System.IO;

namespace InstUI.ExportLog
{
    public static class ExportLogManager
    {
        private static readonly object lockObject = new object();

        public static string LogFilePath { get; private set; }

        public static void InitializeExportLogManager()
        {
            string path = Environment.GetEnvironmentVariable("INSTUI_LOG");
            LogFilePath = string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "InstUI.log") : path;
        }

        public static void WriteLog(string message)
        {
            lock (lockObject)
            {
                try
                {
                    if (LogFilePath == null)
                    {
                        InitializeExportLogManager();
                    }
                    File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff ") + message + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

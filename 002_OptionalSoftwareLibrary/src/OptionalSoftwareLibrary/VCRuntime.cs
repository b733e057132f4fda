/*
 * Silently installs the bundled C++ runtime redistributables from a VCRuntime folder next to the
 * running assembly. It installs 2005 (only below OS major version 6), then 2010, then 2015, with
 * x86 first and x64 added on 64-bit Windows. RuntimeInstall passes each installer to Execute,
 * which starts it with /q, waits for it to exit and logs its exit code. The per-installer results
 * are folded into one bool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using InstUI.ExportLog;
namespace OptionalSoftwareLibrary
{
	public class VCRuntime
	{
		private static class InConstants
		{
			public const string RUNTIME_FOLDER = "VCRuntime";
			public const string RUNTIME_2005_X86_PATH = "VCRuntime\\2005\\vcredist32.exe";
			public const string RUNTIME_2005_X64_PATH = "VCRuntime\\2005\\vcredist64.exe";
			public const string RUNTIME_2010_X86_PATH = "VCRuntime\\2010\\vcredist32.exe";
			public const string RUNTIME_2010_X64_PATH = "VCRuntime\\2010\\vcredist64.exe";
			public const string RUNTIME_2015_X86_PATH = "VCRuntime\\2015\\vc_redist.x86.exe";
			public const string RUNTIME_2015_X64_PATH = "VCRuntime\\2015\\vc_redist.x64.exe";
		}
		public static bool RuntimeInstall()
		{
			// runtimeResult is the combined result: it starts true and only copies tempResult while still
			// true, so the first false result sticks for the rest of the run.
			bool runtimeResult = true;
			string arguments = "/q";
			bool tempResult = false;
			ExportLogManager.WriteLog("===RuntimeInstall Start===");
			// OS versions with a major number below 6 also get the 2005 runtimes; later versions
			// run only 2010 and 2015.
			if (Environment.OSVersion.Version.Major < 6)
			{
				tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2005_X86_PATH), arguments);
				if (runtimeResult)
				{
					runtimeResult = tempResult;
				}
				if (Environment.Is64BitOperatingSystem)
				{
					tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2005_X64_PATH), arguments);
					if (runtimeResult)
					{
						runtimeResult = tempResult;
					}
				}
			}
			tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2010_X86_PATH), arguments);
			if (runtimeResult)
			{
				runtimeResult = tempResult;
			}
			if (Environment.Is64BitOperatingSystem)
			{
				tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2010_X64_PATH), arguments);
				if (runtimeResult)
				{
					runtimeResult = tempResult;
				}
			}
			tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2015_X86_PATH), arguments);
			if (runtimeResult)
			{
				runtimeResult = tempResult;
			}
			if (Environment.Is64BitOperatingSystem)
			{
				tempResult = VCRuntime.Execute(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_2015_X64_PATH), arguments);
				if (runtimeResult)
				{
					runtimeResult = tempResult;
				}
			}
			ExportLogManager.WriteLog("===RuntimeInstall End===");
			return runtimeResult;
		}
		public static bool IsInstalled()
		{
			bool result = false;
			return result;
		}
		public static bool IsFolderExist()
		{
			bool result = false;
			if (Directory.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), InConstants.RUNTIME_FOLDER)))
			{
				result = true;
			}
			return result;
		}
		private static bool Execute(string filePath, string arguments)
		{
			bool result = true;
			// A missing installer file is skipped without starting a process, and Execute returns
			// true for it.
			if (File.Exists(filePath))
			{
				Process process = null;
				try
				{
					// This blocks until the installer exits, and the exit code is only logged.
					// There is no catch, so an exception from Process.Start or WaitForExit reaches
					// the caller of RuntimeInstall, and finally still closes the Process if one
					// was obtained.
					process = Process.Start(filePath, arguments);
					process.WaitForExit();
					result = true;
					ExportLogManager.WriteLog("FilePath : " + filePath);
					ExportLogManager.WriteLog("ExitCode : " + process.ExitCode);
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

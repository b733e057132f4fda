/*
 * Wraps two native calls in BrMIBCommunication.dll that read and write an integer value,
 * identified by an OID string, on a destination. GetRequest and SetRequest turn a null destination
 * or a missing DLL into the InternalError code -200 and log any nonzero native status. Otherwise
 * they return the native status unchanged. The class also holds OID constants and small enums.
 */
using System;
using System.Runtime.InteropServices;
using InstUI.ExportLog;
namespace MIB
{
	internal class BrMIBCommunication
	{
		/// <summary>
		/// Native status codes: Success is 0 and the error members follow as 1 to 5. InternalError
		/// is -200, the code the wrappers return for their own failures.
		/// </summary>
		public enum ReturnCode
		{
			Success,
			PDUSizeError,
			NoSuchError,
			RequestError,
			ReadOnlyError,
			OtherError,
			InternalError = -200
		}
		public enum BOCServicesSupport
		{
			NotSupported,
			Supported
		}
		public enum BOCServicesEnable
		{
			Disable,
			Enable
		}
		public enum BOCOpeEnable
		{
			Disable,
			Enable
		}
		public enum MySoraClientEnable
		{
			Disable,
			Enable
		}
		public static readonly string MIB_BOC_SUPPORT = "1.3.6.1.4.1.2435.2.4.3.2435.5.44.3.1.4.1";
		public static readonly string MIB_BOC_ENABLE = "1.3.6.1.4.1.2435.2.4.3.2435.5.44.3.1.5.1";
		public static readonly string MIB_MYSORA_ENABLE = "1.3.6.1.4.1.2435.2.4.3.2435.5.36.32.0";
		public static readonly string MIB_BOC_OPE_ENABLE = "1.3.6.1.4.1.2435.2.4.3.2435.5.44.4.0";
		public static readonly int INIT_VALUE = -256;
		[DllImport("SupportModules\\BrMibCommunication\\BrMIBCommunication.dll", EntryPoint = "GetRequestInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern int GetRequestInt(string destination, string oid, out int data);
		[DllImport("SupportModules\\BrMibCommunication\\BrMIBCommunication.dll", EntryPoint = "SetRequestInt", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern int SetRequestInt(string destination, string oid, int request, out int data);
		public static int GetRequest(string dest, string oid, ref int data)
		{
			int result;
			try
			{
				if (dest == null)
				{
					ExportLogManager.WriteLog("GetRequestInt Error : Argument Error.(dest:null)");
					result = -200;
				}
				else
				{
					// data goes to the native call as out, so the caller's value is overwritten.
					// When dest is null, data is left as it was.
					int status = BrMIBCommunication.GetRequestInt(dest, oid, out data);
					if (status != 0)
					{
						ExportLogManager.WriteLog("GetRequestInt Error : " + status);
					}
					result = status;
				}
			}
			catch (DllNotFoundException ex)
			{
				// Only DllNotFoundException is caught; other exceptions from the call, such as a
				// missing entry point, propagate to the caller.
				ExportLogManager.WriteLog("GetRequestInt Exception : " + ex.Message);
				result = -200;
			}
			return result;
		}
		public static int SetRequest(string dest, string oid, int request)
		{
			int result;
			try
			{
				if (dest == null)
				{
					ExportLogManager.WriteLog("SetRequest Error : Argument Error.(dest:null)");
					result = -200;
				}
				else
				{
					// The value returned through data is discarded, and only the status code goes
					// back to the caller.
					int status = BrMIBCommunication.SetRequestInt(dest, oid, request, out int data);
					if (status != 0)
					{
						ExportLogManager.WriteLog("SetRequestInt Error : " + status);
					}
					result = status;
				}
			}
			catch (DllNotFoundException ex)
			{
				ExportLogManager.WriteLog("SetRequestInt Exception : " + ex.Message);
				result = -200;
			}
			return result;
		}
	}
}

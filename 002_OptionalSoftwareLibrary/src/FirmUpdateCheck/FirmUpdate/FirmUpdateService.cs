/*
 * Checks for a firmware update for a model key and downloads the update tool of the first entry
 * that reports an update. The result comes back as a ServiceReturn whose fields match the
 * arguments of RunFirmUpdateTool, which starts the tool only after a trust check. Failures inside
 * the try blocks are reported as exceptions in the result, not thrown.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using FirmwareUpdateCheckLib;
using FirmwareUpdateCheckLib.UpdateTool;
using FirmwareUpdateCheckLib.UpdateTool.Download;
using System.Threading.Tasks;
using System.IO;
namespace FirmUpdateCheck.FirmUpdate
{
	public class ServiceReturn
	{
		public bool succeed;
		public FirmBaseInformation baseInformation;
		public FirmUpdateInformation updateInformation;
		public string toolPath;
		public Exception e;
	}
	public class FirmUpdateService
	{
		public async Task<ServiceReturn> DownloadFirmUpdateTool(string modelIFKey, CancellationToken? cancellationToken = default(CancellationToken?), bool isODM = false, bool isDSModel = false)
		{
			ServiceReturn serviceReturn = new ServiceReturn();
			FirmUpdateCheckResult CheckResult = null;
			Exception e = null;
			try
			{
				// A failed check leaves CheckResult null, so no entry is found and the method
				// returns succeed false with the exception in e. ConfigureAwait(false) lets the
				// method continue off the caller's synchronization context.
				CheckResult = await new FirmwareUpdateCheck().CheckFirmUpdateAsync(modelIFKey, cancellationToken, isODM, isDSModel, false).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				e = ex;
			}
			FirmUpdateInformation FirmUpdateInfo = CheckResult?.FirmUpdatedInfoList.FirstOrDefault((FirmUpdateInformation info) => info.IsExistUpdate);
			if (FirmUpdateInfo != null)
			{
				string FirmUpdateToolPath = null;
				UpdateToolDownloader downloader = new UpdateToolDownloader();
				try
				{
					FirmUpdateToolPath = await downloader.DownloadAsync(FirmUpdateInfo.DownloaderURL, delegate
					{
					}, cancellationToken).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					e = ex;
				}
				// File.Exists returns false for a null path, so a download that threw or returned
				// null falls through to the failure return. On the success path, e is therefore
				// null.
				if (File.Exists(FirmUpdateToolPath))
				{
					serviceReturn.succeed = true;
					serviceReturn.baseInformation = CheckResult.FirmBaseInfo;
					serviceReturn.updateInformation = FirmUpdateInfo;
					serviceReturn.toolPath = FirmUpdateToolPath;
					serviceReturn.e = e;
					return serviceReturn;
				}
				FirmUpdateToolPath = null;
			}
			serviceReturn.e = e;
			return serviceReturn;
		}

		public Tuple<bool, Exception> RunFirmUpdateTool(string firmUpdateToolPath, FirmBaseInformation baseInformation, FirmUpdateInformation updateInformation, bool isODM = false)
		{
			Tuple<bool, Exception> tuple = Tuple.Create(false, (Exception)null);
			try
			{
				// If VerifyTrustCheck returns false, the tool is not started and the result is
				// (false, null). Exceptions from the check or the run come back as (false,
				// exception).
				if (SetupCommonLib.VerifyCheck.VerifyTrustCheck(firmUpdateToolPath))
				{
					new FirmUpdateToolRunner(baseInformation, updateInformation, isODM).Run(firmUpdateToolPath, baseInformation, updateInformation);
					tuple = Tuple.Create(true, (Exception)null);
				}
			}
			catch (Exception ex)
			{
				tuple = Tuple.Create(false, ex);
			}
			return tuple;
		}
	}
}

/*
 * Drives the software installation page. StartProcess runs InstallMain on a BackgroundWorker: it
 * closes running utilities, installs each selected feature in list order through
 * SoftwareInstallProcessFactory, and reports progress into the bindable ProgressPercentage. When
 * the work ends, the completed handler executes the main window's Next command, so the page moves
 * on even if features failed. SilentPage runs the same InstallMain synchronously without a worker.
 * A failing feature does not stop the loop; it is logged, may show a message box, and sets the
 * process exit code.
 */
using SetupCommonLib;
using SoftwareInstallLib;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;
using InstUI.ExportLog;
using System.ComponentModel;
using System.Threading;
using InstUI.Service;
using InstUI.ViewModel;
using System.Windows.Forms;

namespace InstUI.ViewModel
{
    /// <summary>
    /// 実行画面のViewModel
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class RunInstallationViewModel : PageViewModelBase
    {
        /// <summary>
        /// インストールに進捗情報を取得するワーカー
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// インストール進捗
        /// </summary>
        private int _progressPercentage;

        /// <summary>
        /// インストールを任せられるクラス
        /// </summary>
        public InstUI.InstViewModel.InstMainViewModel InstView { set; get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="step"></param>
        public RunInstallationViewModel(Step step)
            : base(step)
        {
            // Progress reporting must be enabled, because DoWork and InstallMain call
            // ReportProgress, which throws otherwise.
            using (_worker = new BackgroundWorker())
            {
                _worker.WorkerReportsProgress = true;
                _worker.WorkerSupportsCancellation = true;
                _worker.DoWork += worker_DoWork;
                _worker.ProgressChanged += worker_ProgressChanged;
                _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            }
            
            _bCloseEnable = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="settingPath"></param>
        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Software Installation Page (Run Installation()) >>>>>");
            //自己解凍式実行ファイル対応
            string strInstViewPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "instview\\Resource.dat");
            // InstView is created only when instview\Resource.dat exists beside the assembly;
            // otherwise it keeps its previous value, null on a fresh page.
            if (File.Exists(strInstViewPath))
            {
                this.InstView = new InstUI.InstViewModel.InstMainViewModel();
            }
        }

        /// <summary>
        /// サイレントページ
        /// </summary>
        /// <param name="settingPath"></param>
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            InitPage(settingPath);
            // With a null worker no progress is reported, and feature exceptions are only logged;
            // install failures still show a box unless SelectedParam.Silent is set.
            InstallMain(null);
        }

        /// <summary>
        /// 次へ
        /// </summary>
        /// <returns></returns>
        public override bool CanNext()
        {
            // Next and Back stay disabled while the worker runs, and CanCancel always returns
            // false, so the install cannot be interrupted from the page.
            return !_worker.IsBusy;
        }

        public override bool CanPrevious()
        {
            return !_worker.IsBusy;
        }

        /// <summary>
        /// 中断
        /// </summary>
        /// <returns></returns>
        public override bool CanCancel()
        {
            return false;
        }

        /// <summary>
        /// プロセスを開始
        /// </summary>
        public void StartProcess()
        {
            // A call made while the worker is busy is ignored, so only one install pass runs at a
            // time.
            if (!_worker.IsBusy)
            {
                _worker.RunWorkerAsync();
            }
        }

        #region Workerイベント


        /// <summary>
        /// 本処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            //本処理
            InstallMain(worker);

            //進捗報告(最大100)
            worker.ReportProgress(100, "");
            // The pause keeps the full bar visible for about a second before RunWorkerCompleted
            // moves to the next page.
            Thread.Sleep(1000);

            //戻り値
            e.Result = 0;
        }

        /// <summary>
        /// インストール実行（本処理）
        /// </summary>
        public void InstallMain(BackgroundWorker worker)
        {
            // Taken before the loop as the divisor for progress steps; an empty list skips the
            // loop, so there is no division by zero.
            int featureCount = MainViewModel.SelectedParam.featureSelected.Count;

            //インストール実行前にProductのインストールチェックで起動している可能性がある実行ファイルを強制終了しておく
            CloseApplication.CloseControlCente4();
            CloseApplication.CloseStaturMonitor();
            CloseApplication.CloseStaturMonitorDS();
            CloseApplication.CloseBrotherHelp(MainViewModel.SelectedParam);
            CloseApplication.CloseBrLauncer(MainViewModel.SelectedParam);
            CloseApplication.CloseSoftwareUpdateNotification();
            CloseApplication.CloseStatusMonitorService();

            //インストール処理
            SoftwareInstallProcessFactory installFactory = new SoftwareInstallProcessFactory(MainViewModel.SelectedParam);
            for (int i = 0; i < MainViewModel.SelectedParam.featureSelected.Count; i++)
            {
                try
                {
                    // A return value of 20 from Install counts as a failed install; any other
                    // value counts as success.
                    if (installFactory.Create(MainViewModel.SelectedParam.featureSelected[i]).Install() == 20)
                    {
                        string strMesageCaption = MainViewModel.ResourceProvider.GetResource()[ResourceID.MAIN_STR_TITLE];
                        string strMessage = MainViewModel.ResourceProvider.GetResource()[ResourceID.MSG_ERR_INSTALL];
                        // The code is appended only when the registry holds one, giving (
                        // PrinterDriver : E1 ), or ( PrinterDriver ) without a code.
                        string strErrorCode = this.GetMsiErrorCode(MainViewModel.SelectedParam.featureSelected[i]);
                        strMessage = strMessage + Environment.NewLine + "( " + MainViewModel.SelectedParam.featureSelected[i] + (string.IsNullOrEmpty(strErrorCode) ? string.Empty : " : " + strErrorCode) + " )";

                        if (!MainViewModel.SelectedParam.Silent)
                        {
                            // Shown from whatever thread runs InstallMain, including the worker
                            // thread, and blocks the loop until closed.
                            System.Windows.Forms.MessageBox.Show(strMessage, strMesageCaption);
                        }
                        ExportLogManager.WriteLog("      >>>>INSTALL FAILED : " + MainViewModel.SelectedParam.featureSelected[i] + "  " + strMessage);

                        // Exit code 4 marks an install failure and 5 an exception. A later failure
                        // overwrites an earlier one, and a success never resets it.
                        Environment.ExitCode = 4;
                    }
                    else
                    {
                        ExportLogManager.WriteLog("      >>>>INSTALL SUCCESS: " + MainViewModel.SelectedParam.featureSelected[i] + "\r\n");
                    }

                    // 進捗状況を加算して送る
                    if (worker != null)
                    {
                        // Integer division: with three features each adds 33 and the total ends at
                        // 99, then DoWork reports 100.
                        ProgressPercentage += 100 / featureCount;
                        worker.ReportProgress(ProgressPercentage, "");
                    }
                }
                catch (Exception ex)
                {
                    if (worker != null)
                    {
                        // Shown only in the worker path, whatever SelectedParam.Silent says, and
                        // progress still advances so the bar reaches its end.
                        System.Windows.MessageBox.Show(ex.Message, MainViewModel.SelectedParam.featureSelected[i]);

                        // 進捗状況を加算して送る
                        ProgressPercentage += 100 / featureCount;
                        worker.ReportProgress(ProgressPercentage, "");
                    }

                    ExportLogManager.WriteLog("      !!!ERROR!!! " + MainViewModel.SelectedParam.featureSelected[i] + " " + ex.Message + "\r\n");
                    Environment.ExitCode = 5;
                }
            }
        }

        /// <summary>
        /// インストール結果>MSIエラーコード取得
        /// </summary>
        /// <returns></returns>
        private string GetMsiErrorCode(string featureName)
        {
            ConfigFileInfo config = new ConfigFileInfo();
            config.AddUiSelectedParameterInfo(MainViewModel.SelectedParam);

            // Builds the path under the msiError key from the Company value and the feature name.
            // Driver features also get the SeriesID, e.g. Company C, PrinterDriver and SeriesID S
            // give ...\msiError\C\PrinterDriver\S. An empty SeriesID leaves the path unchanged.
            string msiErrorKey = Path.Combine("SOFTWARE\\Brother\\msiError\\", config["Series", "Company"], featureName);

            if (string.Equals(featureName, "PrinterDriver", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(featureName, "ScannerDriver", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(featureName, "ScannerDriver64", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(featureName, "PortDriver", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(featureName, "PsDriver", StringComparison.OrdinalIgnoreCase))
            {
                msiErrorKey = Path.Combine(msiErrorKey, string.IsNullOrEmpty(config["Series", "SeriesID"]) ? string.Empty : config["Series", "SeriesID"]);
            }

            // The caller treats a null or empty result as no error code.
            return HandleRegistry.GetLocalMachineRegistryValue<string>(msiErrorKey, "ErrorCode");
        }

        /// <summary>
        /// 進捗状況表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            //数値を進捗状況に反映
            ProgressPercentage = e.ProgressPercentage;
        }

        /// <summary>
        /// インストール完了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only when DoWork throws outside the per-feature catch, e.g. from the
            // CloseApplication calls or the factory constructor. The only difference is the
            // message box: both branches move to the next page.
            if (e.Error != null)
            {
                System.Windows.MessageBox.Show(e.Error.Message);

                MainWindow mainwindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                var nextCommand = mainwindow.Next.Command as DelegateCommand;
                nextCommand.Execute();                //Next遷移
                nextCommand.RaiseCanExecuteChanged(); //フォーカス
            }
            else
            {
                MainWindow mainwindow = (MainWindow)System.Windows.Application.Current.MainWindow;
                var nextCommand = mainwindow.Next.Command as DelegateCommand;
                nextCommand.Execute();                //Next遷移
                nextCommand.RaiseCanExecuteChanged(); //フォーカス
            }
        }

        #endregion

        #region バインディング用

        /// <summary>
        /// インストール進捗データ取得・変更
        /// </summary>
        public int ProgressPercentage
        {
            get { return _progressPercentage; }
            set
            {
                // The notification lets the progress bar binding update. The setter is reached
                // from ProgressChanged and also directly from InstallMain on the worker thread.
                _progressPercentage = value;
                RaisePropertyChanged("ProgressPercentage");
            }
        }
        #endregion
    }
}

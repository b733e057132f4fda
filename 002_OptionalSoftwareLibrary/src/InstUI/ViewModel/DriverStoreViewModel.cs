/*
 * Stores drivers from the series setting path on a BackgroundWorker, then runs the main window's
 * Next command and collapses this page. The page shows only for interface 1 while it is still
 * Visible, so once the store finishes and the page collapses, later navigation skips it.
 * Navigation waits for the worker, and Cancel is always disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using InstUI.SoftwareInstallLibrary;
using SoftwareInstallLib;
using UiInfoLib;

namespace InstUI.ViewModel
{
    /// <summary>
    /// <para>DriverStoreのビューモデルクラス</para>
    /// </summary>
    internal class DriverStoreViewModel : PageViewModelBase
    {
        /// <summary>
        /// <para>ドライバストアを作成するのためのバックグラウンド処理コンポーネント</para>
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// <para>ビューのアクション用のプロパティ</para>
        /// </summary>

        public Action ViewAction
        {
            get;
            set;
        }

        /// <summary>
        /// <para>コンストラクタ</para>
        /// </summary>
        /// <param name="step">インストール進行用dotステップ番号</param>

        public DriverStoreViewModel(Step step)
            : base(step)
        {
            // Closing the window is disabled for this page from construction on.
            _bCloseEnable = false;
            // Only completion is handled; no progress is reported.
            using (var worker = this._worker = new BackgroundWorker()
            {
                WorkerReportsProgress = false,
                WorkerSupportsCancellation = true
            })
            {
                worker.DoWork += this.worker_DoWork;
                worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Silent installs store drivers synchronously on the calling thread, and only for
        /// interface 1, the same condition VisibilityJudge uses.
        /// </summary>
        public override void SilentPage(Dictionary<string, string> settingPath)
        {
            if (MainViewModel.SelectedParam.Interface == UiSelectedParameterConstants.USB_INTERFACE)
            {
                PnPDriver.StoreDrivers(MainViewModel.SettingPathDictionary["series"]);
            }
        }

        /// <summary>
        /// <para>ドライバストアを作成するの用の別スレッドの処理を開始する</para>
        /// </summary>

        public void StartProcess()
        {
            // Ignored while a store is already running, since RunWorkerAsync throws on a busy
            // worker.
            if (!this._worker.IsBusy)
            {
                this._worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// <para>ドライバストアを作成するスレッドのメソッド</para>
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">DoWorkイベント引数</param>

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // An exception thrown here reaches the completion handler as e.Error.
            PnPDriver.StoreDrivers(MainViewModel.SettingPathDictionary["series"]);
            e.Result = 0;
        }

        /// <summary>
        /// <para>ドライバストアを作成するスレッドの終了通知受信用</para>
        /// </summary>
        /// <remarks>次の画面へ進み、この画面を非表示にする</remarks>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">終了通知イベント引数</param>

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error and a success are handled the same way: the installer advances and the page
            // collapses, so a failed store does not stop it.
            if (e.Error != null)
            {
                var command = ((InstUI.MainWindow)(System.Windows.Application.Current.MainWindow)).Next.Command as DelegateCommand;
                command.Execute();
                // RaiseCanExecuteChanged follows Execute so the Next button re-queries CanExecute
                // after the page change.
                command.RaiseCanExecuteChanged();
                // Collapsing makes VisibilityJudge return false from now on.
                this.Visibility = Visibility.Collapsed;
                return;
            }

            var nextCommand = ((InstUI.MainWindow)(System.Windows.Application.Current.MainWindow)).Next.Command as DelegateCommand;
            nextCommand.Execute();
            nextCommand.RaiseCanExecuteChanged();
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// <para>Next押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Next押下可/False:Next押下不可</returns>

        public override bool CanNext()
        {
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>Previous押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Previous押下可/False:Previous押下不可</returns>

        public override bool CanPrevious()
        {
            return !this._worker.IsBusy;
        }

        /// <summary>
        /// <para>Cancel押下時に使用不能になる値に対してチェックを行う</para>
        /// </summary>
        /// <returns>True:Cancel押下可/False:Cancel押下不可</returns>

        public override bool CanCancel()
        {
            // Cancel stays disabled for the whole page, even when the worker is idle.
            return false;
        }

        /// <summary>
        /// <para>UI選択した情報によって、インストーラーのステップで表示させるのかを判定する</para>
        /// </summary>
        /// <param name="selectedParam">UIよって選択された情報</param>
        ///<returns>True:表示/False:非表示</returns>

        public override bool VisibilityJudge(UiSelectedParameter selectedParam)
        {
            bool visible = true;
            // Interface 1 with the page still Visible shows it. Any other interface, or a page
            // already collapsed by the completion handler, hides it.
            if (selectedParam.Interface == UiSelectedParameterConstants.USB_INTERFACE)
            {
                if (this.Visibility == Visibility.Visible)
                {
                    visible = true;
                }
                else
                {
                    visible = false;
                }
            }
            else
            {
                visible = false;
            }
            return visible;
        }
    }
}

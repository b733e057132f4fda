/*
 * Backs the open-source licence dialog with one close command that asks the injected dialog
 * service to dismiss the dialog.
 */
using InstUI.Service;
using InstUI.ViewModel;
 
namespace InstUI.ViewModel.Dialog
{
    internal class OSSLisenceDialogViewModel
    {
        /// <summary>
        /// OSSライセンスダイアログサービスのインスタンス
        /// </summary>
        private OSSLicenseDialogService dialogService;

        /// <summary>
        /// 「閉じる」ボタンに対するコマンド
        /// </summary>
        private DelegateCommand closeCommand;


        /// <summary>
        /// 閉じるボタン
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                // Created on the first read and reused afterwards, so bindings get the same
                // command; a null service makes the command do nothing.
                return this.closeCommand ?? (this.closeCommand = new DelegateCommand(() =>
                {
                    this.dialogService?.Dismiss();
                }));
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OSSLisenceDialogViewModel(OSSLicenseDialogService service)
        {
            this.dialogService = service;
        }
    }
}

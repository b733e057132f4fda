/*
 * Backs the page that asks the user to connect the device before it is searched for. The text
 * follows the interface chosen on the interface page (or USB preset for USB-only models): USB
 * gets the local text, any other interface the LAN text. Wireless never lands here, because the
 * interface page jumps three pages ahead for it.
 */
using System.Collections.Generic;
using InstUI.ExportLog;

namespace InstUI.ViewModel
{
    class DeviceConnectViewModel : PageViewModelBase
    {
        private string _text;

        public DeviceConnectViewModel(Step step)
            : base(step)
        {
        }

        public override void InitPage(Dictionary<string, string> settingPath)
        {
            ExportLogManager.WriteLog(">>>>> Connection Type Page -- Device Connect >>>>>");

            if (MainViewModel.SelectedParam.Interface == (int)SearchDeviceLib.ConnectType.LOCAL)
            {
                Text = MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_STR_TOP_LOCAL);
            }
            else
            {
                Text = MainViewModel.ResourceProvider.GetResource(ResourceID.CONNECT_STR_TOP_LAN);
            }
        }

        /// <summary>
        /// 表示文言
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                RaisePropertyChanged("Text");
            }
        }
    }
}

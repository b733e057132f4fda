/*
 * Prepares the image and caption for the LAN connection screen and decides whether that screen is
 * shown. InitPage reads MainViewModel.InstallableIF to choose between a touch-panel and a key
 * variant. It first looks for the picture as a PNG in an "image" folder next to the executing
 * assembly, and uses the embedded resource when that file is missing. It then turns the GDI bitmap
 * handle into a WPF BitmapSource and frees the handle. VisibilityJudge shows the page only when
 * the selected interface equals the network-interface constant.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using UiInfoLib;

namespace InstUI.ViewModel
{
    /// <summary>
    /// LANの接続先選択画面のビューモデル
    /// </summary>
    class WiredLANEnableViewModel : PageViewModelBase
    {
        /// <summary>
        /// 表示イメージ
        /// </summary>
        protected ImageSource _image;
        /// <summary>
        /// 表示文言
        /// </summary>
        protected string _text;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="step">画面遷移情報</param>
        public WiredLANEnableViewModel(Step step)
            : base(step)
        {
        }

        /// <summary>
        /// ビューの初期化処理を行う
        /// </summary>
        /// <param name="settingPath">設定ファイルのパス情報</param>
        public override void InitPage(Dictionary<string, string> settingPath)
        {
            // Starts as a zero handle; each branch below replaces it with a real HBITMAP.
            IntPtr imagePtr = new IntPtr();
            int ifKind = MainViewModel.InstallableIF;

            // 表示用画像、文言をセットする
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "image");
            // Any interface kind other than I_F_TP, including unexpected values, gets the key
            // image and the key caption.
            if (ifKind == (int)EnumIFKind.I_F_TP)
            {
                path = Path.Combine(path, "LAN_ON_TP.png");
                Text = MainViewModel.ResourceProvider.GetResource()[CommonData.TKey.CONNECT_STR_TOP_TP.ToString()];
            }
            else
            {
                path = Path.Combine(path, "LAN_ON_key.png");
                Text = MainViewModel.ResourceProvider.GetResource()[CommonData.TKey.CONNECT_STR_TOP_KEY.ToString()];
            }

            // A PNG in the image folder takes precedence over the built-in resource of the same
            // variant.
            if (File.Exists(path))
            {
                // The Bitmap is disposed when the using block ends, but the HBITMAP returned by
                // GetHbitmap is a separate GDI object that outlives it and must be deleted later.
                using (Bitmap bitmap = new System.Drawing.Bitmap(path))
                {
                    imagePtr = bitmap.GetHbitmap();
                }
            }
            else
            {
                //外部の画像ファイルが存在しない場合、本体に組み込んでいるリソースを使用する
                //TP
                if (ifKind == (int)EnumIFKind.I_F_TP)
                {
                    imagePtr = InstUI.Properties.Resources.LAN_ON_TP.GetHbitmap();
                }
                else
                {
                    imagePtr = InstUI.Properties.Resources.LAN_ON_key.GetHbitmap();
                }
            }
            // The pixels are copied into the BitmapSource, so the handle can be deleted right
            // afterwards; Int32Rect.Empty takes the whole bitmap.
            Image = Imaging.CreateBitmapSourceFromHBitmap(
                 imagePtr,
                 IntPtr.Zero,
                 System.Windows.Int32Rect.Empty,
                 BitmapSizeOptions.FromEmptyOptions());
            //アンマネージリソースの破棄
            DeleteObject(imagePtr);
        }


        /// <summary>
        /// gdi32.dll の DeleteObject をインポートする
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);

        #region アクセサ

        /// <summary>
        /// 表示イメージを取得・設定する
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return _image;
            }
            // The setter raises no change notification itself.
            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// 表示文言を取得・設定する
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
            }
        }

        #endregion

        /// <summary>
        /// 画面を表示するかを判定する
        /// </summary>
        /// <param name="selectedParam">選択情報</param>
        /// <returns>true:表示する</returns>
        public override bool VisibilityJudge(UiSelectedParameter selectedParam)
        {
            bool visible = true;

            // The initial true is always overwritten, so any interface other than the network one
            // hides the page.
            if (selectedParam.Interface == UiSelectedParameterConstants.NETWORK_INTERFACE)
            {
                visible = true;
            }
            else
            {
                visible = false;
            }

            return visible;
        }
    }
}

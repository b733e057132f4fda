/*
 * Loads the setup image for the selected series. It looks in the image folder beside the assembly
 * for the series id plus .png, falls back to qrcode.png, and otherwise leaves Image null. The file
 * is read as a GDI+ bitmap and converted to a WPF image through an HBITMAP handle, which is then
 * freed.
 */
using System;
using System.Windows.Media;
using System.IO;
using System.Drawing;
using System.Windows.Interop;
using InstUI.Service;

namespace InstUI.ViewModel
{
    class MobileSetupViewModel
    {
        private MobileSetupDialogService mobileDialogService;

        protected ImageSource _image;

        public MobileSetupViewModel( MobileSetupDialogService mobileDialogService )
        {
            this.mobileDialogService = mobileDialogService;

            var imageFileName = GetMobileSetupImage();

            if (!String.IsNullOrEmpty(imageFileName))
            {
                using (System.Drawing.Bitmap bitmap = new Bitmap(imageFileName))
                {
                    // GetHbitmap creates a new GDI object that the caller must release, hence the
                    // DeleteObject call below.
                    IntPtr hBitmap = bitmap.GetHbitmap();  // オブジェクトをハンドルとして呼ぶ

                    Image = Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    NativeMethods.DeleteObject(hBitmap); // メモリリーク対策でオブジェクトを破棄
                }
            }
        }

        private string GetMobileSetupImage()
        {
            string imageFile = string.Empty;
            // Example: series id X1 looks for image\X1.png, then image\qrcode.png.
            var seriesId = MainViewModel.SelectedParam.GetMobileSetupSeriesID();
            // image File path
            var execFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // The trailing backslash lets the file names below be appended by plain string
            // concatenation.
            string strImageFilePath = System.IO.Path.Combine(execFolder, @"image\");

            if (File.Exists(strImageFilePath + seriesId + ".png"))
            {
                imageFile = strImageFilePath + seriesId + ".png";
            }
            else if (File.Exists(strImageFilePath + "qrcode.png")) 
            {
                imageFile = strImageFilePath + "qrcode.png";
            }
            return imageFile;
        }


        /// <summary>
        /// Raises no change notification, so only the value set during construction is seen by a
        /// binding.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return _image;
            }

            set
            {
                _image = value;
            }
        }


        internal static class NativeMethods
        {
            /// <summary>
            /// gdi32 is loaded only from System32.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("gdi32.dll")]
            [System.Runtime.InteropServices.DefaultDllImportSearchPaths(
                            System.Runtime.InteropServices.DllImportSearchPath.System32)]
            public static extern bool DeleteObject(IntPtr hObject);
        }
    }
}

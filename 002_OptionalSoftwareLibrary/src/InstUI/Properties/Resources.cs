using System.Drawing;

namespace InstUI.Properties
{
    /// <summary>
    /// Pictures built into the executable (Resources/*.png), used when the image folder beside it
    /// holds no replacement. Each call gives a new bitmap that the caller owns.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap connectionType_LAN
        {
            get { return Load("connectionType_LAN"); }
        }

        internal static Bitmap connectionType_Wifi
        {
            get { return Load("connectionType_Wifi"); }
        }

        internal static Bitmap connectionType_USB
        {
            get { return Load("connectionType_USB"); }
        }

        internal static Bitmap LAN_ON_TP
        {
            get { return Load("LAN_ON_TP"); }
        }

        internal static Bitmap LAN_ON_key
        {
            get { return Load("LAN_ON_key"); }
        }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("InstUI.Resources." + name + ".png"));
        }
    }
}

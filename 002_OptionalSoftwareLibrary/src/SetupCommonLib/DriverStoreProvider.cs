namespace SetupCommonLib
{
    public static class DriverStoreProvider
    {
        /// <summary>
        /// Values of InstUI.ini's WlanOption key: Normal (0) when the key is empty; 1 shows the
        /// alternate wireless choice.
        /// </summary>
        public enum WifiType
        {
            Normal = 0
        }
    }
}

using System;
using System.Globalization;
using Microsoft.Win32;

namespace InstUI.SetupCommonLibrary
{
    /// <summary>
    /// The user's home location as Windows keeps it (Settings, Region, Country or region).
    /// </summary>
    public static class GeoInfoService
    {
        /// <summary>
        /// Regions whose law asks for the user's consent before usage information is sent: the
        /// European Economic Area, the United Kingdom and Switzerland.
        /// </summary>
        private static readonly string[] consentRegions =
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT",
            "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO",
            "GB", "CH"
        };

        /// <summary>
        /// Returns the two-letter ISO code of the home location, read from HKCU\Control
        /// Panel\International\Geo\Name; without that value, the region of the current culture.
        /// </summary>
        public static string GetGeoInfo_ISO2()
        {
            string name = Registry.GetValue(@"HKEY_CURRENT_USER\Control Panel\International\Geo", "Name", null) as string;
            if (string.IsNullOrEmpty(name))
            {
                name = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }
            return name.ToUpperInvariant();
        }

        /// <summary>
        /// True when information is sent unless the user objects; false in the regions that ask
        /// for consent first, where the licence page shows its caution note.
        /// </summary>
        public static bool GetSendInfomationDefault()
        {
            return Array.IndexOf(consentRegions, GetGeoInfo_ISO2()) < 0;
        }
    }
}

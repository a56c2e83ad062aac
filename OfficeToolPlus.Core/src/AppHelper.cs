/*
 * Holds app-wide constants and helpers. The fixed application ID is also the AES key that
 * StringHelper.Get uses to turn the embedded Base64 strings back into text. A resource-string
 * lookup and a right-to-left script check sit alongside.
 */
using OfficeToolPlus.Core.Helper;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

namespace OfficeToolPlus.Core
{
    public static class AppHelper
    {
        public static string ApplicationID => "APPLICATION_ID_PLACEHOLDER_32CHR";

        /// <summary>
        /// Expression-bodied, so every read builds a new list and decrypts all three entries again.
        /// </summary>
        public static List<string> Servers => new List<string>
        {
            StringHelper.Get("A9xu7d2756Sj03LpemFgmpZ1U/klR+gfPqrM1IHRB7O5tFoXfOwNr/yeYNcPvQ1luQAyyrqoZ38w9ZqrbCLB1w==", ApplicationID),
            StringHelper.Get("kV2nrMpcVqvaBEHkCIqRt+qgNara3bxtHS/3SL4bc3jNHkbS+1GKTMa5bNAdUkQzmy4BoM75AUie4ybVE4WT1g==", ApplicationID),
            StringHelper.Get("8Z8go0TvotwPCjkeVjzt2bYbbTy2F0gYUtOgIjIuLBz2PaABMXXqrl4DEoK1cCEPqWX+EG+psbX6I9hquSUKNg==", ApplicationID)
        };

        /// <summary>
        /// Unlike Servers, this property and MSEULALink are decrypted once, when their
        /// auto-property initializers run during the class's static setup.
        /// </summary>
        public static string EULALink { get; } = StringHelper.Get("a92TlarQRJ7WCOBcLE6fYPrjsJwFQ2N/HNbb8bc59l+E61MMdYafnqO90HTWXASw", ApplicationID);

        public static string MSEULALink { get; } = StringHelper.Get("5Wko0y05LMAgv2/3TV5GhU3KLJu9WACSaqZh3dlHzSo=", ApplicationID);

        /// <summary>
        /// Expression-bodied, so the value is decrypted again on every access.
        /// </summary>
        public static string GAID => StringHelper.Get("mTwqkpsivK+/OGQD3VnKPQ==", ApplicationID);

        public static string GetString(string resouceName)
        {
            if (string.IsNullOrEmpty(resouceName)) return null;
            // get/find the current resource dictionary.
            // works like using {DynamicResource}
            return Application.Current.TryFindResource(resouceName) as string;
        }

        #region IsRTL

        public static bool IsRTL(string strCheck)
        {
            // A null string counts as right-to-left. Otherwise one Arabic, Hebrew or Syriac
            // character anywhere is enough, so "abc א" returns true.
            return strCheck == null || Regex.IsMatch(strCheck, @"\p{IsArabic}|\p{IsHebrew}|\p{IsSyriac}");
        }

        #endregion IsRTL
    }
}

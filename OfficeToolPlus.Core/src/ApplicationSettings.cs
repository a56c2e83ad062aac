/*
 * Keeps process-wide app settings in static properties with defaults, loaded from and saved to the
 * current user's registry key Software\OfficeToolPlus. LoadConfig should run before the values are
 * read, since it replaces the defaults and resets or clamps invalid stored values; SaveConfig
 * writes them back. ClientID, FirstRun and LastRun are written whatever SaveConfigToLocal says.
 * All other settings are written only when SaveConfigToLocal is on, and LoadConfig turns it on
 * when the key holds more than three values. Languages and Themes are the lists that stored
 * choices are checked against.
 */
using Microsoft.Win32;
using OfficeToolPlus.Core.Type;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace OfficeToolPlus.Core
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// Starts as a new random GUID on each run; LoadConfig swaps in the stored one, so the ID
        /// stays the same across runs once it is written.
        /// </summary>
        public static string ClientID { get; private set; } = Guid.NewGuid().ToString();

        public static DirectoryInfo TempDirectory { get; set; }

        /// <summary>
        /// Defaults to the current UTC time; LoadConfig replaces it with the stored LastRun value
        /// when that parses.
        /// </summary>
        public static DateTime LastRunTime { get; private set; } = DateTime.UtcNow;

        public static bool IsISOMode { get; set; } = false;

        public static bool ShowEULA { get; set; } = true;

        // region appearance settings

        public static string AppLanguage { get; set; } = string.Empty;

        /// <summary>
        /// Built anew on every read. The keys are the codes kept in AppLanguage, and LoadConfig
        /// clears any stored code that is not a key here. "zh-tw.zh-hk" is one literal key.
        /// </summary>
        public static Dictionary<string, string> Languages
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "de-de", "Deutsch (Deutschland)" },
                    { "en-us", "English (United States)" },
                    { "es-es", "Español (España)" },
                    { "fr-fr", "Français (France)" },
                    { "id-id", "Bahasa Indonesia (Indonesia)" },
                    { "it-it", "Italiano (Italia)" },
                    { "ja-jp", "日本語 (日本)" },
                    { "ko-kr", "한국어 (대한민국)" },
                    { "nl-nl", "Nederlands (Nederland)" },
                    { "pl-pl", "Polski (Polska)" },
                    { "pt-br", "Português (Brasil)" },
                    { "ru-ru", "Русский (Россия)" },
                    { "zh-cn", "简体中文 (中国)" },
                    { "zh-tw.zh-hk", "繁體中文 (香港)" },
                    { "zh-tw", "繁體中文 (台灣)" }
                };
            }
        }

        public static string AppTheme { get; set; } = "Light.Outlook";

        /// <summary>
        /// Built anew on every read; LoadConfig sets any stored AppTheme not found in this list to
        /// an empty string.
        /// </summary>
        public static List<string> Themes
        {
            get
            {
                return new List<string>
                {
                    "Light.Excel",
                    "Light.Office",
                    "Light.OneNote",
                    "Light.Outlook",
                    "Light.Pink",
                    "Light.PowerPoint",
                    "Light.Publisher",
                    "Light.Teams",
                    "Light.Word",
                    "Dark.Gray"
                };
            }
        }

        public static BackgroundType Background { get; set; } = BackgroundType.Bing;

        public static string BackgroundPictureInfo { get; set; }

        public static string BackgroundPictureLink { get; set; }

        public static string BackgroundPicture { get; set; } = string.Empty;

        public static bool AlwaysOnTop { get; set; } = false;

        /// <summary>
        /// Restored from the registry without any range check, unlike Blur.
        /// </summary>
        public static double Transparency { get; set; } = 0.8;

        /// <summary>
        /// LoadConfig caps this at 20 after reading it.
        /// </summary>
        public static double Blur { get; set; } = 0;

        public static WindowState WindowStates { get; set; } = WindowState.Normal;

        public static int LanguageDisplayFormat { get; set; } = 0;

        public static bool EnableAdvancedFeatures { get; set; } = false;

        // end region

        public static bool SaveConfigToLocal { get; set; } = false;

        public static void LoadConfig()
        {
            // Only on OS version 6.3.9600.0 exactly does the background default to off; a stored
            // Background value read below still overrides it.
            if (Environment.OSVersion.Version == new Version(6, 3, 9600, 0)) Background = BackgroundType.Off;
            using var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
            // CreateSubKey opens the key or creates it, so a first run gets an empty key instead
            // of null.
            using var regKey = hkcu.CreateSubKey("Software\\OfficeToolPlus");
            if (regKey != null)
            {
                try
                {
                    // Reads the stored ID, falling back to this run's new GUID, and writes it
                    // straight back so it persists even if SaveConfig never runs.
                    ClientID = regKey.GetValue("ClientID", ClientID).ToString();
                    regKey.SetValue("ClientID", ClientID);
                    // More than three values means values beyond ClientID, FirstRun and LastRun
                    // were saved before, so local saving is switched back on.
                    if (regKey.ValueCount > 3) SaveConfigToLocal = true;
                    // FirstRun holds ShowEULA; when it is absent the default is true.
                    ShowEULA = Convert.ToBoolean(regKey.GetValue("FirstRun", true));
                    // If LastRun is absent, the current local time is used instead; text that
                    // fails to parse leaves the default unchanged.
                    if (DateTime.TryParse(regKey.GetValue("LastRun", DateTime.Now).ToString(), out DateTime lastRunValue))
                        LastRunTime = lastRunValue;
                    AlwaysOnTop = Convert.ToBoolean(regKey.GetValue("OnTop", AlwaysOnTop));
                    // The value name "BackgrondImage" must match, exactly as spelled, the name
                    // SaveConfig writes.
                    BackgroundPicture = regKey.GetValue("BackgrondImage", "").ToString();
                    AppLanguage = regKey.GetValue("AppLanguage", AppLanguage).ToString();
                    // A code that is not in Languages becomes an empty string.
                    AppLanguage = Languages.ContainsKey(AppLanguage) ? AppLanguage : string.Empty;
                    AppTheme = regKey.GetValue("AppTheme", AppTheme).ToString();
                    // An unknown theme becomes an empty string, not the "Light.Outlook" default.
                    AppTheme = Themes.Contains(AppTheme) ? AppTheme : string.Empty;
                    Transparency = Convert.ToDouble(regKey.GetValue("Transparency", Transparency));
                    Blur = Convert.ToDouble(regKey.GetValue("Blur", Blur));
                    // int.Parse throws on non-numeric text, which lands in the catch below.
                    LanguageDisplayFormat = int.Parse(regKey.GetValue("LanguageDisplayFormat", LanguageDisplayFormat).ToString());
                    EnableAdvancedFeatures = Convert.ToBoolean(regKey.GetValue("EnableAdvancedFeatures", EnableAdvancedFeatures));
                    // Enums come back as text; TryParse ignores case and leaves the current value
                    // in place on failure.
                    if (Enum.TryParse(regKey.GetValue("Background", Background).ToString(), true, out BackgroundType backgroundValue))
                        Background = backgroundValue;
                    if (Enum.TryParse(regKey.GetValue("WindowStates", WindowStates).ToString(), true, out WindowState windowState))
                        if (windowState != WindowState.Minimized) WindowStates = windowState;
                }
                catch
                {
                    // Any read or conversion failure deletes the whole key, ClientID included.
                    // Properties assigned before the failure keep their new values.
                    hkcu.DeleteSubKeyTree("Software\\OfficeToolPlus", false);
                }

                // Runs after the try/catch as well, so Blur never exceeds 20, whatever was read.
                if (Blur > 20) Blur = 20;
                if (!string.IsNullOrEmpty(BackgroundPicture))
                {
                    // The path is checked only when it is a file URI whose file no longer exists;
                    // non-file URIs are kept without a check.
                    var uri = new Uri(BackgroundPicture);
                    if (uri.IsFile && !File.Exists(uri.LocalPath))
                        BackgroundPicture = string.Empty;
                }
            }
        }

        public static void SaveConfig()
        {
            using var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
            using var regKey = hkcu.CreateSubKey("Software\\OfficeToolPlus");
            // SaveConfigToLocal chooses between writing every setting and wiping all values except
            // ClientID.
            if (SaveConfigToLocal)
            {
                regKey.SetValue("AppLanguage", AppLanguage);
                regKey.SetValue("AppTheme", AppTheme);
                regKey.SetValue("OnTop", AlwaysOnTop);
                // SetValue stores bools, doubles and enums as their ToString text, which
                // LoadConfig's Convert and Enum.TryParse calls read back.
                regKey.SetValue("Background", Background);
                regKey.SetValue("Transparency", Transparency);
                regKey.SetValue("Blur", Blur);
                regKey.SetValue("WindowStates", WindowStates);
                regKey.SetValue("LanguageDisplayFormat", LanguageDisplayFormat);
                regKey.SetValue("EnableAdvancedFeatures", EnableAdvancedFeatures);
                // Only a local background keeps its picture path. Otherwise any stale value is
                // removed, and false means no error if it is already absent.
                if (Background == BackgroundType.Local)
                    regKey.SetValue("BackgrondImage", BackgroundPicture ?? string.Empty);
                else
                    regKey.DeleteValue("BackgrondImage", false);
            }
            else
            {
                foreach (string valueName in regKey.GetValueNames())
                {
                    // ClientID is kept so the same ID survives a settings wipe.
                    if (!valueName.Equals("ClientID")) regKey.DeleteValue(valueName);
                }
            }
            // Written in both modes, so the first-run flag and last-run time persist even with
            // local saving off.
            regKey.SetValue("FirstRun", ShowEULA);
            // Stored as UTC text in the current culture's format, which LoadConfig's
            // DateTime.TryParse reads back.
            regKey.SetValue("LastRun", DateTime.UtcNow.ToString());
        }
    }
}

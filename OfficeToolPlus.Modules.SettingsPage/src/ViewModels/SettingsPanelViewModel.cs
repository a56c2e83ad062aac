/*
 * Backs the settings panel. The constructor reads ApplicationSettings to fill the language and
 * theme lists, select the current entries and tick the matching background option. After that,
 * most bound properties write each change straight back to ApplicationSettings and publish
 * SettingsUpdatedEvent with a SettingsKind naming the area that changed, so other parts of the app
 * can react. Language changes also swap the application's merged resource dictionaries on the
 * spot. Closing the panel empties the right panel region.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.Settings;
using OfficeToolPlus.Core.Type;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace OfficeToolPlus.Modules.SettingsPage.ViewModels
{
    public class SettingsPanelViewModel : BindableBase, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        /// <summary>
        /// False lets Prism drop this view model and its view once they leave the region, so each
        /// opening rebuilds its state from ApplicationSettings.
        /// </summary>
        public bool KeepAlive => false;

        private DelegateCommand _closePanelCommand;
        private ObservableCollection<ComboBoxItem> _appLanguages = new();
        private ObservableCollection<ComboBoxItem> _appThemes = new();
        private ComboBoxItem _languageSelectedItem;
        private ComboBoxItem _themesSelectedItem;
        private DelegateCommand _chooseBackgroundImage;
        private bool _backgroundIsOff;
        private bool _backgroundIsBlur;
        private bool _backgroundIsAcrylic;
        private bool _backgroundIsBing;
        private bool _backgroundIsLocal;

        /// <summary>
        /// _ea is assigned only after every setter call below, so UpdateSettings publishes nothing
        /// while the initial state is being loaded.
        /// </summary>
        public SettingsPanelViewModel(IRegionManager regionManager, IEventAggregator ea)
        {
            _regionManager = regionManager;

            #region 界面语言
            // Each language becomes an item whose Content is the shown value and whose ToolTip
            // holds the key; the setter reads the key back from ToolTip. If no key matches
            // AppLanguage exactly, nothing is selected.
            foreach (var languageItem in ApplicationSettings.Languages)
            {
                var comboBoxItem = new ComboBoxItem {Content = languageItem.Value, ToolTip = languageItem.Key};
                AppLanguages.Add(comboBoxItem);
                if (languageItem.Key.Equals(ApplicationSettings.AppLanguage))
                    LanguageSelectedItem = comboBoxItem;
            }
            #endregion

            #region 窗体主题
            // Theme names are stored directly as Content, which ThemesSelectedItem reads back as
            // the theme to save.
            foreach (var themeItem in ApplicationSettings.Themes)
            {
                var comboBoxItem = new ComboBoxItem {Content = themeItem};
                AppThemes.Add(comboBoxItem);
                if (themeItem.Equals(ApplicationSettings.AppTheme))
                    ThemesSelectedItem = comboBoxItem;
            }
            #endregion

            #region 窗体背景
            // Ticks the one flag that matches the stored background; a value outside these five
            // cases leaves all flags false, and below Windows 10 the Blur and Acrylic setters
            // ignore the tick.
            switch (ApplicationSettings.Background)
            {
                case BackgroundType.Off:
                    BackgroundIsOff = true;
                    break;
                case BackgroundType.Blur:
                    BackgroundIsBlur = true;
                    break;
                case BackgroundType.Acrylic:
                    BackgroundIsAcrylic = true;
                    break;
                case BackgroundType.Bing:
                    BackgroundIsBing = true;
                    break;
                case BackgroundType.Local:
                    BackgroundIsLocal = true;
                    break;
            }
            #endregion

            _ea = ea;
        }

        /// <summary>
        /// The event carries only the kind of change, not the new value.
        /// </summary>
        private void UpdateSettings(SettingsKind value)
        {
            if (_ea != null)
                _ea.GetEvent<SettingsUpdatedEvent>().Publish(value);
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public DelegateCommand ClosePanelCommand => _closePanelCommand ??= new DelegateCommand(ExecuteClosePanelCommand);

        private void ExecuteClosePanelCommand()
        {
            // Closes the panel by removing every view in RightPanelRegion, not just this one.
            _regionManager.Regions["RightPanelRegion"].RemoveAll();
        }

        public DelegateCommand ChooseBackgroundImage => _chooseBackgroundImage ??= new DelegateCommand(ExecuteChooseBackgroundImage);

        private void ExecuteChooseBackgroundImage()
        {
            // Cancelling the dialog leaves every setting unchanged.
            var openFileDialog = new OpenFileDialog {Filter = "Image File (*.BMP;*.JPG;*.PNG)|*.BMP;*.JPG;*.PNG"};
            if (openFileDialog.ShowDialog() == true)
            {
                // Clears the picture info and link so only the chosen file path remains as picture
                // data.
                ApplicationSettings.BackgroundPictureInfo = null;
                ApplicationSettings.BackgroundPictureLink = null;
                ApplicationSettings.BackgroundPicture = openFileDialog.FileName;
                // The Local radio button is ticked too, so the option checked before is cleared.
                ApplicationSettings.Background = BackgroundType.Local;
                BackgroundIsLocal = true;
                // Published only after all background fields are set, so listeners see a
                // consistent state.
                UpdateSettings(SettingsKind.Background);
            }
        }

        #region 界面语言
        public ObservableCollection<ComboBoxItem> AppLanguages
        {
            get => _appLanguages;
            set => SetProperty(ref _appLanguages, value);
        }

        public ComboBoxItem LanguageSelectedItem
        {
            get => _languageSelectedItem;
            set
            {
                SetProperty(ref _languageSelectedItem, value);
                // Expects a non-null item whose ToolTip holds a language key. Comparing with the
                // stored key, ignoring case, returns early for the constructor's own selection and
                // for reselecting the current language, so resources are not reloaded.
                if (ApplicationSettings.AppLanguage.Equals(value.ToolTip.ToString(), StringComparison.OrdinalIgnoreCase)) return;
                ApplicationSettings.AppLanguage = value.ToolTip.ToString();
                LanguageChanged(value.ToolTip.ToString());
                UpdateSettings(SettingsKind.Language);
            }
        }

        /// <summary>
        /// Replaces slot 0 of the application's merged dictionaries with the strings for the given
        /// language and slot 1 with the product names for its culture; both slots must already
        /// exist.
        /// </summary>
        public static void LanguageChanged(string language)
        {
            // Removes the first merged dictionary that has no Source, then stops; breaking right
            // away also avoids enumerating the collection after it has changed.
            foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
            {
                if (dictionary.Source != null) continue;
                Application.Current.Resources.MergedDictionaries.Remove(dictionary);
                break;
            }
            // For a key such as "a.b", a.xaml is loaded and every key of b.xaml is copied over it.
            // Strings in b win, and any string b lacks falls back to a; the combined dictionary
            // goes into slot 0.
            if (language.Contains("."))
            {
                var languages = language.Split('.');
                var resourceDictionary1 = new ResourceDictionary {Source = new Uri($"Style\\Languages\\{languages[0]}.xaml", UriKind.Relative)};
                var resourceDictionary2 = new ResourceDictionary {Source = new Uri($"Style\\Languages\\{languages[1]}.xaml", UriKind.Relative)};
                foreach (var key in resourceDictionary2.Keys)
                    resourceDictionary1[key] = resourceDictionary2[key];
                Application.Current.Resources.MergedDictionaries[0] = resourceDictionary1;
            }
            else
                Application.Current.Resources.MergedDictionaries[0] =
                    new ResourceDictionary {Source = new Uri($"Style\\Languages\\{language}.xaml", UriKind.Relative)};
            // The product-name file is named by AppHelper's "Culture" string, read after slot 0
            // was replaced. If loading that file throws, en-us.xaml is used instead.
            try
            {
                Application.Current.Resources.MergedDictionaries[1] = new ResourceDictionary
                    {Source = new Uri($"Style\\Languages\\ProductsName\\{AppHelper.GetString("Culture")}.xaml", UriKind.Relative)};
            }
            catch
            {
                Application.Current.Resources.MergedDictionaries[1] = new ResourceDictionary
                    {Source = new Uri("Style\\Languages\\ProductsName\\en-us.xaml", UriKind.Relative)};
            }
        }
        #endregion

        #region 界面配色
        public ObservableCollection<ComboBoxItem> AppThemes
        {
            get => _appThemes;
            set => SetProperty(ref _appThemes, value);
        }

        public ComboBoxItem ThemesSelectedItem
        {
            get => _themesSelectedItem;
            set
            {
                SetProperty(ref _themesSelectedItem, value);
                // Same early return as the language setter, so the constructor's selection neither
                // writes nor publishes.
                if (ApplicationSettings.AppTheme.Equals(value.Content.ToString(), StringComparison.OrdinalIgnoreCase)) return;
                ApplicationSettings.AppTheme = value.Content.ToString();
                UpdateSettings(SettingsKind.Theme);
            }
        }
        #endregion

        #region 保存设置
        /// <summary>
        /// No backing field: the getter reads ApplicationSettings directly, and the setter
        /// publishes on every set, even when the value is unchanged.
        /// </summary>
        public bool SaveSettings
        {
            get => ApplicationSettings.SaveConfigToLocal;
            set
            {
                ApplicationSettings.SaveConfigToLocal = value;
                UpdateSettings(SettingsKind.SaveSettings);
            }
        }
        #endregion

        #region 窗口置顶
        /// <summary>
        /// Reads and writes ApplicationSettings directly, publishing on every set.
        /// </summary>
        public bool Topmost
        {
            get => ApplicationSettings.AlwaysOnTop;
            set
            {
                ApplicationSettings.AlwaysOnTop = value;
                // Publishes the Display kind rather than a kind of its own, so listeners for
                // that kind also handle always-on-top.
                UpdateSettings(SettingsKind.Display);
            }
        }
        #endregion

        #region 窗口背景
        public bool BackgroundIsOff
        {
            get => _backgroundIsOff;
            set
            {
                // Only a true value applies; clearing this radio because another option was ticked
                // leaves settings alone. Choosing Off also drops the picture path, info and link.
                SetProperty(ref _backgroundIsOff, value);
                if (!value) return;
                ApplicationSettings.Background = BackgroundType.Off;
                ApplicationSettings.BackgroundPicture = null;
                ApplicationSettings.BackgroundPictureInfo = null;
                ApplicationSettings.BackgroundPictureLink = null;
                UpdateSettings(SettingsKind.Background);
            }
        }

        public bool BackgroundIsBlur
        {
            get => _backgroundIsBlur;
            set
            {
                // On an OS version below 10.0 (for example 6.3), the set is ignored entirely and
                // the flag is not even stored.
                if (Environment.OSVersion.Version < new Version(10, 0)) return;
                SetProperty(ref _backgroundIsBlur, value);
                if (!value) return;
                ApplicationSettings.Background = BackgroundType.Blur;
                UpdateSettings(SettingsKind.Background);
            }
        }

        public bool BackgroundIsAcrylic
        {
            get => _backgroundIsAcrylic;
            set
            {
                // Same OS version gate as BackgroundIsBlur.
                if (Environment.OSVersion.Version < new Version(10, 0)) return;
                SetProperty(ref _backgroundIsAcrylic, value);
                if (!value) return;
                ApplicationSettings.Background = BackgroundType.Acrylic;
                UpdateSettings(SettingsKind.Background);
            }
        }

        public bool BackgroundIsBing
        {
            get => _backgroundIsBing;
            set
            {
                // Unlike Off, this keeps the stored picture path, info and link.
                SetProperty(ref _backgroundIsBing, value);
                if (!value) return;
                ApplicationSettings.Background = BackgroundType.Bing;
                UpdateSettings(SettingsKind.Background);
            }
        }

        /// <summary>
        /// Only mirrors the radio state. The Local background is applied by
        /// ExecuteChooseBackgroundImage once a file has been picked.
        /// </summary>
        public bool BackgroundIsLocal
        {
            get => _backgroundIsLocal;
            set
            {
                SetProperty(ref _backgroundIsLocal, value);
            }
        }

        /// <summary>
        /// Publishes a Display event on every change of the bound value, so a continuously updating
        /// control can publish many events in a row.
        /// </summary>
        public double TransparencyValue
        {
            get => ApplicationSettings.Transparency;
            set
            {
                ApplicationSettings.Transparency = value;
                UpdateSettings(SettingsKind.Display);
            }
        }

        public double BlurValue
        {
            get => ApplicationSettings.Blur;
            set
            {
                ApplicationSettings.Blur = value;
                // Blur changes are reported under the Display kind.
                UpdateSettings(SettingsKind.Display);
            }
        }
        #endregion

        #region 语言格式
        /// <summary>
        /// The integer is stored as given; no range check is made here.
        /// </summary>
        public int LanguageDisplayFormat
        {
            get => ApplicationSettings.LanguageDisplayFormat;
            set
            {
                ApplicationSettings.LanguageDisplayFormat = value;
                UpdateSettings(SettingsKind.LanguageFormat);
            }
        }
        #endregion
        #region 隐藏功能
        /// <summary>
        /// Writes straight through to ApplicationSettings and publishes the Advanced kind on every
        /// set.
        /// </summary>
        public bool EnableAdvancedFeatures
        {
            get => ApplicationSettings.EnableAdvancedFeatures;
            set
            {
                ApplicationSettings.EnableAdvancedFeatures = value;
                UpdateSettings(SettingsKind.Advanced);
            }
        }
        #endregion
    }
}

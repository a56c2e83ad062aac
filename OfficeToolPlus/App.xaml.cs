/*
 * Starts the Prism application. Command-line arguments are handled first and may end the program
 * before any window exists. Settings are loaded next, the temp folder is made, and the language
 * and theme are applied. Only then does base.OnStartup build the container, register the modules
 * and create the shell. RegisterTypes and ConfigureModuleCatalog feed that container. OnExit saves
 * settings and ends scheduled tasks, but only after a full start.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Helper;
using OfficeToolPlus.Modules.AboutPage;
using OfficeToolPlus.Modules.Deploy;
using OfficeToolPlus.Modules.DocumentConverter;
using OfficeToolPlus.Modules.Downloader;
using OfficeToolPlus.Modules.Homepage;
using OfficeToolPlus.Modules.Notification;
using OfficeToolPlus.Modules.PopInputDialog;
using OfficeToolPlus.Modules.PreferenceEditor;
using OfficeToolPlus.Modules.SettingsPage;
using OfficeToolPlus.Modules.SettingsPage.ViewModels;
using OfficeToolPlus.Modules.Task;
using OfficeToolPlus.Modules.Tools;
using OfficeToolPlus.Services;
using OfficeToolPlus.Services.Interfaces;
using OfficeToolPlus.ViewModels;
using OfficeToolPlus.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace OfficeToolPlus
{
    public partial class App : PrismApplication
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var cmd = new CMDHelper();
            cmd.ParseCommands(Environment.GetCommandLineArgs());
            // A false result ends the program here, before settings load and before any container
            // exists; OnExit depends on that.
            if (!cmd.ExecuteCommand())
            {
                Shutdown();
                return;
            }
            ApplicationSettings.LoadConfig();
            // CreateDirectory returns the existing folder if it is already there, so every start
            // reuses the same OfficeToolPlus folder under the user's temp path.
            ApplicationSettings.TempDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "OfficeToolPlus"));
            if (string.IsNullOrEmpty(ApplicationSettings.AppLanguage))
            {
                // Culture names are compared in lowercase, so "zh-CN" is looked up as "zh-cn". A
                // culture without its own entry falls back to "en-us".
                var culture = CultureInfo.CurrentUICulture.Name.ToLower();
                ApplicationSettings.AppLanguage = ApplicationSettings.Languages.ContainsKey(culture) ? culture : "en-us";
            }
            // Runs before base.OnStartup, so the language resources are in place before the shell
            // is created.
            SettingsPanelViewModel.LanguageChanged(ApplicationSettings.AppLanguage);
            // An empty theme leaves the merged dictionary at index 2 as it is.
            if (!string.IsNullOrEmpty(ApplicationSettings.AppTheme)) ApplyTheme(ApplicationSettings.AppTheme);
            base.OnStartup(e);
        }

        /// <summary>
        /// The theme is the third merged dictionary, after the two language dictionaries.
        /// </summary>
        public static void ApplyTheme(string theme)
        {
            // Replacing by index keeps the language dictionaries at 0 and 1 and their order. A
            // theme named X loads Style/Themes/X.xaml, relative to the application.
            Current.Resources.MergedDictionaries[2] = new ResourceDictionary { Source = new Uri($"Style/Themes/{theme}.xaml", UriKind.Relative) };
        }

        /// <summary>
        /// The container builds MainWindow and supplies its event aggregator and region manager.
        /// </summary>
        protected override Window CreateShell() => Container.Resolve<MainWindow>();

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // IApplicationCommands is one shared instance. The services below are registered
            // transient, so each Resolve creates a new one.
            containerRegistry.RegisterSingleton<IApplicationCommands, ApplicationCommands>();
            containerRegistry.Register<ILogger, Logger>();
            containerRegistry.Register<IPowerService, PowerService>();
            containerRegistry.Register<ITaskScheduleService, TaskScheduleService>();
            // The dialog is registered under the name that callers pass to the dialog service.
            containerRegistry.RegisterDialog<NotificationDialog, NotificationDialogViewModel>("NotificationDialog");
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            moduleCatalog.AddModule<PopInputDialogModule>()
                .AddModule<NotificationModule>()
                .AddModule<AboutPageModule>()
                .AddModule<ToolsModule>()
                .AddModule<DeployModule>()
                .AddModule<DocumentConverterModule>()
                .AddModule<DownloaderModule>()
                .AddModule<HomepageModule>()
                .AddModule<PreferenceEditorModule>()
                .AddModule<SettingsPageModule>()
                .AddModule<TaskModule>();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Only a started program saves: a command-line run ends before LoadConfig.
            if (Container != null)
            {
                ApplicationSettings.SaveConfig();
                Container.Resolve<ITaskScheduleService>().DestroyAllTask();
            }
            base.OnExit(e);
        }
    }
}

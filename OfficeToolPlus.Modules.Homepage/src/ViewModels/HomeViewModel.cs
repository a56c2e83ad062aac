/*
 * Backs the home page: it builds a greeting, loads the user's account picture and fetches launcher
 * entries, a background image, a notice and extra string and brush resources from the server on a
 * worker task. The constructor starts the picture lookup and the first content load; a language
 * change or the retry command runs that load again. Results reach the view through bindable
 * properties, calls on the UI dispatcher and the event aggregator, which also carries error pop
 * messages and background updates. Commands open links, launch apps, create desktop shortcuts,
 * navigate ContentRegion and start a preset one-click installation.
 */
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Core.Events.Settings;
using OfficeToolPlus.Core.Notification;
using OfficeToolPlus.Core.Type;
using OfficeToolPlus.Libraries.Markdown;
using OfficeToolPlus.Libraries.Office.Channel;
using OfficeToolPlus.Libraries.Office.XML;
using OfficeToolPlus.Libraries.Server;
using OfficeToolPlus.Libraries.Server.Data;
using OfficeToolPlus.Modules.Homepage.Converter;
using OfficeToolPlus.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace OfficeToolPlus.Modules.Homepage.ViewModels
{
    public class HomeViewModel : BindableBase, INavigationAware
    {
        private readonly IRegionManager _regionManager;
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _ea;
        private readonly ITaskScheduleService _taskScheduleService;
        /// <summary>
        /// Only objects of these exact types may appear in a downloaded resource dictionary;
        /// GetContent checks each StartObject node against this list.
        /// </summary>
        private static readonly Type[] RemoteResourceTypes = { typeof(ResourceDictionary), typeof(string), typeof(System.Windows.Media.SolidColorBrush), typeof(System.Windows.Media.Color) };
        /// <summary>
        /// The only XAML directives allowed in a downloaded dictionary are x:Key, the implicit
        /// items collection and initialization text; any other directive aborts the load.
        /// </summary>
        private static readonly System.Xaml.XamlDirective[] RemoteResourceDirectives = { System.Xaml.XamlLanguage.Key, System.Xaml.XamlLanguage.Items, System.Xaml.XamlLanguage.Initialization };

        public HomeViewModel(IRegionManager regionManager, IDialogService dialogService, IEventAggregator ea, ITaskScheduleService taskScheduleService)
        {
            _regionManager = regionManager;
            _dialogService = dialogService;
            _ea = ea;
            _taskScheduleService = taskScheduleService;

            // The plain greeting is shown at once; the scheduled callback below replaces it with a
            // time-of-day greeting after the 20000 delay.
            GreetingsText = String.Format(AppHelper.GetString("GreetingHi"), Environment.UserName);
            _taskScheduleService.ScheduleTask(20000, () =>
            {
                // The hour buckets cover all 24 values. Hours 22–5 are late night, 18–21 evening,
                // 13–17 "afternoon 2", 11–12 "afternoon 1" and 6–10 morning. At 12:30, for
                // example, hour 12 fails the first three tests and gets GreetingGoodAfternoon1.
                var hour = DateTime.Now.Hour;

                if (hour >= 22 || hour < 6)
                {
                    GreetingsText = String.Format(AppHelper.GetString("GreetingLateAtNight"), Environment.UserName);
                }
                else if (hour >= 18)
                {
                    GreetingsText = String.Format(AppHelper.GetString("GreetingGoodEvening"), Environment.UserName);
                }
                else if (hour >= 13)
                {
                    GreetingsText = String.Format(AppHelper.GetString("GreetingGoodAfternoon2"), Environment.UserName);
                }
                else if (hour >= 11)
                {
                    GreetingsText = String.Format(AppHelper.GetString("GreetingGoodAfternoon1"), Environment.UserName);
                }
                else if (hour >= 6)
                {
                    GreetingsText = String.Format(AppHelper.GetString("GreetingGoodMorning"), Environment.UserName);
                }
            });
            // The filter passes only language changes. SettingsUpdated then rebuilds the greeting
            // and reloads content, because the server request depends on the culture string.
            _ea.GetEvent<SettingsUpdatedEvent>().Subscribe(SettingsUpdated, p => p == SettingsKind.Language);

            // The picture lookup runs on the constructing thread; GetContent returns at once and
            // finishes its work on a worker task.
            GetUserPicture();
            GetContent();
        }

        private void SendPopMessage(string caption, string message, PopMessageIcon messageKind)
        {
            // Error dialogs are not shown here; the message is published, and whatever subscribes
            // to PopMessageSentEvent displays it.
            _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage { Caption = caption, Message = message, MessageKind = messageKind });
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A screen-view hit is sent each time the view is navigated to, not only the first
            // time.
            GoogleAnalytics.AnalyticsManager.Current.DefaultTracker.Send(GoogleAnalytics.HitBuilder.CreateScreenView("Home").Build());
        }

        /// <summary>
        /// Lookup order: first the file named by the SourceId registry value in the roaming
        /// AccountPictures folder, then the shared user.bmp, then user.png. If none exists,
        /// UserPicture stays null.
        /// </summary>
        private void GetUserPicture()
        {
            var accountPic = string.Empty;

            using (var retKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Default))
            {
                using (var sIdKey = retKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\AccountPicture"))
                {
                    var fileLocation = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

                    if (sIdKey != null)
                    {
                        var sId = sIdKey.GetValue("SourceId");
                        if (sId != null)
                        {
                            accountPic = $@"{new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName}\Microsoft\Windows\AccountPictures\{sId}.accountpicture-ms";
                        }
                    }

                    if (string.IsNullOrEmpty(accountPic))
                    {
                        if (File.Exists(fileLocation.FullName + @"\Microsoft\User Account Pictures\user.bmp"))
                        {
                            accountPic = fileLocation.FullName + @"\Microsoft\User Account Pictures\user.bmp";
                        }
                        else if (File.Exists(fileLocation.FullName + @"\Microsoft\User Account Pictures\user.png"))
                        {
                            accountPic = fileLocation.FullName + @"\Microsoft\User Account Pictures\user.png";
                        }
                    }

                    // When nothing was found, accountPic is still empty and File.Exists is false.
                    // A SourceId whose file is missing also skips the bmp/png fallback.
                    if (File.Exists(accountPic))
                    {
                        // PNG and BMP files load directly. Any other extension, such as the
                        // .accountpicture-ms container, goes through AccountPicConverter to
                        // extract the embedded JPEG.
                        UserPicture = Path.GetExtension(accountPic).Equals(".png", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(accountPic).Equals(".bmp", StringComparison.OrdinalIgnoreCase)
                            ? new BitmapImage(new Uri(accountPic))
                            : AccountPicConverter.GetImage448(accountPic);
                    }
                }
            }
        }

        private BitmapImage _userPicture;

        public BitmapImage UserPicture
        {
            get => _userPicture;
            set => SetProperty(ref _userPicture, value);
        }

        private string _greetingsText;

        public string GreetingsText
        {
            get => _greetingsText;
            set => SetProperty(ref _greetingsText, value);
        }


        private DelegateCommand<string> _openLinkCommand;

        public DelegateCommand<string> OpenLinkCommand => _openLinkCommand ?? (_openLinkCommand = new DelegateCommand<string>(ExecuteOpenLinkCommand));

        private void ExecuteOpenLinkCommand(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                try
                {
                    // Shell execution lets a URL or document path open in its default handler. On
                    // runtimes where that throws PlatformNotSupportedException, the per-OS
                    // fallback below is tried.
                    Process.Start(new ProcessStartInfo(parameter)
                    {
                        UseShellExecute = true
                    });
                }
                catch (PlatformNotSupportedException)
                {
                    try
                    {
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                        {
                            // Every ^ & | < > ( ) gets a caret prefix so cmd passes it through
                            // literally. For example, "a?x=1&y=2" becomes "a?x=1^&y=2", so start
                            // receives the whole link instead of splitting it at &.
                            Process.Start(new ProcessStartInfo("cmd", "/c start " + Regex.Replace(parameter, @"[\^&|<>()]", "^$0"))
                            {
                                CreateNoWindow = true
                            });
                        }
                        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                        {
                            Process.Start("xdg-open", parameter);
                        }
                        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                        {
                            Process.Start("open", parameter);
                        }
                    }
                    catch (Exception ex)
                    {
                        SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
                }
            }
        }

        private DelegateCommand<string> _oneClickInstallCommand;

        public DelegateCommand<string> OneClickInstallCommand => _oneClickInstallCommand ?? (_oneClickInstallCommand = new DelegateCommand<string>(ExecuteOneClickInstallCommand));

        private void ExecuteOneClickInstallCommand(string parameter)
        {
            // The parameter is both the product ID and a resource key for the product's display
            // name in the question. The dialog offers Yes/No with No as the default.
            _dialogService.ShowNotification(AppHelper.GetString("Message"), string.Format(AppHelper.GetString("QuesOneClickInstallation"), AppHelper.GetString(parameter)),
                NMessageIcon.Question, NButtons.YesNo, NNormalButton.No,
                result =>
                {
                    // Any answer other than None continues to the install; Yes sets DownloadFirst
                    // to true, and No continues with it false.
                    if (result.Result != ButtonResult.None)
                    {
                        var xmlConfiguration = new XMLConfiguration
                        {
                            DownloadFirst = result.Result == ButtonResult.Yes,
                        };

                        // A product ID containing "2019Volume" picks the PerpetualVL2019 channel
                        // and every other ID picks PerpetualVL2021. List.Find yields null if the
                        // channel ID is absent from ChannelsInfo.
                        if (parameter.Contains("2019Volume"))
                        {
                            xmlConfiguration.Channel = ChannelList.ChannelsInfo.Find(p => p.ChannelID.Equals("PerpetualVL2019"));
                        }
                        else
                        {
                            xmlConfiguration.Channel = ChannelList.ChannelsInfo.Find(p => p.ChannelID.Equals("PerpetualVL2021"));
                        }

                        xmlConfiguration.ProductToAdd.Add(new ProductData { ProductID = parameter });

                        var navigationParameters = new NavigationParameters
                        {
                            { "installConfig", xmlConfiguration }
                        };

                        // The deploy page receives the prepared configuration under the
                        // "installConfig" key.
                        _regionManager.RequestNavigate("ContentRegion", "DeployContent", navigationParameters);

                        GoogleAnalytics.AnalyticsManager.Current.DefaultTracker.Send(GoogleAnalytics.HitBuilder.CreateCustomEvent("OneClickInstallation", "Install", parameter).Build());
                    }
                });
        }

        private DelegateCommand<string> _navigateToPage;

        public DelegateCommand<string> NavigateToPage => _navigateToPage ?? (_navigateToPage = new DelegateCommand<string>(ExecuteNavigateToPage));

        private void ExecuteNavigateToPage(string parameter)
        {
            if (!string.IsNullOrEmpty(parameter))
            {
                // The parameter is taken as a registered view name in ContentRegion; an empty
                // value does nothing.
                _regionManager.RequestNavigate("ContentRegion", parameter);
            }
        }

        private Visibility _retryPanelVisibility = Visibility.Collapsed;

        public Visibility RetryPanelVisibility
        {
            get => _retryPanelVisibility;
            set => SetProperty(ref _retryPanelVisibility, value);
        }

        /// <summary>
        /// No initialiser is needed here: Visible is the zero value of Visibility, so the status
        /// panel starts shown.
        /// </summary>
        private Visibility _statusPanelVisibility;

        public Visibility StatusPanelVisibility
        {
            get => _statusPanelVisibility;
            set => SetProperty(ref _statusPanelVisibility, value);
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        private ObservableCollection<LauncherData> _launcherDatas;

        public ObservableCollection<LauncherData> LauncherDatas
        {
            // The getter creates an empty collection on first use, so bindings, the lock in
            // GetContent and Clear never see null.
            get => _launcherDatas ?? (_launcherDatas = new ObservableCollection<LauncherData>());
            set => SetProperty(ref _launcherDatas, value);
        }

        private DelegateCommand<LauncherData> _openAppCommand;

        public DelegateCommand<LauncherData> OpenAppCommand => _openAppCommand ?? (_openAppCommand = new DelegateCommand<LauncherData>(ExecuteOpenAppCommand));

        private void ExecuteOpenAppCommand(LauncherData launcher)
        {
            // If the launcher has a command, it is shell-executed; its URL serves only as a
            // fallback. A launcher with neither does nothing.
            if (!string.IsNullOrEmpty(launcher.AppCommand))
            {
                try
                {
                    Process.Start(new ProcessStartInfo(launcher.AppCommand)
                    {
                        UseShellExecute = true
                    });
                }
                catch (Win32Exception ex)
                {
                    // Native error code 2 with a URL available falls back to opening the URL. Code
                    // 1223 is dropped silently, and any other error becomes a pop message.
                    if (ex.NativeErrorCode == 2 && !string.IsNullOrEmpty(launcher.AppUrl))
                    {
                        OpenLinkCommand.Execute(launcher.AppUrl);
                    }
                    else
                    {
                        if (ex.NativeErrorCode != 1223) // The operation was canceled by the user.
                        {
                            SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(launcher.AppUrl))
                {
                    OpenLinkCommand.Execute(launcher.AppUrl);
                }
            }
        }

        private DelegateCommand<LauncherData> _createShortcut;

        public DelegateCommand<LauncherData> CreateShortcutCommand => _createShortcut ?? (_createShortcut = new DelegateCommand<LauncherData>(ExecuteCreateShortcutCommand));

        /// <summary>
        /// Copies the app's shortcut from the all-users Start Menu Programs folder to the desktop,
        /// overwriting any file with the same name. If no such .lnk exists, it writes a .url
        /// Internet shortcut to AppUrl instead; with no URL either, nothing is created.
        /// </summary>
        private void ExecuteCreateShortcutCommand(LauncherData launcher)
        {
            try
            {
                var commonStartMenu = Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);

                if (File.Exists(commonStartMenu + @"\Programs\" + launcher.AppName + ".lnk"))
                {
                    File.Copy(commonStartMenu + @"\Programs\" + launcher.AppName + ".lnk", Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + launcher.AppName + ".lnk", true);
                }
                else
                {
                    if (!string.IsNullOrEmpty(launcher.AppUrl))
                    {
                        // The .url body is the minimal Internet shortcut format: the
                        // [InternetShortcut] section header and a URL= line.
                        File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + launcher.AppName + ".url", "[InternetShortcut]\n" + "URL=" + launcher.AppUrl);
                    }
                }
            }
            catch (Exception ex)
            {
                SendPopMessage(AppHelper.GetString("Error"), ex.Message, PopMessageIcon.Error);
            }
        }

        private DelegateCommand _retryGetContent;

        /// <summary>
        /// Retry reuses the full load, which also resets both panels before starting.
        /// </summary>
        public DelegateCommand RetryGetContentCommand => _retryGetContent ?? (_retryGetContent = new DelegateCommand(GetContent));

        private void SettingsUpdated(SettingsKind value)
        {
            GreetingsText = String.Format(AppHelper.GetString("GreetingHi"), Environment.UserName);
            GetContent();
        }

        private void GetContent()
        {
            // The retry panel is hidden and the status panel shown before the worker starts. The
            // continuation hides the status panel again and shows retry only if the task faulted.
            RetryPanelVisibility = Visibility.Collapsed;
            StatusPanelVisibility = Visibility.Visible;

            Task.Run(() =>
            {
                using (var appConfig = new AppWebConfig())
                {
                    // GetInfo is called with the current culture string; a false result is turned
                    // into an exception so the continuation's error path handles it.
                    if (appConfig.GetInfo(AppHelper.GetString("Culture")))
                    {
                        #region Launcher

                        lock (LauncherDatas)
                        {
                            // The collection is bound to the view, so it is cleared and replaced
                            // on the dispatcher thread. Assigning a new collection raises
                            // PropertyChanged, so the view rebinds to the server's list.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                LauncherDatas.Clear();
                                LauncherDatas = new ObservableCollection<LauncherData>(appConfig.LauncherDatas);
                            });
                        }

                        #endregion


                        #region ImageSource

                        if (!string.IsNullOrEmpty(appConfig.ImageLink))
                        {
                            // The server image replaces the background only when the user's choice
                            // is Bing or Server; any other setting is left alone. The Background
                            // event is published on the UI thread so listeners can reload the
                            // picture.
                            if (ApplicationSettings.Background == BackgroundType.Bing ||
                                ApplicationSettings.Background == BackgroundType.Server)
                            {
                                ApplicationSettings.Background = BackgroundType.Server;
                                ApplicationSettings.BackgroundPicture = appConfig.ImageLink;
                                ApplicationSettings.BackgroundPictureInfo = appConfig.ImageSource;
                                ApplicationSettings.BackgroundPictureLink = appConfig.ImageSourceLink;

                                Application.Current.Dispatcher.Invoke(() => _ea.GetEvent<SettingsUpdatedEvent>().Publish(SettingsKind.Background));
                            }
                        }

                        #endregion


                        #region Notice

                        if (!string.IsNullOrEmpty(appConfig.NoticeContent))
                        {
                            // BeginInvoke queues the notice without blocking the worker, so the
                            // remaining sections run while the dialog is open.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                _dialogService.ShowNotification(AppHelper.GetString("Message"), new MarkdownReader(appConfig.NoticeContent).GetParagraph());
                            }));
                        }

                        #endregion


                        #region OnlineResouce

                        if (!string.IsNullOrEmpty(appConfig.OnlineResouce))
                        {
                            try
                            {
                                ResourceDictionary? remoteResourceDic;

                                using (var remoteStream = new MemoryStream())
                                {
                                    // Wait blocks the worker thread until the download completes.
                                    // The stream is then rewound so the XAML reader starts at byte
                                    // 0.
                                    ServerRequest.DownloadFileAsync(new Uri(appConfig.OnlineResouce), remoteStream).Wait();
                                    remoteStream.Position = 0;

                                    // Only keyed strings and brushes are taken, as the application's own
                                    // dictionaries hold; any other type, markup extension, directive or
                                    // dictionary member stops the load before an object is created.
                                    var remoteNodes = new System.Xaml.XamlXmlReader(remoteStream, XamlReader.GetWpfSchemaContext());
                                    var checkedNodes = new System.Xaml.XamlNodeList(remoteNodes.SchemaContext);
                                    while (remoteNodes.Read())
                                    {
                                        // A node is rejected if it is an object whose type is not
                                        // allowed, a directive not in the allowed list, or a
                                        // normal member declared by ResourceDictionary itself,
                                        // such as Source or MergedDictionaries. Nodes are copied
                                        // into checkedNodes only after passing this check.
                                        if (remoteNodes.NodeType == System.Xaml.XamlNodeType.StartObject && Array.IndexOf(RemoteResourceTypes, remoteNodes.Type.UnderlyingType) < 0 ||
                                            remoteNodes.NodeType == System.Xaml.XamlNodeType.StartMember && (remoteNodes.Member.IsDirective
                                                ? Array.IndexOf(RemoteResourceDirectives, remoteNodes.Member) < 0
                                                : remoteNodes.Member.DeclaringType.UnderlyingType == typeof(ResourceDictionary)))
                                            throw new XamlParseException("Remote resource holds more than strings and brushes.");
                                        checkedNodes.Writer.WriteNode(remoteNodes);
                                    }
                                    // The node list must be closed for writing before GetReader
                                    // can replay it into XamlReader.Load.
                                    checkedNodes.Writer.Close();

                                    // The "as" cast yields null if the root object is not a
                                    // ResourceDictionary.
                                    remoteResourceDic = XamlReader.Load(checkedNodes.GetReader()) as ResourceDictionary;

                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Application.Current.Resources.MergedDictionaries.Add(remoteResourceDic);
                                    });
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }

                        #endregion
                    }
                    else
                    {
                        // Throwing here faults the task, which routes the localised
                        // ServerUnavailable text to the continuation's error display.
                        throw new Exception(AppHelper.GetString("ServerUnavailable"));
                    }
                }
            }).ContinueWith(t =>
            {
                // The continuation runs whether the task succeeded or faulted, so the status panel
                // is always hidden at the end.
                StatusPanelVisibility = Visibility.Collapsed;

                if (t.IsFaulted)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        LauncherDatas.Clear();
                        // t.Exception is an AggregateException; its InnerException carries the
                        // original message. For example, a server failure shows "Error: " followed
                        // by the ServerUnavailable string.
                        ErrorMessage = AppHelper.GetString("Error") + ": " + (t.Exception.InnerException ?? t.Exception).Message;
                        RetryPanelVisibility = Visibility.Visible;
                    });
                }
            });
        }
    }
}

/*
 * Backs the about panel by filling its display strings at construction and exposing commands to
 * close the panel, open links and check for updates. Opening a link asks the shell to open the
 * target and, on PlatformNotSupportedException, falls back to a launcher chosen by OS. The update
 * check runs on a pool thread. It downloads the update, may ask on the UI thread with the change
 * log shown, and then applies it. A fault there is logged and published as a pop message, while
 * link errors show a notification dialog.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Core.Notification;
using OfficeToolPlus.Libraries.Markdown;
using OfficeToolPlus.Libraries.Server;
using OfficeToolPlus.Libraries.StringLogger;
using OfficeToolPlus.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace OfficeToolPlus.Modules.AboutPage.ViewModels
{
    public class AboutPanelViewModel : BindableBase, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private readonly IDialogService _dialogService;
        private readonly IEventAggregator _ea;
        private readonly ILogger _logger;

        public AboutPanelViewModel(IRegionManager regionManager, IDialogService dialogService, IEventAggregator ea, ILogger logger)
        {
            _regionManager = regionManager;
            _dialogService = dialogService;
            _ea = ea;
            _logger = logger;

            // Assembly version followed by a fixed build date written in the current culture's
            // short date format.
            AppVersion = $"{System.Windows.Application.ResourceAssembly.GetName().Version} ({new DateTime(2021, 6, 23).ToShortDateString()})";

            var now = DateTime.Now;
            if (now.Year < 2021) { now = new DateTime(2021, 1, 1); };
            AppCopyright = string.Format(AppHelper.GetString("Copyright"), now.Year.ToString());

            // Read once here, so later changes to these settings do not reach an open panel.
            ImageLink = ApplicationSettings.BackgroundPictureLink;
            ImageInformation = ApplicationSettings.BackgroundPictureInfo;
        }

        /// <summary>
        /// False tells Prism to drop this view from its region when it is deactivated, so each
        /// visit builds a fresh view model.
        /// </summary>
        public bool KeepAlive => false;

        private string _appVersion;

        public string AppVersion
        {
            get => _appVersion;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _appVersion, value);
        }

        private string _appCopyright;

        public string AppCopyright
        {
            get => _appCopyright;
            set => SetProperty(ref _appCopyright, value);
        }

        private string _imageLink;

        public string ImageLink
        {
            get => _imageLink;
            set => SetProperty(ref _imageLink, value);
        }

        private string _imageInformation;

        public string ImageInformation
        {
            get => _imageInformation;
            set => SetProperty(ref _imageInformation, value);
        }

        private DelegateCommand _closePanelCommand;

        /// <summary>
        /// Created on first access and then reused, so bindings always see the same command
        /// instance.
        /// </summary>
        public DelegateCommand ClosePanelCommand =>
            _closePanelCommand ?? (_closePanelCommand = new DelegateCommand(ExecuteClosePanelCommand));

        private void ExecuteClosePanelCommand()
        {
            // Empties the whole right-side region, which closes this panel along with anything
            // else shown there.
            _regionManager.Regions["RightPanelRegion"].RemoveAll();
        }

        private DelegateCommand<string> _openLinkCommand;

        public DelegateCommand<string> OpenLinkCommand =>
            _openLinkCommand ?? (_openLinkCommand = new DelegateCommand<string>(ExecuteOpenLinkCommand));

        private void ExecuteOpenLinkCommand(string parameter)
        {
            // A null or empty parameter does nothing.
            if (!string.IsNullOrEmpty(parameter))
            {
                try
                {
                    // UseShellExecute lets the OS pick the default handler for a URL or file.
                    Process.Start(new ProcessStartInfo(parameter) { UseShellExecute = true });
                }
                catch (PlatformNotSupportedException)
                {
                    try
                    {
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                        {
                            // Escapes cmd metacharacters with carets so `start` receives the link
                            // whole. The caret is doubled first so later carets are not doubled
                            // again, e.g. "x^&y" becomes "x^^&y" and then "x^^^&y".
                            var escaped = parameter
                                .Replace("^", "^^", StringComparison.OrdinalIgnoreCase)
                                .Replace("&", "^&", StringComparison.OrdinalIgnoreCase)
                                .Replace("|", "^|", StringComparison.OrdinalIgnoreCase)
                                .Replace("<", "^<", StringComparison.OrdinalIgnoreCase)
                                .Replace(">", "^>", StringComparison.OrdinalIgnoreCase);
                            var psi = new ProcessStartInfo("cmd", "/c start " + escaped) { CreateNoWindow = true };
                            Process.Start(psi);
                        }
                        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) { Process.Start("xdg-open", parameter); }
                        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) { Process.Start("open", parameter); }
                    }
                    catch (Exception ex) { _dialogService.ShowNotification(AppHelper.GetString("Error"), ex.Message); }
                }
                catch (Exception ex) { _dialogService.ShowNotification(AppHelper.GetString("Error"), ex.Message); }
            }
        }

        private DelegateCommand _checkResources;

        public DelegateCommand CheckResources =>
            _checkResources ?? (_checkResources = new DelegateCommand(ExecuteCheckResources));

        private void ExecuteCheckResources()
        {
            // The continuation runs only if the check throws. It reports the inner exception's
            // message when the AggregateException has one.
            Task.Run(CheckUpdateOperation).ContinueWith(t =>
            {
                _logger.LogMessage(OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel.Error, "Update", (t.Exception.InnerException ?? t.Exception).Message);
                
                _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage
                {
                    Caption = AppHelper.GetString("Error"),
                    Message = (t.Exception.InnerException ?? t.Exception).Message,
                    MessageKind = PopMessageIcon.Error
                });
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        private void CheckUpdateOperation()
        {
            // The updater is disposed when this method returns, after the update that the
            // release-notes dialog chose has been applied.
            using (var updater = new AppUpdate())
            {
                // When no update is found, an information pop message is published instead.
                if (updater.CheckUpdate())
                {
                    updater.DownloadUpdate();

                    // The question dialog appears only for a non-forced update that has a log to
                    // show; otherwise the update is applied at once with true.
                    if (updater.ShowLog && !updater.IsForced)
                    {
                        Task applying = null;
                        // The dialog must run on the UI thread, since this method runs on a pool
                        // thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            _dialogService.ShowNotification(AppHelper.GetString("Message"), new MarkdownReader(updater.UpdateLog).GetParagraph(), NMessageIcon.Question, NButtons.YesNo, NNormalButton.Yes, p =>
                            {
                                // Any result other than Yes, including No, still applies the
                                // update, passing false.
                                if (p.Result == Prism.Services.Dialogs.ButtonResult.Yes)
                                {
                                    applying = Task.Run(() => updater.ApplyUpdate(true));
                                }
                                else
                                {
                                    applying = Task.Run(() => updater.ApplyUpdate(false));
                                }
                            });
                        });
                        // Waits for the apply task only if the dialog callback has set it by the
                        // time Invoke returns; otherwise `applying` is still null and nothing is
                        // awaited.
                        applying?.Wait();
                    }
                    else
                    {
                        updater.ApplyUpdate(true);
                    }
                }
                else
                {
                    _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage
                    {
                        Caption = AppHelper.GetString("Message"),
                        Message = AppHelper.GetString("InfoUpdate"),
                        MessageKind = PopMessageIcon.None
                    });
                }
            }
        }
    }
}

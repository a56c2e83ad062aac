/*
 * Drives the downloader page: navigation hands it a list of files, and a single background task
 * downloads them one after another with either the Thunder engine or the app's own HTTP
 * downloader. Progress flows from the worker into bindable properties and the main window's
 * taskbar progress, while pause, resume, cancel and speed-limit commands act on the shared engine
 * service, task handle and cancellation source. Later navigations to the same instance only append
 * new links to the queue that the running worker keeps reading. When the worker ends, a
 * continuation reports success, failure or cancellation through events and analytics and empties
 * the downloader region.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using GoogleAnalytics;
using OfficeToolPlus.Core;
using OfficeToolPlus.Core.Events;
using OfficeToolPlus.Core.Events.PopMessage;
using OfficeToolPlus.Modules.Downloader.Data;
using OfficeToolPlus.Modules.Downloader.Functions;
using OfficeToolPlus.Modules.PopInputDialog.PopInputData;
using OfficeToolPlus.Libraries.Server;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Thunder.Core;
using Thunder.Core.Type;

namespace OfficeToolPlus.Modules.Downloader.ViewModels
{
    public class DownloaderControlViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _ea;
        /// <summary>
        /// Shared cancellation source for the whole run: the cancel command fires it, both worker
        /// loops poll it, Task.Run receives its token, and the Thunder branch registers engine
        /// shutdown on it. It is never replaced, so one instance can be cancelled only once.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new();
        /// <summary>
        /// One engine service per view model, used by the Thunder worker path and by the pause,
        /// resume and speed-limit commands alike.
        /// </summary>
        private readonly IXLService XLService = new XLService();

        /// <summary>
        /// Guards the start in OnNavigatedTo so each instance runs at most one worker task.
        /// </summary>
        private bool isDownloading;

        /// <summary>
        /// Handle of the Thunder task being polled, replaced for every queued item; pause and
        /// resume act on whichever handle is current. The OfficeToolPlus path never assigns it, so
        /// there it keeps its default of zero.
        /// </summary>
        private nint _thunderTask;
        private List<DownloadInfo> _downloadInfos;

        /// <summary>
        /// 进度百分比
        /// </summary>
        private double _downloadPercentage;

        /// <summary>
        /// 当前下载状态
        /// </summary>
        private string _downloadStatus;

        /// <summary>
        /// 当前下载文件名
        /// </summary>
        private string _downloadFileName;

        /// <summary>
        /// 下载文件大小
        /// </summary>
        private string _downloadFileSize;

        /// <summary>
        /// 实时下载速度
        /// </summary>
        private string _downloadSpeed;

        /// <summary>
        /// 暂停下载可见性
        /// </summary>
        private Visibility _downloadPauseVisibility = Visibility.Collapsed;

        /// <summary>
        /// 继续下载可见性
        /// </summary>
        private Visibility _downloadResumeVisibility = Visibility.Collapsed;

        /// <summary>
        /// 暂停下载命令
        /// </summary>
        private DelegateCommand _pauseDownload;

        /// <summary>
        /// 继续下载命令
        /// </summary>
        private DelegateCommand _continueDownload;

        /// <summary>
        /// 取消下载命令
        /// </summary>
        private DelegateCommand _cancelDownload;

        /// <summary>
        /// 设置迅雷下载速度限制命令
        /// </summary>
        private DelegateCommand _setThunderSpeedLimit;

        /// <summary>
        /// Created on first use and locked on itself by both navigation and the worker, so the same
        /// list object has to stay in place for those locks to pair up.
        /// </summary>
        private List<DownloadInfo> DownloadInfos => _downloadInfos ??= new List<DownloadInfo>();

        /// <summary>
        /// Write-only wrappers that marshal taskbar updates onto the UI dispatcher synchronously,
        /// because the worker thread and the continuation are the ones setting them.
        /// </summary>
        private static TaskbarItemProgressState ProgressState
        {
            set => Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.TaskbarItemInfo.ProgressState = value);
        }

        /// <summary>
        /// The taskbar value is a 0 to 1 fraction, unlike DownloadPercentage, which uses a 0 to 100
        /// scale.
        /// </summary>
        private static double ProgressValue
        {
            set => Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = value);
        }

        public DownloaderControlViewModel(IRegionManager regionManager, IEventAggregator ea)
        {
            _regionManager = regionManager;
            _ea = ea;
        }

        /// <summary>
        /// False tells Prism not to keep this view in the region once it is deactivated, so a
        /// navigation after the region is emptied gets a fresh view model with an empty queue.
        /// </summary>
        public bool KeepAlive => false;

        /// <summary>
        /// Returning true lets Prism reuse the live instance for every navigation to this view,
        /// which is how a second request reaches OnNavigatedTo and extends the running queue
        /// instead of starting another worker.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Defaults used when the navigation carries no engine or proxy parameter.
            DownloadEngine engine = DownloadEngine.Thunder;
            DownloadProxyInfo proxy = null;

            // Only a List<DownloadInfo> under fileInfo is accepted; any other type leaves the
            // queue untouched.
            if (navigationContext.Parameters["fileInfo"] is List<DownloadInfo> fileInfo)
            {
                // The queue grows under the lock that the worker thread reads it with.
                if (DownloadInfos.Count == 0)
                {
                    // The first batch goes in as given, without checking for duplicate links
                    // within it.
                    lock (DownloadInfos) DownloadInfos.AddRange(fileInfo);
                }
                else
                {
                    var count = 0;
                    foreach (var item in fileInfo)
                    {
                        // Later batches skip links already queued, compared ignoring case, so two
                        // links that differ only in letter case count as one download.
                        if (!DownloadInfos.Exists(p => p.DownloadLink.Equals(item.DownloadLink, StringComparison.OrdinalIgnoreCase)))
                        {
                            lock (DownloadInfos) DownloadInfos.Add(item);
                            count++;
                        }
                    }
                    // An empty batch, or one made only of duplicates, leaves count at 0 and shows
                    // the already-downloading warning instead of the success notice.
                    if (count > 0)
                    {
                        SendPopMessage(AppHelper.GetString("Message"), AppHelper.GetString("SuccessAddDownloadTask"), PopMessageIcon.Info);
                    }
                    else
                    {
                        SendPopMessage(AppHelper.GetString("Message"), AppHelper.GetString("InfoDownloading"), PopMessageIcon.Warning);
                    }
                }
            }
            // Engine and proxy are read on every navigation, but only the call that starts the
            // worker passes them on; values from later navigations have no effect.
            if (navigationContext.Parameters["engine"] is DownloadEngine downloadEngine)
            {
                engine = downloadEngine;
            }
            if (navigationContext.Parameters["proxy"] is DownloadProxyInfo proxyInfo)
            {
                proxy = proxyInfo;
            }

            // The flag is set here and never cleared, so later navigations only
            // extend the queue.
            if (!isDownloading)
            {
                isDownloading = true;
                InvokeDownloadTask(engine, proxy);
            }

        }

        /// <summary>
        /// 发送弹框消息
        /// </summary>
        /// <param name="caption">标题</param>
        /// <param name="message">信息</param>
        /// <param name="messageKind">信息类</param>
        private void SendPopMessage(string caption, string message, PopMessageIcon messageKind)
        {
            // Pop-up messages travel through the event aggregator; the continuation wraps this
            // call in Dispatcher.Invoke when it shows errors.
            _ea.GetEvent<PopMessageSentEvent>().Publish(new PopMessage { Caption = caption, Message = message, MessageKind = messageKind });
        }

        /// <summary>
        /// 发送Office下载结束事件
        /// </summary>
        /// <param name="success"></param>
        private void SendDownloadFinishedEvent(bool success)
        {
            // Publishes the outcome to OfficeDownloadFinishedEvent subscribers; the continuation
            // sends true only for a completed run with no cancellation request.
            _ea.GetEvent<OfficeDownloadFinishedEvent>().Publish(success);
        }

        /// <summary>
        /// 调用下载任务
        /// </summary>
        /// <param name="engine">引擎</param>
        /// <param name="proxy">代理</param>
        private Task InvokeDownloadTask(DownloadEngine engine, DownloadProxyInfo proxy)
        {
            // The returned task is the continuation, not the download itself. Passing the token to
            // Task.Run means a cancellation before the body starts marks the task Canceled and
            // sends the continuation to its cancelled branch.
            return Task.Run(() =>
            {
                // Started as the body begins; its elapsed time is sent only if the body reaches
                // its last statement, so the Thunder cancellation return skips it.
                CustomTimer timer = new(true);
                if (engine == DownloadEngine.Thunder)
                {
                    // When the cancel command fires the token, this callback runs on the
                    // cancelling thread and shuts the engine down, stopping a Thunder transfer
                    // mid-file; the polling loop then sees the request and returns.
                    _cancellationTokenSource.Token.Register(() =>
                    {
                        if (!XLService.Close())
                        {
                            throw new Exception(AppHelper.GetString("ThunderErrorExit"));
                        }
                    });
                    if (proxy != null)
                    {
                        // A blank user name or password is passed as null rather than as an empty
                        // string.
                        var proxyInfo = new DownProxyInfo
                        {
                            Proxy = true,
                            Username = string.IsNullOrEmpty(proxy.Username) ? null : proxy.Username,
                            Password = string.IsNullOrEmpty(proxy.Password) ? null : proxy.Password
                        };
                        // IE sets only the IEProxy flag and leaves PType untouched; FTP and Unknow
                        // fall through to UNKNOWN.
                        switch (proxy.ProxyType)
                        {
                            case DownloadProxyType.IE:
                                proxyInfo.IEProxy = true;
                                break;

                            case DownloadProxyType.HTTP:
                                proxyInfo.PType = DownProxyType.HTTP;
                                break;

                            case DownloadProxyType.SOCK4:
                                proxyInfo.PType = DownProxyType.SOCK4;
                                break;

                            case DownloadProxyType.SOCK5:
                                proxyInfo.PType = DownProxyType.SOCK5;
                                break;

                            default:
                                proxyInfo.PType = DownProxyType.UNKNOWN;
                                break;
                        }

                        if (!string.IsNullOrEmpty(proxy.Server))
                        {
                            // The https prefix only lets Uri split a host:port string: a server
                            // written as name:8080 gives host name and port 8080, while a bare
                            // host gets the https default port 443.
                            Uri uri = new("https://" + proxy.Server);
                            proxyInfo.Host = uri.Host;
                            proxyInfo.Port = uri.Port;
                        }
                        // The proxy is applied before Init, and a rejected proxy faults the run
                        // before the engine starts.
                        if (!XLService.SetProxy(proxyInfo))
                        {
                            throw new Exception(AppHelper.GetString("ErrSetProxy"));
                        }
                    }
                    // An Init failure faults the run with the preparation error; the user agent is
                    // set once for all tasks.
                    if (XLService.Init())
                    {
                        XLService.SetUserAgent("OfficeToolPlus");
                        // Count is re-read on every pass, so links appended by later navigations
                        // during this loop are downloaded in the same run, and the (i+1/Count)
                        // label grows as they arrive.
                        for (var i = 0; i < DownloadInfos.Count; i++)
                        {
                            DownloadInfo item;
                            // Only the indexed read is taken under the lock shared with
                            // OnNavigatedTo.
                            lock (DownloadInfos) item = DownloadInfos[i];

                            // Each queued item gets a new engine task; its handle replaces the
                            // previous one, so pause and resume always target the current file.
                            _thunderTask = XLService.CreateTask(new DownTaskParam
                            {
                                szTaskUrl = item.DownloadLink,
                                szFilename = item.FileName,
                                szSavePath = item.SavePath
                            });
                            // A refused start skips the polling block and reaches the
                            // ThunderStartError throw below; a started task shows the pause button
                            // and normal taskbar state.
                            if (XLService.StartTask(_thunderTask))
                            {
                                DownloadPauseVisibility = Visibility.Visible;
                                DownloadResumeVisibility = Visibility.Collapsed;
                                ProgressState = TaskbarItemProgressState.Normal;
                                DownTaskInfo info = new();
                                // info is reused across polls and refilled by QueryTaskInfo;
                                // succeeded is the only way out of the loop other than
                                // cancellation or an exception.
                                var succeeded = false;

                                while (!succeeded)
                                {
                                    // The 300 ms sleep sets how often progress on screen
                                    // refreshes.
                                    Thread.Sleep(300);

                                    // On cancellation the body returns here without reaching Close
                                    // below, because the token callback has already closed the
                                    // engine; the task still ends normally, and the continuation's
                                    // cancellation check routes it to the cancelled branch.
                                    if (_cancellationTokenSource.IsCancellationRequested) return;

                                    // A failed query is ignored and simply retried on the next
                                    // tick.
                                    if (XLService.QueryTaskInfo(_thunderTask, info))
                                    {
                                        if (info.stat == DownTaskStatus.FAILED)
                                        {
                                            // Each listed failure code becomes an exception with a
                                            // localized message, which faults the worker task and
                                            // lands in the continuation's error branch; a code not
                                            // listed here throws nothing and the loop keeps
                                            // polling.
                                            switch (info.fail_code)
                                            {
                                                case TaskErrorType.THUNDER_ERROR_UNKNOWN:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorUnknown"));
                                                case TaskErrorType.THUNDER_ERROR_CREATEFILE:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorCreate"));
                                                case TaskErrorType.THUNDER_ERROR_DELETEFILE:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorDelete"));
                                                case TaskErrorType.THUNDER_ERROR_FILEVERIFY:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorFileHash"));
                                                case TaskErrorType.THUNDER_ERROR_PIECEVERIFY:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorPieceHash"));
                                                case TaskErrorType.THUNDER_ERROR_READSPACE:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorRead"));
                                                case TaskErrorType.THUNDER_ERROR_RENAME:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorRename"));
                                                case TaskErrorType.THUNDER_ERROR_WRITESPACE:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorWrite"));
                                                case TaskErrorType.THUNDER_ERROR_INVALID:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorDownInvalid"));
                                                case TaskErrorType.THUNDER_ERROR_NOTIP:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorNotIP"));
                                                case TaskErrorType.THUNDER_ERROR_QUERY_FAILED:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorIDInvalid"));
                                                case TaskErrorType.THUNDER_ERROR_PROXY_AUTH_TYPE_UNKOWN:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorProxyAuthTypeUnknown"));
                                                case TaskErrorType.THUNDER_ERROR_PROXY_AUTH_TYPE_FAILED:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorProxyAuthTypeFailed"));
                                                case TaskErrorType.THUNDER_ERROR_TIMEOUT:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorTimeOut"));
                                                case TaskErrorType.THUNDER_ERROR_CRASHED:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorCrashed"));
                                                case TaskErrorType.THUNDER_ERROR_CANCEL:
                                                    throw new Exception(AppHelper.GetString("ThunderErrorCancel"));
                                            }
                                        }
                                        else
                                        {
                                            switch (info.stat)
                                            {
                                                // Success ends the inner loop, and the continue
                                                // below moves on to the next queued item.
                                                case DownTaskStatus.SUCCEED:
                                                    succeeded = true;
                                                    break;
                                                case DownTaskStatus.DOWNLOADING:
                                                    DownloadFileName = $"{item.FileName} ({i + 1}/{DownloadInfos.Count})";
                                                    // The code treats fPercent as a 0 to 1 fraction:
                                                    // 0.42 shows as 42 percent in the status through the
                                                    // P format, 0.42 on the taskbar and 42 in
                                                    // DownloadPercentage.
                                                    DownloadStatus = $"{AppHelper.GetString("DownloadDownloading")}  {info.fPercent:P}";
                                                    ProgressValue = info.fPercent;
                                                    DownloadPercentage = info.fPercent * 100;
                                                    // Sizes and speed are raw byte counts formatted by
                                                    // UnitConverter; DownloadSpeed is set only on this
                                                    // Thunder path.
                                                    DownloadFileSize = UnitConverter.ConvertSize(info.nTotalDownload) + " / " + UnitConverter.ConvertSize(info.nTotalSize);
                                                    DownloadSpeed = UnitConverter.ConvertSize(info.nSpeed) + "/s";
                                                    break;

                                                case DownTaskStatus.WAITTING:
                                                    // A missing resource string is shown as empty rather
                                                    // than null.
                                                    DownloadStatus = AppHelper.GetString("DownloadPending") ?? "";
                                                    break;

                                                case DownTaskStatus.STOPPING:
                                                    DownloadStatus = AppHelper.GetString("DownloadPausing") ?? "";
                                                    break;

                                                // A stopped task, as after the pause command, keeps
                                                // the loop polling until resume restarts it or
                                                // cancellation ends the run.
                                                case DownTaskStatus.STOPPED:
                                                    DownloadStatus = AppHelper.GetString("DownloadPaused") ?? "";
                                                    break;
                                            }
                                        }
                                    }
                                }
                                // Skips the start-failure throw once this item has succeeded.
                                continue;
                            }
                            throw new Exception(AppHelper.GetString("ThunderStartError"));
                        }
                        // Reached only after every queued item succeeded; a failed shutdown faults
                        // an otherwise finished run.
                        if (!XLService.Close())
                        {
                            throw new Exception(AppHelper.GetString("ThunderErrorExit"));
                        }
                    }
                    else
                    {
                        throw new Exception(AppHelper.GetString("ThunderErrorPreparation"));
                    }

                }
                else if (engine == DownloadEngine.OfficeToolPlus)
                {
                    // This path checks cancellation only between files; within a file the token
                    // goes to the HTTP download instead. Breaking here still reaches the timing
                    // hit below, and the continuation reports the run as cancelled.
                    for (int i = 0; i < DownloadInfos.Count; i++)
                    {
                        if (_cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }

                        DownloadInfo item;
                        lock (DownloadInfos) item = DownloadInfos[i];

                        DownloadFileName = $"{item.FileName} ({i + 1}/{DownloadInfos.Count})";
                        // Taskbar progress is switched on for each file; the pause and resume
                        // buttons keep their collapsed default on this path.
                        ProgressState = TaskbarItemProgressState.Normal;

                        try
                        {
                            // Creates the save folder and any missing parents; an existing folder
                            // is left as it is.
                            Directory.CreateDirectory(item.SavePath);

                            // File.Create truncates any file of the same name. Because the using
                            // declaration lives inside the try block, the stream is disposed
                            // before the catch runs, which lets the catch delete the partial file.
                            using var fs = File.Create(Path.Combine(item.SavePath, item.FileName));
                            // Blocking on Wait keeps files strictly sequential on this worker, and
                            // Wait wraps any failure in an AggregateException, the type the catch
                            // below expects.
                            ServerRequest.DownloadFileAsync(new Uri(item.DownloadLink), fs, (current, total) =>
                            {
                                // Multiplying by 1d forces floating division: 512 of 2048 bytes
                                // gives 0.25 for the taskbar, 25 for DownloadPercentage and 25
                                // percent in the status. A total of 0 yields NaN or infinity
                                // instead of an exception.
                                DownloadStatus = $"{AppHelper.GetString("DownloadDownloading")}  {current * 1d / total:P}";
                                ProgressValue = current * 1d / total;
                                DownloadPercentage = current * 100d / total;
                                DownloadFileSize = UnitConverter.ConvertSize(current) + " / " + UnitConverter.ConvertSize(total);
                            }, _cancellationTokenSource.Token).Wait();
                        }
                        catch (AggregateException e)
                        {
                            // The partial file is removed on every caught failure, cancellation
                            // included.
                            File.Delete(Path.Combine(item.SavePath, item.FileName));
                            // Cancellation is recognised by the word canceled in the inner
                            // exception's message. Such failures, and ones with no inner
                            // exception, are swallowed, and the next pass sees the cancelled token
                            // and breaks. Anything else is rethrown as its innermost exception,
                            // faulting the run.
                            if (e.InnerException != null && !e.InnerException.Message.Contains("canceled", StringComparison.OrdinalIgnoreCase))
                            {
                                throw e.GetBaseException();
                            }
                        }
                    }
                }
                // Reports the run time to analytics; reached after a full run, or after a
                // cancellation break on the OfficeToolPlus path.
                AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateTiming("Download", "DownloadTime", timer.GetTimeElcaped(), null).Build());
            }, _cancellationTokenSource.Token).ContinueWith(t =>
            {
                // The continuation runs whatever the outcome, so taskbar progress is cleared after
                // success, failure and cancellation alike; its UI work goes through
                // Dispatcher.Invoke.
                ProgressState = TaskbarItemProgressState.None;

                // Success needs both a completed task and no cancellation request, because both
                // cancellation paths let the body finish normally.
                if (t.Status == TaskStatus.RanToCompletion && !_cancellationTokenSource.IsCancellationRequested)
                {
                    SendDownloadFinishedEvent(true);
                    AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Downloader", "Download", "Successful", 0L).Build());
                }
                else if (t.Status == TaskStatus.Faulted)
                {
                    // A failed accelerator task or start ends the body without closing the engine.
                    if (engine == DownloadEngine.Thunder) XLService.Close();
                    SendDownloadFinishedEvent(false);
                    // Exceptions thrown in the body reach here wrapped in an AggregateException,
                    // and its inner exception carries the localized message built above.
                    Application.Current.Dispatcher.Invoke(() => SendPopMessage(AppHelper.GetString("DownloadErrorTitle"), (t.Exception.InnerException ?? t.Exception).Message, PopMessageIcon.Error));
                    AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Downloader", "Download", "Failed", 0L).Build());
                }
                else
                {
                    // Covers a task marked Canceled and a body that completed after cancellation
                    // was requested.
                    SendDownloadFinishedEvent(false);
                    AnalyticsManager.Current.DefaultTracker.Send(HitBuilder.CreateCustomEvent("Downloader", "Download", "Canceled", 0L).Build());
                }
                // Every outcome ends by emptying the downloader region, which removes this view.
                Application.Current.Dispatcher.Invoke(() => _regionManager.Regions["DownloaderControlRegion"].RemoveAll());
            });
        }

        /// <summary>
        /// 进度百分比
        /// </summary>
        public double DownloadPercentage
        {
            get => _downloadPercentage;
            // SetProperty raises PropertyChanged only when the value changes; this property uses a
            // 0 to 100 scale.
            set => SetProperty(ref _downloadPercentage, value);
        }

        /// <summary>
        /// 下载状态
        /// </summary>
        public string DownloadStatus
        {
            get => _downloadStatus;
            set => SetProperty(ref _downloadStatus, value);
        }

        /// <summary>
        /// 当前下载文件名
        /// </summary>
        public string DownloadFileName
        {
            get => _downloadFileName;
            set => SetProperty(ref _downloadFileName, value);
        }

        /// <summary>
        /// 当前下载文件大小
        /// </summary>
        public string DownloadFileSize
        {
            get => _downloadFileSize;
            set => SetProperty(ref _downloadFileSize, value);
        }

        /// <summary>
        /// 当前下载速度
        /// </summary>
        public string DownloadSpeed
        {
            get => _downloadSpeed;
            set => SetProperty(ref _downloadSpeed, value);
        }

        /// <summary>
        /// 下载暂停按钮可见性
        /// </summary>
        public Visibility DownloadPauseVisibility
        {
            get => _downloadPauseVisibility;
            set => SetProperty(ref _downloadPauseVisibility, value);
        }

        /// <summary>
        /// 下载继续按钮可见性
        /// </summary>
        public Visibility DownloadResumeVisibility
        {
            get => _downloadResumeVisibility;
            set => SetProperty(ref _downloadResumeVisibility, value);
        }

        /// <summary>
        /// 文件下载暂停命令
        /// </summary>
        public DelegateCommand PauseDownloadCommand
        {
            // Commands are created on first read and then cached.
            get => _pauseDownload ?? (_pauseDownload = new DelegateCommand(ExecutePauseDownloadCommand));
        }

        /// <summary>
        /// Stops the current Thunder task and swaps the pause button for resume; on failure the
        /// buttons stay as they are and an error pop-up appears. The polling loop keeps waiting
        /// while the task is stopped.
        /// </summary>
        private void ExecutePauseDownloadCommand()
        {
            // 尝试停止下载
            if (XLService.StopTask(_thunderTask))
            {
                DownloadPauseVisibility = Visibility.Collapsed;
                DownloadResumeVisibility = Visibility.Visible;
                ProgressState = TaskbarItemProgressState.Paused;
            }
            else
            {
                SendPopMessage(AppHelper.GetString("DownloadErrorTitle"), AppHelper.GetString("ThunderErrorStop"), PopMessageIcon.Error);
            }
        }

        /// <summary>
        /// 文件下载继续命令
        /// </summary>
        public DelegateCommand ContinueDownloadCommand
        {
            get => _continueDownload ?? (_continueDownload = new DelegateCommand(ExecuteContinueDownloadCommand));
        }

        /// <summary>
        /// Restarts the current Thunder task handle and restores the pause button and normal
        /// taskbar state; progress reporting resumes once the engine reports downloading again.
        /// </summary>
        private void ExecuteContinueDownloadCommand()
        {
            // 尝试开始下载
            if (XLService.StartTask(_thunderTask))
            {
                DownloadPauseVisibility = Visibility.Visible;
                DownloadResumeVisibility = Visibility.Collapsed;
                ProgressState = TaskbarItemProgressState.Normal;
            }
            else
            {
                SendPopMessage(AppHelper.GetString("DownloadErrorTitle"), AppHelper.GetString("ThunderErrorStart"), PopMessageIcon.Error);
            }
        }

        /// <summary>
        /// 下载取消命令
        /// </summary>
        public DelegateCommand CancelDownloadaCommand
        {
            get => _cancelDownload ?? (_cancelDownload = new DelegateCommand(ExecuteCancelDownloadaCommand));
        }

        private void ExecuteCancelDownloadaCommand()
        {
            // The guard means repeated clicks cancel only once; under the Thunder engine, Cancel
            // runs the registered shutdown callback synchronously on this thread before it
            // returns.
            if (!_cancellationTokenSource.IsCancellationRequested) _cancellationTokenSource.Cancel();
        }

        public DelegateCommand SetThunderSpeedLimitCommand
        {
            get => _setThunderSpeedLimit ?? (_setThunderSpeedLimit = new DelegateCommand(ExecuteSetThunderSpeedLimitCommand));
        }

        /// <summary>
        /// Opens the input pop-up in InputPanelRegion, and its callback parses the typed KBps
        /// value: input 500 passes 500, while 0 or non-numeric text such as abc passes -1, and
        /// negative numbers go through unchanged.
        /// </summary>
        private void ExecuteSetThunderSpeedLimitCommand()
        {
            NavigationParameters navigationParameters = new();
            navigationParameters.Add("inputData", new InputData
            {
                Message = AppHelper.GetString("DownloadSpeedLimit") + " KBps",
                Action = arg =>
                {
                    if (int.TryParse(arg, out var result))
                    {
                        XLService.SetSpeedLimit(result == 0 ? -1 : result);
                    }
                    else
                    {
                        XLService.SetSpeedLimit(-1);
                    }
                }
            });
            _regionManager.RequestNavigate("InputPanelRegion", "PopInputPanel", navigationParameters);
        }
    }
}

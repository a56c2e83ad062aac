// A small working replacement for the download engine's wrapper, written from this project's callers
// (DownloaderControlViewModel): each task's URL (http(s) or file) is copied into its save path with HttpClient in
// the background; tasks pause and resume (by range), share a speed limit and report the engine's failure codes.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Thunder.Core.Type;

namespace Thunder.Core
{
    public interface IXLService
    {
        bool Init();
        bool Close();
        bool SetProxy(DownProxyInfo info);
        void SetUserAgent(string userAgent);
        /// <summary>KB/s; -1 (or any value below 1) means no limit.</summary>
        void SetSpeedLimit(int limit);
        nint CreateTask(DownTaskParam param);
        bool StartTask(nint task);
        bool StopTask(nint task);
        bool QueryTaskInfo(nint task, DownTaskInfo info);
    }

    public class XLService : IXLService
    {
        private sealed class XLTask
        {
            public DownTaskParam Param;
            public DownTaskStatus Status = DownTaskStatus.WAITTING;
            public TaskErrorType FailCode;
            public long Downloaded, Size, Speed;
            public CancellationTokenSource Cts;
            public Task Worker = Task.CompletedTask;
        }

        private readonly ConcurrentDictionary<nint, XLTask> _tasks = new();
        private HttpClient _client;
        private bool _useProxy = true;
        private IWebProxy _proxy;
        private ICredentials _proxyCredentials;
        private int _speedLimit = -1;
        private int _lastTask;

        /// <summary>
        /// Takes effect at Init. The IE proxy is the system proxy; SOCKS4/5 and HTTP go through a proxy URI.
        /// </summary>
        public bool SetProxy(DownProxyInfo info)
        {
            var credentials = info.Username == null ? null : new NetworkCredential(info.Username, info.Password);
            _useProxy = info.Proxy;
            _proxy = null;
            _proxyCredentials = credentials;
            if (!info.Proxy || info.IEProxy) return true;
            var scheme = info.PType switch
            {
                DownProxyType.HTTP => "http",
                DownProxyType.SOCK4 => "socks4",
                DownProxyType.SOCK5 => "socks5",
                _ => null
            };
            if (scheme == null || string.IsNullOrEmpty(info.Host)) return false;
            _proxy = new WebProxy($"{scheme}://{info.Host}:{info.Port}") { Credentials = credentials };
            return true;
        }

        public bool Init()
        {
            _client ??= new HttpClient(new SocketsHttpHandler { UseProxy = _useProxy, Proxy = _proxy, DefaultProxyCredentials = _proxyCredentials });
            return true;
        }

        public void SetUserAgent(string userAgent) => _client.DefaultRequestHeaders.UserAgent.TryParseAdd(userAgent);

        public void SetSpeedLimit(int limit) => _speedLimit = limit;

        public nint CreateTask(DownTaskParam param)
        {
            nint task = Interlocked.Increment(ref _lastTask);
            _tasks[task] = new XLTask { Param = param };
            return task;
        }

        /// <summary>
        /// Starts or resumes: a new run waits for a stopping one to end and goes on from the bytes already written.
        /// </summary>
        public bool StartTask(nint task)
        {
            if (_client == null || !_tasks.TryGetValue(task, out var t)) return false;
            lock (t)
            {
                if (t.Status is DownTaskStatus.DOWNLOADING or DownTaskStatus.SUCCEED) return true;
                var cts = t.Cts = new CancellationTokenSource();
                t.Status = DownTaskStatus.DOWNLOADING;
                t.Worker = t.Worker.ContinueWith(_ => Run(t, cts.Token), TaskScheduler.Default).Unwrap();
            }
            return true;
        }

        public bool StopTask(nint task)
        {
            if (!_tasks.TryGetValue(task, out var t)) return false;
            lock (t)
            {
                if (t.Status != DownTaskStatus.DOWNLOADING) return true;
                t.Status = DownTaskStatus.STOPPING;
                t.Cts.Cancel();
            }
            return true;
        }

        public bool QueryTaskInfo(nint task, DownTaskInfo info)
        {
            if (!_tasks.TryGetValue(task, out var t)) return false;
            info.stat = t.Status;
            info.fail_code = t.FailCode;
            info.nTotalDownload = t.Downloaded;
            info.nTotalSize = t.Size;
            info.nSpeed = t.Speed;
            info.fPercent = t.Size > 0 ? (double)t.Downloaded / t.Size : 0;
            return true;
        }

        public bool Close()
        {
            foreach (var task in _tasks.Keys) StopTask(task);
            _tasks.Clear();
            _client?.Dispose();
            _client = null;
            return true;
        }

        private async Task Run(XLTask t, CancellationToken token)
        {
            if (t.Status == DownTaskStatus.SUCCEED) return;
            var status = DownTaskStatus.SUCCEED;
            var ioError = TaskErrorType.THUNDER_ERROR_INVALID;
            var code = TaskErrorType.THUNDER_ERROR_UNKNOWN;
            Stream source = null;
            try
            {
                var uri = new Uri(t.Param.szTaskUrl);
                var offset = t.Downloaded;
                if (uri.IsFile)
                {
                    source = File.OpenRead(uri.LocalPath);
                    t.Size = source.Length;
                    source.Position = offset;
                }
                else
                {
                    using var request = new HttpRequestMessage(HttpMethod.Get, uri);
                    if (offset > 0) request.Headers.Range = new RangeHeaderValue(offset, null);
                    var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                    response.EnsureSuccessStatusCode();
                    if (response.StatusCode != HttpStatusCode.PartialContent) offset = 0;
                    t.Size = response.Content.Headers.ContentLength is long length ? offset + length : 0;
                    source = await response.Content.ReadAsStreamAsync(token);
                }
                ioError = TaskErrorType.THUNDER_ERROR_CREATEFILE;
                Directory.CreateDirectory(t.Param.szSavePath);
                using var target = new FileStream(Path.Combine(t.Param.szSavePath, t.Param.szFilename), FileMode.OpenOrCreate, FileAccess.Write);
                target.SetLength(offset);
                target.Position = offset;
                t.Downloaded = offset;
                ioError = TaskErrorType.THUNDER_ERROR_WRITESPACE;
                var buffer = new byte[64 * 1024];
                var clock = Stopwatch.StartNew();
                long window = 0;
                while (true)
                {
                    long limit = _speedLimit > 0 ? _speedLimit * 1024L : 0;
                    var read = await source.ReadAsync(buffer.AsMemory(0, limit > 0 ? (int)Math.Min(buffer.Length, limit) : buffer.Length), token);
                    if (read == 0) break;
                    await target.WriteAsync(buffer.AsMemory(0, read), token);
                    t.Downloaded += read;
                    window += read;
                    if (limit > 0 && window * 1000 / limit > clock.ElapsedMilliseconds)
                        await Task.Delay((int)(window * 1000 / limit - clock.ElapsedMilliseconds), token);
                    if (clock.ElapsedMilliseconds >= 1000)
                    {
                        t.Speed = window * 1000 / clock.ElapsedMilliseconds;
                        window = 0;
                        clock.Restart();
                    }
                }
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                status = DownTaskStatus.STOPPED;
            }
            catch (Exception e)
            {
                status = DownTaskStatus.FAILED;
                code = e switch
                {
                    HttpRequestException { StatusCode: HttpStatusCode.ProxyAuthenticationRequired } => TaskErrorType.THUNDER_ERROR_PROXY_AUTH_TYPE_FAILED,
                    HttpRequestException { StatusCode: not null } or UriFormatException or NotSupportedException or ArgumentException => TaskErrorType.THUNDER_ERROR_INVALID,
                    HttpRequestException or HttpIOException => TaskErrorType.THUNDER_ERROR_NOTIP,
                    TaskCanceledException => TaskErrorType.THUNDER_ERROR_TIMEOUT,
                    IOException or UnauthorizedAccessException => ioError,
                    _ => TaskErrorType.THUNDER_ERROR_UNKNOWN
                };
            }
            finally
            {
                source?.Dispose();
                t.Speed = 0;
            }
            // A run that was stopped and already replaced by a new one leaves the state to that one.
            lock (t)
            {
                if (status == DownTaskStatus.SUCCEED || t.Cts.Token == token)
                {
                    t.Status = status;
                    t.FailCode = code;
                }
            }
        }
    }
}

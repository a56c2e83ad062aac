/*
 * Fetches remote content in two ways. GetStringFromWeb downloads text on its own thread while the
 * caller waits on a reset event, up to a timeout. DownloadFileAsync copies either a local file URI
 * or an HTTP response body into a stream the caller supplies, optionally reporting progress.
 * Download errors in the string path are logged through the shared static logger instead of
 * thrown, while the stream path lets them propagate.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using OfficeToolPlus.Services;
using OfficeToolPlus.Services.Interfaces;
using LogLevel = OfficeToolPlus.Libraries.StringLogger.Logger.LogLevel;

namespace OfficeToolPlus.Libraries.Server
{
    public class ServerRequest
    {
        private static readonly ILogger stringLogger = new Logger();

        /// <summary>
        /// Returns whether the wait ended before millisecondsTimeout; outputString is whatever the
        /// worker had stored by then, still empty if it had not finished.
        /// </summary>
        public static bool GetStringFromWeb(string link, out string outputString, int millisecondsTimeout = 10000)
        {
            var resetEvent = new ManualResetEvent(false);
            var client = new WebClient { Encoding = System.Text.Encoding.UTF8 };
            var outString = string.Empty;

            var thread = new Thread(h =>
            {
                try
                {
                    outString = client.DownloadString(link);
                    // The caller closes the handle once its wait ends, and Set on a closed handle
                    // throws ObjectDisposedException, hence the check.
                    if (!resetEvent.SafeWaitHandle.IsClosed)
                        resetEvent.Set();
                }
                catch (Exception ex)
                {
                    // Logs the inner exception's message when there is one, otherwise the
                    // exception's own.
                    stringLogger.LogMessage(LogLevel.Error, "ServerRequest", (ex.InnerException ?? ex).Message);
                    if (!resetEvent.SafeWaitHandle.IsClosed)
                        resetEvent.Set();
                }
                finally
                {
                    // The worker owns the client and disposes it on every path, even after the
                    // caller has stopped waiting.
                    client.Dispose();
                }
            });
            thread.Start();

            // Example: with the default 10000 ms, a download taking 12 s makes WaitOne return
            // false and outputString empty while the thread keeps running.
            var isSuccess = resetEvent.WaitOne(millisecondsTimeout);
            resetEvent.Close();

            outputString = outString;
            return isSuccess;
        }

        /// <summary>
        /// Writes into toStream without disposing it; progressCallback receives bytes written so
        /// far and the total length.
        /// </summary>
        public static async Task DownloadFileAsync(
            Uri uri,
            Stream toStream,
            Action<long, long>? progressCallback = null,
            CancellationToken cancellationToken = default
        )
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));

            if (toStream == null)
                throw new ArgumentNullException(nameof(toStream));

            // File URIs are read straight from disk through LocalPath, with no HTTP request.
            if (uri.IsFile)
            {
                // This stream is opened before the try, so a missing file throws directly rather
                // than through the rethrow below.
                await using var fromStream = File.OpenRead(uri.LocalPath);

                Exception? exception = null;
                try
                {
                    if (progressCallback != null)
                    {
                        var totalLength = fromStream.Length;
                        var buffer = new byte[4096];
                        int length;
                        long progress = 0;
                        // Copies in 4096-byte chunks; a 10000-byte file reports 4096, 8192, then
                        // 10000, each against total 10000.
                        while ((length = await fromStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                        {
                            await toStream.WriteAsync(buffer.AsMemory(0, length), cancellationToken).ConfigureAwait(false);
                            progress += length;
                            progressCallback(progress, totalLength);
                        }
                    }
                    else
                    {
                        await fromStream.CopyToAsync(toStream, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // ExceptionDispatchInfo rethrows the captured exception with its original stack
                // trace intact.
                if (exception != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                return;
            }

            using var httpClient = new HttpClient();
            {
                // ResponseHeadersRead completes once headers arrive, so the body is streamed
                // rather than buffered whole in memory.
                using var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                // An error status throws before its page can be written into toStream as the file.
                response.EnsureSuccessStatusCode();

                if (progressCallback != null)
                {
                    // A missing Content-Length header becomes -1, which is then passed to
                    // progressCallback as the total.
                    var totalLength = response.Content.Headers.ContentLength ?? -1;
                    await using var fromStream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
                    {
                        Exception? exception = null;
                        try
                        {
                            var buffer = new byte[4096];
                            int length;
                            long progress = 0;
                            while ((length = await fromStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
                            {
                                await toStream.WriteAsync(buffer.AsMemory(0, length), cancellationToken).ConfigureAwait(false);
                                progress += length;
                                progressCallback(progress, totalLength);
                            }

                            // With no Content-Length, the whole body has already been written and
                            // reported before this throws.
                            if (totalLength == -1)
                                throw new HttpRequestException("Can't download a require file.");
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }

                        if (exception != null)
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
                    }
                }
                else
                {
                    // Without a callback the body is copied in one call, with no length check.
                    await response.Content.CopyToAsync(toStream, cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}

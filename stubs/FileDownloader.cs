// Replacement for the maker's FileDownloader library: fetches one file over HTTP(S) and
// reports its progress as AsyncTypes.State through the caller's callback.
using AsyncTypes;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FileDownloader
{
    public class FileDownloader
    {
        /// <summary>
        /// Downloads url to dstPath within timeout. Returns true only when the whole file is on
        /// disk; on an error status, a failed connection, the timeout or a cancel it reports
        /// Cancel with the reason, leaves no partial file and returns false.
        /// </summary>
        public async Task<bool> StartDownload(string url, string dstPath, CancellationToken token, TimeSpan timeout,
            Action<State, string, long, long> progress)
        {
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
            using (var client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan })
            {
                cts.CancelAfter(timeout);
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dstPath)));
                    using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            progress(State.Cancel, $"Download of {url} failed: {(int)response.StatusCode} {response.ReasonPhrase}", 0, 0);
                            return false;
                        }

                        long total = response.Content.Headers.ContentLength ?? -1;
                        long done = 0;
                        using (var src = await response.Content.ReadAsStreamAsync())
                        using (var dst = File.Create(dstPath))
                        {
                            var buffer = new byte[81920];
                            int read;
                            while ((read = await src.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                            {
                                await dst.WriteAsync(buffer, 0, read, cts.Token);
                                done += read;
                                progress(State.Download, null, total, done);
                            }
                        }

                        if (total >= 0 && done != total)
                            throw new IOException($"received {done} of {total} bytes");

                        progress(State.Done, $"Downloaded {url} ({done} bytes)", total, done);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    if (File.Exists(dstPath))
                        File.Delete(dstPath);
                    string reason = ex is OperationCanceledException
                        ? (token.IsCancellationRequested ? "cancelled" : $"timed out after {timeout.TotalSeconds} s")
                        : ex.Message;
                    progress(State.Cancel, $"Download of {url} failed: {reason}", 0, 0);
                    return false;
                }
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Unbroken.ValtaLor.Windows.Data.CloudSync
{
    /// <summary>
    /// Keeps the user's data in the cloud: each XML file under &lt;root&gt;/Data changed since the last sync is sent
    /// with PUT to files/&lt;path under Data&gt;, signed with the account's token. Nothing is sent without an address
    /// and a token.
    /// </summary>
    public static class CloudSyncClient
    {
        private static readonly object sync = new object();
        private static readonly object uploading = new object();
        private static CancellationTokenSource queued;
        private static DateTime lastSync = DateTime.MinValue;

        // A queued sync waits this long for further changes, so that a burst of changes gives one upload.
        private static readonly TimeSpan QueueDelay = TimeSpan.FromSeconds(10);

        /// <param name="all">Sends every file, changed or not.</param>
        /// <param name="now">Syncs on the calling thread (once pending saves are written) instead of queueing a sync.</param>
        public static void Sync(string authenticationToken, bool all, bool now)
        {
            if (string.IsNullOrEmpty(ServiceAddresses.CloudSync) || string.IsNullOrEmpty(authenticationToken))
            {
                return;
            }
            if (now)
            {
                ClearEvents();
                Upload(authenticationToken, all);
                return;
            }
            var source = new CancellationTokenSource();
            lock (sync)
            {
                queued?.Cancel();
                queued = source;
            }
            Task.Delay(QueueDelay, source.Token).ContinueWith(t => Upload(authenticationToken, all), source.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default);
        }

        /// <summary>Drops the queued sync that has not started yet.</summary>
        public static void ClearEvents()
        {
            lock (sync)
            {
                queued?.Cancel();
                queued = null;
            }
        }

        private static void Upload(string token, bool all)
        {
            while (DataManager.SavingThreadStillAlive)
            {
                Thread.Sleep(100);
            }
            lock (uploading)
            {
                var folder = Path.Combine(NamingHelper.RootFolder, "Data");
                var started = DateTime.UtcNow;
                try
                {
                    var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories) : Array.Empty<string>();
                    foreach (var file in files.Where(f => all || File.GetLastWriteTimeUtc(f) > lastSync))
                    {
                        var relative = string.Join("/", Path.GetRelativePath(folder, file).Split('\\', '/').Select(Uri.EscapeDataString));
                        using var request = new HttpRequestMessage(HttpMethod.Put, ServiceAddresses.Combine(ServiceAddresses.CloudSync, "files/" + relative))
                        {
                            Content = new ByteArrayContent(File.ReadAllBytes(file)),
                        };
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/xml");
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                        using var response = ServiceAddresses.Http.Send(request);
                        response.EnsureSuccessStatusCode();
                    }
                    lastSync = started;
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    Root.Logging.PublishIgnoredException(ex, "Cloud sync");
                }
            }
        }
    }
}

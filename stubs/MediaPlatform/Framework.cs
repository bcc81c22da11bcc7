// Stand-in for the media platform's framework (Microsoft.Entertainment.Application.Application),
// with its event log and the background work it does for a task, and for its image manager
// (Microsoft.Entertainment.ImageManager). The cloud side is not here: the work takes the time the
// host's part sets, and the image manager finds only the images the host put in the image cache.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Microsoft.Entertainment.Application
{
    public enum ExecMode
    {
        Application,
    }

    public class Application
    {
        private static int running;
        private bool up;

        /// <summary>
        /// The host's part: whether the platform's services can be reached to start the framework.
        /// </summary>
        public static bool CanStart = true;

        /// <summary>
        /// How many framework instances are up in this process.
        /// </summary>
        public static int Running
        {
            get { return running; }
        }

        public void Init(ExecMode mode)
        {
            if (!CanStart)
                throw new InvalidOperationException("The framework cannot start.");
            if (!this.up)
            {
                this.up = true;
                Interlocked.Increment(ref running);
            }
        }

        /// <summary>
        /// The host's part: how long the cloud side takes over a task's background work.
        /// </summary>
        public static TimeSpan BackgroundWorkDuration = TimeSpan.Zero;

        /// <summary>
        /// The framework's event log, in order.
        /// </summary>
        public static readonly List<string> EventLog = new List<string>();

        public void LogEvent(string name)
        {
            lock (EventLog)
            {
                EventLog.Add(name);
            }
        }

        /// <summary>
        /// The framework's background work for a task; it ends when done or when cancelled.
        /// </summary>
        public async Task RunBackgroundTaskAsync(string taskName, CancellationToken cancel)
        {
            if (!this.up)
                throw new InvalidOperationException("The framework is not running.");
            this.LogEvent(taskName + " started");
            try
            {
                await Task.Delay(BackgroundWorkDuration, cancel);
                this.LogEvent(taskName + " done");
            }
            catch (OperationCanceledException)
            {
                this.LogEvent(taskName + " ended early");
            }
        }

        public Task ShutdownAsync()
        {
            if (this.up)
            {
                this.up = false;
                Interlocked.Decrement(ref running);
            }
            return Task.FromResult(true);
        }
    }
}

namespace Microsoft.Entertainment
{
    public enum ImageSourceFilterFlag { }
    public enum ImageResizeMode { }
    public enum NetworkUsage { }
    public enum ResolutionFallback { }
    public enum ImageCacheType { }

    public class ImageManager
    {
        /// <summary>
        /// The host's part: the media whose images are in the app's image cache.
        /// </summary>
        public static readonly HashSet<Guid> CachedImages = new HashSet<Guid>();

        /// <summary>
        /// Gives the URI of the media's image at the size asked for, in the app's image cache.
        /// </summary>
        public IAsyncOperation<string> RetrieveImageForMediaAsync(Guid mediaId, int width, int height, ImageSourceFilterFlag filter,
            ImageResizeMode resizeMode, NetworkUsage networkUsage, ResolutionFallback fallback, ImageCacheType cacheType, string tag)
        {
            return new TaskOperation<string>(Task.Run(() =>
            {
                if (Microsoft.Entertainment.Application.Application.Running == 0)
                    throw new InvalidOperationException("The framework is not running.");
                lock (CachedImages)
                {
                    if (!CachedImages.Contains(mediaId))
                        throw new KeyNotFoundException("No image for " + mediaId + " in the image cache.");
                }
                return string.Format("ms-appdata:///local/ImageCache/{0}-{1}x{2}.jpg", mediaId, width, height);
            }));
        }
    }
}

// Stand-in for the media platform's framework (Microsoft.Entertainment.Application.Application)
// and its image manager (Microsoft.Entertainment.ImageManager). The cloud side is not here: the
// image manager finds only the images that the host's part put in the app's image cache.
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

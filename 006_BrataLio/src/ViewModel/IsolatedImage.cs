/*
 * Swaps an image source from a placeholder to a cached copy in isolated storage once the image at
 * a URL is available. LoadUrl records the URL and either downloads at once or marks a load as
 * pending until LoadIsoImages is called. Download looks for a file named after the SHA-1 of the
 * URL; if the file is missing, it fetches the image with WebClient, writes it, and only then
 * points Source at it. The url field is shared with the download callback, so a response for a URL
 * that has since been replaced is dropped.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// An image that shows its placeholder until the image at its URL is downloaded into isolated
    /// storage. A lazy load waits for LoadIsoImages.
    /// </summary>
    public class IsolatedImage : ViewModelBase
    {
        /// <summary>
        /// The URL last accepted by LoadUrl, already made absolute when addDomain applied. The
        /// download callback compares against it to discard results for an older URL.
        /// </summary>
        private string url;
        private string source;
        /// <summary>
        /// True between a lazy LoadUrl and the next LoadIsoImages. LoadIsoImages clears it before
        /// downloading, so a second call does nothing.
        /// </summary>
        private bool loadPending;

        public IsolatedImage(string url, string placeHolder, ImageSize size, bool lazyLoad)
        {
            // The backing field is set directly, so no change is raised during construction, and
            // the placeholder is in place before LoadUrl may replace it from the cache.
            this.source = placeHolder;
            this.LoadUrl(url, size, addDomain: false, lazyLoad: lazyLoad);
        }

        /// <summary>
        /// The image to show: the placeholder, then the image's isostore address.
        /// </summary>
        public string Source
        {
            get
            {
                return source;
            }
            private set
            {
                // PropertyChanged is raised only on a real change, so setting the same isostore
                // address twice notifies once.
                if (source != value)
                {
                    source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        /// <summary>
        /// addDomain puts the current service's scheme and host before a relative URL.
        /// </summary>
        public void LoadUrl(string url, ImageSize size, bool addDomain, bool lazyLoad)
        {
            if (string.IsNullOrEmpty(url))
                return;
            if (addDomain && !Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                var service = new Uri(MainVMBase.InstanceBase.CurrentService.Request);
                url = new Uri(new Uri(service.GetLeftPart(UriPartial.Authority)), url).ToString();
            }
            // The same URL again, compared after any domain prefix, is ignored. So re-binding does
            // not restart a download or reset a pending lazy load.
            if (url == this.url)
                return;

            this.url = url;
            this.loadPending = lazyLoad;
            if (!lazyLoad)
                this.Download();
        }

        public void LoadIsoImages()
        {
            if (this.loadPending)
            {
                this.loadPending = false;
                this.Download();
            }
        }

        private void Download()
        {
            // Copied to a local so the callback can compare the URL it requested with whatever
            // this.url holds when the response arrives.
            string url = this.url;
            // The cache name depends only on the URL, so all images with one URL share one file.
            // The 20-byte SHA-1 becomes a 40-character hex name.
            string fileName = "Images/" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + ".img";
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A cached file is used at once, and no request is made.
                if (store.FileExists(fileName))
                {
                    this.Source = "isostore:" + fileName;
                    return;
                }
            }

            var webClient = new WebClient();
            webClient.OpenReadCompleted += (s, e) =>
            {
                // A failed download keeps the placeholder.
                if (e.Error != null || url != this.url)
                    return;
                // Reached only for the latest URL. FileMode.Create replaces any existing file of
                // that name.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.CreateDirectory("Images");
                    using (var file = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, store))
                    using (var image = e.Result)
                    {
                        image.CopyTo(file);
                    }
                }
                // Source changes only after the streams are closed, so the isostore address is set
                // once the copy has finished.
                this.Source = "isostore:" + fileName;
            };
            webClient.OpenReadAsync(new Uri(url));
        }
    }
}

/*
 * Turns a tile description into a pinned or updated Windows Phone shell tile, and gives static
 * helpers for pinned secondary tiles. PintoTile starts one download for each image URL that is
 * set. Each finished download is saved as a JPEG in isolated storage, and the matching tile
 * property is pointed at the saved file. The pending-download counter is shared by all these
 * steps, and UpdateShellTile runs once it falls to zero. For a new tile, UpdateShellTile also
 * records the redirect address against the page address in the app's URL mapper. The static
 * helpers look for redirect addresses among secondary tiles, move tiles to mapped page addresses,
 * and read StateInfo values from a tile's mapped address.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Net;
using System.IO;
using System.Linq;
using Microsoft.Phone.Shell;
using System.Reflection;
using BrataLio.ViewModel;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.UI.StartScreen;

namespace BrataLio.BaseViewModel.Helpers
{
	public class PinHelper
	{
		// tile images are downloaded asynchronously, the shell tile is created after all data has been collected....
		private int asyncCallCount;
		public PinHelper()
		{
            asyncCallCount = 0;
		}

        public void PintoTile(ShellTile shellTile, CustomTileData pinTileData, string newUrl, string url, bool supportsWideTile = true)
        {
            if (!string.IsNullOrEmpty(pinTileData.SmallBackgroundImageUrl))
            {
                // The property-name strings here must match CustomTileData property names exactly,
                // because the download handler sets them by reflection.
                this.DownloadAndUpdateTile(shellTile, "SmallBackgroundImage", pinTileData.SmallBackgroundImageUrl, pinTileData, url, newUrl, supportsWideTile);
            }

            if (!string.IsNullOrEmpty(pinTileData.BackgroundImageUrl))
            {
                this.DownloadAndUpdateTile(shellTile, "BackgroundImage", pinTileData.BackgroundImageUrl, pinTileData, url, newUrl, supportsWideTile);
            }

            if (!string.IsNullOrEmpty(pinTileData.BackBackgroundImageUrl))
            {
                this.DownloadAndUpdateTile(shellTile, "BackBackgroundImage", pinTileData.BackBackgroundImageUrl, pinTileData, url, newUrl, supportsWideTile);
            }

            if (!string.IsNullOrEmpty(pinTileData.WideBackgroundImageUrl))
            {
                this.DownloadAndUpdateTile(shellTile, "WideBackgroundImage", pinTileData.WideBackgroundImageUrl, pinTileData, url, newUrl, supportsWideTile);
            }

            if (!string.IsNullOrEmpty(pinTileData.WideBackBackgroundImageUrl))
            {
                this.DownloadAndUpdateTile(shellTile, "WideBackBackgroundImage", pinTileData.WideBackBackgroundImageUrl, pinTileData, url, newUrl, supportsWideTile);
            }

            // When no image URL is set, the count is still zero and the tile is made here.
            // Otherwise the completion handler that brings the count to zero does it.
            if (this.asyncCallCount == 0)
            {
                this.UpdateShellTile(shellTile, pinTileData, newUrl, url, supportsWideTile);
            }
        }

        private void DownloadAndUpdateTile(ShellTile shellTile, string propertyName, string imageurl, CustomTileData pinTileData, string url, string newUrl, bool supportsWideTile = true)
        {
            // The count is raised before the download starts, so PintoTile's zero check sees the
            // download as pending.
            this.asyncCallCount++;

            var webClient = new WebClient();
            webClient.OpenReadCompleted += (s, e) =>
            {
                try
                {
                    //data received as file stream....
                    using (var filestream = e.Result)
                    {
                        // Replaces the remote image URL with the isostore Uri of the saved copy.
                        // If reading or saving throws, the property keeps its old value and the
                        // tile is still made.
                        pinTileData.GetType().GetProperty(propertyName).SetValue(pinTileData, this.GetIsoFilenameFromStream(filestream));
                    }
                }
                catch { }

                // The count drops even on failure; otherwise the tile would never be created or
                // updated.
                this.asyncCallCount--;

                if (this.asyncCallCount == 0)
                {
                    this.UpdateShellTile(shellTile, pinTileData, newUrl, url, supportsWideTile);
                }
            };

            webClient.OpenReadAsync(new Uri(imageurl));
        }

        /// <summary>
        /// Decodes the stream into a bitmap, writes it as a JPEG under a fresh GUID name, and
        /// returns its isostore Uri.
        /// </summary>
        private Uri GetIsoFilenameFromStream(Stream stream)
        {
            var bitmapImage = new BitmapImage()
            {
                CreateOptions = BitmapCreateOptions.None
            };

            bitmapImage.SetSource(stream);
            var writeableBitmap = new WriteableBitmap(bitmapImage);


            // Shared/ShellContent is the isolated-storage folder that shell tiles read local
            // images from. The GUID name gives each saved image its own file.
            var imagePath = string.Format("{0}{1}.jpg", "Shared/ShellContent/", Guid.NewGuid());
            using (var IsoStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!IsoStore.DirectoryExists("Shared/ShellContent/"))
                    IsoStore.CreateDirectory("Shared/ShellContent/");

                using (var FS = new IsolatedStorageFileStream(imagePath, FileMode.OpenOrCreate, FileAccess.Write, IsoStore))
                {
                    // Every image is saved at its source size and quality 100, so wide images stay
                    // wide.
                    writeableBitmap.SaveJpeg(FS, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 100);
                }
            }

            return new Uri("isostore:" + imagePath);
        }


        public void UpdateShellTile(ShellTile shellTile, CustomTileData pinTileData, string newUrl, string url, bool supportsWideTile = true)
        {
            var urlMapper = MainVMBase.InstanceBase.UrlMapper;
            // A null tile means nothing is pinned at newUrl yet. The mapping newUrl → url is added
            // and assigned back before the tile is created with newUrl as its navigation address.
            if (shellTile == null)
            {
                urlMapper.Add(newUrl, url);
                MainVMBase.InstanceBase.UrlMapper = urlMapper;
                ShellTile.Create(new Uri(newUrl, UriKind.Relative), pinTileData, supportsWideTile);
            }
            else
            {
                shellTile.Update(pinTileData);
            }
        }

        /// <summary>
        /// Tells whether a pinned secondary tile still opens a redirect address, the form that
        /// pinning makes.
        /// </summary>
        public static bool TilesNeedUpdate()
        {
            // Blocks until the secondary-tile list is available, because this method returns a
            // plain bool.
            var tiles = SecondaryTile.FindAllAsync().AsTask().GetAwaiter().GetResult();
            // "%3f" is the percent-encoded "?" of the redirect addresses that pinning builds.
            return tiles.Any(tile => tile.NavigationUrl().Contains("/redirect%3fguid="));
        }

        /// <summary>
        /// Points each secondary tile whose address the mapping holds at the mapped page address,
        /// keeping the leading character of its arguments.
        /// </summary>
        public static async Task MigrateTiles(IDictionary<string, string> mapping)
        {
            foreach (var tile in await SecondaryTile.FindAllAsync())
            {
                string pageUrl;
                if (mapping.TryGetValue(tile.NavigationUrl(), out pageUrl))
                {
                    // For example, arguments "a/redirect%3fguid=x" with mapped page
                    // "/Page.xaml?id=3" become "a/Page.xaml?id=3".
                    tile.Arguments = tile.Arguments.Substring(0, 1) + pageUrl;
                    await tile.UpdateAsync();
                }
            }
        }

		#region Query

		public static string StateInfoValueFromTile(ShellTile tile, string key)
		{
			string result = null;
			if (tile != null && key != null)
			{
				// For key "city" and address "...&StateInfo=abc|city~Paris", group 1 is "abc|city"
				// and group 2 is "Paris". The value stops at the next "=" or "|".
				string pattern = string.Format("StateInfo=([^=]+\\|{0}|{0})~([^=\\|]+)", key);
				// With no mapping for the tile, FirstOrDefault gives a default pair whose Value is
				// null, which is read as an empty address that holds no value.
				string url = MainVMBase.InstanceBase.UrlMapper.Where(s => s.Key == tile.NavigationUri.OriginalString)
															  .FirstOrDefault().Value ?? string.Empty;
				var match = Regex.Match(url, pattern);
				if (match.Success)
				{
					result = match.Groups[2].Value;
				}
			}

			// Null when the tile or key is null or the pattern finds no match.
			return result;
		}
		#endregion
	}
}

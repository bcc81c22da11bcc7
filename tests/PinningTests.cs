/*
 * Checks pinning a shown result to a Start tile and unpinning it again. Pinning saves the tile
 * images as JPEG under Shared/ShellContent and creates a tile whose redirect URI is mapped to the
 * visited page in UrlMapper. That mapping is also persisted in the application settings. Unpinning
 * deletes the tile and moves the mapping to VolatileUrlMapper. The IsPinnedToTile getter forgets a
 * mapping once its tile is deleted elsewhere. Start resets tiles and settings first, so each test
 * begins with only the first tile.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using BrataLio.BaseViewModel.Helpers;
using BrataLio.ViewModel;
using Microsoft.Phone.Shell;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace Tests
{
    public class PinningTests
    {
        static MainVMBase Start()
        {
            // The first active tile is left alone; all the others come from earlier tests and are
            // deleted.
            foreach (var tile in ShellTile.ActiveTiles.Skip(1))
                tile.Delete();
            IsolatedStorageSettings.ApplicationSettings.Clear();
            return TestApp.Start();
        }

        static TestResult Shown(CustomTileData tileData)
        {
            // A fresh id for each result keeps results and services from different tests apart.
            string id = Guid.NewGuid().ToString("N");
            var result = new TestResult { Id = id, ServiceId = id, DisplayName = "News", Tile = tileData };
            MainVMBase.InstanceBase.ServiceFactory.AddService(result.CreateServiceRequest());
            // Invoking the service shows the result, which records the visited page that the
            // tile's mapping must lead to.
            result.InvokeService.Execute(null);
            return result;
        }

        static byte[] Png(int width, int height)
        {
            using (var image = new Image<Rgba32>(width, height))
            using (var png = new MemoryStream())
            {
                image.SaveAsPng(png);
                return png.ToArray();
            }
        }

        static string Settings()
        {
            // Reads the raw settings file so the test can see whether the mapping was written to
            // storage.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile("__ApplicationSettings", FileMode.Open)))
                return reader.ReadToEnd();
        }

        static ShellTile WaitForTile()
        {
            // Pinning finishes asynchronously, so this polls up to 200 times at 50 ms, about 10
            // seconds, for a second tile.
            for (int i = 0; i < 200 && ShellTile.ActiveTiles.Count() < 2; i++)
                Thread.Sleep(50);
            return ShellTile.ActiveTiles.Skip(1).Single();
        }

        [Fact]
        public void PinningSavesTheImagesCreatesTheTileKeepsTheMappingAndUnpinningUndoesIt()
        {
            var main = Start();
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, Png(300, 200));
            using (var server = new LocalServer())
            {
                server.Pages["/wide.png"] = Png(620, 300);
                // The normal image comes from a local file and the wide one from a local HTTP
                // server, so both kinds of source are covered.
                var result = Shown(new CustomTileData { Title = "News", BackgroundImageUrl = new Uri(file).AbsoluteUri, WideBackgroundImageUrl = server.Address + "wide.png" });
                UiThread.Run(() => { result.IsPinnedToTile = true; });
                var tile = WaitForTile();

                string newUrl = tile.NavigationUri.OriginalString;
                // The "?" of the redirect URI appears URL-encoded as %3f.
                Assert.StartsWith("/redirect%3fguid=", newUrl);
                Assert.Equal(((TestApp)main.AppInstance).Visited.Single().OriginalString, main.UrlMapper[newUrl]);
                var data = (FlipTileData)tile.Data;
                Assert.Equal("News", data.Title);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    foreach (var image in new[] { data.BackgroundImage, data.WideBackgroundImage })
                    {
                        // Each image keeps its size, 300 by 200 and 620 by 300, but is saved as
                        // JPEG whatever its source format.
                        var size = image == data.BackgroundImage ? new[] { 300, 200 } : new[] { 620, 300 };
                        Assert.StartsWith("isostore:Shared/ShellContent/", image.OriginalString);
                        using (var saved = store.OpenFile(image.OriginalString.Substring("isostore:".Length), FileMode.Open))
                        {
                            var info = Image.Identify(saved, out var format);
                            Assert.Equal(new object[] { size[0], size[1], "JPEG" }, new object[] { info.Width, info.Height, format.Name });
                        }
                    }
                }
                Assert.True(result.IsPinnedToTile);
                Assert.Contains(newUrl, Settings());
                Assert.Equal("News", PinHelper.StateInfoValueFromTile(tile, "Title"));
                // A key the tile's state does not hold gives null.
                Assert.Null(PinHelper.StateInfoValueFromTile(tile, "Missing"));

                result.IsPinnedToTile = false;
                Assert.Single(ShellTile.ActiveTiles);
                Assert.False(main.UrlMapper.ContainsKey(newUrl));
                Assert.DoesNotContain(newUrl, Settings());
                // After unpinning, the mapping leaves UrlMapper and the settings but stays in the
                // volatile mapper.
                Assert.Equal(newUrl, main.VolatileUrlMapper.Keys.Single());
                // The deleted tile no longer yields its state values.
                Assert.Null(PinHelper.StateInfoValueFromTile(tile, "Title"));
            }
        }

        [Fact]
        public void TheGetterForgetsAMappingWhoseTileIsGone()
        {
            var main = Start();
            var result = Shown(new CustomTileData { Title = "No images" });
            // A tile with no images can still be pinned.
            result.IsPinnedToTile = true;
            var tile = WaitForTile();
            Assert.True(result.IsPinnedToTile);

            tile.Delete();
            // Deleting the tile elsewhere makes the getter report false and drop the mapping.
            Assert.False(result.IsPinnedToTile);
            Assert.Empty(main.UrlMapper);
            Assert.False(new TestResult().IsPinnedToTile);
            // A result without an id is never pinned, and setting the flag on it creates no tile.
            new TestResult().IsPinnedToTile = true;
            Assert.Single(ShellTile.ActiveTiles);
        }
    }
}

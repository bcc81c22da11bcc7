/*
 * Runs two versions of a live tile update task, loaded from two assemblies under one entry point.
 * Each test first sets up the media queue's play state and current item, then reads back the
 * application tile's XML. RunV1 runs the task on a bare BackgroundTaskInstance, and RunV2 runs it
 * through Broker.RunToCompletion. The tests check the image and text each tile binding gets while
 * music plays, which play states clear the tile and which leave it, and that start-up failures go
 * to Console.Error without touching the tile. Connections is checked against zero and Running
 * against its value before the run, to show the task releases the queue and the framework.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Entertainment;
using Microsoft.Entertainment.Playback;
using Windows.ApplicationModel.Background;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Xunit;

namespace Tests
{
    public class TileTaskTests
    {
        /// <summary>
        /// Both versions share this type name; they differ only in the assembly name passed to
        /// Broker.Load.
        /// </summary>
        const string EntryPoint = "XboxMusic.TileUpdateTask.LiveTileUpdateTask";

        /// <summary>
        /// Replaces the queue with one item at index 0 and marks it available, so each test starts
        /// from a known queue whatever earlier tests left. A null item becomes an empty MediaItem.
        /// </summary>
        static void Queue(PlayState state, MediaItem item = null)
        {
            MediaQueue.IsAvailable = true;
            MediaQueue.CurrentPlayState = state;
            MediaQueue.Items.Clear();
            MediaQueue.Items.Add(item ?? new MediaItem());
            MediaQueue.CurrentItemIndex = 0;
        }

        /// <summary>
        /// Pushes the given XML as the current tile so a test can tell whether the task later
        /// clears it or keeps it.
        /// </summary>
        static void ShowTile(string xml)
        {
            var tile = new XmlDocument();
            tile.LoadXml(xml);
            TileUpdateManager.CreateTileUpdaterForApplication().Update(new TileNotification(tile));
        }

        static XElement[] Bindings()
        {
            // Finds binding elements at any depth of the current tile.
            return XDocument.Parse(TileUpdater.ApplicationTile).Descendants("binding").ToArray();
        }

        static string[] Images()
        {
            return Bindings().Select(b => (string)b.Element("image").Attribute("src")).ToArray();
        }

        static string[] Texts()
        {
            // Distinct collapses text repeated across bindings, so an artist shown on every
            // binding appears once.
            return Bindings().SelectMany(b => b.Elements("text")).Select(t => t.Value).Distinct().ToArray();
        }

        /// <summary>
        /// Swaps Console.Error for a StringWriter while run executes and returns what was written.
        /// The finally restores the writer even if run throws.
        /// </summary>
        static string Reported(Action run)
        {
            var error = Console.Error;
            var report = new StringWriter();
            Console.SetError(report);
            try { run(); }
            finally { Console.SetError(error); }
            return report.ToString();
        }

        static void RunV1()
        {
            // There is no RunToCompletion or Completed call here; the tests read the tile right
            // after Run returns.
            Broker.Load("002_XboxMusicTileUpdateTask", EntryPoint).Run(new BackgroundTaskInstance("tile"));
        }

        static void RunV2()
        {
            Broker.RunToCompletion(Broker.Load("004_XboxMusicTileUpdateTask", EntryPoint));
        }

        [Fact]
        public void V1PlayingSetsTheArtAndArtistOnEveryBinding()
        {
            // GetTempFileName creates an empty file, so ArtPath names a file that exists while
            // ArtUrl names one that doesn't; the existing path is used on all three bindings.
            string art = Path.GetTempFileName();
            Queue(PlayState.Playing, new MediaItem { ArtPath = art, ArtUrl = "missing.jpg", ArtistName = "Ann Lake", MediaId = Guid.NewGuid() });
            RunV1();

            Assert.Equal(new[] { art, art, art }, Images());
            Assert.Equal(new[] { "Ann Lake" }, Texts());
            // Zero connections after the run shows the task disconnected from the queue.
            Assert.Equal(0, MediaQueue.Connections);
        }

        [Fact]
        public void V1TakesTheArtUrlFileThenTheCatalogImageAndKeepsTheTextsWithoutAnArtist()
        {
            string art = Path.GetTempFileName();
            // The reverse case: ArtPath is missing and ArtUrl exists, so the ArtUrl file is used.
            // With no artist name the tile keeps the texts "Reserved" and "Music".
            Queue(PlayState.Playing, new MediaItem { ArtPath = "missing.jpg", ArtUrl = art });
            RunV1();
            Assert.Equal(art, Images().Distinct().Single());
            Assert.Equal(new[] { "Reserved", "Music" }, Texts());

            var id = Guid.NewGuid();
            Queue(PlayState.Playing, new MediaItem { MediaId = id });
            RunV1();
            // With neither file present, the image is a catalog address built from MediaId and the
            // current UI culture's name.
            Assert.Equal(string.Format("http://musicimage.xboxlive.com/catalog/music.{0}/image?locale={1}&w=240&h=240&mode=scale", id, CultureInfo.CurrentUICulture.Name),
                Images().Distinct().Single());
        }

        [Fact]
        public void V1EmptiesTheTileWhenPlaybackEndsAndLeavesItWhenPaused()
        {
            // These four states empty the tile to "<tile />", while Paused and Transition below
            // leave the visual in place.
            foreach (var state in new[] { PlayState.Stopped, PlayState.Empty, PlayState.ShuttingDown, PlayState.Initializing })
            {
                ShowTile("<tile><visual /></tile>");
                Queue(state);
                RunV1();
                Assert.Equal("<tile />", TileUpdater.ApplicationTile);
            }
            foreach (var state in new[] { PlayState.Paused, PlayState.Transition })
            {
                ShowTile("<tile><visual /></tile>");
                Queue(state);
                RunV1();
                Assert.Equal("<tile><visual /></tile>", TileUpdater.ApplicationTile);
            }
        }

        [Fact]
        public void V1DoesNothingButReportWhenTheQueueCannotConnect()
        {
            ShowTile("<tile><visual /></tile>");
            Queue(PlayState.Stopped);
            // The queue is marked unavailable after Queue, because Queue always sets it available.
            MediaQueue.IsAvailable = false;
            string report = Reported(RunV1);
            Assert.Contains("not available", report);
            Assert.Equal("<tile><visual /></tile>", TileUpdater.ApplicationTile);
            Assert.Equal(0, MediaQueue.Connections);
        }

        [Fact]
        public void V2PlayingSetsTheArtistImagesAndName()
        {
            var artist = Guid.NewGuid();
            // Adding the artist id to CachedImages makes V2 point the bindings at ImageCache files
            // named by the id: two at 150x150 and the third at 310x150.
            ImageManager.CachedImages.Add(artist);
            Queue(PlayState.Playing, new MediaItem { ArtistId = artist, ArtistName = "The Tides" });
            int running = Microsoft.Entertainment.Application.Application.Running;
            RunV2();

            string square = string.Format("ms-appdata:///local/ImageCache/{0}-150x150.jpg", artist);
            Assert.Equal(new[] { square, square, string.Format("ms-appdata:///local/ImageCache/{0}-310x150.jpg", artist) }, Images());
            Assert.Equal(new[] { "The Tides" }, Texts());
            Assert.Equal(0, MediaQueue.Connections);
            Assert.Equal(running, Microsoft.Entertainment.Application.Application.Running);
        }

        [Fact]
        public void V2KeepsTheGreyImagesWithoutAnArtistAndClearsTheTileOnAFailure()
        {
            // Without an ArtistId every binding keeps the grey preview image.
            Queue(PlayState.Playing, new MediaItem { ArtistName = "Nobody" });
            RunV2();
            Assert.Equal("ms-appx:///Images/GreyPreviewImage.png", Images().Distinct().Single());

            Queue(PlayState.Playing, new MediaItem { ArtistId = Guid.NewGuid(), ArtistName = "Uncached" });
            // An artist id that isn't cached counts as a failure and clears the tile to null.
            RunV2();
            Assert.Null(TileUpdater.ApplicationTile);
        }

        [Fact]
        public void V2ClearsTheTileWhenPlaybackEndsAndLeavesItWhenPaused()
        {
            // V2 uses a different set of ending states than V1, and clears the tile to null
            // instead of "<tile />".
            foreach (var state in new[] { PlayState.Closed, PlayState.Stopped, PlayState.Initializing, PlayState.Opening })
            {
                ShowTile("<tile><visual /></tile>");
                Queue(state);
                RunV2();
                Assert.Null(TileUpdater.ApplicationTile);
            }
            ShowTile("<tile><visual /></tile>");
            Queue(PlayState.Paused);
            RunV2();
            Assert.Equal("<tile><visual /></tile>", TileUpdater.ApplicationTile);
        }

        [Fact]
        public void V2ReportsAndDoesNothingWhenTheFrameworkOrQueueCannotStart()
        {
            ShowTile("<tile><visual /></tile>");
            Queue(PlayState.Stopped);
            // Reset in the finally so later tests can start the framework again.
            Microsoft.Entertainment.Application.Application.CanStart = false;
            try
            {
                Assert.Contains("cannot start", Reported(RunV2));
            }
            finally
            {
                Microsoft.Entertainment.Application.Application.CanStart = true;
            }

            // CanStart is true again by now, so this run shows the queue failure on its own. The
            // tile stays unchanged through both failures.
            MediaQueue.IsAvailable = false;
            Assert.Contains("not available", Reported(RunV2));
            Assert.Equal("<tile><visual /></tile>", TileUpdater.ApplicationTile);
        }
    }
}

/*
 * Checks the list data sources that EntPlatCollectionDataSourceFactory builds over the static
 * MediaCollection: counts, row order, letter groups, album and artist totals, and availability
 * filters. Other tests check that a collection change reaches a subscriber on the UI thread, that
 * Refresh re-reads rows, that a paged source keeps only a few pages, the argument and thread
 * checks of a query source, and the rules behind header flags. Every test refills the shared
 * collection through Fill, and most run their reads inside UiThread.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Entertainment.Application;
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.ApplicationFramework.Data;
using Microsoft.Entertainment.Platform;
using Microsoft.Entertainment.Queries;
using Xunit;
using XboxMusic.Data;

namespace Tests
{
    public class CollectionListTests
    {
        static MediaTrack Track(string title, string album, string artist, bool local = true)
        {
            // Tracks can play locally by default; pass local: false for a track that is only
            // remote.
            return new MediaTrack { Title = title, AlbumName = album, ArtistName = artist, CanPlayLocally = local };
        }

        static EntPlatCollectionDataSourceFactory Fill(params MediaTrack[] tracks)
        {
            // The collection is static, so it is cleared before each test fills it; the factory is
            // built only after the tracks are in.
            MediaCollection.Clear();
            foreach (var track in tracks)
                MediaCollection.Add(track);
            return new EntPlatCollectionDataSourceFactory(new ThreadingService(), new CharacterGroupings());
        }

        [Fact]
        public void TheListsGiveCountsRowsAndGroupsOfTheCollection()
        {
            var factory = Fill(
                Track("Song 1", "Blue", "Zed"),
                Track("Song 2", "Apple", "Ann"),
                Track("Song 3", "Blue", "Zed", local: false),
                Track("Song 4", "4 Ever", "Ann"));
            var songs = factory.CreateGroupedSongsListDataSource(MediaAvailability.Any);
            var albums = factory.CreateGroupedAlbumsListDataSource(MediaAvailability.Any);
            // Artists are asked for with Local availability, while songs and albums use Any.
            var artists = factory.CreateGroupedArtistsListDataSource(MediaAvailability.Local);

            UiThread.Run(async () =>
            {
                Assert.Equal(4, await songs.GetCountAsync());
                var titles = new List<string>();
                for (int i = 0; i < 4; i++)
                    titles.Add((await songs.GetItemAsync(i)).Title);
                // Songs are sorted by album, and "#" comes before the letters.
                Assert.Equal(new[] { "Song 4", "Song 2", "Song 1", "Song 3" }, titles);
                var first = await songs.GetItemAsync(0);
                Assert.Equal(first.ObjectId, first.ZMediaItemId);
                Assert.Null(first.FilePath);

                var groups = (await songs.GetGroupsAsync()).Groups.ToDictionary(g => g.Title);
                // 27 groups are "#" plus one for each letter a to z; each group gives its size and
                // the index of its first row, for example two Blue songs starting at row 2, while
                // unused letters such as q have size 0.
                Assert.Equal(27, groups.Count);
                Assert.Equal(new[] { 1, 0 }, new[] { groups["#"].Count, groups["#"].FirstItemIndex });
                Assert.Equal(new[] { 1, 1 }, new[] { groups["a"].Count, groups["a"].FirstItemIndex });
                Assert.Equal(new[] { 2, 2 }, new[] { groups["b"].Count, groups["b"].FirstItemIndex });
                Assert.Equal(0, groups["q"].Count);

                Assert.Equal(3, await albums.GetCountAsync());
                var blue = await albums.GetItemAsync(2);
                // Albums sort as "4 Ever", Apple, Blue, so Blue is row 2; one of its two tracks is
                // local, so it is not local media.
                Assert.Equal(new object[] { "Blue", "Zed", 1, 2, false }, new object[] { blue.AlbumName, blue.ArtistName, blue.LocalTracksCount, blue.TotalTracksCount, blue.IsLocalMedia });

                // Ann and Zed both have local tracks, so the Local filter still gives both.
                Assert.Equal(2, await artists.GetCountAsync());
                Assert.Equal("Ann", (await artists.GetItemAsync(0)).ArtistName);
                return true;
            });
        }

        [Fact]
        public void ACollectionChangeReachesTheListOnTheUIThreadAndRefreshReadsAgain()
        {
            var renamed = Track("Old", "Blue", "Zed");
            var songs = Fill(renamed, Track("Other", "Cyan", "Zed")).CreateGroupedSongsListDataSource(MediaAvailability.Any);
            var arrived = new TaskCompletionSource<Tuple<bool, DataSourceChange[], int>>();
            UiThread.Run(async () =>
            {
                await songs.GetItemAsync(0);
                // The handler records whether it ran on the UI thread, together with the changes
                // and the new total.
                songs.DataSourceChanged += (s, e) => arrived.TrySetResult(Tuple.Create(Deployment.Current.Dispatcher.CheckAccess(), e.Changes.ToArray(), e.TotalCount));
                return true;
            });

            // The add comes from the test thread; album Apple sorts ahead of Blue and Cyan, so it
            // arrives as an Add at row 0 with a total of 3.
            MediaCollection.Add(Track("New", "Apple", "Ann"));
            Assert.True(arrived.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(arrived.Task.Result.Item1);
            var change = arrived.Task.Result.Item2.Single();
            Assert.Equal(new object[] { DataSourceChangeType.Add, 0, 3 }, new object[] { change.ChangeType, change.Index, arrived.Task.Result.Item3 });

            UiThread.Run(async () =>
            {
                Assert.Equal("New", (await songs.GetItemAsync(0)).Title);
                // A change the collection does not announce shows only after a refresh.
                renamed.Title = "Renamed";
                // The renamed track is now row 1, behind "New", and still reads as "Old" until
                // Refresh.
                Assert.Equal("Old", (await songs.GetItemAsync(1)).Title);
                songs.Refresh();
                Assert.Equal("Renamed", (await songs.GetItemAsync(1)).Title);
                return true;
            });
        }

        [Fact]
        public void ThePagedListKeepsAtMostItsActivePages()
        {
            // Every track has its own album; the three-digit padding keeps text order equal to
            // number order.
            var tracks = Enumerable.Range(0, 100).Select(i => Track("Song", "Album " + i.ToString("000"), "Artist")).ToArray();
            var albums = (PagedDataSource<AlbumHeader>)Fill(tracks).CreateGroupedAlbumsListDataSource(MediaAvailability.Any);
            UiThread.Run(async () =>
            {
                foreach (int index in new[] { 0, 30, 60, 90, 31 })
                    await albums.GetItemAsync(index);
                // With pages of 30 rows, rows 0, 30, 60, 90 and 31 touch pages 0, 1, 2, 3 and 1;
                // the expected list keeps the three used last, oldest first, and drops page 0.
                Assert.Equal(new[] { 2, 3, 1 }, albums.ActivePages);
                // A row on a dropped or unloaded page can still be read.
                Assert.Equal("Album 099", (await albums.GetItemAsync(99)).AlbumName);
                return true;
            });
        }

        [Fact]
        public async Task AQuerySourceReadsOnlyCancellablePagesAndGroupsOnlyOnTheUIThread()
        {
            Fill(Track("Song", "Album", "Artist"));
            var source = SongHeaderDataSource.CreateGrouped(new ThreadingService(), MediaAvailability.Any, TracksSortBy.Album, new CharacterGroupings());

            // A cancelled token fails at once, and the overloads without a token are not
            // supported.
            await Assert.ThrowsAsync<OperationCanceledException>(() => source.GetRowsAsync(0, 10, new CancellationToken(true)));
            await Assert.ThrowsAsync<NotSupportedException>(() => source.GetRowsAsync(0, 10));
            Assert.Throws<NotSupportedException>(() => source.GetRow(0, (i, s) => { }, CancellationToken.None));
            // Groups are asked for off the UI thread here, since this test does not use
            // UiThread.Run, and so they fail.
            await Assert.ThrowsAsync<InvalidOperationException>(() => source.GetGroupsAsync());
            Assert.Equal(1, (await source.GetRowsAsync(0, 10, CancellationToken.None)).TotalCount);
            // The character groupings argument may not be null.
            Assert.Throws<ArgumentNullException>(() => SongHeaderDataSource.CreateGrouped(new ThreadingService(), MediaAvailability.Any, TracksSortBy.Album, null));
        }

        [Fact]
        public void TheHeaderRulesFollowTheirFlags()
        {
            var song = new SongHeader { CanPurchaseStream = true, RemovableFilesCount = 2, CanPurchaseDownload = true, CanSubscriptionDownload = true, HasPurchased = true };
            Assert.True(song.CanPlay);
            song.CanPurchaseStream = false;
            // CanPlay is true while CanPurchaseStream is set, and it stays true after the flag is
            // cleared.
            Assert.True(song.CanPlay); // computed once, then kept
            // RemovableFilesCount of 2 makes IsOnSD true.
            Assert.True(song.IsOnSD);
            Assert.True(song.IsAvailableForDownload);
            // Clearing all three purchase and download flags turns IsAvailableForDownload off.
            song.CanPurchaseDownload = song.CanSubscriptionDownload = song.HasPurchased = false;
            Assert.False(song.IsAvailableForDownload);
            Assert.False(new SongHeader().CanPlay);

            // An album with 0 of 0 local tracks counts as local, but 1 of 2 does not, even with
            // CanPlayLocally set.
            Assert.True(new AlbumHeader { LocalTracksCount = 0, TotalTracksCount = 0 }.IsLocalMedia);
            Assert.False(new AlbumHeader { LocalTracksCount = 1, TotalTracksCount = 2, CanPlayLocally = true }.IsLocalMedia);
            Assert.True(new ArtistHeader { CanPlayLocally = true }.IsLocalMedia);
            // ServiceMediaId is stored in lower case.
            Assert.Equal("abc", new ArtistHeader { ServiceMediaId = "AbC" }.ServiceMediaId);
        }
    }
}

/*
 * Loads tracks from a JSON file into MediaCollection, then reads them back through the songs,
 * artists and albums data sources of an EntPlatCollectionDataSourceFactory. It prints counts,
 * non-empty groups and every item. The reading runs on the dispatcher while the console thread
 * blocks until it is done. The run then adds one more track and waits for the songs source to
 * report the change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Entertainment.Application;
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.ApplicationFramework.Data;
using Microsoft.Entertainment.Platform;
using Microsoft.Entertainment.Queries;
using XboxMusic.Data;

namespace Examples
{
    /// <summary>
    /// Part 007: loads a collection file (a JSON list of tracks) into the media collection, prints
    /// each list through the factory's data sources, then adds a track and prints the change.
    /// </summary>
    static class CollectionExample
    {
        public static int Run(string file)
        {
            // System.Text.Json by default matches property names case-sensitively, so the file's
            // names must match MediaTrack's exactly. Each Add gives the track an ObjectId.
            var tracks = JsonSerializer.Deserialize<List<MediaTrack>>(File.ReadAllText(file));
            foreach (var track in tracks)
                MediaCollection.Add(track);

            var factory = new EntPlatCollectionDataSourceFactory(new ThreadingService(), new CharacterGroupings());
            var songs = factory.CreateGroupedSongsListDataSource(MediaAvailability.Any);
            // Completed by the first DataSourceChanged of the songs source; TrySetResult ignores
            // any later change.
            var change = new TaskCompletionSource<string>();
            OnUiThread(async () =>
            {
                await Print("songs", songs, song => string.Format("{0} ({1}, {2}) id {3}", song.Title, song.AlbumName, song.ArtistName, song.ZMediaItemId));
                await Print("artists", factory.CreateGroupedArtistsListDataSource(MediaAvailability.Any), artist => artist.ArtistName);
                await Print("albums", factory.CreateGroupedAlbumsListDataSource(MediaAvailability.Any),
                    album => string.Format("{0} by {1}, {2} of {3} tracks local", album.AlbumName, album.ArtistName, album.LocalTracksCount, album.TotalTracksCount));
                // The handler is attached only after all three lists are printed, so reading them
                // cannot complete the task. The message lists each change's type and index and the
                // new total.
                songs.DataSourceChanged += (s, e) => change.TrySetResult(string.Join(", ", e.Changes.Select(c => c.ChangeType + " at " + c.Index)) + "; count " + e.TotalCount);
            });

            // Runs after OnUiThread has returned, so the change handler is already in place.
            // Result below blocks until the songs source reports the change.
            MediaCollection.Add(new MediaTrack { Title = "Added Song", AlbumName = "Added Album", ArtistName = "Added Artist", CanPlayLocally = true });
            Console.WriteLine("songs changed: " + change.Task.Result);
            return 0;
        }

        static async Task Print<T>(string name, IDataSource<T> list, Func<T, string> describe)
        {
            int count = await list.GetCountAsync();
            Console.WriteLine("{0}: {1}", name, count);
            // Empty groups are dropped and the rest are ordered by first index, each printed as
            // Title@FirstIndex x Count. For example, group B starting at 3 with 2 items prints
            // B@3x2.
            var groups = (await list.GetGroupsAsync()).Groups.Where(g => g.Count > 0).OrderBy(g => g.FirstItemIndex);
            Console.WriteLine("  groups: " + string.Join(" ", groups.Select(g => string.Format("{0}@{1}x{2}", g.Title, g.FirstItemIndex, g.Count))));
            for (int i = 0; i < count; i++)
                Console.WriteLine("  " + describe(await list.GetItemAsync(i)));
        }

        static void OnUiThread(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>();
            Deployment.Current.Dispatcher.BeginInvoke(async () =>
            {
                // An exception from the work is passed to the waiting thread, where Wait rethrows
                // it wrapped in an AggregateException.
                try { await work(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            // Blocks the calling thread until the dispatched work ends. So this must not be called
            // on the dispatcher thread itself, or the queued work could never run.
            done.Task.Wait();
        }
    }
}

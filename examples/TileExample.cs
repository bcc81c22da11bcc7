using System;
using Microsoft.Entertainment;
using Microsoft.Entertainment.Playback;
using Windows.UI.Notifications;

namespace Examples
{
    /// <summary>
    /// Parts 002 and 004: does the broker's part for a live tile task. It sets the media queue
    /// from the arguments, loads the task by its entry point from the part's assembly, runs it,
    /// waits for a deferral it took, and prints the app tile as the start screen holds it.
    /// </summary>
    static class TileExample
    {
        // tile1 STATE [ARTIST [ART-PATH-OR-URL [MEDIA-ID]]]
        public static int RunV1(string[] args)
        {
            var item = new MediaItem { ArtistName = Arg(args, 2), ArtPath = Arg(args, 3), ArtUrl = Arg(args, 3) };
            if (Arg(args, 4) != null)
                item.MediaId = Guid.Parse(args[4]);
            return Run("002_XboxMusicTileUpdateTask", args[1], item);
        }

        // tile2 STATE [ARTIST [ARTIST-ID]]
        public static int RunV2(string[] args)
        {
            var item = new MediaItem { ArtistName = Arg(args, 2) };
            if (Arg(args, 3) != null)
            {
                item.ArtistId = Guid.Parse(args[3]);
                ImageManager.CachedImages.Add(item.ArtistId);
            }
            return Run("004_XboxMusicTileUpdateTask", args[1], item);
        }

        static int Run(string assembly, string state, MediaItem item)
        {
            MediaQueue.CurrentPlayState = (PlayState)Enum.Parse(typeof(PlayState), state, ignoreCase: true);
            MediaQueue.Items.Add(item);
            MediaQueue.CurrentItemIndex = 0;

            var instance = TaskExample.Run(assembly, "XboxMusic.TileUpdateTask.LiveTileUpdateTask", "LiveTileUpdateTask");
            if (instance.DeferralTaken.Wait(TimeSpan.FromSeconds(1)))
            {
                instance.DeferralTaken.Result.Completed.Wait();
                Console.WriteLine("deferral taken and completed");
            }

            Console.WriteLine("app tile: " + (TileUpdater.ApplicationTile ?? "(default)"));
            return 0;
        }

        static string Arg(string[] args, int index)
        {
            return args.Length > index ? args[index] : null;
        }
    }
}

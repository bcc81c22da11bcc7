// Stand-in for the phone's start screen tiles (Microsoft.Phone.Shell): the app tile first, then
// the secondary tiles that the app pins, each with its address and the data it shows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class FlipTileData : ShellTileData
    {
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri SmallBackgroundImage { get; set; }
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public Uri WideBackgroundImage { get; set; }
        public Uri WideBackBackgroundImage { get; set; }
    }

    public sealed class ShellTile
    {
        private static readonly List<ShellTile> tiles = new List<ShellTile> { new ShellTile(new Uri("/", UriKind.Relative), null, false) };

        private ShellTile(Uri navigationUri, ShellTileData data, bool supportsWideTile)
        {
            this.NavigationUri = navigationUri;
            this.Data = data;
            this.SupportsWideTile = supportsWideTile;
        }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { lock (tiles) { return tiles.ToArray(); } }
        }

        public Uri NavigationUri { get; private set; }

        /// <summary>
        /// What the tile shows; the app tile shows its default.
        /// </summary>
        public ShellTileData Data { get; private set; }

        public bool SupportsWideTile { get; private set; }

        /// <summary>
        /// This only records the tile; on the phone, pinning also sends the app to the background
        /// and shows the start screen.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile)
        {
            lock (tiles)
            {
                if (tiles.Any(tile => tile.NavigationUri.OriginalString == navigationUri.OriginalString))
                    throw new InvalidOperationException("A tile with this address is already pinned.");
                tiles.Add(new ShellTile(navigationUri, initialData, supportsWideTile));
            }
        }

        public void Update(ShellTileData data)
        {
            // This replaces all the data; on the phone, Update changes only the properties set in
            // data and keeps the rest.
            this.Data = data;
        }

        public void Delete()
        {
            lock (tiles)
            {
                if (tiles.IndexOf(this) == 0)
                    throw new InvalidOperationException("The app tile cannot be deleted.");
                tiles.Remove(this);
            }
        }
    }
}

// Stand-in for the Windows Runtime's secondary tiles (Windows.UI.StartScreen.SecondaryTile). The
// start screen keeps the pinned tiles; FindAllAsync reads them and UpdateAsync saves a tile's
// arguments back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.StartScreen
{
    public sealed class SecondaryTile
    {
        private static readonly Dictionary<string, string> pinned = new Dictionary<string, string>();

        public SecondaryTile(string tileId)
        {
            this.TileId = tileId;
        }

        public string TileId { get; private set; }
        public string Arguments { get; set; }

        public static IAsyncOperation<IReadOnlyList<SecondaryTile>> FindAllAsync()
        {
            lock (pinned)
            {
                IReadOnlyList<SecondaryTile> tiles = pinned.Select(tile => new SecondaryTile(tile.Key) { Arguments = tile.Value }).ToList();
                return new TaskOperation<IReadOnlyList<SecondaryTile>>(Task.FromResult(tiles));
            }
        }

        public IAsyncOperation<bool> RequestCreateAsync()
        {
            return this.Save(create: true);
        }

        public IAsyncOperation<bool> UpdateAsync()
        {
            return this.Save(create: false);
        }

        /// <summary>
        /// Unpins every secondary tile, as on a new start screen.
        /// </summary>
        public static void UnpinAll()
        {
            lock (pinned) { pinned.Clear(); }
        }

        private IAsyncOperation<bool> Save(bool create)
        {
            lock (pinned)
            {
                bool saved = pinned.ContainsKey(this.TileId) != create;
                if (saved)
                    pinned[this.TileId] = this.Arguments;
                return new TaskOperation<bool>(Task.FromResult(saved));
            }
        }
    }
}

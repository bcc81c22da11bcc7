// Stand-in for the media platform's collection queries (Microsoft.Entertainment.Queries). A query
// answers from the MediaCollection stand-in, filtered by availability and sorted by the sort it
// is asked for, as the JSON that the app's parser reads: a page of rows from the cursor, the
// count, the groups by the first character of the sort key, and the changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Entertainment.Application;
using Microsoft.Entertainment.Platform;
using Windows.Foundation;

namespace Microsoft.Entertainment.Queries
{
    public interface IQueryResult
    {
        string Json { get; }
    }

    public interface IQueryChangedEventArgs
    {
        string Json { get; }
    }

    public interface IQuery
    {
        event EventHandler<IQueryChangedEventArgs> QueryChanged;
    }

    public enum TracksSortBy
    {
        Album,
    }

    public enum AlbumsSortBy
    {
        Name,
    }

    public enum PeopleSortBy
    {
        Name,
    }

    public enum ArtistOf
    {
        Any,
    }

    public abstract class MediaQuery : IQuery
    {
        private int cursor;

        protected MediaQuery()
        {
            MediaCollection.Register(this);
        }

        public event EventHandler<IQueryChangedEventArgs> QueryChanged;

        public int GroupsEnabled { get; set; }
        public MediaAvailability MediaAvailability { get; set; }
        public int PageSize { get; set; }

        public void SetCursorPosition(int position)
        {
            this.cursor = position;
        }

        public IAsyncOperation<int> GetCountAsync()
        {
            return new TaskOperation<int>(Task.Run(() => this.Rows().Count));
        }

        public IAsyncOperation<IQueryResult> GetGroupsAsync()
        {
            return Answer(() =>
            {
                var rows = this.Rows();
                var groups = new List<object>();
                if (this.GroupsEnabled != 0)
                {
                    // Rows are ordered by their group first, so each group's rows are together.
                    int first = 0;
                    foreach (var group in rows.GroupBy(row => CharacterGroupings.GroupOf(row.SortKey)))
                    {
                        int count = group.Count();
                        groups.Add(new { Title = group.Key, FirstItemIndex = first, Count = count, ItemsCount = count });
                        first += count;
                    }
                }
                return new { Groups = groups };
            });
        }

        public IAsyncOperation<IQueryResult> ExecuteAsync()
        {
            int start = this.cursor, pageSize = this.PageSize;
            return Answer(() =>
            {
                var rows = this.Rows();
                return new { ResultSet = rows.Skip(start).Take(pageSize).Select(row => row.Data), TotalCount = rows.Count };
            });
        }

        /// <summary>
        /// Rows are read from the collection on each call, so there is nothing held to read again.
        /// </summary>
        public Task RefreshAsync()
        {
            return Task.FromResult(true);
        }

        internal class Row
        {
            public string Key;
            public string SortKey;
            public object Data;
        }

        /// <summary>
        /// The rows of this query in its order.
        /// </summary>
        internal List<Row> Rows()
        {
            var tracks = MediaCollection.Read()
                .Where(track => this.MediaAvailability != MediaAvailability.Local || track.CanPlayLocally);
            return this.Rows(tracks)
                .OrderBy(row => CharacterGroupings.GroupOf(row.SortKey), StringComparer.Ordinal)
                .ThenBy(row => row.SortKey, StringComparer.OrdinalIgnoreCase)
                .ThenBy(row => row.Key, StringComparer.Ordinal)
                .ToList();
        }

        private protected abstract IEnumerable<Row> Rows(IEnumerable<MediaTrack> tracks);

        private protected static Row MakeRow(string key, string sortKey, object data)
        {
            return new Row { Key = key, SortKey = sortKey ?? "", Data = data };
        }

        /// <summary>
        /// Raises the change event with what moved between the rows before and the rows now:
        /// removals at their old index, then additions and updates at their new index.
        /// </summary>
        internal void RaiseChanged(List<Row> before)
        {
            var handler = this.QueryChanged;
            if (handler == null)
                return;
            var after = this.Rows();
            var changes = new List<object>();
            for (int i = before.Count - 1; i >= 0; i--)
            {
                if (!after.Any(row => row.Key == before[i].Key))
                    changes.Add(new { change = "Remove", index = i });
            }
            for (int i = 0; i < after.Count; i++)
            {
                var old = before.FirstOrDefault(row => row.Key == after[i].Key);
                if (old == null)
                    changes.Add(new { change = "Add", index = i });
                else if (JsonSerializer.Serialize(old.Data) != JsonSerializer.Serialize(after[i].Data))
                    changes.Add(new { change = "Update", index = i });
            }
            if (changes.Count > 0)
                handler(this, new QueryJson(JsonSerializer.Serialize(new { changes = changes, TotalCount = after.Count })));
        }

        private static IAsyncOperation<IQueryResult> Answer(Func<object> answer)
        {
            return new TaskOperation<IQueryResult>(Task.Run(() => (IQueryResult)new QueryJson(JsonSerializer.Serialize(answer()))));
        }

        private class QueryJson : IQueryResult, IQueryChangedEventArgs
        {
            public QueryJson(string json)
            {
                this.Json = json;
            }

            public string Json { get; private set; }
        }
    }

    public class TracksQuery : MediaQuery
    {
        public TracksSortBy PrimarySortBy { get; set; }

        private protected override IEnumerable<Row> Rows(IEnumerable<MediaTrack> tracks)
        {
            return tracks.Select(track => MakeRow(track.ObjectId.ToString(), track.AlbumName, new
            {
                track.ObjectId,
                track.ServiceMediaId,
                track.Title,
                SortTitle = track.Title,
                AlbumId = MediaCollection.AlbumId(track),
                track.AlbumServiceMediaId,
                track.AlbumName,
                ArtistId = MediaCollection.ArtistId(track),
                track.ArtistServiceMediaId,
                track.ArtistName,
                FilePath = "zmdb://" + track.ObjectId,
                track.CanPlayLocally,
                track.CanPurchaseStream,
                track.CanSubscriptionStream,
                track.CanPurchaseDownload,
                track.CanSubscriptionDownload,
                track.HasPurchased,
                track.RemovableFilesCount,
            }));
        }
    }

    public class AlbumsQuery : MediaQuery
    {
        public AlbumsSortBy PrimarySortBy { get; set; }
        public int ComplexFieldsEnabled { get; set; }

        private protected override IEnumerable<Row> Rows(IEnumerable<MediaTrack> tracks)
        {
            // Counts are over the whole album, whatever the filter lets through.
            var all = MediaCollection.Read();
            return tracks.GroupBy(MediaCollection.AlbumId).Select(album =>
            {
                var first = album.First();
                var albumTracks = all.Where(track => MediaCollection.AlbumId(track) == album.Key).ToList();
                return MakeRow(album.Key.ToString(), first.AlbumName, new
                {
                    ObjectId = album.Key,
                    ServiceMediaId = first.AlbumServiceMediaId,
                    Title = first.AlbumName,
                    first.ArtistName,
                    first.ArtistServiceMediaId,
                    CanPlayLocally = albumTracks.Any(track => track.CanPlayLocally),
                    RemovableFilesCount = albumTracks.Sum(track => track.RemovableFilesCount),
                    LocalTracksCount = albumTracks.Count(track => track.CanPlayLocally),
                    TotalTracksCount = albumTracks.Count,
                });
            });
        }
    }

    public class PeopleQuery : MediaQuery
    {
        public PeopleSortBy PrimarySortBy { get; set; }
        public int ComplexFieldsEnabled { get; set; }
        public ArtistOf ArtistOf { get; set; }

        private protected override IEnumerable<Row> Rows(IEnumerable<MediaTrack> tracks)
        {
            return tracks.GroupBy(MediaCollection.ArtistId).Select(artist => MakeRow(artist.Key.ToString(), artist.First().ArtistName, new
            {
                ObjectId = artist.Key,
                ServiceMediaId = artist.First().ArtistServiceMediaId,
                Name = artist.First().ArtistName,
                CanPlayLocally = artist.Any(track => track.CanPlayLocally),
            }));
        }
    }
}

// Stand-in for the phone's media collection, which the media platform's queries read. The host's
// part fills it with tracks; albums and artists follow from the tracks. Adding or removing a
// track raises the change event of every live query.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Entertainment.Queries
{
    /// <summary>
    /// One track as the host's part gives it; ObjectId is given by the collection.
    /// </summary>
    public class MediaTrack
    {
        public int ObjectId { get; internal set; }
        public string Title { get; set; }
        public string AlbumName { get; set; }
        public string ArtistName { get; set; }
        public string ServiceMediaId { get; set; }
        public string AlbumServiceMediaId { get; set; }
        public string ArtistServiceMediaId { get; set; }
        public bool CanPlayLocally { get; set; }
        public bool CanPurchaseStream { get; set; }
        public bool CanSubscriptionStream { get; set; }
        public bool CanPurchaseDownload { get; set; }
        public bool CanSubscriptionDownload { get; set; }
        public bool HasPurchased { get; set; }
        public int RemovableFilesCount { get; set; }
    }

    public static class MediaCollection
    {
        private static readonly object collectionLock = new object();
        private static readonly List<MediaTrack> tracks = new List<MediaTrack>();
        private static readonly List<MediaQuery> liveQueries = new List<MediaQuery>();
        private static readonly Dictionary<string, int> albumIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> artistIds = new Dictionary<string, int>();
        private static int lastTrackId;

        public static IList<MediaTrack> Tracks
        {
            get { lock (collectionLock) { return tracks.ToArray(); } }
        }

        public static void Add(MediaTrack track)
        {
            Change(() =>
            {
                track.ObjectId = ++lastTrackId;
                tracks.Add(track);
            });
        }

        public static void Remove(MediaTrack track)
        {
            Change(() => tracks.Remove(track));
        }

        /// <summary>
        /// Empties the collection without telling the queries, as a new collection would start.
        /// </summary>
        public static void Clear()
        {
            lock (collectionLock)
            {
                tracks.Clear();
                liveQueries.Clear();
            }
        }

        internal static void Register(MediaQuery query)
        {
            lock (collectionLock)
            {
                liveQueries.Add(query);
            }
        }

        internal static List<MediaTrack> Read()
        {
            lock (collectionLock)
            {
                return tracks.ToList();
            }
        }

        internal static int AlbumId(MediaTrack track)
        {
            return IdOf(albumIds, track.ArtistName + "\n" + track.AlbumName);
        }

        internal static int ArtistId(MediaTrack track)
        {
            return IdOf(artistIds, track.ArtistName);
        }

        private static int IdOf(Dictionary<string, int> ids, string key)
        {
            lock (collectionLock)
            {
                int id;
                if (!ids.TryGetValue(key ?? "", out id))
                {
                    id = ids.Count + 1;
                    ids.Add(key ?? "", id);
                }
                return id;
            }
        }

        private static void Change(Action change)
        {
            List<MediaQuery> queries;
            List<List<MediaQuery.Row>> before;
            lock (collectionLock)
            {
                queries = liveQueries.ToList();
                before = queries.Select(query => query.Rows()).ToList();
                change();
            }
            for (int i = 0; i < queries.Count; i++)
            {
                queries[i].RaiseChanged(before[i]);
            }
        }
    }
}

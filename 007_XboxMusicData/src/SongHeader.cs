using Microsoft.Entertainment.ApplicationFramework;
using System;
using System.Runtime.Serialization;

namespace XboxMusic.Data
{
    [DataContract]
    public class SongHeader : MediaItemHeader
    {
        // Keep Zune Base ID as read from the JSON
        [DataMember(Name = "AlbumId", IsRequired = false)]
        public int AlbumObjectId { get; set; }

        [DataMember(Name = "AlbumServiceMediaId", IsRequired = false)]
        public string AlbumZuneId { get; set; }

        [DataMember(IsRequired = false)]
        public string AlbumName { get; set; }

        [DataMember(Name = "ArtistId", IsRequired = false)]
        public int ArtistObjectId { get; set; }

        [DataMember(Name = "ArtistServiceMediaId", IsRequired = false)]
        public string ArtistZuneId { get; set; }

        [DataMember(IsRequired = false)]
        public string ArtistName { get; set; }

        [DataMember(IsRequired = false)]
        public bool CanSubscriptionDownload { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasPurchased { get; set; }

        /// <summary>
        /// True when any one of the three flags is true. It is computed, not serialized.
        /// </summary>
        public bool IsAvailableForDownload
        {
            get { return (CanPurchaseDownload || CanSubscriptionDownload || HasPurchased); }
        }

        [DataMember]
        public string SortTitle { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember(IsRequired = false)]
        public string FilePath { get; set; }

        /// <summary>
        /// Zero when FilePath was null or did not use the zmdb scheme.
        /// </summary>
        public int ZMediaItemId { get; private set; }

        /// <summary>
        /// Parses the ZMediaItemId out of the server sent FilePath.
        /// The FilePath will be null after this call.
        /// </summary>
        public void InitZMediaItemId()
        {
            const String ZmdbSchemePrefix = @"zmdb://";
            const int ZmdbSchemePrefixLength = 7;

            int initZmediaItemId = 0;
            string path = this.FilePath;

            if ((path != null) && (path.StartsWith(ZmdbSchemePrefix, StringComparison.OrdinalIgnoreCase)))
            {
                // Non-numeric or out-of-range text after the prefix throws FormatException or
                // OverflowException, which is not caught here.
                initZmediaItemId = Convert.ToInt32(path.Substring(ZmdbSchemePrefixLength));
            }

            FilePath = null;
            ZMediaItemId = initZmediaItemId;
        }
    }
}

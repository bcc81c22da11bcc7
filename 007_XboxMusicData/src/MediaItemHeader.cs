/*
 * Holds the availability flags and identifiers shared by serialized media items, and derives
 * playback state from them. ServiceMediaId is stored lower-cased, so ids that differ only in case
 * compare equal as strings. CanPlay is computed from the three capability flags on first read and
 * then cached.
 */
namespace XboxMusic.Data
{
    using System.Runtime.Serialization;
    
    [DataContract]
    public class MediaItemHeader
    {
        private string serviceMediaId;
        /// <summary>
        /// Null until CanPlay is first read or set; once it holds a value, the getter returns it
        /// unchanged.
        /// </summary>
        private bool? canPlay;

        [DataMember(IsRequired = false)]
        public bool CanPurchaseStream { get; set; }

        [DataMember(IsRequired = false)]
        public bool CanSubscriptionStream { get; set; }

        [DataMember(IsRequired = false)]
        public bool CanPurchaseDownload { get; set; }

        [DataMember(IsRequired = false)]
        public int RemovableFilesCount { get; set; }

        [DataMember(IsRequired = false)]
        public bool CanPlayLocally { get; set; }

        [DataMember]
        public int ObjectId { get; set; }

        [DataMember]
        public string ServiceMediaId
        {
            get
            {
                return this.serviceMediaId;
            }
            set
            {
                if (value != null)
                {
                    // The parameterless ToLower applies the current culture's casing rules.
                    this.serviceMediaId = value.ToLower();
                }
                else
                {
                    this.serviceMediaId = null;
                }
            }
        }

        public virtual bool IsLocalMedia
        {
            get
            {
                return CanPlayLocally;
            }
            set
            {
                CanPlayLocally = value;
            }
        }

        public bool CanPlay
        {
            get
            {
                if (!canPlay.HasValue)
                {
                    // For example, CanPurchaseStream true with the other two false caches true.
                    // Changing any flag afterwards leaves the cached result as it is, unless
                    // CanPlay is set directly.
                    canPlay = CanPlayLocally || CanPurchaseStream || CanSubscriptionStream;
                }

                return canPlay.Value;
            }
            set
            {
                canPlay = value;
            }
        }

        public bool IsOnSD
        {
            get
            {
                // True when at least one file is counted as removable.
                return RemovableFilesCount > 0;
            }
        }
    }
}

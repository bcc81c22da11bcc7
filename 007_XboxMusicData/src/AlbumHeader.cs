/*
 * Describes an album in a media listing for data-contract serialization, mapping AlbumName to the
 * serialized "Title" member and ArtistZuneId to "ArtistServiceMediaId". It overrides the base
 * local-media check to use track counts instead of the inherited flag.
 */
namespace XboxMusic.Data
{
    using System.Runtime.Serialization;
    
    [DataContract]
    public class AlbumHeader : MediaItemHeader
    {
        [DataMember(Name="Title")]
        public string AlbumName { get; set; }

        [DataMember(IsRequired=false)] 
        public string ArtistName { get; set; }

        [DataMember(Name="ArtistServiceMediaId", IsRequired=false)]
        public string ArtistZuneId { get; set; }
        
        [DataMember(Name="ImageUrl", IsRequired=false)]
        public string LocalImageUrl { get; set; }

        [DataMember]
        public int LocalTracksCount { get; set; }

        [DataMember]
        public int TotalTracksCount { get; set; }

        public override bool IsLocalMedia
        {
            get
            {
                // The album counts as local once every track is present, for example 12 of 12; a
                // TotalTracksCount of zero also gives true.
                return LocalTracksCount >= TotalTracksCount;
            }
        }

        public AlbumHeader () : base()
        {
        }
    }
}

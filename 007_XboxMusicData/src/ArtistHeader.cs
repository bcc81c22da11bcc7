/*
 * Data-contract shapes for artist query results: a page holds ArtistHeader items, and the JSON
 * member Name is bound to ArtistName.
 */
using Microsoft.Entertainment;
using System.Runtime.Serialization;
using XboxMusic.Data;

namespace XboxMusic.Data
{
    [DataContract]
    public class ArtistHeadersResult : MediaItemHeadersResult
    {
        [DataMember]
        public ArtistHeader[] ResultSet;
    }

    [DataContract]
    public class ArtistHeader : MediaItemHeader
    {
        [DataMember(Name = "Name")]
        public string ArtistName { get; set; }
    }
}

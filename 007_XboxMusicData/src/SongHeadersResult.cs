/*
 * Deserialization target for song query JSON. ResultSet stays null when absent.
 */
using Microsoft.Entertainment.ApplicationFramework;
using System.Runtime.Serialization;

namespace XboxMusic.Data
{
    [DataContract]
    public class SongHeadersResult : MediaItemHeadersResult
    {
        [DataMember]
        public SongHeader[] ResultSet;
    }
}

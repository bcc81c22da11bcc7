/*
 * Deserialized page of album headers, adding the ResultSet array to the inherited TotalCount.
 */
namespace XboxMusic.Data
{
    using System.Runtime.Serialization;
    
    [DataContract]
    public class AlbumHeadersResult : MediaItemHeadersResult
    {
        [DataMember]
        public AlbumHeader[] ResultSet;

        public AlbumHeadersResult()
            : base()
        {
        }
    }
}

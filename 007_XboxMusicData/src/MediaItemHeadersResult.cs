/*
 * Base for deserialized result types such as AlbumHeadersResult, carrying the serialized
 * TotalCount.
 */
namespace XboxMusic.Data
{
    using System.Runtime.Serialization;
    
    [DataContract]
    public class MediaItemHeadersResult
    {
        [DataMember]
        public int TotalCount;

        public MediaItemHeadersResult()
            : base()
        {
        }
    }
}

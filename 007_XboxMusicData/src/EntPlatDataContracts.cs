/*
 * Data-contract shapes for a set of collection changes: each EntPlatChange pairs a change string
 * with an index, and the set carries a TotalCount.
 */
using Microsoft.Entertainment;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace XboxMusic.Data
{
    [DebuggerDisplay("{change}@{index}")]
    public class EntPlatChange
    {
        [DataMember]
        public string change { get; set; }
        [DataMember]
        public int index { get; set; }
    }

    [DataContract]
    public class EntPlatChangeSet
    {
        [DataMember]
        public EntPlatChange[] changes { get; set; }

        [DataMember]
        public int TotalCount;
    }

}

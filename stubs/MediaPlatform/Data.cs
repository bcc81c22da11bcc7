// Stand-in for the media platform's list data (Microsoft.Entertainment.ApplicationFramework.Data):
// the sources that the app's lists read and their changes; and their groups
// (Microsoft.Entertainment.ApplicationFramework).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Entertainment.ApplicationFramework.Data
{
    /// <summary>
    /// A source read in pages from a start position.
    /// </summary>
    public interface ISequentialDataSource<T>
    {
        event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;
        Task<int> GetCountAsync();
        Task<GroupDefinitionsResult> GetGroupsAsync();
        void Refresh();
        void GetRow(int rowIndex, Action<int, T> rowCallback, CancellationToken cancel);
        Task<ISequentialDataSourceRowResult<T>> GetRowsAsync(int startAt, int maxRows);
        Task<ISequentialDataSourceRowResult<T>> GetRowsAsync(int startAt, int maxRows, CancellationToken cancel);
    }

    public interface ISequentialDataSourceRowResult<T>
    {
        int TotalCount { get; }
        IEnumerable<T> Items { get; }
    }

    /// <summary>
    /// What a list reads: its count, an item by index and its groups.
    /// </summary>
    public interface IDataSource<T>
    {
        event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;
        Task<int> GetCountAsync();
        Task<T> GetItemAsync(int index);
        Task<GroupDefinitionsResult> GetGroupsAsync();
        void Refresh();
    }

    public enum DataSourceChangeType
    {
        Add,
        Remove,
        Update,
        Reset,
    }

    public class DataSourceChange
    {
        public DataSourceChange(DataSourceChangeType changeType, int index)
        {
            this.ChangeType = changeType;
            this.Index = index;
        }

        public DataSourceChangeType ChangeType { get; private set; }
        public int Index { get; private set; }
    }

    public class DataSourceChangesResult
    {
        public DataSourceChangesResult(IEnumerable<DataSourceChange> changes, int totalCount)
        {
            this.Changes = changes;
            this.TotalCount = totalCount;
        }

        public IEnumerable<DataSourceChange> Changes { get; private set; }
        public int TotalCount { get; private set; }
    }

    public class DataSourceChangedEventArgs : EventArgs
    {
        public DataSourceChangedEventArgs(DataSourceChangesResult result)
        {
            this.Changes = result.Changes;
            this.TotalCount = result.TotalCount;
        }

        public IEnumerable<DataSourceChange> Changes { get; private set; }
        public int TotalCount { get; private set; }
    }
}

namespace Microsoft.Entertainment.ApplicationFramework
{
    [DataContract]
    public class GroupDefinitionsResult
    {
        [DataMember]
        public GroupDefinition[] Groups { get; set; }

        public GroupDefinitionsResult()
        {
            this.Groups = new GroupDefinition[0];
        }
    }

    /// <summary>
    /// One group of a list: its title, the index of its first item, and its item count.
    /// </summary>
    [DataContract]
    public class GroupDefinition
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public int FirstItemIndex { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public int ItemsCount { get; set; }
    }
}

/*
 * Turns a query into a sequential data source. Count, group, row and refresh requests each get the
 * current query from EnsureQuery and pass it to abstract members that subclasses implement for the
 * concrete query type. The availability filter, sort and grouping are fixed at construction.
 * Change notifications from the query are marshalled to the UI thread and dropped unless they come
 * from the current query. They are then parsed into DataSourceChangedEventArgs and forwarded to
 * DataSourceChanged subscribers, with a reset change disposing the query first.
 */
namespace XboxMusic.Data
{
    using Microsoft.Entertainment.Application;
    using Microsoft.Entertainment.ApplicationFramework;
    using Microsoft.Entertainment.ApplicationFramework.Data;
    using Microsoft.Entertainment.Platform;
    using Microsoft.Entertainment.Queries;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    
    public abstract partial class QueryDataSource<T, TQuery, TSort> : ISequentialDataSource<T> 
        where TQuery : IQuery
    {
        private readonly ThreadingService threading;
        private readonly MediaAvailability availabilityFilter;
        private readonly TSort sortBy;
        private readonly bool isGrouped;
        private readonly object queryLock = new object();

        /// <summary>
        /// Current query; change events whose sender is any other object are ignored.
        /// </summary>
        private TQuery query;
        private int lastReadPosition;
        private event EventHandler<DataSourceChangedEventArgs> queryChanged;
        
        protected QueryDataSource(ThreadingService threadingService, MediaAvailability availability, TSort sort, bool isGrouped)
        {
            this.threading = threadingService.CheckNonNull("threadingService");
            this.availabilityFilter = availability;
            this.sortBy = sort;
            this.isGrouped = isGrouped;
        }

        public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged
        {
            add { this.queryChanged += value; }
            remove { this.queryChanged -= value; }
        }

        public ICharacterGroupings CharacterGroupings { get; protected set; }
        
        public MediaAvailability AvailabilityFilter { get { return this.availabilityFilter; } }
        public TSort SortBy { get { return this.sortBy; } }
        public bool IsGrouped { get { return isGrouped; } }

        public async Task<int> GetCountAsync()
        {
            this.threading.AssertOnUIThread();

            return await GetCountAsync(EnsureQuery());
        }

        public async Task<GroupDefinitionsResult> GetGroupsAsync()
        {
            this.threading.AssertOnUIThread();
            // Group requests are rejected when the source was built with isGrouped false.
            if (!this.IsGrouped)
            {
                throw new InvalidOperationException();
            }

            var result = (await this.GetGroupDefinitionsAsync(EnsureQuery()));

            var characterGroupCount = (this.CharacterGroupings != null) ? this.CharacterGroupings.Size : 0;
            // Padding happens only when character groupings exist and the server returned fewer
            // groups, for example 5 groupings but 3 server groups.
            if ((characterGroupCount > 0) && (result.Groups.Length < characterGroupCount))
            {
                // One empty placeholder per character group. Dictionary.Add throws if GetItemGroup
                // returns the same name twice.
                var groups = new Dictionary<string, GroupDefinition>(characterGroupCount);
                for (int i = 0; i < characterGroupCount; i++)
                {
                    var groupName = this.CharacterGroupings.GetItemGroup(i);
                    groups.Add(groupName, new GroupDefinition
                    {
                        Title = groupName,
                        FirstItemIndex = 0,
                        Count = 0
                    });
                }

                var queryGroups = result.Groups;
                var firstItemIndex = 0;

                foreach (var serverGroup in queryGroups)
                {
                    GroupDefinition localGroup = null;
                    // Only the first server group with a given title fills its placeholder. Server
                    // groups with titles not in the groupings are skipped but still advance the
                    // running index.
                    if (groups.TryGetValue(serverGroup.Title, out localGroup) && 
                        (localGroup.Count == 0))
                    {
                        localGroup.Count = serverGroup.Count;
                        localGroup.FirstItemIndex = firstItemIndex;
                    }

                    // The offset advances by ItemsCount, not Count, so server groups with
                    // ItemsCount 4 and 6 start at 0 and 4.
                    firstItemIndex += serverGroup.ItemsCount;
                }

                // Replaces the server list, so the result holds one group per character grouping,
                // and unmatched ones keep Count 0 and FirstItemIndex 0.
                result.Groups = groups.Values.ToArray();
            }

            return result;
        }

        public void Refresh()
        {
            this.Refresh(this.EnsureQuery());
        }

        public void GetRow(int rowIndex, Action<int, T> rowCallback, CancellationToken cancel)
        {
            // Single-row access is unsupported; callers must use the cancellable GetRowsAsync.
            throw new NotSupportedException("{0} does not support GetRow.".FormatInvariant(this.GetType().Name));
        }

        public async Task<ISequentialDataSourceRowResult<T>> GetRowsAsync(int startAt, int maxRows)
        {
            throw new NotSupportedException("{0} does not support GetRowAsync without cancellation.".FormatInvariant(this.GetType().Name));
        }

        public async Task<ISequentialDataSourceRowResult<T>> GetRowsAsync(int startAt, int maxRows, CancellationToken cancel)
        {
            // Unlike the count and group calls, this path makes no UI-thread assertion.
            TQuery currentQuery = this.EnsureQuery();

            QueryDataSourceResult<T> result = await ExecuteAsync(currentQuery, startAt, maxRows, cancel);

            return result;
        }

        private void RaiseQueryChanged(IQueryChangedEventArgs queryChangedArgs)
        {
                         
            threading.AssertOnUIThread();

            // Null arguments are ignored, and nothing is parsed when there are no subscribers.
            if (queryChangedArgs != null)
            {
                // Copied to a local so that the null check and the invocation use the same
                // delegate.
                var queryChanged = this.queryChanged;
                if (queryChanged != null)
                {
                    DataSourceChangedEventArgs args = new DataSourceChangedEventArgs(EntPlatJsonParser.ParseChanges(queryChangedArgs.Json));                   

                    // query must be reset for matching call (either per type or the generic reset)
                    if (args.Changes.Any(change => change.ChangeType == DataSourceChangeType.Reset))
                    {
                        this.DisposeQuery();
                    }
                    
                    // Subscribers are invoked synchronously on the UI thread, after any reset has
                    // disposed the query.
                    queryChanged(this, args);
                }
            }
        }

        private void OnQueryChanged(object sender, IQueryChangedEventArgs args)
        {
            this.threading.InvokeOnUIThread(async () =>
            {
                // Checked after marshalling, so an event from a query that was replaced in the
                // meantime is dropped.
                if (ReferenceEquals(this.query, sender))
                {
                    this.RaiseQueryChanged(args);
                }
            });
        }
            
        /// <summary>
        /// Subclasses supply the query and the operations on it; the public members above call
        /// these with the query returned by EnsureQuery.
        /// </summary>
        protected abstract TQuery CreateQuery();
        protected abstract Task<int> GetCountAsync(TQuery query);
        protected abstract Task<GroupDefinitionsResult> GetGroupDefinitionsAsync(TQuery query);
        protected abstract void Refresh(TQuery query);
        protected abstract Task<QueryDataSourceResult<T>> ExecuteAsync(TQuery query, int startAt, int maxRows, CancellationToken cancel);
    }
}

/*
 * Supplies song headers to the QueryDataSource base by building a TracksQuery from the sort order
 * and availability filter. Each ExecuteAsync sets the query's cursor and page size, awaits its
 * JSON and parses it into SongHeader rows with a total count. Group definitions are parsed from
 * the same query's group JSON. The constructor is private, so CreateGrouped, which runs
 * CheckNonNull on the groupings, is the only way to build an instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Entertainment.Queries;
using Microsoft.Entertainment.Platform;
using Microsoft.Entertainment.Application;
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.ApplicationFramework.Data;

namespace XboxMusic.Data
{
    public class SongHeaderDataSource : QueryDataSource<SongHeader, TracksQuery, TracksSortBy>
    {
        public static SongHeaderDataSource CreateGrouped(ThreadingService threadingService, MediaAvailability availabilityFilter, TracksSortBy sortBy, ICharacterGroupings groupTitles)
        {
            groupTitles.CheckNonNull("groupTitles");

            return new SongHeaderDataSource(threadingService, availabilityFilter, sortBy, groupTitles);
        }

        SongHeaderDataSource(ThreadingService threadingService, MediaAvailability availabilityFilter, TracksSortBy sortBy, ICharacterGroupings groupTitles)
            : base(threadingService, availabilityFilter, sortBy, groupTitles != null)
        {
            this.CharacterGroupings = groupTitles;
        }

        protected override TracksQuery CreateQuery()
        {
            // The query expects an integer flag, so IsGrouped becomes 1 or 0.
            var query = new TracksQuery(){
                GroupsEnabled = IsGrouped ? 1 : 0,
                PrimarySortBy = this.SortBy,
                MediaAvailability = this.AvailabilityFilter
            };
       
            return query;
        }

        protected override Task<int> GetCountAsync(TracksQuery query)
        {
            return query.GetCountAsync().AsTask();
        }

        protected async override Task<GroupDefinitionsResult> GetGroupDefinitionsAsync(TracksQuery query)
        {
            var groupResult = await query.GetGroupsAsync();
            var resultJson = groupResult.Json;
            var selection = EntPlatJsonParser.ParseGroups(resultJson);
            return selection;
        }

        protected override void Refresh(TracksQuery query)
        {
            // Just let it fire and forget - we aren't going to get the value back unless we block
            // but we can refresh the Async calls and then return
            query.RefreshAsync();
        }

        /// <summary>
        /// Cursor position and page size are state on the shared query object and must be set
        /// before ExecuteAsync. The token is checked only before the call and after the await, so a
        /// cancellation during the fetch discards the JSON unparsed instead of stopping the
        /// request.
        /// </summary>
        protected override async Task<QueryDataSourceResult<SongHeader>> ExecuteAsync(TracksQuery query, int startAt, int maxRows, CancellationToken cancel)
        {
            cancel.ThrowIfCancellationRequested();
            query.SetCursorPosition(startAt);
            query.PageSize = maxRows;
            var result = await query.ExecuteAsync();
            var resultJson = result.Json;
            cancel.ThrowIfCancellationRequested();
            var songHeadersResult = EntPlatJsonParser.ParseSongHeaders(resultJson);
            // After a parse failure, ResultSet is null and that null is passed through as Items.
            return new QueryDataSourceResult<SongHeader>(songHeadersResult.ResultSet, songHeadersResult.TotalCount);        
        }
    }
}

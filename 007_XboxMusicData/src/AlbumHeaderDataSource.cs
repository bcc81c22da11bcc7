/*
 * Serves album headers to a paged list by wrapping an AlbumsQuery. CreateGrouped builds the
 * source. CreateQuery configures the query from the stored sort, availability and grouping
 * settings. The other overrides use that query to get a count, group definitions, a page of rows
 * or a refresh. Group and row results arrive as JSON and EntPlatJsonParser turns them into typed
 * objects.
 */
using Microsoft.Entertainment;
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.Platform;
using Microsoft.Entertainment.Queries;
using System;
using System.Threading;
using System.Threading.Tasks;
using XboxMusic.Data;

namespace XboxMusic.Data
{
    public class AlbumHeaderDataSource : QueryDataSource<AlbumHeader, AlbumsQuery, AlbumsSortBy>
    {
        /// <summary>
        /// This is the only caller of the private constructor, so groupTitles always passes through
        /// CheckNonNull before the base constructor tests it for isGrouped.
        /// </summary>
        public static AlbumHeaderDataSource CreateGrouped(
            ThreadingService threadingService,
            MediaAvailability availabilityFilter,
            AlbumsSortBy sortBy,
            Microsoft.Entertainment.Application.ICharacterGroupings groupTitles)
        {
            groupTitles.CheckNonNull("groupTitles");

            return new AlbumHeaderDataSource(threadingService, availabilityFilter, sortBy, groupTitles);
        }

        private AlbumHeaderDataSource(ThreadingService threadingService,
                               MediaAvailability availabilityFilter,
                               AlbumsSortBy sortBy,
                               Microsoft.Entertainment.Application.ICharacterGroupings groupTitles)
            : base(threadingService, availabilityFilter, sortBy, isGrouped: groupTitles != null)
        {
            this.CharacterGroupings = groupTitles;
        }

        protected override AlbumsQuery CreateQuery()
        {
            AlbumsQuery query = new AlbumsQuery();
            // The query takes integer flags, so the IsGrouped bool is mapped to 1 or 0. The sort
            // and availability come straight from the values given to CreateGrouped.
            query.GroupsEnabled = IsGrouped ? 1 : 0;
            query.PrimarySortBy = this.SortBy;
            query.MediaAvailability = this.AvailabilityFilter;
            query.ComplexFieldsEnabled = 0;

            return query;
        }

        protected override Task<int> GetCountAsync(AlbumsQuery query)
        {
            return query.GetCountAsync().AsTask<int>();
        }

        protected override async Task<GroupDefinitionsResult> GetGroupDefinitionsAsync(AlbumsQuery query)
        {
            Microsoft.Entertainment.Queries.IQueryResult queryResult = await query.GetGroupsAsync();
            string json = queryResult.Json;
            GroupDefinitionsResult groupsResult = EntPlatJsonParser.ParseGroups(json);
            return groupsResult;

        }

        protected override async Task<QueryDataSourceResult<AlbumHeader>> ExecuteAsync(AlbumsQuery query, int startAt, int maxRows, CancellationToken cancel)
        {
            // Cancellation is tested before and after the awaited query rather than passed into
            // it. A cancel during the query is only noticed once the query finishes, and then it
            // skips parsing.
            cancel.ThrowIfCancellationRequested();

            // The cursor and page size set the window: startAt 80 with maxRows 25 asks for up to
            // 25 headers starting at row 80.
            query.SetCursorPosition(startAt);
            query.PageSize = maxRows;
            
            IQueryResult queryResult = await query.ExecuteAsync();

            cancel.ThrowIfCancellationRequested();

            // Here we are in task context. 
            AlbumHeadersResult result = EntPlatJsonParser.ParseAlbumHeaders(queryResult.Json);
            return new QueryDataSourceResult<AlbumHeader>(result.ResultSet, result.TotalCount);
        }

        protected override void Refresh(AlbumsQuery query)
        {
            query.RefreshAsync();
        }
    }

}

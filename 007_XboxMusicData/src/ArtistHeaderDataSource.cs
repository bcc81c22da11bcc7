/*
 * Serves artist headers to a paged list by wrapping a PeopleQuery, in the same pattern as the
 * album source. CreateGrouped constructs it, and CreateQuery builds the query from the stored
 * sort, availability and grouping settings. The other overrides use that query to get a count,
 * group definitions, a page of headers or a refresh. EntPlatJsonParser parses the group and header
 * JSON.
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
    internal class ArtistHeaderDataSource : QueryDataSource<ArtistHeader, PeopleQuery, PeopleSortBy>
    {
        public static ArtistHeaderDataSource CreateGrouped(
            ThreadingService threadingService,
            MediaAvailability availabilityFilter,
            PeopleSortBy sortBy,
            Microsoft.Entertainment.Application.ICharacterGroupings groupTitles)
        {
            groupTitles.CheckNonNull("groupTitles");

            return new ArtistHeaderDataSource(threadingService, availabilityFilter, sortBy, groupTitles);
        }

        private ArtistHeaderDataSource(ThreadingService threadingService,
                               MediaAvailability availabilityFilter,
                               PeopleSortBy sortBy,
                               Microsoft.Entertainment.Application.ICharacterGroupings groupTitles)
            : base(threadingService, availabilityFilter, sortBy, isGrouped: groupTitles != null)
        {
            this.CharacterGroupings = groupTitles;
        }

        protected override PeopleQuery CreateQuery()
        {
            PeopleQuery query = new PeopleQuery();
            query.GroupsEnabled = IsGrouped ? 1 : 0;
            query.PrimarySortBy = this.SortBy;
            query.MediaAvailability = this.AvailabilityFilter;
            // This is the one setting that differs from the album query: ArtistOf is set to Any.
            // Grouping, sort, availability and ComplexFieldsEnabled are set the same way.
            query.ArtistOf = ArtistOf.Any;
            query.ComplexFieldsEnabled = 0;

            return query;
        }

        protected override Task<int> GetCountAsync(PeopleQuery query)
        {
            return query.GetCountAsync().AsTask<int>();
        }

        protected override async Task<GroupDefinitionsResult> GetGroupDefinitionsAsync(PeopleQuery query)
        {
            Microsoft.Entertainment.Queries.IQueryResult queryResult = await query.GetGroupsAsync();
            string json = queryResult.Json;
            // The groups JSON is parsed directly into the GroupDefinitionsResult that this
            // override returns.
            return EntPlatJsonParser.ParseGroups(json);

        }

        protected override async Task<QueryDataSourceResult<ArtistHeader>> ExecuteAsync(PeopleQuery query, int startAt, int maxRows, CancellationToken cancel)
        {
            // Cancellation is only tested around the awaited query and is not passed to it, so a
            // cancel during the query is noticed after it completes.
            cancel.ThrowIfCancellationRequested();

            query.SetCursorPosition(startAt);
            query.PageSize = maxRows;

            IQueryResult queryResult = await query.ExecuteAsync();

            cancel.ThrowIfCancellationRequested();

            // Here we are in task context. 
            ArtistHeadersResult result = EntPlatJsonParser.ParseArtistHeaders(queryResult.Json);
            // Each page's ResultSet is returned together with the TotalCount parsed from the same
            // JSON.
            return new QueryDataSourceResult<ArtistHeader>(result.ResultSet, result.TotalCount);
        }

        protected override void Refresh(PeopleQuery query)
        {
            query.RefreshAsync();
        }
    }
}

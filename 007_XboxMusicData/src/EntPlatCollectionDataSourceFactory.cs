/*
 * Builds the grouped song, artist and album list sources over the platform queries. Each method
 * creates the matching query data source with a fixed sort and the group titles given to the
 * constructor. It then wraps that source in a PagedDataSource with its own paging settings on the
 * same ThreadingService. Every source from one factory shares that threading service and
 * group-titles instance.
 */
using Microsoft.Entertainment;
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.ApplicationFramework.Data;
using Microsoft.Entertainment.Platform;

namespace XboxMusic.Data
{
    public class EntPlatCollectionDataSourceFactory : CollectionDataSourceFactory
    {
        private ThreadingService threading;

        /// <summary>
        /// The sorts are fixed and callers cannot choose them: songs are ordered by album, and
        /// artists and albums by name.
        /// </summary>
        const Microsoft.Entertainment.Queries.TracksSortBy SongsListSortBy = Microsoft.Entertainment.Queries.TracksSortBy.Album;
        const Microsoft.Entertainment.Queries.PeopleSortBy PeopleListSortBy = Microsoft.Entertainment.Queries.PeopleSortBy.Name;
        const Microsoft.Entertainment.Queries.AlbumsSortBy AlbumsListSortBy = Microsoft.Entertainment.Queries.AlbumsSortBy.Name;


        private readonly Microsoft.Entertainment.Application.ICharacterGroupings expectedGroupTitles;

        public EntPlatCollectionDataSourceFactory(ThreadingService threadingService,
                                                  Microsoft.Entertainment.Application.ICharacterGroupings expectedGroupTitles)
        {
            this.threading = threadingService;
            // The group titles are required here and reused by every source this factory creates.
            // Each source is grouped because its groupTitles is non-null.
            this.expectedGroupTitles = expectedGroupTitles.CheckNonNull("expectedGroupTitles");
        }

        public override IDataSource<SongHeader> CreateGroupedSongsListDataSource(MediaAvailability availability)
        {
            // Create a query data source that represents the entire collection.
            SongHeaderDataSource songQueryDataSource = SongHeaderDataSource.CreateGrouped(threading,
                availability,
                SongsListSortBy,
                this.expectedGroupTitles);

            // Songs are paged 40 rows at a time with up to 5 active pages, 200 rows in all, and
            // paging windows of 10 both backward and forward.
            PagedDataSource<SongHeader> songsList = new PagedDataSource<SongHeader>(threading, songQueryDataSource, new PagedDataSourceConfiguration()
            {
                MaxActivePages = 5,
                PageSize = 40,
                BackwardPagingWindowSize = 10,
                ForwardPagingWindowSize = 10,
            });

            return songsList;
        }

        public override IDataSource<ArtistHeader> CreateGroupedArtistsListDataSource(MediaAvailability availability)
        {
            ArtistHeaderDataSource artistQueryDataSource = ArtistHeaderDataSource.CreateGrouped(threading,
                availability,
                PeopleListSortBy,
                this.expectedGroupTitles);

            PagedDataSource<ArtistHeader> artistsList = new PagedDataSource<ArtistHeader>(threading, artistQueryDataSource, new PagedDataSourceConfiguration()
            {
                MaxActivePages = 5,
                PageSize = 50,
                BackwardPagingWindowSize = 10,
                ForwardPagingWindowSize = 10,
            });
            return artistsList;
        }

        public override IDataSource<AlbumHeader> CreateGroupedAlbumsListDataSource(MediaAvailability availability)
        {
            AlbumHeaderDataSource albumQueryDataSource = AlbumHeaderDataSource.CreateGrouped(threading,
                availability,
                AlbumsListSortBy,
                this.expectedGroupTitles);

            // Albums use fewer, smaller pages than songs and artists: 3 of 25 (75 rows) against 5
            // of 40 (200) and 5 of 50 (250). The paging windows are the same.
            PagedDataSource<AlbumHeader> albumsList = new PagedDataSource<AlbumHeader>(threading, albumQueryDataSource, new PagedDataSourceConfiguration()
            {
                MaxActivePages = 3,
                PageSize = 25,
                BackwardPagingWindowSize = 10,
                ForwardPagingWindowSize = 10,
            });
            return albumsList;
        }
    }
}

/*
 * Abstract factory for the grouped song, artist and album list sources. Each method takes an
 * availability filter and returns an IDataSource of the matching header type.
 */
using Microsoft.Entertainment.ApplicationFramework.Data;
using Microsoft.Entertainment.Platform;
using XboxMusic.Data;

namespace XboxMusic.Data
{
    public abstract class CollectionDataSourceFactory
    {
        public abstract IDataSource<SongHeader> CreateGroupedSongsListDataSource(MediaAvailability availabilityFilter);
        public abstract IDataSource<ArtistHeader> CreateGroupedArtistsListDataSource(MediaAvailability availabilityFilter);
        public abstract IDataSource<AlbumHeader> CreateGroupedAlbumsListDataSource(MediaAvailability availabilityFilter);
    }
}

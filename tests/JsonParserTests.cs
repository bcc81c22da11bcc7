/*
 * Checks that each EntPlatJsonParser method maps its JSON fields onto song, album and artist
 * headers, groups, changes or song ids. Malformed input gives an empty or null result and writes a
 * report to Console.Error, except for song ids, which throw. A change name the parser does not
 * know fails only when the changes are enumerated.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Entertainment.ApplicationFramework.Data;
using Xunit;
using XboxMusic.Data;

namespace Tests
{
    public class JsonParserTests
    {
        [Fact]
        public void EachParserReadsItsJson()
        {
            var songs = EntPlatJsonParser.ParseSongHeaders("{\"ResultSet\":[{\"ObjectId\":5,\"Title\":\"T\",\"AlbumId\":2,\"ArtistName\":\"A\",\"ServiceMediaId\":\"ID\",\"FilePath\":\"zmdb://42\"}],\"TotalCount\":9}");
            var song = songs.ResultSet.Single();
            Assert.Equal(new object[] { 9, 5, "T", 2, "A", "id", 42, null }, new object[] { songs.TotalCount, song.ObjectId, song.Title, song.AlbumObjectId, song.ArtistName, song.ServiceMediaId, song.ZMediaItemId, song.FilePath });
            // A plain file path is not a zmdb link, so ZMediaItemId stays 0.
            Assert.Equal(0, EntPlatJsonParser.ParseSongHeaders("{\"ResultSet\":[{\"FilePath\":\"C:\\\\a.mp3\"}]}").ResultSet[0].ZMediaItemId);

            var album = EntPlatJsonParser.ParseAlbumHeaders("{\"ResultSet\":[{\"Title\":\"Al\",\"ImageUrl\":\"u\",\"TotalTracksCount\":3}],\"TotalCount\":1}").ResultSet.Single();
            // Title maps to AlbumName and ImageUrl maps to LocalImageUrl.
            Assert.Equal(new object[] { "Al", "u", 3 }, new object[] { album.AlbumName, album.LocalImageUrl, album.TotalTracksCount });
            Assert.Equal("Ar", EntPlatJsonParser.ParseArtistHeaders("{\"ResultSet\":[{\"Name\":\"Ar\"}]}").ResultSet.Single().ArtistName);

            var group = EntPlatJsonParser.ParseGroups("{\"Groups\":[{\"Title\":\"b\",\"FirstItemIndex\":3,\"Count\":2,\"ItemsCount\":2}]}").Groups.Single();
            Assert.Equal(new object[] { "b", 3, 2 }, new object[] { group.Title, group.FirstItemIndex, group.Count });

            var changes = EntPlatJsonParser.ParseChanges("{\"changes\":[{\"change\":\"Add\",\"index\":1},{\"change\":\"Remove\",\"index\":0},{\"change\":\"Update\",\"index\":2}],\"TotalCount\":4}");
            Assert.Equal(4, changes.TotalCount);
            Assert.Equal(new[] { DataSourceChangeType.Add, DataSourceChangeType.Remove, DataSourceChangeType.Update }, changes.Changes.Select(c => c.ChangeType));
            Assert.Equal(new[] { 1, 0, 2 }, changes.Changes.Select(c => c.Index));

            // An entry without ObjectId gives 0, and JSON without ResultSet gives no ids.
            Assert.Equal(new[] { 3, 0, 7 }, EntPlatJsonParser.ParseSongIds("{\"ResultSet\":[{\"ObjectId\":3},{},{\"ObjectId\":7}]}"));
            Assert.Empty(EntPlatJsonParser.ParseSongIds("{\"Other\":1}"));
        }

        [Fact]
        public void MalformedJsonGivesAnEmptyResultAndAReport()
        {
            var error = Console.Error;
            var report = new StringWriter();
            // Console.Error is redirected to capture the report, and the finally block restores it
            // even if an assertion fails.
            Console.SetError(report);
            try
            {
                // Malformed song headers leave ResultSet null, while groups and changes come back
                // as empty lists.
                Assert.Null(EntPlatJsonParser.ParseSongHeaders("{not json").ResultSet);
                Assert.Empty(EntPlatJsonParser.ParseGroups("[1,").Groups);
                Assert.Empty(EntPlatJsonParser.ParseChanges("{not json").Changes);
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("ship assert", report.ToString());
            // ToList forces the whole sequence, so the failure is seen whether it happens on the
            // call or during enumeration.
            Assert.ThrowsAny<Exception>(() => EntPlatJsonParser.ParseSongIds("{not json").ToList());
        }

        [Fact]
        public void AnUnknownChangeNameThrowsWhenTheChangesAreRead()
        {
            var changes = EntPlatJsonParser.ParseChanges("{\"changes\":[{\"change\":\"Reset\",\"index\":0}],\"TotalCount\":0}");
            // Parsing "Reset" succeeded above; the exception comes only when Changes is
            // enumerated.
            Assert.Throws<ArgumentOutOfRangeException>(() => changes.Changes.ToList());
        }
    }
}

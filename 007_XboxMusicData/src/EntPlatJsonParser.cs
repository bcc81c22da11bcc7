/*
 * Turns JSON text returned by entertainment-platform queries into typed result objects. Most
 * parsers go through ParseJson, which deserializes with DataContractJsonSerializer. On an
 * exception or a null result, ParseJson reports the error and returns a new empty instance, so
 * those callers never receive null. ParseChanges maps change names to DataSourceChangeType values,
 * and ParseSongHeaders also derives each song's ZMediaItemId. ParseSongIds skips the serializer
 * and reads ObjectId tokens directly with Json.NET.
 */
using Microsoft.Entertainment.ApplicationFramework;
using Microsoft.Entertainment.ApplicationFramework.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace XboxMusic.Data
{
    public static class EntPlatJsonParser
    {
        public static DataSourceChangesResult ParseChanges(string fromJson)
        {
            var jsonResult = ParseJson<EntPlatChangeSet>(fromJson);

            // The changes array is mapped lazily, so an unrecognised change name throws only when
            // the caller enumerates, not here. A null changes array, as in the empty result of a
            // parse failure, reads as no changes.
            var dataSourceChanges = new DataSourceChangesResult(ParseChangesArray(jsonResult.changes ?? new EntPlatChange[0]), jsonResult.TotalCount);

            return dataSourceChanges;
        }

        /// <summary>
        /// Each element becomes one DataSourceChange in input order, and the server's index is
        /// passed through unchanged.
        /// </summary>
        static IEnumerable<DataSourceChange> ParseChangesArray(EntPlatChange[] changes)
        {
            foreach (var change in changes)
            {
                yield return new DataSourceChange(ParseChangeType(change.change), change.index);
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "add" or a null name falls to the default and
        /// throws.
        /// </summary>
        static DataSourceChangeType ParseChangeType(string changeType)
        {
            switch (changeType) {
                case "Add":
                    return DataSourceChangeType.Add;

                case "Remove":
                    return DataSourceChangeType.Remove;

                case "Update":
                    return DataSourceChangeType.Update;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static GroupDefinitionsResult ParseGroups(string fromJson)
        {
            var groupDefinitionsResult = ParseJson<GroupDefinitionsResult>(fromJson);

            return groupDefinitionsResult;
        }

        public static SongHeadersResult ParseSongHeaders(string fromJson)
        {
            #pragma warning disable 612, 618
            var songHeadersSelection = ParseJson<SongHeadersResult>(fromJson);

            // An empty result left by a parse failure has a null ResultSet, so this check skips
            // it.
            if (songHeadersSelection.ResultSet != null)
            {
                foreach (var songHeader in songHeadersSelection.ResultSet)
                {
                    songHeader.InitZMediaItemId();
                }
            }

            return songHeadersSelection;
            #pragma warning restore 612, 618
        }

        public static ArtistHeadersResult ParseArtistHeaders(string fromJson)
        {
            var artistHeadersSelection = ParseJson<ArtistHeadersResult>(fromJson);

            return artistHeadersSelection;
        }

        public static AlbumHeadersResult ParseAlbumHeaders(string fromJson)
        {
            var albumHeadersSelection = ParseJson<AlbumHeadersResult>(fromJson);
            
            return albumHeadersSelection;
        }

        /// <summary>
        /// This is an iterator, so JObject.Parse runs only on first enumeration, and malformed JSON
        /// throws there rather than falling back to an empty result. A missing or non-array
        /// ResultSet yields nothing.
        /// </summary>
        public static IEnumerable<int> ParseSongIds(string fromJson)
        {
            var jsonResult = JObject.Parse(fromJson);
            var objects = jsonResult.SelectToken("ResultSet") as JArray;
            if (objects != null)
            {
                foreach (var obj in objects)
                {
                    // A missing ObjectId reads as 0.
                    int intValue = obj.SelectToken("ObjectId").JsonValueToInt();
                    yield return intValue;
                }
            }
        }

        /// <summary>
        /// The class and new() constraints let the fallback build an empty T.
        /// </summary>
        static T ParseJson<T>(string fromJson) where T : class, new()
        {
            T result = null;

            // A null fromJson throws from GetBytes here, before the try can catch it.
            using (var jsonStream = new MemoryStream(Encoding.UTF8.GetBytes(fromJson)))
            {
                var deserializer = new DataContractJsonSerializer(typeof(T));

                try
                {
                    // The as cast turns an object of another type into null, which the fallback
                    // then replaces.
                    result = deserializer.ReadObject(jsonStream) as T;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                    result = null;
                }
            }

            if(result == null)
            {
                // return an empty result if there was an error or jsonResult wasn't present
                result = new T();
            }

            return result;
        }

        static void LogException(Exception ex)
        {
            try
            {
                var shipAssertProvider = new Microsoft.Entertainment.Infrastructure.ShipAssertProvider();
                // Null Source and StackTrace are replaced with empty strings, and the full
                // exception text goes in as the message.
                shipAssertProvider.ShipAssert(ex.Source ?? String.Empty, String.Empty, ex.StackTrace ?? String.Empty, ex.ToString(), 0);
            }
            catch
            {
                // We're already responding to a catastrophic exception, nothing we can do here...
            }
        }
    }
}

/*
 * Converts Json.NET tokens that may be null, as SelectToken returns for a missing path, to bool,
 * int or string, with a default in place of null. A token that is present but not convertible
 * throws from the cast.
 */
using Microsoft.Entertainment.ApplicationFramework;
using Newtonsoft.Json.Linq;

namespace XboxMusic.Data
{
    /// <summary>
    /// Extension functions for dealing with JSON tokens.
    /// </summary>
    internal static class JsonExtensions
    {
        public static bool JsonValueToBool(this JToken token, bool defaultValue = false)
        {
            return (token != null) ? (bool)token : defaultValue;
        }

        public static int JsonValueToInt(this JToken token, int defaultValue = 0)
        {
            return (token != null) ? (int)token : defaultValue;
        }

        public static string JsonValueToString(this JToken token)
        {
            return (token != null) ? (string)token : string.Empty;
        }
    }
}

// Stand-in for the media platform's application pieces: the character groupings that the app
// hands to its grouped lists (Microsoft.Entertainment.Application), the availability filter
// (Microsoft.Entertainment.Platform) and the ship-assert reporter
// (Microsoft.Entertainment.Infrastructure), which writes its report to standard error.
using System;

namespace Microsoft.Entertainment.Application
{
    public interface ICharacterGroupings
    {
        int Size { get; }
        string GetItemGroup(int index);
    }

    /// <summary>
    /// The groupings the app hands in: "#" for anything that is not a letter, then a to z.
    /// </summary>
    public class CharacterGroupings : ICharacterGroupings
    {
        public int Size
        {
            get { return 27; }
        }

        public string GetItemGroup(int index)
        {
            return index == 0 ? "#" : ((char)('a' + index - 1)).ToString();
        }

        /// <summary>
        /// The group that a sort key falls in, by its first character.
        /// </summary>
        public static string GroupOf(string sortKey)
        {
            char first = string.IsNullOrEmpty(sortKey) ? '#' : char.ToLowerInvariant(sortKey[0]);
            return first >= 'a' && first <= 'z' ? first.ToString() : "#";
        }
    }
}

namespace Microsoft.Entertainment.Platform
{
    public enum MediaAvailability
    {
        Any = 0,
        /// <summary>
        /// Only what plays from the phone itself.
        /// </summary>
        Local = 1,
    }
}

namespace Microsoft.Entertainment.Infrastructure
{
    public class ShipAssertProvider
    {
        public void ShipAssert(string source, string file, string stackTrace, string message, uint line)
        {
            Console.Error.WriteLine("ship assert from {0}{1}: {2}", source, line != 0 ? " line " + line : "", message);
            if (!string.IsNullOrEmpty(stackTrace))
                Console.Error.WriteLine(stackTrace);
        }
    }
}

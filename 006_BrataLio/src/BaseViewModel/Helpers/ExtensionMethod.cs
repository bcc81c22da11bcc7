using System;
using System.IO;
using Windows.UI.StartScreen;

namespace BrataLio.BaseViewModel.Helpers
{
    public static class ExtensionMethod
    {
        public static String NavigationUrl(this SecondaryTile tile)
        {
            // Drops the first character; an empty Arguments string throws
            // ArgumentOutOfRangeException.
            return tile.Arguments.Substring(1);
        }

        public static void WriteString(this BinaryWriter writer, string value)
        {
            // BinaryWriter.Write throws on null, so null is written as an empty string.
            writer.Write(value ?? string.Empty);
        }
    }
}

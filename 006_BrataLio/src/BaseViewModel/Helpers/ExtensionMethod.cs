using System;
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
    }
}

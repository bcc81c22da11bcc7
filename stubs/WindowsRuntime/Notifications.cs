// Stand-in for the Windows Runtime's tile notifications (Windows.UI.Notifications). The start
// screen keeps the app tile's current content, the XML of the last update, for the host's part
// to read; after Clear it holds nothing.
using Windows.Data.Xml.Dom;

namespace Windows.UI.Notifications
{
    public sealed class TileNotification
    {
        public TileNotification(XmlDocument content)
        {
            this.Content = content;
        }

        public XmlDocument Content { get; private set; }
    }

    public static class TileUpdateManager
    {
        public static TileUpdater CreateTileUpdaterForApplication()
        {
            return new TileUpdater();
        }
    }

    public sealed class TileUpdater
    {
        private static readonly object tileLock = new object();
        private static string applicationTile;

        /// <summary>
        /// The app tile's content as the start screen shows it; null when it shows its default.
        /// </summary>
        public static string ApplicationTile
        {
            get { lock (tileLock) { return applicationTile; } }
        }

        public void Update(TileNotification notification)
        {
            lock (tileLock) { applicationTile = notification.Content.GetXml(); }
        }

        public void Clear()
        {
            lock (tileLock) { applicationTile = null; }
        }
    }
}

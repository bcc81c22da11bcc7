/*
 * Refreshes the application's live tile from the current playback queue when the background task
 * runs. Run connects to the queue and reads its play state. Depending on that state, it fills the
 * tile with the current item's artwork and artist name, clears the tile, or leaves it untouched,
 * and then disconnects. The mediaQueue field carries the connection between these calls, so
 * ConnectMediaQueue must succeed before the read helpers are useful. The read helpers log failures
 * and fall back to Stopped or null.
 */
using System;
using System.IO;

using Windows.ApplicationModel.Background;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Microsoft.Entertainment.Infrastructure;
using Microsoft.Entertainment.Playback;

namespace XboxMusic.TileUpdateTask
{
    public sealed class LiveTileUpdateTask : IBackgroundTask
    {
        /// <summary>
        /// Holds the queue connection for one run; null means not connected, and ConnectMediaQueue
        /// sets it back to null if creation or Connect throws.
        /// </summary>
        private IMediaQueue mediaQueue = null;
        private const string ParisImageUriTemplate = "http://musicimage.xboxlive.com/catalog/music.{0}/image?locale={1}&w={2}&h={3}&mode=scale";
        /// <summary>
        /// Each of the three tile sizes has one image and two text elements; UpdateLiveTile
        /// rewrites every image src and every text element across all bindings at once.
        /// </summary>
        private const string LiveTileTemplate = " \r\n                <tile>\r\n                    <visual version=\"2\" branding=\"none\">\r\n                        <binding template=\"TileSquare71x71_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                        <binding template=\"TileSquare150x150_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                        <binding template=\"TileWide310x150_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                    </visual>\r\n                </tile>";
        /// <summary>
        /// Sending an empty tile element as a notification replaces whatever content the tile was
        /// showing.
        /// </summary>
        private const string EmptyTileTemplate = "<tile/>";
        private const int ArtImageWidth = 240;
        private const int ArtImageHeight = 240;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // If connecting fails, the tile is not touched and no disconnect is attempted.
            if (this.ConnectMediaQueue())
            {
                PlayState mediaQueuePlayState = this.GetCurrentPlayState();
                // For example, Playing refreshes the tile, while Paused and Transition leave the
                // last shown content in place; any state not listed also does nothing.
                switch (mediaQueuePlayState)
                {
                    case PlayState.Playing:
                        this.UpdateLiveTile();
                        break;

                    case PlayState.Stopped:
                    case PlayState.Empty:
                    case PlayState.ShuttingDown:
                    case PlayState.Initializing:
                        ResetLiveTile();
                        break;

                    case PlayState.Paused:
                    case PlayState.Transition:
                        break;
                }
                // Reached after every branch, including when UpdateLiveTile finds no current item.
                this.DisconnectMediaQueue();
            }
        }

        private void UpdateLiveTile()
        {
            IMediaItem currentMediaItem = this.GetCurrentMediaItem();
            if (currentMediaItem != null)
            {
                XmlDocument tileDOM = new XmlDocument();
                tileDOM.LoadXml(LiveTileUpdateTask.LiveTileTemplate);

                // Set the background artwork
                XmlNodeList imageNodes = tileDOM.GetElementsByTagName("image");
                string imageUri = string.Empty;
                // Art source priority is an existing local file first, then a remote URL, then a
                // catalog URI built from a non-empty MediaId; if none applies, imageUri stays
                // empty and the grey placeholder remains.
                if (!string.IsNullOrEmpty(currentMediaItem.ArtPath) && File.Exists(currentMediaItem.ArtPath))
                {
                    // local file path
                    imageUri = currentMediaItem.ArtPath;
                }
                else if (!string.IsNullOrEmpty(currentMediaItem.ArtUrl))
                {
                    // remote image path
                    imageUri = currentMediaItem.ArtUrl;
                }
                else if (currentMediaItem.MediaId != Guid.Empty)
                {
                    // catalog image
                    imageUri = GetArtImageUri(currentMediaItem.MediaId.ToString(), LiveTileUpdateTask.ArtImageWidth, LiveTileUpdateTask.ArtImageHeight);
                }

                if (!string.IsNullOrEmpty(imageUri))
                {
                    foreach (IXmlNode imageNode in imageNodes)
                    {
                        imageNode.Attributes.GetNamedItem("src").NodeValue = imageUri;
                    }
                }

                // Set the artist name
                if (!string.IsNullOrEmpty(currentMediaItem.ArtistName))
                {
                    XmlNodeList textNodes = tileDOM.GetElementsByTagName("text");
                    foreach (IXmlNode textNode in textNodes)
                    {
                        // Both text lines of every binding get the same artist name; without an
                        // artist name, the template's placeholder words stay.
                        textNode.InnerText = currentMediaItem.ArtistName;
                    }
                }

                // Sent even when neither image nor text was changed, in which case the tile shows
                // the template placeholders.
                UpdateTile(tileDOM);
            }
        }

        private bool ConnectMediaQueue()
        {
            bool result = false;
            // If a connection already exists, this returns true without creating or connecting
            // again.
            if (this.mediaQueue == null)
            {
                try
                {
                    this.mediaQueue = MediaQueue.CreateMediaQueue();
                    this.mediaQueue.Connect();
                    result = true;
                }
                catch (Exception e)
                {
                    this.mediaQueue = null;
                    LogException(e);
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        private void DisconnectMediaQueue()
        {
            // disconnect when task is complete
            if (this.mediaQueue != null)
            {
                // The field keeps its reference after disconnecting, so a later ConnectMediaQueue
                // on the same instance returns true without calling Connect.
                this.mediaQueue.Disconnect();
            }
        }

        private PlayState GetCurrentPlayState()
        {
            // Stopped is the fallback when the read throws, which makes Run reset the tile.
            PlayState result = PlayState.Stopped;
            if (this.mediaQueue != null)
            {
                try
                {
                    result = this.mediaQueue.PlayState;
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return result;
        }

        private IMediaItem GetCurrentMediaItem()
        {
            IMediaItem currentMediaItem = null;
            if (this.mediaQueue != null)
            {
                try
                {
                    // Looks up the item at the queue's current index; any exception is logged and
                    // null is returned, so UpdateLiveTile sends nothing.
                    currentMediaItem = this.mediaQueue.GetItemWithBasicInfoAt(this.mediaQueue.CurrentIndex);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return currentMediaItem;
        }

        private static void UpdateTile(XmlDocument tileDOM)
        {
            TileNotification updatedTile = new TileNotification(tileDOM);
            // The updater targets the application's own primary tile.
            TileUpdateManager.CreateTileUpdaterForApplication().Update(updatedTile);
        }

        private static void ResetLiveTile()
        {
            XmlDocument tileDOM = new XmlDocument();
            tileDOM.LoadXml(LiveTileUpdateTask.EmptyTileTemplate);
            UpdateTile(tileDOM);
        }

        private static void LogException(Exception e)
        {
            try
            {
                ShipAssertProvider shipAssert = new ShipAssertProvider();
                // Null Source and StackTrace become empty strings, and the empty catch below keeps
                // a logging failure from escaping the task.
                shipAssert.ShipAssert(
                    e.Source ?? string.Empty,
                    string.Empty,
                    e.StackTrace ?? string.Empty,
                    e.ToString(),
                    0);
            }
            catch { }
        }

        private static string GetArtImageUri(string id, int width, int height)
        {
            // Fills the template with the id, the current UI culture name such as "en-US", and the
            // size; with both constants at 240, the requested image is 240 by 240.
            string imageIdUri = string.Format(ParisImageUriTemplate, id, System.Globalization.CultureInfo.CurrentUICulture.Name, width, height);

            return imageIdUri;
        }
    }
}

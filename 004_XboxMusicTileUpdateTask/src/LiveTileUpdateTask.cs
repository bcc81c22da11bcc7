/*
 * Refreshes the app's live tile from the current playback state as a background task. Run takes a
 * deferral, initializes the entertainment application and connects a media queue, then reads the
 * play state. The application and queue are kept in two fields that the helper methods share.
 * Depending on the state, it fills an XML tile template with the current item's artist art and
 * name, clears the tile, or leaves it alone. After a successful initialization it shuts both down,
 * and the deferral is completed in a finally block even if something throws.
 */
using System;
using Windows.ApplicationModel.Background;
using Microsoft.Entertainment.Playback;
using Microsoft.Entertainment.Application;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Microsoft.Entertainment.Infrastructure;
using Microsoft.Entertainment;

namespace XboxMusic.TileUpdateTask
{
    public sealed class LiveTileUpdateTask : IBackgroundTask
    {
        /// <summary>
        /// Three bindings (small, medium, wide), each with one image and two text elements; their
        /// defaults stay in place wherever artist data is missing.
        /// </summary>
        private const string LiveTileTemplate = " \r\n                <tile>\r\n                    <visual version=\"2\" branding=\"none\">\r\n                        <binding template=\"TileSquare71x71_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                        <binding template=\"TileSquare150x150_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                        <binding template=\"TileWide310x150_MusicVideo\">\r\n                            <image id=\"1\" src=\"ms-appx:///Images/GreyPreviewImage.png\" />\r\n                            <text id=\"1\">Reserved</text>\r\n                            <text id=\"2\">Music</text>\r\n                        </binding>\r\n                    </visual>\r\n                </tile>";
        /// <summary>
        /// The square size serves both the 71x71 and 150x150 bindings, while the wide binding gets
        /// its own 310x150 image.
        /// </summary>
        const int ArtImageWidth_1x1_and_2x2 = 150;
        const int ArtImageHeight_1x1_and_2x2 = 150;
        const int ArtImageWidth_4x2 = 310;
        const int ArtImageHeight_4x2 = 150;

        /// <summary>
        /// Set by Initialize and read by the play-state and media-item helpers; null means not yet
        /// created or creation failed.
        /// </summary>
        private IMediaQueue mediaQueue = null;
        private Microsoft.Entertainment.Application.Application application = null;

        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            // Keeps the task alive across the awaits below; completing it in finally tells the
            // system the task ended even on an exception.
            BackgroundTaskDeferral backgroundTaskDeferral = taskInstance.GetDeferral();

            try
            {
                // Initialize Microsoft Entertainment Framework
                if (this.Initialize())
                {
                    // If reading the queue throws, this comes back as Stopped, so the tile gets
                    // cleared.
                    PlayState playState = GetCurrentPlayState();
                    switch (playState)
                    {
                        case PlayState.Playing:
                            try
                            {
                                // Any failure while building the tile, such as art retrieval or
                                // XML edits, clears the tile instead of leaving old content.
                                await UpdateLiveTile();
                            }
                            catch (System.Exception)
                            {
                                ResetLiveTile();
                            }
                            break;
                        case PlayState.Closed:
                        case PlayState.Stopped:
                        case PlayState.Initializing:
                        case PlayState.Opening:
                            // States with no active track clear the tile back to its default.
                            ResetLiveTile();
                            break;
                        // Paused and any unlisted state leave whatever the tile currently shows.
                        case PlayState.Paused:
                        default:
                            break;
                    }

                    // Reached only when Initialize returned true.
                    await this.ShutdownAsync();
                }
            }
            finally
            {
                backgroundTaskDeferral.Complete();
            }
        }

        private async System.Threading.Tasks.Task UpdateLiveTile()
        {
            // Null when the queue is missing or the lookup threw; then no tile update is sent.
            IMediaItem mediaItem = GetCurrentMediaItem();
            if (mediaItem != null)
            {
                XmlDocument tileDOM = new XmlDocument();
                tileDOM.LoadXml(LiveTileTemplate);
                String tileUri = String.Empty;
                String tileUri2x1 = String.Empty;

                // Art is fetched only for a known artist; otherwise both URIs stay empty and every
                // binding keeps the grey preview image.
                if (mediaItem.ArtistId != Guid.Empty)
                {
                    ImageManager imageManager = new ImageManager();
                    // Both requests pass identical options and differ only in size: 150x150 for
                    // the square bindings, 310x150 for the wide one.
                    tileUri = await imageManager.RetrieveImageForMediaAsync(mediaItem.ArtistId, ArtImageWidth_1x1_and_2x2, ArtImageHeight_1x1_and_2x2, (ImageSourceFilterFlag)18, (ImageResizeMode)0, (NetworkUsage)1, (ResolutionFallback)2, (ImageCacheType)1, String.Empty);
                    tileUri2x1 = await imageManager.RetrieveImageForMediaAsync(mediaItem.ArtistId, ArtImageWidth_4x2, ArtImageHeight_4x2, (ImageSourceFilterFlag)18, (ImageResizeMode)0, (NetworkUsage)1, (ResolutionFallback)2, (ImageCacheType)1, String.Empty);
                }

                XmlNodeList bindingList = tileDOM.GetElementsByTagName("binding");
                foreach (IXmlNode bindingNode in bindingList)
                {
                    IXmlNode imageNode = bindingNode.SelectSingleNode("image");
                    // The wide binding takes the 310x150 art, and the other two share the 150x150
                    // art; an empty URI keeps the template's src.
                    if (bindingNode.Attributes.GetNamedItem("template").NodeValue.ToString() == "TileWide310x150_MusicVideo")
                    {
                        if(!String.IsNullOrEmpty(tileUri2x1))imageNode.Attributes.GetNamedItem("src").NodeValue = tileUri2x1;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(tileUri)) imageNode.Attributes.GetNamedItem("src").NodeValue = tileUri;
                    }
                }

                // Every text element gets the artist name, so both lines in all three bindings
                // (six nodes) show it; without a name the template text remains.
                if (!String.IsNullOrEmpty(mediaItem.ArtistName))
                {
                    XmlNodeList textList = tileDOM.GetElementsByTagName("text");
                    foreach (IXmlNode textNode in textList)
                    {
                        textNode.InnerText = mediaItem.ArtistName;
                    }
                }

                UpdateTile(tileDOM);
            }
        }

        /// <summary>
        /// Creates the application first, then the queue, each only while its field is null. On
        /// failure that field is reset to null, the exception is logged, and false stops Run from
        /// touching the tile.
        /// </summary>
        private Boolean Initialize()
        {
            if (application == null)
            {
                try
                {
                    application = new Microsoft.Entertainment.Application.Application();
                    application.Init(Microsoft.Entertainment.Application.ExecMode.Application);
                }
                catch (Exception e)
                {
                    application = null;
                    LogException(e);
                    return false;
                }
            }

            if (mediaQueue == null)
            {
                try
                {
                    mediaQueue = MediaQueue.CreateMediaQueue();
                    mediaQueue.Connect();
                }
                catch (Exception e)
                {
                    mediaQueue = null;
                    LogException(e);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Disconnects the queue before shutting down the application, the reverse of Initialize's
        /// order; the fields are not cleared afterward.
        /// </summary>
        private async System.Threading.Tasks.Task ShutdownAsync()
        {
            if (mediaQueue != null)
            {
                mediaQueue.Disconnect();
            }

            if (application != null)
            {
                await application.ShutdownAsync();
            }
        }

        private PlayState GetCurrentPlayState()
        {
            PlayState playState = PlayState.Stopped;

            if (mediaQueue != null)
            {
                try
                {
                    playState = mediaQueue.PlayState;
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }

            return playState;
        }

        private IMediaItem GetCurrentMediaItem()
        {
            IMediaItem mediaItem = null;

            if (mediaQueue != null)
            {
                try
                {
                    // Looks up the item at the queue's current index, with only basic info loaded.
                    mediaItem = mediaQueue.GetItemWithBasicInfoAt(mediaQueue.CurrentIndex);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return mediaItem;
        }

        private static void UpdateTile(XmlDocument tileDOM)
        {
            TileNotification tile = new TileNotification(tileDOM);
            // Sends the document as the application's tile notification, replacing what the tile
            // shows.
            TileUpdateManager.CreateTileUpdaterForApplication().Update(tile);
        }

        private static void ResetLiveTile()
        {
            // Removes the tile notifications so the tile falls back to its default content.
            TileUpdateManager.CreateTileUpdaterForApplication().Clear();
        }

        private static void LogException(Exception e)
        {
            try
            {
                ShipAssertProvider shipAssert = new ShipAssertProvider();
                // Null Source and StackTrace are replaced with empty strings before reporting.
                shipAssert.ShipAssert(e.Source ?? String.Empty, String.Empty, e.StackTrace ?? String.Empty, e.ToString(), 0);
            }
            catch { }
        }
    }
}

// Stand-in for the media platform's playback queue (Microsoft.Entertainment.Playback). The host's
// part sets what is queued, which item is current and the play state; a queue that is not
// available cannot be connected to.
using System;
using System.Collections.Generic;

namespace Microsoft.Entertainment.Playback
{
    public enum PlayState
    {
        Initializing,
        Empty,
        Opening,
        Playing,
        Paused,
        Transition,
        Stopped,
        Closed,
        ShuttingDown,
    }

    public interface IMediaItem
    {
        string ArtPath { get; }
        string ArtUrl { get; }
        Guid MediaId { get; }
        Guid ArtistId { get; }
        string ArtistName { get; }
    }

    public class MediaItem : IMediaItem
    {
        public string ArtPath { get; set; }
        public string ArtUrl { get; set; }
        public Guid MediaId { get; set; }
        public Guid ArtistId { get; set; }
        public string ArtistName { get; set; }
    }

    public interface IMediaQueue
    {
        PlayState PlayState { get; }
        int CurrentIndex { get; }
        void Connect();
        void Disconnect();
        IMediaItem GetItemWithBasicInfoAt(int index);
    }

    public class MediaQueue : IMediaQueue
    {
        private bool connected;

        // The host's part: the queue as the phone's player holds it.
        public static bool IsAvailable = true;
        public static PlayState CurrentPlayState = PlayState.Empty;
        public static int CurrentItemIndex;
        public static List<IMediaItem> Items = new List<IMediaItem>();
        /// <summary>
        /// The connections open now.
        /// </summary>
        public static int Connections;

        public static IMediaQueue CreateMediaQueue()
        {
            return new MediaQueue();
        }

        public PlayState PlayState
        {
            get { this.Connected(); return CurrentPlayState; }
        }

        public int CurrentIndex
        {
            get { this.Connected(); return CurrentItemIndex; }
        }

        public void Connect()
        {
            if (!IsAvailable)
                throw new InvalidOperationException("The media queue is not available.");
            this.connected = true;
            Connections++;
        }

        public void Disconnect()
        {
            if (this.connected)
            {
                this.connected = false;
                Connections--;
            }
        }

        public IMediaItem GetItemWithBasicInfoAt(int index)
        {
            this.Connected();
            return Items[index];
        }

        private void Connected()
        {
            if (!this.connected)
                throw new InvalidOperationException("The media queue is not connected.");
        }
    }
}

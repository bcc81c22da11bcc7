/*
 * Defines an event-tracing provider that timestamps the start and end of app launch, navigation,
 * list loading, result parsing and media-queue work, so durations can be read from a trace.
 * Callers reach one shared instance through Log and call one method per moment to be marked. Each
 * method writes a single event whose ID, task, opcode and level are declared in its Event
 * attribute. The nested Tasks and Opcodes classes only supply the grouping numbers those
 * attributes reference. Most methods come in _Start/_End pairs, and the list-virtualization events
 * are removed from callers unless MEASURE_LIST_VIRTUALIZATION is defined.
 */
using System.Diagnostics;
using System.Diagnostics.Tracing;

namespace XboxMusic.Helper
{
    /// <summary>
    /// Trace sessions enable this provider by the Name or Guid given here. Changing either one
    /// means any collection setup that still uses the old identity stops receiving these events.
    /// </summary>
    [EventSource(Name = "Microsoft-WindowsPhone-Apps-XboxMusic", Guid = "d2b6a184-da39-4c9a-9e0a-8b589b03dec0")]
    public class MusicEventSource : EventSource
    {
        /// <summary>
        /// Created by the static initializer the first time the class is touched, so every caller
        /// shares this one registered provider. The field is not reassigned anywhere in this class.
        /// </summary>
        private static MusicEventSource instance = new MusicEventSource();
        /// <summary>
        /// Entry point for every caller, for example MusicEventSource.Log.PlaySongStart(). It
        /// returns the instance created by the static initializer, so it is not null once the class
        /// has loaded.
        /// </summary>
        public static MusicEventSource Log { get { return instance; } }


        /// <summary>
        /// Task numbers group events by area in a trace viewer. Zero is EventTask.None, which is
        /// why the custom values start at 1.
        /// </summary>
        public class Tasks
        {
            public const EventTask ProcessLifetime = (EventTask)1;
            public const EventTask Navigation = (EventTask)2;
            /// <summary>
            /// The same opcodes (ItemRealized, ExecuteQuery, ParseQueryResult) are used under both
            /// this task and AfterListVirtualization. The opcode alone therefore does not tell
            /// which group an event belongs to.
            /// </summary>
            public const EventTask BeforeListVirtualization = (EventTask)3;
            public const EventTask AfterListVirtualization = (EventTask)4;
            /// <summary>
            /// Groups the add, play, remove and cull events near the end of the class.
            /// </summary>
            public const EventTask MediaQueue = (EventTask)5;
            /// <summary>
            /// Only the AddingItemsToQueue pair below is filed under this task.
            /// </summary>
            public const EventTask PlayerViewModel = (EventTask)6;
        }
        /// <summary>
        /// Custom opcode values start at 11, above predefined EventOpcode values such as Start (1)
        /// and Stop (2), so they do not collide with them. Each Start/End pair sits on two
        /// consecutive numbers.
        /// </summary>
        public class Opcodes
        {
            public const EventOpcode LaunchMusicHubStart = (EventOpcode)11;
            public const EventOpcode LaunchMusicHubEnd = (EventOpcode)12;
            public const EventOpcode ExecuteQueryStart = (EventOpcode)13;
            public const EventOpcode ExecuteQueryEnd = (EventOpcode)14;
            public const EventOpcode ParseQueryResultStart = (EventOpcode)15;
            public const EventOpcode ParseQueryResultEnd = (EventOpcode)16;
            public const EventOpcode ItemRealizedStart = (EventOpcode)17;
            public const EventOpcode ItemRealizedEnd = (EventOpcode)18;
            public const EventOpcode GetNotLoadedStart = (EventOpcode)19;
            public const EventOpcode GetNotLoadedEnd = (EventOpcode)20;
            /// <summary>
            /// The GoTo opcodes are used by the single-shot collection launch events. Those events
            /// have no End method in this class.
            /// </summary>
            public const EventOpcode GoToArtistCollection = (EventOpcode)21;
            public const EventOpcode GoToAlbumCollection = (EventOpcode)22;
            public const EventOpcode GoToSongCollection = (EventOpcode)23;
            public const EventOpcode GoToPlaylist = (EventOpcode)24;
            public const EventOpcode PlaySongStart = (EventOpcode)25;
            public const EventOpcode PlaySongEnd = (EventOpcode)26;
            /// <summary>
            /// Used by the media-queue add, play and remove events, whose Start methods also carry
            /// an item count.
            /// </summary>
            public const EventOpcode MediaQueueAddItemsStart = (EventOpcode)27;
            public const EventOpcode MediaQueueAddItemsEnd = (EventOpcode)28;
            public const EventOpcode MediaQueuePlayItemsStart = (EventOpcode)29;
            public const EventOpcode MediaQueuePlayItemsEnd = (EventOpcode)30;
            public const EventOpcode MediaQueueRemoveItemsEnd = (EventOpcode)31;
            public const EventOpcode MediaQueueRemoveItemsStart = (EventOpcode)32;
            /// <summary>
            /// Used by the cull pair, which is filed under the MediaQueue task rather than
            /// PlayerViewModel.
            /// </summary>
            public const EventOpcode PlayerViewModelCullPlayedSongsStart = (EventOpcode)33;
            public const EventOpcode PlayerViewModelCullPlayedSongsEnd = (EventOpcode)34;
            public const EventOpcode AddingItemsToQueueStart = (EventOpcode)35;
            public const EventOpcode AddingItemsToQueueEnd = (EventOpcode)36;
        }
        /// <summary>
        /// Each ID is built by OR-ing shifted fields: 1 &lt;&lt; 8 is 256. Every ID in the class
        /// must be distinct. The number in the attribute must also equal the one passed to
        /// WriteEvent, because EventSource checks that the two agree when it builds its manifest.
        /// </summary>
        [Event(1 << 8, Level = EventLevel.Informational, Opcode = Opcodes.LaunchMusicHubStart, Task = Tasks.ProcessLifetime, Message = "LaunchMusicHubStart")]
        public void LaunchMusicHubStart()
        {
            // With no payload, only the event's identity is recorded. If no session has enabled
            // this source, WriteEvent returns without writing anything.
            this.WriteEvent(1 << 8);
        }

        /// <summary>
        /// Closes the span opened by LaunchMusicHubStart under the ProcessLifetime task.
        /// </summary>
        [Event(1 << 8 | 1 << 4, Level = EventLevel.Informational, Opcode = Opcodes.LaunchMusicHubEnd, Task = Tasks.ProcessLifetime, Message = "LaunchMusicHubEnd")]
        public void LaunchMusicHubEnd()
        {

            // 1 << 8 | 1 << 4 = 256 + 16 = 272.
            WriteEvent(1 << 8 | 1 << 4);
        }
        /// <summary>
        /// 3 &lt;&lt; 8 = 768. This is the only event filed under the Navigation task; the other
        /// collection launches below use ProcessLifetime.
        /// </summary>
        [Event(3 << 8, Level = EventLevel.Informational, Opcode = Opcodes.GoToArtistCollection, Task = Tasks.Navigation, Message = "LaunchArtistCollectionStart")]
        public void LaunchArtistCollectionStart()
        {

            // No End counterpart exists, so the trace records only the moment this navigation
            // began.
            WriteEvent(3 << 8);
        }
        /// <summary>
        /// 5 &lt;&lt; 8 = 1280, another single-shot launch mark with no End method.
        /// </summary>
        [Event(5 << 8, Level = EventLevel.Informational, Opcode = Opcodes.GoToAlbumCollection, Task = Tasks.ProcessLifetime, Message = "LaunchAlbumCollectionStart")]
        public void LaunchAlbumCollectionStart()
        {

            WriteEvent(5 << 8);
        }
        /// <summary>
        /// 7 &lt;&lt; 8 = 1792, which is also the base of every list-virtualization ID below. Those
        /// IDs all add a non-zero low part, so none of them equals 1792.
        /// </summary>
        [Event(7 << 8, Level = EventLevel.Informational, Opcode = Opcodes.GoToSongCollection, Task = Tasks.ProcessLifetime, Message = "LaunchSongCollectionStart")]
        public void LaunchSongCollectionStart()
        {

            WriteEvent(7 << 8);
        }
        /// <summary>
        /// Conditional removes calls to this method from any caller compiled without
        /// MEASURE_LIST_VIRTUALIZATION, so ordinary builds pay nothing at the call site. The symbol
        /// is checked where the call is compiled, not where this class is compiled. The method and
        /// its event still remain part of the provider.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 1, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_OnItemRealized_Start")]
        public void SongListControl_OnItemRealized_Start()
        {
            // 7 << 8 | 0 << 4 | 1 = 1793. The 0 << 4 term contributes zero.
            this.WriteEvent(7 << 8 | 0 << 4 | 1);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 2, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_OnItemRealized_End")]
        public void SongListControl_OnItemRealized_End()
        {
            // 1794. It ends the span begun by the method above; the Start and End calls must
            // bracket the same work for the measured duration to mean anything.
            this.WriteEvent(7 << 8 | 0 << 4 | 2);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 3, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryStart, Task = Tasks.BeforeListVirtualization, Message = "SongsRequest_ExecuteRequest_Start")]
        public void SongsRequest_ExecuteRequest_Start()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 3);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 4, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryEnd, Task = Tasks.BeforeListVirtualization, Message = "SongsRequest_ExecuteRequest_End")]
        public void SongsRequest_ExecuteRequest_End()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 4);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 5, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.BeforeListVirtualization, Message = "SongCollection_SetResult_Start")]
        public void SongCollection_SetResult_Start()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 5);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 6, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.BeforeListVirtualization, Message = "SongCollection_SetResult_End")]
        public void SongCollection_SetResult_End()
        {
            // 7 << 8 | 0 << 4 | 6 = 1798.
            this.WriteEvent(7 << 8 | 0 << 4 | 6);
        }
        /// <summary>
        /// Uses the GetNotLoaded opcodes, 19 and 20, giving IDs 1799 and 1800.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 7, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedStart, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_OnItemRealized_GetNotLoadedList_Start")]
        public void SongListControl_OnItemRealized_GetNotLoadedList_Start()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 7);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 8, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedEnd, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_OnItemRealized_GetNotLoadedList_End")]
        public void SongListControl_OnItemRealized_GetNotLoadedList_End()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 8);
        }

        /// <summary>
        /// The QueryDataSource and parser events move to the AfterListVirtualization task while
        /// reusing the same opcodes. This ID is 1792 + 0 + 9 = 1801.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 0 << 4 | 9, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.AfterListVirtualization, Message = "QueryDataSource_GetRowsAsync_Start")]
        public void QueryDataSource_GetRowsAsync_Start()
        {
            this.WriteEvent(7 << 8 | 0 << 4 | 9);
        }
        /// <summary>
        /// Once the low part reaches 9, the sequence continues at 1 &lt;&lt; 4 | 0, so the ID jumps
        /// from 1801 to 1808. IDs 1802 to 1807 are not assigned in this class.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 0, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.AfterListVirtualization, Message = "QueryDataSource_GetRowsAsync_End")]
        public void QueryDataSource_GetRowsAsync_End()
        {
            // 1792 + 16 + 0 = 1808.
            this.WriteEvent(7 << 8 | 1 << 4 | 0);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 1, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryStart, Task = Tasks.AfterListVirtualization, Message = "QueryDataSource_ExecuteAsync_Start")]
        public void QueryDataSource_ExecuteAsync_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 1);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 2, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryEnd, Task = Tasks.AfterListVirtualization, Message = "QueryDataSource_ExecuteAsync_End")]
        public void QueryDataSource_ExecuteAsync_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 2);
        }
        /// <summary>
        /// The three parser pairs for song, album and artist headers all use
        /// ParseQueryResultStart/End. They are distinguished only by ID (1811 to 1816) and message.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 3, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseSongHeaders_Start")]
        public void EntPlatJsonParser_ParseSongHeaders_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 3);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 4, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseSongHeaders_End")]
        public void EntPlatJsonParser_ParseSongHeaders_End()
        {
            // 1792 + 16 + 4 = 1812.
            this.WriteEvent(7 << 8 | 1 << 4 | 4);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 5, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseAlbumHeaders_Start")]
        public void EntPlatJsonParser_ParseAlbumHeaders_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 5);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 6, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseAlbumHeaders_End")]
        public void EntPlatJsonParser_ParseAlbumHeaders_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 6);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 7, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseArtistHeaders_Start")]
        public void EntPlatJsonParser_ParseArtistHeaders_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 7);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 8, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.AfterListVirtualization, Message = "EntPlatJsonParser_ParseArtistHeaders_End")]
        public void EntPlatJsonParser_ParseArtistHeaders_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 8);
        }
        /// <summary>
        /// Task membership is not encoded in the ID. These selector events continue the same
        /// numeric run, 1817 onward, but go back to the BeforeListVirtualization task.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 9, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "AlbumSelectorOnItemRealized_Start")]
        public void AlbumSelectorOnItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 9);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 10, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "AlbumSelectorOnItemRealized_End")]
        public void AlbumSelectorOnItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 10);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 11, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedStart, Task = Tasks.BeforeListVirtualization, Message = "AlbumSelectorOnItemRealized_GetNotLoadedList_Start")]
        public void AlbumSelectorOnItemRealized_GetNotLoadedList_Start()
        {
            // GetNotLoaded pair for the album selector, IDs 1819 and 1820.
            this.WriteEvent(7 << 8 | 1 << 4 | 11);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 12, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedEnd, Task = Tasks.BeforeListVirtualization, Message = "AlbumSelectorOnItemRealized_GetNotLoadedList_End")]
        public void AlbumSelectorOnItemRealized_GetNotLoadedList_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 12);
        }
        /// <summary>
        /// ArtistListSelector_ItemRealized and ArtistListSelectorOnItemRealized are separate pairs
        /// with separate IDs (1821/1822 and 1823/1824). A caller must use Start and End from the
        /// same pair, or the trace shows two unmatched halves.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 13, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelector_ItemRealized_Start")]
        public void ArtistListSelector_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 13);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 14, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelector_ItemRealized_End")]
        public void ArtistListSelector_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 14);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 1 << 4 | 15, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelectorOnItemRealized_Start")]
        public void ArtistListSelectorOnItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 1 << 4 | 15);
        }
        /// <summary>
        /// Low part 15 (1823) is the last value of the 1 &lt;&lt; 4 group, so this End rolls over
        /// to 2 &lt;&lt; 4 | 0 = 1824.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 0, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelectorOnItemRealized_End")]
        public void ArtistListSelectorOnItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 0);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 1, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelectorOnItemRealized_GetNotLoadedList_Start")]
        public void ArtistListSelectorOnItemRealized_GetNotLoadedList_Start()
        {
            // 1792 + 32 + 1 = 1825.
            this.WriteEvent(7 << 8 | 2 << 4 | 1);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 2, Level = EventLevel.Informational, Opcode = Opcodes.GetNotLoadedEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistListSelectorOnItemRealized_GetNotLoadedList_End")]
        public void ArtistListSelectorOnItemRealized_GetNotLoadedList_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 2);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 3, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "SongListSelector_ItemRealized_Start")]
        public void SongListSelector_ItemRealized_Start()
        {
            // 1792 + 32 + 3 = 1827, the start of the song, tile, playlist, radio and
            // listing-control realization pairs that run through 1838.
            this.WriteEvent(7 << 8 | 2 << 4 | 3);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 4, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "SongListSelector_ItemRealized_End")]
        public void SongListSelector_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 4);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 5, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistTileListSelector_ItemRealized_Start")]
        public void ArtistTileListSelector_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 5);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 6, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistTileListSelector_ItemRealized_End")]
        public void ArtistTileListSelector_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 6);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 7, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_ItemRealized_Start")]
        public void SongListControl_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 7);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 8, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "SongListControl_ItemRealized_End")]
        public void SongListControl_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 8);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 9, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "PlayListSelector_ItemRealized_Start")]
        public void PlayListSelector_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 9);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 10, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "PlayListSelector_ItemRealized_End")]
        public void PlayListSelector_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 10);
        }
        /// <summary>
        /// 1792 + 32 + 11 = 1835.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 11, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "RadiosListingLLS_ItemRealized_Start")]
        public void RadiosListingLLS_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 11);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 12, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "RadiosListingLLS_ItemRealized_End")]
        public void RadiosListingLLS_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 12);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 13, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedStart, Task = Tasks.BeforeListVirtualization, Message = "SongListingControl_ItemRealized_Start")]
        public void SongListingControl_ItemRealized_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 13);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 14, Level = EventLevel.Informational, Opcode = Opcodes.ItemRealizedEnd, Task = Tasks.BeforeListVirtualization, Message = "SongListingControl_ItemRealized_End")]
        public void SongListingControl_ItemRealized_End()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 14);
        }
        /// <summary>
        /// 1792 + 32 + 15 = 1839. Its End rolls over to 3 &lt;&lt; 4 | 0 = 1840.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 2 << 4 | 15, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryStart, Task = Tasks.BeforeListVirtualization, Message = "AlbumsRequest_ExecuteRequest_Start")]
        public void AlbumsRequest_ExecuteRequest_Start()
        {
            this.WriteEvent(7 << 8 | 2 << 4 | 15);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 0, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryEnd, Task = Tasks.BeforeListVirtualization, Message = "AlbumsRequest_ExecuteRequest_End")]
        public void AlbumsRequest_ExecuteRequest_End()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 0);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 1, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.BeforeListVirtualization, Message = "AlbumCollection_SetResult_Start")]
        public void AlbumCollection_SetResult_Start()
        {
            // 1792 + 48 + 1 = 1841.
            this.WriteEvent(7 << 8 | 3 << 4 | 1);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 2, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.BeforeListVirtualization, Message = "AlbumCollection_SetResult_End")]
        public void AlbumCollection_SetResult_End()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 2);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 3, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistsRequest_ExecuteRequest_Start")]
        public void ArtistsRequest_ExecuteRequest_Start()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 3);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 4, Level = EventLevel.Informational, Opcode = Opcodes.ExecuteQueryEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistsRequest_ExecuteRequest_End")]
        public void ArtistsRequest_ExecuteRequest_End()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 4);
        }
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 5, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultStart, Task = Tasks.BeforeListVirtualization, Message = "ArtistCollection_SetResult_Start")]
        public void ArtistCollection_SetResult_Start()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 5);
        }
        /// <summary>
        /// 1792 + 48 + 6 = 1846, the highest list-virtualization ID.
        /// </summary>
        [Conditional("MEASURE_LIST_VIRTUALIZATION")]
        [Event(7 << 8 | 3 << 4 | 6, Level = EventLevel.Informational, Opcode = Opcodes.ParseQueryResultEnd, Task = Tasks.BeforeListVirtualization, Message = "ArtistCollection_SetResult_End")]
        public void ArtistCollection_SetResult_End()
        {
            this.WriteEvent(7 << 8 | 3 << 4 | 6);
        }
        /// <summary>
        /// Not conditional, so callers emit it in every build. 9 &lt;&lt; 8 = 2304.
        /// </summary>
        [Event(9 << 8, Level = EventLevel.Informational, Opcode = Opcodes.GoToPlaylist, Task = Tasks.ProcessLifetime, Message = "LaunchPlaylistCollectionStart")]
        public void LaunchPlaylistCollectionStart()
        {
            this.WriteEvent(9 << 8);
        }
        

        /// <summary>
        /// 2304 + 32 = 2336. This pair is the only one filed under the PlayerViewModel task.
        /// </summary>
        [Event(9 << 8 | 2 << 4, Level = EventLevel.Informational, Opcode = Opcodes.GoToPlaylist, Task = Tasks.PlayerViewModel, Message = "AddingItemsToQueueStart")]
        public void AddingItemsToQueueStart()
        {
            this.WriteEvent(9 << 8 | 2 << 4);
        }
        /// <summary>
        /// Uses the predefined EventOpcode.Stop instead of a custom opcode. 2336 + 1 = 2337.
        /// </summary>
        [Event(9 << 8 | 2 << 4 | 1, Level = EventLevel.Informational, Opcode = EventOpcode.Stop, Task = Tasks.PlayerViewModel, Message = "AddingItemsToQueueEnd")]
        public void AddingItemsToQueueEnd()
        {
            this.WriteEvent(9 << 8 | 2 << 4 | 1);
        }

        /// <summary>
        /// 1 &lt;&lt; 12 | 1 &lt;&lt; 8 = 4096 + 256 = 4352, the base for the playback and queue
        /// events. Those events add 1 to 8 in the low part, giving 4353 to 4360.
        /// </summary>
        [Event(1 << 12 | 1 << 8 | 0 << 4, Level = EventLevel.Informational, Opcode = Opcodes.PlaySongStart, Task = Tasks.ProcessLifetime, Message = "PlaySongStart")]
        public void PlaySongStart()
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4);
        }
        /// <summary>
        /// 4353. Unlike the earlier events, this one carries a payload.
        /// </summary>
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 1, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueueAddItemsStart, Task = Tasks.MediaQueue, Message = "MediaQueueAddItemsStart")]
        public void MediaQueueAddItemsStart(uint itemCount)
        {
            // itemCount becomes the event's single payload field. The arguments passed to
            // WriteEvent must match the method's parameters in number, order and type for the
            // manifest to describe the payload. Adding or reordering parameters therefore means
            // changing this call too.
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 1, itemCount);
        }
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 2, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueueAddItemsEnd, Task = Tasks.MediaQueue, Message = "MediaQueueAddItemsEnd")]
        public void MediaQueueAddItemsEnd()
        {
            // 4354. It has no payload, so the count is recorded only on the Start event.
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 2);
        }

        /// <summary>
        /// 4355. The item count is logged the same way as in MediaQueueAddItemsStart.
        /// </summary>
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 3, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueuePlayItemsStart, Task = Tasks.MediaQueue, Message = "MediaQueuePlayItemsStart")]
        public void MediaQueuePlayItemsStart(uint itemCount)
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 3, itemCount);
        }
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 4, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueuePlayItemsEnd, Task = Tasks.MediaQueue, Message = "MediaQueuePlayItemsEnd")]
        public void MediaQueuePlayItemsEnd()
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 4);
        }

        /// <summary>
        /// 4357. The message has no placeholder, so the count appears only as a payload field and
        /// not in the formatted text.
        /// </summary>
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 5, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueueRemoveItemsStart, Task = Tasks.MediaQueue, Message = "MediaQueueRemoveItemsStart")]
        public void MediaQueueRemoveItemsStart(uint itemCount)
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 5, itemCount);
        }
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 6, Level = EventLevel.Informational, Opcode = Opcodes.MediaQueueRemoveItemsEnd, Task = Tasks.MediaQueue, Message = "MediaQueueRemoveItemsEnd")]
        public void MediaQueueRemoveItemsEnd()
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 6);
        }

        /// <summary>
        /// 4359. No payload is written, and the span closes with the method below (4360).
        /// </summary>
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 7, Level = EventLevel.Informational, Opcode = Opcodes.PlayerViewModelCullPlayedSongsStart, Task = Tasks.MediaQueue, Message = "PlayerViewModelCullPlayedSongsStart")]
        public void PlayerViewModelCullPlayedSongsStart()
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 7);
        }
        [Event(1 << 12 | 1 << 8 | 0 << 4 | 8, Level = EventLevel.Informational, Opcode = Opcodes.PlayerViewModelCullPlayedSongsEnd, Task = Tasks.MediaQueue, Message = "PlayerViewModelCullPlayedSongsEnd")]
        public void PlayerViewModelCullPlayedSongsEnd()
        {
            this.WriteEvent(1 << 12 | 1 << 8 | 0 << 4 | 8);
        }
        /// <summary>
        /// 5 &lt;&lt; 12 = 20480, far above every other ID here. It uses EventOpcode.Stop under
        /// ProcessLifetime and has no matching Start method in this class.
        /// </summary>
        [Event(5 << 12, Level = EventLevel.Informational, Opcode = EventOpcode.Stop, Task = Tasks.ProcessLifetime, Message = "GeneralEnd")]
        public void GeneralEnd()
        {
            this.WriteEvent(5 << 12);
        }

    }
}

/*
 * Checks what event sources write through EventSourceLib, which records each written event and
 * each registered provider handle with its Guid. The music source's events must carry their
 * declared id, level, opcode, task and payload under one provider Guid. A source with the
 * EventSource attribute but plain methods writes at LogAlways and Info with task 0. A source
 * without the attribute registers Guid.Empty, and Dispose removes that registration. The extern
 * alias takes the source, its base class and the attribute from the part008 reference, not from
 * System.
 */
extern alias part008;
using System;
using System.Linq;
using System.Diagnostics.Tracing;
using Xunit;
using XboxMusic.Interop;
using MusicEventSource = part008::XboxMusic.Helper.MusicEventSource;
using EventSourceBase = part008::System.Diagnostics.Tracing.EventSource;
using EventSourceAttribute = part008::System.Diagnostics.Tracing.EventSourceAttribute;

namespace Tests
{
    public class TraceEventTests
    {
        static readonly Guid MusicProvider = new Guid("d2b6a184-da39-4c9a-9e0a-8b589b03dec0");

        [Fact]
        public void MusicEventsGoOutWithTheirAttributesUnderTheProvider()
        {
            // The count before the calls limits the checks to the three events written below.
            int before = EventSourceLib.Events.Count;
            MusicEventSource.Log.MediaQueueAddItemsStart(3);
            MusicEventSource.Log.AddingItemsToQueueEnd();
            MusicEventSource.Log.LaunchMusicHubStart();

            var written = EventSourceLib.Events.Skip(before).ToList();
            Assert.Equal(3, written.Count);
            Assert.All(written, e => Assert.Equal(MusicProvider, e.Provider));
            // The first event's argument 3 comes back as Value32; the two arrays are compared
            // element by element.
            Assert.Equal(new object[] { (ushort)4353, (byte)EventLevel.Informational, (byte)27, (ushort)5, (uint?)3u },
                new object[] { written[0].Id, written[0].Level, written[0].Opcode, written[0].Task, written[0].Value32 });
            // The id is built as 9<<8 (2304) plus 2<<4 (32) plus 1, which gives 2337.
            Assert.Equal((ushort)(9 << 8 | 2 << 4 | 1), written[1].Id);
            Assert.Equal((byte)EventOpcode.Stop, written[1].Opcode);
            Assert.Equal((ushort)6, written[1].Task);
            // The third event takes no argument, so its Value32 is null.
            Assert.Equal(new object[] { (ushort)256, (byte)11, (ushort)1, null },
                new object[] { written[2].Id, written[2].Opcode, written[2].Task, written[2].Value32 });
        }

        [EventSource(Name = "Test-Source", Guid = "0c8a1d3e-5b7f-4a2e-9d61-3f0e2b4c5a10")]
        class AttributedSource : EventSourceBase
        {
            /// <summary>
            /// Ids 7 and 8 are written from methods with no Event attribute, which is what the test
            /// below relies on.
            /// </summary>
            public void Plain() { WriteEvent(7); }
            public void Text(string message) { WriteEvent(8, message); }
        }

        class BareSource : EventSourceBase
        {
        }

        [Fact]
        public void AnEventWithoutItsAttributeGoesOutAtLogAlwaysInfoAndNoTask()
        {
            using (var source = new AttributedSource())
            {
                int before = EventSourceLib.Events.Count;
                source.Plain();
                source.Text("hello");

                var written = EventSourceLib.Events.Skip(before).ToList();
                Assert.Equal("Test-Source", source.Name);
                Assert.All(written, e => Assert.Equal(source.Guid, e.Provider));
                Assert.All(written, e => Assert.Equal((byte)EventLevel.LogAlways, e.Level));
                Assert.All(written, e => Assert.Equal((byte)EventOpcode.Info, e.Opcode));
                Assert.All(written, e => Assert.Equal((ushort)0, e.Task));
                // The second event carries its string argument as Message.
                Assert.Equal("hello", written[1].Message);
            }
        }

        [Fact]
        public void ASourceWithoutItsAttributeRegistersAnEmptyGuidAndDisposeUnregistersIt()
        {
            // Taking the keys first lets the single new key be identified as this source's handle.
            var registered = EventSourceLib.Providers.Keys.ToList();
            var source = new BareSource();
            var handle = EventSourceLib.Providers.Keys.Except(registered).Single();
            Assert.Equal(Guid.Empty, EventSourceLib.Providers[handle]);

            source.Dispose();
            Assert.False(EventSourceLib.Providers.ContainsKey(handle));
        }
    }
}

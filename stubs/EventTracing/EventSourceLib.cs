// Stand-in for the native bridge to the OS's event tracing, which is not on this machine. It
// keeps the providers registered by GUID and, in order, every event written to their handles,
// for a trace reader (a test, the example) to read.
using System;
using System.Collections.Generic;

namespace XboxMusic.Interop
{
    public static class EventSourceLib
    {
        private static readonly object traceLock = new object();
        private static readonly Dictionary<ulong, Guid> providers = new Dictionary<ulong, Guid>();
        private static readonly List<TraceEvent> events = new List<TraceEvent>();
        private static ulong lastHandle;

        /// <summary>
        /// The registered providers by handle; a handle leaves when it is unregistered.
        /// </summary>
        public static IDictionary<ulong, Guid> Providers
        {
            get { lock (traceLock) { return new Dictionary<ulong, Guid>(providers); } }
        }

        /// <summary>
        /// Every event written so far, in the order written.
        /// </summary>
        public static IList<TraceEvent> Events
        {
            get { lock (traceLock) { return events.ToArray(); } }
        }

        public static uint EventRegister(Guid providerId, out ulong regHandle)
        {
            lock (traceLock)
            {
                regHandle = ++lastHandle;
                providers.Add(regHandle, providerId);
            }
            return 0;
        }

        public static uint EventUnregister(ulong regHandle)
        {
            lock (traceLock)
            {
                // 1168 is the OS's "element not found" status.
                return providers.Remove(regHandle) ? 0u : 1168u;
            }
        }

        public static uint EventWrite(ulong regHandle, ushort eventId, byte value, byte level, byte opcode, ushort task, ulong keyword)
        {
            return Write(regHandle, eventId, value, level, opcode, task, keyword, null, null);
        }

        public static uint EventWrite(ulong regHandle, ushort eventId, byte value, byte level, byte opcode, ushort task, ulong keyword, string message)
        {
            return Write(regHandle, eventId, value, level, opcode, task, keyword, message, null);
        }

        public static uint EventWriteUint32(ulong regHandle, ushort eventId, byte value, byte level, byte opcode, ushort task, ulong keyword, uint value32)
        {
            return Write(regHandle, eventId, value, level, opcode, task, keyword, null, value32);
        }

        private static uint Write(ulong regHandle, ushort eventId, byte value, byte level, byte opcode, ushort task, ulong keyword, string message, uint? value32)
        {
            lock (traceLock)
            {
                Guid provider;
                if (!providers.TryGetValue(regHandle, out provider))
                    return 6; // the OS's "invalid handle" status
                events.Add(new TraceEvent
                {
                    Provider = provider, Id = eventId, Version = value, Level = level, Opcode = opcode,
                    Task = task, Keyword = keyword, Message = message, Value32 = value32
                });
            }
            return 0;
        }
    }

    /// <summary>
    /// One event as the trace recorded it.
    /// </summary>
    public class TraceEvent
    {
        public Guid Provider { get; set; }
        public ushort Id { get; set; }
        public byte Version { get; set; }
        public byte Level { get; set; }
        public byte Opcode { get; set; }
        public ushort Task { get; set; }
        public ulong Keyword { get; set; }
        public string Message { get; set; }
        public uint? Value32 { get; set; }

        public override string ToString()
        {
            return string.Format("{0} id={1} level={2} opcode={3} task={4} keyword={5}{6}{7}", Provider, Id, Level, Opcode, Task,
                Keyword, Message != null ? " message=" + Message : "", Value32.HasValue ? " value=" + Value32 : "");
        }
    }
}

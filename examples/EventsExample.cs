extern alias part008;
using System;
using System.Linq;
using XboxMusic.Interop;
using MusicEventSource = part008::XboxMusic.Helper.MusicEventSource;

namespace Examples
{
    /// <summary>
    /// Part 008: writes a few of the app's trace events and prints what the trace recorded.
    /// </summary>
    static class EventsExample
    {
        public static int Run()
        {
            MusicEventSource.Log.LaunchMusicHubStart();
            MusicEventSource.Log.MediaQueueAddItemsStart(3);
            MusicEventSource.Log.MediaQueueAddItemsEnd();
            MusicEventSource.Log.LaunchMusicHubEnd();

            foreach (var provider in EventSourceLib.Providers)
                Console.WriteLine("provider {0}: {1}", provider.Key, provider.Value);
            foreach (var traceEvent in EventSourceLib.Events)
                Console.WriteLine(traceEvent);
            return 0;
        }
    }
}

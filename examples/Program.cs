/*
 * Chooses one example by its first argument and returns its exit code. Guards on the argument
 * count send commands with the wrong number of arguments to the usage text, which exits with 2.
 * For instance, "viewmodel" alone or with two extra arguments prints usage instead of running.
 */
using System;

namespace Examples
{
    /// <summary>
    /// One subcommand a part: for a task it does the broker's part, for a library one short run
    /// of its job.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments, the command is the empty string, which falls to the usage branch.
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                // sync takes an optional reason, so it has no count guard, and any extra arguments
                // are passed along.
                case "sync":
                    return TaskExample.RunSync(args);
                case "appupdate" when args.Length >= 2:
                    return TaskExample.RunAppUpdate(args);
                case "tile1" when args.Length >= 2:
                    return TileExample.RunV1(args);
                case "tile2" when args.Length >= 2:
                    return TileExample.RunV2(args);
                case "events":
                    return EventsExample.Run();
                case "frame":
                    return FrameExample.Run();
                case "viewmodel" when args.Length == 2:
                    return ViewModelExample.Run(args[1]);
                case "collection" when args.Length == 2:
                    return CollectionExample.Run(args[1]);
                default:
                    Console.Error.WriteLine("usage: examples sync [REASON] | appupdate SETTINGS-FILE ARGUMENTS... | tile1 STATE [ARTIST [ART [MEDIA-ID]]] | tile2 STATE [ARTIST [ARTIST-ID]] | frame | viewmodel URL | collection FILE | events");
                    return 2;
            }
        }
    }
}

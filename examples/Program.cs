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
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "events":
                    return EventsExample.Run();
                case "collection" when args.Length == 2:
                    return CollectionExample.Run(args[1]);
                default:
                    Console.Error.WriteLine("usage: examples events | collection FILE");
                    return 2;
            }
        }
    }
}

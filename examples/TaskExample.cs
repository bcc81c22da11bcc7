/*
 * Runs a background task's entry point in-process, as the task broker would, and reports how it
 * ended. Run loads the task type by assembly and type name, creates it, and calls its Run with a
 * fresh BackgroundTaskInstance. Finish then waits for the task to take a deferral and complete it,
 * and prints the framework's event log. RunSync can cancel the task with a given reason once the
 * deferral is taken. RunAppUpdate first writes a settings file and pins tiles, then lists the
 * tiles that remain after the task.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Windows.ApplicationModel.Background;
using Windows.UI.StartScreen;
using Framework = Microsoft.Entertainment.Application.Application;

namespace Examples
{
    /// <summary>
    /// Parts 001 and 003: does the broker's part for the background sync task and the app update
    /// task, and prints the framework's event log, the deferral and the tiles.
    /// </summary>
    static class TaskExample
    {
        // sync [REASON]
        public static int RunSync(string[] args)
        {
            // A reason given as the second argument both lengthens BackgroundWorkDuration to one
            // minute and triggers the cancel below.
            if (args.Length > 1)
                Framework.BackgroundWorkDuration = TimeSpan.FromMinutes(1);
            var instance = Run("001_XboxMusicBackgroundTask", "XboxMusic.BackgroundTask.BackgroundSyncTask", "BackgroundSyncTask");
            if (args.Length > 1)
            {
                // Cancel is sent only after the task has taken its deferral, so it reaches a
                // running task. The reason must name a BackgroundTaskCancellationReason member,
                // ignoring case, or Enum.Parse throws.
                instance.DeferralTaken.Wait();
                Console.WriteLine("cancelling: " + args[1]);
                instance.Cancel((BackgroundTaskCancellationReason)Enum.Parse(typeof(BackgroundTaskCancellationReason), args[1], ignoreCase: true));
            }
            return Finish(instance);
        }

        // appupdate SETTINGS-FILE ARGUMENTS...
        public static int RunAppUpdate(string[] args)
        {
            // The given file replaces __ApplicationSettings whole, since FileMode.Create
            // truncates, so the task reads exactly that content.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var settings = store.OpenFile("__ApplicationSettings", FileMode.Create))
            using (var file = File.OpenRead(args[1]))
                file.CopyTo(settings);
            // Tiles from an earlier run are removed first. Each further argument then becomes a
            // tile: "appupdate s.bin a b" pins tile2 with Arguments a and tile3 with Arguments b.
            SecondaryTile.UnpinAll();
            for (int i = 2; i < args.Length; i++)
                new SecondaryTile("tile" + i) { Arguments = args[i] }.RequestCreateAsync().AsTask().Wait();

            var instance = Run("003_XboxMusicAppUpdateTask", "XboxMusic.AppUpdateTask.AppUpdateTask", "AppUpdateTask");
            // Finish's result is ignored; this command always returns 0.
            Finish(instance);
            foreach (var tile in SecondaryTile.FindAllAsync().AsTask().Result.OrderBy(tile => tile.TileId))
                Console.WriteLine("tile {0}: {1}", tile.TileId, tile.Arguments);
            return 0;
        }

        /// <summary>
        /// Loads the task by its entry point from its part's assembly and runs it as the broker does.
        /// </summary>
        internal static BackgroundTaskInstance Run(string assembly, string entryPoint, string name)
        {
            var type = Assembly.Load(assembly).GetType(entryPoint, throwOnError: true);
            // nonPublic lets a task class without a public constructor be created.
            var task = (IBackgroundTask)Activator.CreateInstance(type, nonPublic: true);
            var instance = new BackgroundTaskInstance(name);
            // Returns when the task's Run returns; work done under a deferral may continue, and
            // Finish waits for that.
            task.Run(instance);
            return instance;
        }

        static int Finish(BackgroundTaskInstance instance)
        {
            // Each wait is capped at five seconds. If no deferral was taken, completed is false
            // without a second wait.
            bool taken = instance.DeferralTaken.Wait(TimeSpan.FromSeconds(5));
            bool completed = taken && instance.DeferralTaken.Result.Completed.Wait(TimeSpan.FromSeconds(5));
            foreach (var entry in Framework.EventLog)
                Console.WriteLine("log: " + entry);
            Console.WriteLine("deferral taken: {0}, completed: {1}", taken, completed);
            return 0;
        }
    }
}

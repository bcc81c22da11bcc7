/*
 * Runs two background tasks through Broker and checks them against the framework's shared EventLog
 * and Running counter. Each test first records the log's count and then reads only the entries
 * that follow it through LogSince, so entries left by earlier tests don't matter. The sync tests
 * show that the task holds its deferral while the worker runs, and that a cancel is logged and
 * stops the worker. The app-update tests pin secondary tiles and run the task with Console.Error
 * captured. They check how tile arguments are rewritten through the saved URL mapping, and what is
 * reported when the settings file is missing or malformed. BackgroundWorkDuration and the settings
 * file are shared by the whole process, so the tests reset them in finally blocks.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrataLio.ViewModel;
using Windows.ApplicationModel.Background;
using Windows.UI.StartScreen;
using Xunit;
using Framework = Microsoft.Entertainment.Application.Application;

namespace Tests
{
    public class SyncTaskTests
    {
        static IBackgroundTask SyncTask()
        {
            return Broker.Load("001_XboxMusicBackgroundTask", "XboxMusic.BackgroundTask.BackgroundSyncTask");
        }

        /// <summary>
        /// The lock keeps a worker that is still running from appending while the snapshot is
        /// taken. ToArray copies the entries inside the lock, so later appends can't change the
        /// returned array.
        /// </summary>
        static string[] LogSince(int start)
        {
            lock (Framework.EventLog) return Framework.EventLog.Skip(start).ToArray();
        }

        [Fact]
        public void TheSyncTaskHoldsItsDeferralWhileTheWorkerRuns()
        {
            // With a zero work duration the worker finishes at once, so by the time
            // RunToCompletion returns the log already ends with "sync done".
            Framework.BackgroundWorkDuration = TimeSpan.Zero;
            // Running is captured rather than compared with a fixed number because other tests
            // share the counter.
            int logStart = Framework.EventLog.Count, running = Framework.Running;
            Broker.RunToCompletion(SyncTask(), "sync");
            Assert.Equal(new[] { "sync started", "sync done" }, LogSince(logStart));
            // Coming back to the captured value shows that the worker was shut down after it
            // finished.
            Assert.Equal(running, Framework.Running);
        }

        [Fact]
        public void ACancelIsLoggedAndShutsTheWorkerDown()
        {
            // Ten minutes keeps the worker busy for the whole test, so the cancel always arrives
            // while it is still running.
            Framework.BackgroundWorkDuration = TimeSpan.FromMinutes(10);
            int logStart = Framework.EventLog.Count, running = Framework.Running;
            // The instance is built by hand here so the test can wait for the deferral and cancel
            // between steps.
            var instance = new BackgroundTaskInstance("sync");
            SyncTask().Run(instance);
            try
            {
                // DeferralTaken completes with the deferral once the task takes it; the ten-second
                // limit turns a hang into a failure.
                Assert.True(instance.DeferralTaken.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(running + 1, Framework.Running);
                // The running count of one above the start, together with a pending Completed
                // task, shows that the deferral is still held while the worker runs.
                Assert.False(instance.DeferralTaken.Result.Completed.IsCompleted);

                instance.Cancel(BackgroundTaskCancellationReason.Terminating);
                Broker.Completed(instance);
                // The reason is logged as "BackgroundTaskCanceled_" followed by the enum name, and
                // the run ends with "sync ended early" instead of "sync done".
                Assert.Equal(new[] { "sync started", "BackgroundTaskCanceled_Terminating", "sync ended early" }, LogSince(logStart));
                Assert.Equal(running, Framework.Running);
            }
            finally
            {
                // Resetting to zero keeps later tests that run the worker from waiting ten
                // minutes.
                Framework.BackgroundWorkDuration = TimeSpan.Zero;
            }
        }

        const string Redirect = "/redirect%3fguid=5b0c";
        const string Page = "/MainPage.xaml?id=a&StateInfo=Id~a";

        /// <summary>
        /// UnpinAll first, so each call leaves exactly the given tiles, with ids tile0, tile1 and
        /// so on in argument order. Each create is waited on so the tiles exist before a task runs.
        /// </summary>
        static void Pin(params string[] arguments)
        {
            SecondaryTile.UnpinAll();
            for (int i = 0; i < arguments.Length; i++)
                new SecondaryTile("tile" + i) { Arguments = arguments[i] }.RequestCreateAsync().AsTask().Wait();
        }

        static string[] Tiles()
        {
            // Sorting by TileId matches Pin's argument order for fewer than ten tiles, because the
            // sort compares the ids as strings.
            return SecondaryTile.FindAllAsync().AsTask().Result.OrderBy(t => t.TileId).Select(t => t.Arguments).ToArray();
        }

        /// <summary>
        /// Returns everything the update task wrote to Console.Error, so an empty string means
        /// nothing was reported. The finally puts the original writer back even if the run or the
        /// assert throws.
        /// </summary>
        static string RunAppUpdate()
        {
            var error = Console.Error;
            var report = new StringWriter();
            Console.SetError(report);
            try
            {
                int logStart = Framework.EventLog.Count;
                Broker.RunToCompletion(Broker.Load("003_XboxMusicAppUpdateTask", "XboxMusic.AppUpdateTask.AppUpdateTask"), "appupdate");
                // Even when a failure is reported, the last entry must be "appupdate done", so a
                // bad settings file never makes the run end early.
                Assert.Equal("appupdate done", LogSince(logStart).Last());
            }
            finally
            {
                Console.SetError(error);
            }
            return report.ToString();
        }

        /// <summary>
        /// A null content deletes the "__ApplicationSettings" file from the user's isolated store.
        /// Any other content replaces the whole file, because FileMode.Create truncates it.
        /// </summary>
        static void SettingsFile(string content)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (content == null)
                    store.DeleteFile("__ApplicationSettings");
                else
                    using (var writer = new StreamWriter(store.OpenFile("__ApplicationSettings", FileMode.Create)))
                        writer.Write(content);
            }
        }

        [Fact]
        public void TheAppUpdateMigratesTheTilesWithTheSavedMappingThenRunsTheWorker()
        {
            // Start comes first so that MainVMBase.InstanceBase is a fresh view model whose
            // UrlMapper this test then sets.
            TestApp.Start();
            IsolatedStorageSettings.ApplicationSettings.Clear();
            IsolatedStorageSettings.ApplicationSettings["Other"] = "value";
            MainVMBase.InstanceBase.UrlMapper = new System.Collections.Generic.Dictionary<string, string> { { Redirect, Page } };
            // Three tiles: one whose argument is in the mapping, one that isn't a redirect, and
            // one redirect that has no mapping entry.
            Pin("#" + Redirect, "#/Other.xaml", "#/redirect%3fguid=unknown");

            Assert.Equal("", RunAppUpdate());
            // Only the mapped tile changes, from "#" + Redirect to "#" + Page; the other two keep
            // their arguments.
            Assert.Equal(new[] { "#" + Page, "#/Other.xaml", "#/redirect%3fguid=unknown" }, Tiles());

            // A cancel that arrives before the migration ends the work once the tiles are migrated.
            Pin("#" + Redirect);
            int logStart = Framework.EventLog.Count;
            var instance = new BackgroundTaskInstance("appupdate");
            // ExecuteSynchronously cancels on the thread that completes DeferralTaken, right when
            // the deferral is taken. That is why the cancel entry comes before "appupdate
            // started", and the tile is still migrated before the run ends early.
            instance.DeferralTaken.ContinueWith(t => instance.Cancel(BackgroundTaskCancellationReason.Abort), TaskContinuationOptions.ExecuteSynchronously);
            Broker.Load("003_XboxMusicAppUpdateTask", "XboxMusic.AppUpdateTask.AppUpdateTask").Run(instance);
            Broker.Completed(instance);
            Assert.Equal(new[] { "BackgroundTaskCanceled_Abort", "appupdate started", "appupdate ended early" }, LogSince(logStart));
            Assert.Equal(new[] { "#" + Page }, Tiles());
        }

        [Fact]
        public void BadOrMissingSettingsMigrateNothingAndReport()
        {
            try
            {
                Pin("#" + Redirect);
                SettingsFile(null);
                // With no settings file the report names FileNotFoundException.
                Assert.Contains("FileNotFoundException", RunAppUpdate());

                SettingsFile("no settings here");
                // Text that isn't the serialized dictionary gives ArgumentOutOfRangeException.
                Assert.Contains("ArgumentOutOfRangeException", RunAppUpdate());

                // Well-formed dictionary XML in which the same key appears twice. The ampersand in
                // Page is escaped because the value sits in XML.
                SettingsFile("\r\n<ArrayOfKeyValueOfstringanyType><KeyValueOfstringanyType><Key>" + Redirect + "</Key><Value>" + Page.Replace("&", "&amp;") +
                    "</Value></KeyValueOfstringanyType><KeyValueOfstringanyType><Key>" + Redirect + "</Key><Value>/Elsewhere.xaml</Value></KeyValueOfstringanyType></ArrayOfKeyValueOfstringanyType>");
                Assert.Contains("ArgumentException", RunAppUpdate());
                // The duplicate key is reported as ArgumentException and the tile keeps its old
                // argument, so a failed read migrates nothing.
                Assert.Equal(new[] { "#" + Redirect }, Tiles());

                // Without a tile to migrate, the settings are not read at all.
                Pin("#/Other.xaml");
                SettingsFile(null);
                // An empty report even though the settings file is deleted shows that the file was
                // never opened.
                Assert.Equal("", RunAppUpdate());
            }
            finally
            {
                SettingsFile(null);
            }
        }
    }
}

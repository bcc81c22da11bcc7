using System;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Xunit;

// The parts share the hosts' global state (the UI thread, the collection, the start screen,
// the app's store), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class NewPhone
    {
        /// <summary>
        /// Each run starts with an empty app store, as on a new phone.
        /// </summary>
        [ModuleInitializer]
        internal static void EmptyTheAppStore()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
        }
    }

    /// <summary>
    /// Runs a test's work on the app's UI thread and waits for it.
    /// </summary>
    static class UiThread
    {
        public static T Run<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>();
            Deployment.Current.Dispatcher.BeginInvoke(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception e) { done.SetException(e); }
            });
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "the UI thread did not finish the work");
            return done.Task.Result;
        }

        public static void Run(Action work)
        {
            Run(() => { work(); return Task.FromResult(true); });
        }
    }
}

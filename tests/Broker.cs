using System;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Does the broker's part: loads a task by its entry point from its part's assembly and runs it.
    /// </summary>
    static class Broker
    {
        public static IBackgroundTask Load(string assembly, string entryPoint)
        {
            var type = Assembly.Load(assembly).GetType(entryPoint, throwOnError: true);
            return (IBackgroundTask)Activator.CreateInstance(type, nonPublic: true);
        }

        /// <summary>
        /// Runs the task and waits until the deferral it took is completed.
        /// </summary>
        public static BackgroundTaskInstance RunToCompletion(IBackgroundTask task, string name = "task")
        {
            var instance = new BackgroundTaskInstance(name);
            task.Run(instance);
            Completed(instance);
            return instance;
        }

        public static void Completed(BackgroundTaskInstance instance)
        {
            Assert.True(instance.DeferralTaken.Wait(TimeSpan.FromSeconds(10)), "no deferral was taken");
            Assert.True(instance.DeferralTaken.Result.Completed.Wait(TimeSpan.FromSeconds(10)), "the deferral was not completed");
        }
    }
}

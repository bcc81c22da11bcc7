using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using XboxMusic.ScheduledTask;

namespace XboxMusic.BackgroundTask
{
    /// <summary>
    /// Holds the system's background task open for as long as a SyncWorker runs, using callbacks
    /// the worker invokes on start and shutdown.
    /// </summary>
    internal sealed class BackgroundSyncTask : IBackgroundTask
    {
        #region Fields

        /// <summary>
        /// Reference to BackgroundTaskDeferral object passed in from OS.
        /// </summary>
        private BackgroundTaskDeferral deferral;

        /// <summary>
        /// Mutex on the deferral object to syncronize access to its Complete method between threads.
        /// </summary>
        private Mutex deferralMutex = new Mutex();

        /// <summary>
        /// Reference to background task instance object passed in from OS.
        /// </summary>
        private IBackgroundTaskInstance taskInstance;

        private SyncWorker syncWorker;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Implements the entry point of the background task.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            // Kept so RequestDeferral can take the deferral later, when the worker calls back.
            this.taskInstance = taskInstance;

            // Create and kick off the sync worker
            syncWorker = new SyncWorker();
            taskInstance.Canceled += this.OnCanceled;
            // The task stays open only after the worker invokes RequestDeferral; until then
            // nothing holds it.
            syncWorker.Run(
                taskInstance.Task.Name,
                new SyncWorker.FrameworkInitializationHandler(RequestDeferral),
                new SyncWorker.FrameworkShutdownHandler(ReleaseDeferral));
        }

        /// <summary>
        /// Calls to BackgroundTaskInstance's GetDeferral method, which when called indicates that the task instance has backgrounded.
        /// </summary>
        private void RequestDeferral()
        {
            // The task instance stays alive until this deferral is completed.
            this.deferral = this.taskInstance.GetDeferral();
        }

        private async void ReleaseDeferral()
        {
            // Null when the worker shuts down without having requested a deferral; then there is
            // nothing to complete.
            if (this.deferral != null)
            {
                this.deferralMutex.WaitOne(); // Take mutex to make sure you aren't in the middle of releasing or trying for an update
                // Completing the deferral lets the system end the task.
                this.deferral.Complete();
                this.deferralMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Event handler for when OS alerts background task that it is getting shut down for resource reasons e.g. user disabling, app update, OS update, airplane mode etc.
        /// </summary>
        private async void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            // Logs e.g. "BackgroundTaskCanceled_Abort" for BackgroundTaskCancellationReason.Abort.
            this.syncWorker.LogEvent(string.Format("BackgroundTaskCanceled_{0}", reason.ToString()));

            // Call shutdown on the sync worker and wait for it to finish
            await this.syncWorker.Shutdown();
        }

        #endregion Methods
    }
}

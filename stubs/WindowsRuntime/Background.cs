// Stand-in for the Windows Runtime's background tasks (Windows.ApplicationModel.Background) and
// for the broker that starts them: BackgroundTaskInstance is made with a task name, can be
// cancelled with a reason, and tells whether a deferral was taken and when it was completed.
using System.Threading.Tasks;

namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }

    public interface IBackgroundTaskRegistration
    {
        string Name { get; }
    }

    public delegate void BackgroundTaskCanceledEventHandler(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason);

    public interface IBackgroundTaskInstance
    {
        IBackgroundTaskRegistration Task { get; }
        event BackgroundTaskCanceledEventHandler Canceled;
        BackgroundTaskDeferral GetDeferral();
    }

    public enum BackgroundTaskCancellationReason
    {
        Abort = 0,
        Terminating = 1,
    }

    public sealed class BackgroundTaskDeferral
    {
        private readonly TaskCompletionSource<bool> completed = new TaskCompletionSource<bool>();

        public void Complete()
        {
            this.completed.TrySetResult(true);
        }

        /// <summary>
        /// Ends when the task completes the deferral.
        /// </summary>
        public Task Completed
        {
            get { return this.completed.Task; }
        }
    }

    /// <summary>
    /// The task instance that the broker hands to a task it starts.
    /// </summary>
    public sealed class BackgroundTaskInstance : IBackgroundTaskInstance, IBackgroundTaskRegistration
    {
        private readonly string name;
        private readonly TaskCompletionSource<BackgroundTaskDeferral> deferral = new TaskCompletionSource<BackgroundTaskDeferral>();

        public BackgroundTaskInstance(string name)
        {
            this.name = name;
        }

        public IBackgroundTaskRegistration Task
        {
            get { return this; }
        }

        string IBackgroundTaskRegistration.Name
        {
            get { return this.name; }
        }

        public event BackgroundTaskCanceledEventHandler Canceled;

        public BackgroundTaskDeferral GetDeferral()
        {
            var taken = new BackgroundTaskDeferral();
            this.deferral.TrySetResult(taken);
            return taken;
        }

        /// <summary>
        /// Ends with the deferral when the task takes one.
        /// </summary>
        public Task<BackgroundTaskDeferral> DeferralTaken
        {
            get { return this.deferral.Task; }
        }

        public void Cancel(BackgroundTaskCancellationReason reason)
        {
            var handler = this.Canceled;
            if (handler != null)
                handler(this, reason);
        }
    }
}

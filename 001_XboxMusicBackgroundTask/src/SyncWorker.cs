using System.Threading;
using System.Threading.Tasks;
using Microsoft.Entertainment.Application;

namespace XboxMusic.ScheduledTask
{
    /// <summary>
    /// Runs the media framework's background work for a background task: it starts the framework,
    /// tells the task once it is up, does the work, then shuts the framework down and tells the
    /// task once more.
    /// </summary>
    public sealed class SyncWorker
    {
        public delegate void FrameworkInitializationHandler();
        public delegate void FrameworkShutdownHandler();

        private readonly Application application = new Application();
        private readonly CancellationTokenSource shutdown = new CancellationTokenSource();
        private Task running = Task.FromResult(true);

        /// <summary>
        /// The returned task ends once the framework is shut down and onShutdown has run.
        /// </summary>
        public Task Run(string taskName, FrameworkInitializationHandler onInitialized, FrameworkShutdownHandler onShutdown)
        {
            this.running = this.RunAsync(taskName, onInitialized, onShutdown);
            return this.running;
        }

        /// <summary>
        /// Ends the work early; the framework is shut down as at the end of Run.
        /// </summary>
        public Task Shutdown()
        {
            this.shutdown.Cancel();
            return this.running;
        }

        public void LogEvent(string name)
        {
            this.application.LogEvent(name);
        }

        private async Task RunAsync(string taskName, FrameworkInitializationHandler onInitialized, FrameworkShutdownHandler onShutdown)
        {
            try
            {
                this.application.Init(ExecMode.Application);
                onInitialized();
                await this.application.RunBackgroundTaskAsync(taskName, this.shutdown.Token);
            }
            finally
            {
                await this.application.ShutdownAsync();
                onShutdown();
            }
        }
    }
}

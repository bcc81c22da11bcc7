using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace BrataLio.BaseViewModel.Helpers
{
    public static class HttpExtensions
    {
        /// <summary>
        /// Converts the BeginGetRequestStream APM call to return a Task and be awaited
        /// </summary>
        public static Task<Stream> GetRequestStreamAsync(this HttpWebRequest request)
        {
            TaskCompletionSource<Stream> taskComplete = new TaskCompletionSource<Stream>();

            // Use the APM as normal inside the extension method
            request.BeginGetRequestStream(asyncResponse =>
            {
                try
                {
                    // Retrieve the response, and set the TaskCompletionSource result
                    Stream result = request.EndGetRequestStream(asyncResponse);
                    taskComplete.TrySetResult(result);
                }
                catch (WebException webExc)
                {
                    // A failure to open the stream faults the task, so awaiting callers see it.
                    taskComplete.TrySetException(webExc);
                }
            },
            request);

            // Return the task that the calling method can await.
            return taskComplete.Task;
        }

        /// <summary>
        /// Converts the BeginGetResponse asynchronous programming model async call into one that returns a task to be awaited
        /// </summary>
        /// <param name="request">Web request to get the response of</param>
        /// <returns>An awaitable task</returns>
        public static Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request)
        {
            // Create the task to be returned
            var taskComplete = new TaskCompletionSource<HttpWebResponse>();

            // Call the Begin method, providing a callback delegate that completes the task
            request.BeginGetResponse(asyncResponse =>
            {
                try
                {
                    // Retrieve the response, and set the task to completed
                    HttpWebRequest responseRequest = (HttpWebRequest)asyncResponse.AsyncState;
                    // AsyncState is the same request passed as the state argument to
                    // BeginGetResponse.
                    HttpWebResponse response = (HttpWebResponse)responseRequest.EndGetResponse(asyncResponse);

                    // The callback runs off the UI thread, so the flag is set through the
                    // dispatcher.
                    ViewModel.MainVMBase.InstanceBase.Dispatcher.BeginInvoke(new Action<string>((s) => { ViewModel.MainVMBase.InstanceBase.IsInternetAvailable = true; }), "");

                    taskComplete.TrySetResult(response);
                }
                catch (WebException webExc)
                {
                    // Response is null when no response arrived, so callers can receive a null
                    // result instead of a faulted task.
                    HttpWebResponse errorResponse = (HttpWebResponse)webExc.Response;

                    // The internet counts as available only when a response arrived, such as an
                    // HTTP error status.
                    ViewModel.MainVMBase.InstanceBase.Dispatcher.BeginInvoke(new Action<string>((s) => { ViewModel.MainVMBase.InstanceBase.IsInternetAvailable = errorResponse != null; }), "");
                    // A WebException completes the task normally, so awaiting it never throws for
                    // web errors; callers must check the response.
                    taskComplete.TrySetResult(errorResponse);
                }
            }, request);

            // Return the task to be awaited
            return taskComplete.Task;
        }
    }
}

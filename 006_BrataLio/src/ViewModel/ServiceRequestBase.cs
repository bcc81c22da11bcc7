/*
 * Performs one HTTP request for a service and routes the outcome to its ResultItem and to
 * listeners. Execute stamps RequestedDateTime, awaits the response through
 * HttpExtensions.GetResponseAsync, and treats a null response or a non-2xx status as an error.
 * Otherwise it reads the body as text, stores it in Result, tells Result, and finally raises
 * DownloadFinished. WriteToState and ReadFromState carry Id, Title and the request time across a
 * save and restore. Unload, Freeze and Thaw pass through to Result when there is one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using BrataLio.BaseViewModel.Helpers;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// The base service request: Execute fetches Request and hands the body to Result, then raises
    /// DownloadFinished, or DownloadError when no response or an error status came.
    /// </summary>
    public abstract class ServiceRequestBase : IServiceRequest
    {
        private bool isNetworkError;

        public event EventHandler DownloadFinished;
        public event EventHandler DownloadError;
        public event EventHandler NetworkErrorChanged;

        public string Id { get; set; }

        public string Title { get; set; }

        public virtual string ClassId
        {
            get { return this.GetType().Name; }
        }

        public bool IsCancel { get; set; }

        /// <summary>
        /// NetworkErrorChanged is raised only when the flag flips, so repeated failures notify
        /// once.
        /// </summary>
        public bool IsNetworkError
        {
            get
            {
                return isNetworkError;
            }
            set
            {
                if (isNetworkError != value)
                {
                    isNetworkError = value;
                    Raise(NetworkErrorChanged);
                }
            }
        }

        public bool IsPinnedToTile { get; set; }

        public DateTime RequestedDateTime { get; set; }

        public string Request { get; set; }

        public ResultItem Result { get; set; }

        public WebExceptionStatus ServiceException { get; set; }

        /// <summary>
        /// Being async void, this method cannot be awaited by callers; the outcome is known only
        /// through the events and ServiceException. A cancelled request returns before
        /// RequestedDateTime is stamped.
        /// </summary>
        public virtual async void Execute(bool isAsync = true)
        {
            if (this.IsCancel)
                return;

            this.RequestedDateTime = DateTime.Now;
            var request = (HttpWebRequest)WebRequest.Create(this.Request);
            using (HttpWebResponse response = await HttpExtensions.GetResponseAsync(request))
            {
                // Integer division by 100 accepts 200 to 299. A 204 gives 2, while 301 gives 3 and
                // 404 gives 4, and both of those are reported as ProtocolError. A null response is
                // reported as ConnectFailure.
                if (response == null || (int)response.StatusCode / 100 != 2)
                {
                    this.ServiceException = response == null ? WebExceptionStatus.ConnectFailure : WebExceptionStatus.ProtocolError;
                    this.IsNetworkError = true;
                    Raise(DownloadError);
                    return;
                }

                string body;
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    body = reader.ReadToEnd();
                }
                // The error state is cleared before Result is told, so NetworkErrorChanged fires,
                // if at all, before DownloadFinished.
                this.ServiceException = WebExceptionStatus.Success;
                this.IsNetworkError = false;
                // Result is used here without the null check that Unload, Freeze and Thaw make, so
                // it must be set before a successful Execute.
                this.Result.SetResult(body);
                this.Result.DownloadFinished();
                Raise(DownloadFinished);
            }
        }

        /// <summary>
        /// Keeps Id, Title and RequestedDateTime, the last with its UTC offset.
        /// </summary>
        public virtual StateInfo WriteToState()
        {
            var stateInfo = new StateInfo();
            stateInfo["Id"] = this.Id;
            stateInfo["Title"] = this.Title;
            // The round-trip "o" format keeps full precision and the DateTimeKind, so parsing with
            // RoundtripKind in ReadFromState gives back the same value.
            stateInfo["RequestedDateTime"] = this.RequestedDateTime.ToString("o", CultureInfo.InvariantCulture);
            return stateInfo;
        }

        public virtual Task ReadFromState(StateInfo stateInfo)
        {
            // Id and Title come from StateInfo's own properties, while the time is read through
            // its indexer. A time that does not parse leaves RequestedDateTime as it was.
            this.Id = stateInfo.Id;
            this.Title = stateInfo.Title;
            DateTime requested;
            if (DateTime.TryParse(stateInfo["RequestedDateTime"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out requested))
            {
                this.RequestedDateTime = requested;
            }
            // All the work is synchronous; an already completed task is returned.
            return Task.FromResult(true);
        }

        public void Unload()
        {
            if (this.Result != null)
                this.Result.UnLoad();
        }

        public void Freeze()
        {
            if (this.Result != null)
                this.Result.Freeze();
        }

        public void Thaw()
        {
            if (this.Result != null)
                this.Result.Thaw();
        }

        /// <summary>
        /// The event's delegate is copied into the parameter at the call, so the null check and the
        /// invocation see the same value.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// This represents the base service request and service management concept. The IServiceRequest is designed as
    /// an event driven external service <see cref="System.Net.WebRequest"/> request manager. This is backward compatible
    /// to Silverlight and WP7.x apart from some breaking change (refer <see cref="ServiceRequestBase.Execute(bool)"/>)
    /// <para>This execution manager behaves similar to Asynchronous collback pattern defined by .NET Framework 4.0</para>
    /// <para>IServiceRequest can be broadly classified as an orchestrator from 3 independent sources an execution source which
    /// executes the service request via the <see cref="IServiceRequest.Execute(bool)"/> an event source <see cref="IServiceRequest.DownloadFinished"/>,
    /// <see cref="IServiceRequest.DownloadError"/>, <see cref="IServiceRequest.NetworkErrorChanged"/> and a "final" consumer called Result 
    /// source <see cref="IServiceRequest.Result"/> which is a data source for visual elements to consume and fill them up with content</para>
    /// <para>Sounds complicated? Service Request follows the Event-> Execute -> Notify pattern </para>
    /// <para>There can be as many consumers and execution sources. However it is recommended to be standardized around a
    /// best practice initially to avoid common mistakes</para>
    /// </summary>
    public interface IServiceRequest
    {

        /// <summary>
        /// The event is raised when a service execution is compelted and a new Result is available
        /// </summary>
        event EventHandler DownloadFinished;

        /// <summary>
        /// The event is raised when a service is failed. The Results are not available and the exception might be handled 
        /// outside the this class
        /// </summary>
        event EventHandler DownloadError;

        /// <summary>
        /// The event is raised when a the network availability changes
        /// </summary>
        event EventHandler NetworkErrorChanged;

        /// <summary>
        /// The service class is identified by its ID
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// The FriendlyName of a the class display
        /// </summary>
        string Title { get; set; }


        /// <summary>
        /// the Service classid service requests are grouped by their service ids so its easy to know what type of service requests
        /// a sub class creates
        /// </summary>
        string ClassId { get; }

        /// <summary>
        /// A cancel isset is so that a Service Request does not get executed when its time slice expires, this allows usage of 
        /// viewmodels to create these SRs and execute them at a later time without having to cleanup the actual SRs. 
        /// this came in handy when you had a conditional SR to be executed such as Geolocation
        /// </summary>
        bool IsCancel { get; set; }

        /// <summary>
        /// Flag to indicate the execution status of the network source
        /// </summary>
        bool IsNetworkError { get; set; }

        /// <summary>
        /// Flag to indicate its been tiled and it need not update anymore unless specified by the user
        /// </summary>
        bool IsPinnedToTile { get; set; }

        /// <summary>
        /// Date Time stamp to eprform operation against the age of the request
        /// </summary>
        DateTime RequestedDateTime { get; set; }

        //This is the human readable request URI 
        string Request { get; set; }


        //This is the underlying result object which can be of any custom serializable result object (These are in serializable state)
        ResultItem Result { get; set; }


        /// This was earlier a private field but is exposed as a public field for debug purpose as there are often scenarios where getting a state of what could
        /// have happened could be useful in getting some understand of the nature of exception in our case...however this is a breaking change as the initial version
        /// of IServcieRequest / ServiceRequestBase had maintained a private Exception variable...we agree that there are some issues and it should be moved to an 
        /// exception manager to report this to local log files or the Hockey App / server logs
        WebExceptionStatus ServiceException { get; set; }

        /// <summary>
        /// Schedule the service call.
        /// </summary>
        /// <param name="isAsync">Asynchronous Calls would yeild unwanted results</param>
        void Execute(bool isAsync = true);

        /// <summary>
        /// This is a significant addition to the Service Request Model, this allows a Service to save its state
        /// prior to be tobmstoned and we could recreate a similar Service Request and the corresponding
        /// Result objectfrom cache.
        /// 
        /// Albeit the service is reset and its is restarted as a new service call, there is a significant performance gain
        /// as the local cached items are read from disk and used instead of re-downloading the content from the server.
        /// 
        /// There is some caution that needs to be practiced during writing StateInfo. This should _always_ include
        /// RequestDateTime stamp with UTC offset. This would allow us to validate the cache expiry, any conditions to be met etc
        /// 
        /// There is an implied restriction that all service requests share a common thread (UI Thread - enforced) and a singleton
        /// origination, thus we are enforcing threads to mutate each objects state (and wont expect multiple users to manipulate
        /// the objects state)
        /// </summary>
        /// <returns>Returns a serialized string of object's state and data</returns>
        StateInfo WriteToState();

         /// <summary>
         /// Counterpart of WriteToState: it restores this request and its Result from state written
         /// by WriteToState, and callers must await it before using the Result.
         /// </summary>
         Task ReadFromState(StateInfo stateInfo);


        /// <summary>
        /// A Method to expose a method to release all large memory cached objects
        /// </summary>
        void Unload();

        /// <summary>
        /// Freeze a deserialized object into a Calss
        /// </summary>
        void Freeze();

        /// <summary>
        /// Thaw a service request from serialized state
        /// </summary>
        void Thaw();
    }
}

using System.Linq;

namespace BrataLio.ViewModel
{
    /// A Paging Result is a service that provides a list and each call provides a sublist from the available list
    /// this interface provides a generic way of providing a Paging Result with some additional information to
    /// request for additional list.
    /// Optionally a service has similar interface nomaclature as OData paging 
    public interface IPagingServiceRequest
    {
        /// <summary>
        /// Offset is the start of the next page; AvailableRecordCount is the total the service
        /// reports, so paging stops once Offset reaches it.
        /// </summary>
        int Offset { get; set; }
        int AvailableRecordCount { get; set; }
    }
}

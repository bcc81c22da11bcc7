/*
 * Lets an implementing object expose a settable ServiceRequestBase as its Group.
 */
namespace BrataLio.ViewModel
{
    public interface IServiceRequestGroup
    {
        ServiceRequestBase Group { get; set; }
    }
}

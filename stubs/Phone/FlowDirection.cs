// Stand-in for the phone's System.Windows.FlowDirection.
namespace System.Windows
{
    public enum FlowDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
    }
}

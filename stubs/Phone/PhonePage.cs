// Stand-in for the phone's pages (Microsoft.Phone.Controls.PhoneApplicationPage) and their
// application bar (Microsoft.Phone.Shell.ApplicationBar). A page is the root of the tree the
// phone shows.
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3,
    }

    public class PhoneApplicationPage : UserControl
    {
        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PhoneApplicationPage()
        {
            this.SupportedOrientations = SupportedPageOrientation.Portrait;
        }

        public ApplicationBar ApplicationBar { get; set; }

        public IDictionary<string, object> State
        {
            get { return this.state; }
        }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        internal override bool IsVisualRoot
        {
            get { return true; }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
    }
}

// Stand-in for the phone's page navigation (System.Windows.Navigation): the navigation service,
// which knows the address of the page shown, and the arguments of a navigation.
using System;

namespace System.Windows.Navigation
{
    public sealed class NavigationService
    {
        public Uri CurrentSource { get; private set; }

        public bool Navigate(Uri source)
        {
            this.CurrentSource = source;
            return true;
        }
    }

    public class NavigationEventArgs : EventArgs
    {
    }
}

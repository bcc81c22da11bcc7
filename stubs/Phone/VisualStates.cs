// Stand-in for the phone's visual states (System.Windows.VisualStateManager and its groups) and
// for the visual tree walk (System.Windows.Media.VisualTreeHelper).
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows
{
    public sealed class VisualState
    {
        public string Name { get; set; }
    }

    public sealed class VisualStateChangedEventArgs : EventArgs
    {
        public VisualState OldState { get; internal set; }
        public VisualState NewState { get; internal set; }
    }

    public sealed class VisualStateGroup
    {
        private readonly Collection<VisualState> states = new Collection<VisualState>();

        public string Name { get; set; }

        public IList States
        {
            get { return this.states; }
        }

        public VisualState CurrentState { get; private set; }

        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanging;

        internal VisualState Find(string stateName)
        {
            return this.states.FirstOrDefault(state => state.Name == stateName);
        }

        internal void GoTo(VisualState state)
        {
            if (state == this.CurrentState)
                return;
            var handler = this.CurrentStateChanging;
            if (handler != null)
                handler(this, new VisualStateChangedEventArgs { OldState = this.CurrentState, NewState = state });
            this.CurrentState = state;
        }
    }

    public class VisualStateManager
    {
        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            return obj.VisualStateGroups;
        }

        /// <summary>
        /// Goes to the state among the groups of the control's template root, its first child.
        /// </summary>
        public static bool GoToState(FrameworkElement control, string stateName, bool useTransitions)
        {
            // The useTransitions argument is ignored in this stub and the change is immediate,
            // while the platform's VisualStateManager plays the group's transitions when it is
            // true.
            var children = control.TreeChildren();
            return children.Count > 0 && GoToStateIn(children[0], stateName);
        }

        internal static bool GoToStateIn(FrameworkElement element, string stateName)
        {
            foreach (var group in element.VisualStateGroups)
            {
                var state = group.Find(stateName);
                if (state != null)
                {
                    group.GoTo(state);
                    return true;
                }
            }
            return false;
        }
    }
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var element = reference as FrameworkElement;
            return element != null ? element.TreeChildren().Count : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            return ((FrameworkElement)reference).TreeChildren()[childIndex];
        }
    }
}

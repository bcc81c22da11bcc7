// Stand-in for the phone's interactivity library (System.Windows.Interactivity): behaviours and
// triggers attached to an element, and trigger actions; and for its visual-state helper
// (Microsoft.Expression.Interactivity.Core.ExtendedVisualStateManager).
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = (T)dependencyObject;
            this.OnAttached();
        }

        public void Detach()
        {
            this.OnDetaching();
            this.AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class TriggerBase<T> : Behavior<T> where T : DependencyObject
    {
        private readonly Collection<TriggerAction> actions = new Collection<TriggerAction>();

        public Collection<TriggerAction> Actions
        {
            get { return this.actions; }
        }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in this.actions)
                action.CallInvoke(parameter);
        }
    }

    public abstract class TriggerAction : DependencyObject
    {
        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            this.Invoke(parameter);
        }
    }
}

namespace Microsoft.Expression.Interactivity.Core
{
    using System.Windows;

    public class ExtendedVisualStateManager : VisualStateManager
    {
        /// <summary>
        /// Goes to the state among the element's own groups.
        /// </summary>
        public static bool GoToElementState(FrameworkElement stateGroupsRoot, string stateName, bool useTransitions)
        {
            // useTransitions is ignored here, so the state is set at once; the phone's helper
            // plays the group's transitions when it is true.
            return GoToStateIn(stateGroupsRoot, stateName);
        }
    }
}

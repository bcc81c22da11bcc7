// Stand-in for the phone's elements (System.Windows.FrameworkElement): a tree of elements whose
// DataContext is inherited from the parent when not set, which are loaded while the tree they
// are in has a page at its root, and whose properties can be bound.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class FrameworkElement : DependencyObject
    {
        private object dataContext;
        private bool hasDataContext;
        private bool loaded;
        internal readonly Collection<VisualStateGroup> VisualStateGroups = new Collection<VisualStateGroup>();

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        internal event Action DataContextChanged;

        public DependencyObject Parent { get; private set; }

        /// <summary>
        /// This is a plain property with no DataContextProperty behind it, so it can't be bound or
        /// cleared, and once set, even to null, the element never inherits again; on the phone,
        /// ClearValue(DataContextProperty) brings back the parent's.
        /// </summary>
        public object DataContext
        {
            get
            {
                var parent = this.Parent as FrameworkElement;
                return this.hasDataContext ? this.dataContext : parent != null ? parent.DataContext : null;
            }
            set
            {
                object oldValue = this.DataContext;
                this.dataContext = value;
                this.hasDataContext = true;
                if (!Equals(oldValue, value))
                    this.OnDataContextChanged();
            }
        }

        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            BindingExpression old;
            if (this.Bindings.TryGetValue(dp, out old))
                old.Detach();
            var expression = new BindingExpression(this, dp, binding);
            this.Bindings[dp] = expression;
            expression.Attach();
        }

        /// <summary>
        /// The elements below this one, in order.
        /// </summary>
        internal virtual IList<FrameworkElement> TreeChildren()
        {
            return new FrameworkElement[0];
        }

        /// <summary>
        /// A page is the root of the tree that the phone shows.
        /// </summary>
        internal virtual bool IsVisualRoot
        {
            get { return false; }
        }

        internal void SetParent(FrameworkElement parent)
        {
            object oldContext = this.DataContext;
            this.Parent = parent;
            if (!Equals(oldContext, this.DataContext))
                this.OnDataContextChanged();
            this.UpdateLoaded();
        }

        private bool IsInTree
        {
            get
            {
                var parent = this.Parent as FrameworkElement;
                return this.IsVisualRoot || (parent != null && parent.IsInTree);
            }
        }

        private void UpdateLoaded()
        {
            bool inTree = this.IsInTree;
            if (inTree != this.loaded)
            {
                this.loaded = inTree;
                var handler = inTree ? this.Loaded : this.Unloaded;
                if (handler != null)
                    handler(this, new RoutedEventArgs());
            }
            foreach (var child in this.TreeChildren().ToList())
                child.UpdateLoaded();
        }

        private void OnDataContextChanged()
        {
            var handler = this.DataContextChanged;
            if (handler != null)
                handler();
            foreach (var child in this.TreeChildren().Where(child => !child.hasDataContext).ToList())
                child.OnDataContextChanged();
        }
    }
}

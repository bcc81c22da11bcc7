/*
 * Gives a behavior a bindable value. A private BindingTarget element carries the Binding, and
 * DataContextChangedHelper keeps its DataContext equal to the associated element's. Each change of
 * the bound value calls the OnBindingValueChanged hook. The target exists only between the
 * element's Loaded and Unloaded events or detach, so BindingValue is null outside that span.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace BrataLio.BaseUI.Behaviors
{
    public class BindingBehaviorBase<T> : Behavior<T> where T : FrameworkElement
    {
        private Binding _binding;
        private Action _dataContextChangedCallback;
        private BindingTarget _target;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            Uninitialize();
        }

        /// <summary>
        /// While loaded, a new binding is applied to the target at once and null clears it; before
        /// Loaded the value is only stored, and Initialize applies it.
        /// </summary>
        public Binding Binding
        {
            get { return _binding; }
            set
            {
                if (_binding != value)
                {
                    _binding = value;
                    if (_target != null)
                    {
                        if (_binding != null)
                        {
                            _target.SetBinding(BindingTarget.BindingValueProperty, Binding);
                        }
                        else
                        {
                            _target.ClearValue(BindingTarget.BindingValueProperty);
                        }
                    }
                }
            }
        }

        protected object BindingValue
        {
            get { return (_target != null) ? _target.BindingValue : null; }
        }

        /// <summary>
        /// A hidden element used only as a binding host; changes to its BindingValue are forwarded
        /// as a plain event.
        /// </summary>
        private class BindingTarget : FrameworkElement
        {
            public static readonly DependencyProperty BindingValueProperty =
                DependencyProperty.Register("BindingValue", typeof(object), typeof(BindingTarget),
                    new PropertyMetadata(null, OnBindingValueChanged));

            private static void OnBindingValueChanged(DependencyObject d,
                DependencyPropertyChangedEventArgs e
                )
            {
                ((BindingTarget)d).OnBindingValueChanged(e.OldValue, e.NewValue);
            }

            public FrameworkElement Element { get; set; }

            public object BindingValue
            {
                get { return GetValue(BindingValueProperty); }
                set { SetValue(BindingValueProperty, value); }
            }

            public event EventHandler BindingValueChanged;

            private void OnBindingValueChanged(object oldValue, object newValue)
            {
                if (BindingValueChanged != null)
                    BindingValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Override to react to the new BindingValue. It also runs when the binding first yields a
        /// non-null value after Loaded.
        /// </summary>
        protected virtual void OnBindingValueChanged()
        {

        }

        /// <summary>
        /// DataContextChangedHelper.Attach runs the callback at once when a DataContext already
        /// exists, so the target has its DataContext before the binding is applied.
        /// </summary>
        private void Initialize()
        {
            _target = new BindingTarget();
            _target.BindingValueChanged += _target_BindingValueChanged;

            _dataContextChangedCallback = OnDataContextChanged;
            DataContextChangedHelper.Attach(AssociatedObject, _dataContextChangedCallback);

            if (Binding != null)
                _target.SetBinding(BindingTarget.BindingValueProperty, Binding);
        }

        /// <summary>
        /// Clearing the binding before dropping the target stops further change callbacks from it.
        /// </summary>
        private void Uninitialize()
        {
            DataContextChangedHelper.Detach(AssociatedObject, _dataContextChangedCallback);

            // Uninitialize can run both on Unloaded and on detach; Detach ignores an unknown
            // callback, and this check skips a second clear.
            if (_target != null)
            {
                _target.ClearValue(BindingTarget.BindingValueProperty);
                _target = null;
            }
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            Uninitialize();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Copying the DataContext makes the target's binding resolve against the same object as
        /// the associated element.
        /// </summary>
        private void OnDataContextChanged()
        {
            if (_target != null)
            {
                _target.DataContext = AssociatedObject.DataContext;
            }
        }

        private void _target_BindingValueChanged(object sender, EventArgs e)
        {
            OnBindingValueChanged();
        }
    }
}

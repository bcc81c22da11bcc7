/*
 * Gives a trigger a bindable value so subclasses such as DataTrigger can fire actions when data
 * changes. The binding lives on a private BindingTarget element that is created on the associated
 * element's Loaded event and discarded on Unloaded or detach. DataContextChangedHelper keeps that
 * element's DataContext in step with the associated element. Each change of the bound value
 * reaches OnBindingValueChanged, where a subclass decides whether to invoke the actions.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace BrataLio.BaseUI.Behaviors
{
    public class BindingTriggerBase : TriggerBase<FrameworkElement>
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
        /// While loaded, a new binding is applied to the target immediately and null removes it;
        /// otherwise the binding waits for Initialize.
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

        /// <summary>
        /// Null before Loaded, after Unloaded, and when the binding resolves to null, so subclasses
        /// cannot tell these cases apart.
        /// </summary>
        protected object BindingValue
        {
            get { return (_target != null) ? _target.BindingValue : null; }
        }

        /// <summary>
        /// Hosts the binding because it is a FrameworkElement with a DataContext; the
        /// property-change callback becomes the BindingValueChanged event.
        /// </summary>
        private class BindingTarget : FrameworkElement
        {
            public static readonly DependencyProperty BindingValueProperty =
                DependencyProperty.Register("BindingValue", typeof(object), typeof(BindingTarget),
                    new PropertyMetadata(null, new PropertyChangedCallback(OnBindingValueChanged)));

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
        /// Does nothing here; DataTrigger overrides it to compare the value and invoke actions.
        /// </summary>
        protected virtual void OnBindingValueChanged()
        {

        }

        /// <summary>
        /// Each Loaded builds a fresh target. Attach calls back at once when a DataContext exists,
        /// so the DataContext is set before the binding.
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
        /// Runs on Unloaded and again on detach. Detach ignores a callback it no longer holds, and
        /// the null check skips clearing a target that is already gone.
        /// </summary>
        private void Uninitialize()
        {
            DataContextChangedHelper.Detach(AssociatedObject, _dataContextChangedCallback);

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
        /// Runs for every DataContext change of the associated element while the target exists.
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

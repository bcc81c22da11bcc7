// Stand-in for the phone's dependency property system (System.Windows): values kept per object,
// defaults and change callbacks from the property's metadata, and bindings that set them.
using System.Collections.Generic;
using System.Windows.Data;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            this.Property = property;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public sealed class DependencyProperty
    {
        private readonly PropertyMetadata metadata;

        private DependencyProperty(PropertyMetadata metadata)
        {
            this.metadata = metadata ?? new PropertyMetadata(null);
        }

        /// <summary>
        /// The name and both types are not kept here, so a value of any type can be set; on the
        /// phone, SetValue throws when the value is not of the property's type.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(defaultMetadata);
        }

        internal object DefaultValue
        {
            get { return this.metadata.DefaultValue; }
        }

        internal void Changed(DependencyObject d, object oldValue, object newValue)
        {
            if (!Equals(oldValue, newValue) && this.metadata.PropertyChangedCallback != null)
                this.metadata.PropertyChangedCallback(d, new DependencyPropertyChangedEventArgs(this, oldValue, newValue));
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, BindingExpression> Bindings = new Dictionary<DependencyProperty, BindingExpression>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return this.values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        /// <summary>
        /// The value is stored beside any binding on the property, and that binding sets it again
        /// on its next update; on the phone, a value set here replaces a one-way binding.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object oldValue = this.GetValue(dp);
            this.values[dp] = value;
            dp.Changed(this, oldValue, value);
        }

        /// <summary>
        /// Drops the local value and any binding, so the property reads its default again.
        /// </summary>
        public void ClearValue(DependencyProperty dp)
        {
            BindingExpression binding;
            if (this.Bindings.TryGetValue(dp, out binding))
            {
                binding.Detach();
                this.Bindings.Remove(dp);
            }
            object oldValue = this.GetValue(dp);
            this.values.Remove(dp);
            dp.Changed(this, oldValue, this.GetValue(dp));
        }

        public bool CheckAccess()
        {
            return Deployment.Current.Dispatcher.CheckAccess();
        }
    }
}

/*
 * Fires its actions when the bound value equals Value, comparing across types so that a XAML
 * string can match a typed bound value.
 */
using System;
using System.Windows;
using BrataLio.BaseUI.Helpers;


namespace BrataLio.BaseUI.Behaviors
{
    public class DataTrigger : BindingTriggerBase
    {
        protected override void OnBindingValueChanged()
        {
            base.OnBindingValueChanged();

            if (AreValuesEqual(BindingValue, Value))
            {
                InvokeActions(null);
            }
        }

        public object Value { get; set; }

        /// <summary>
        /// Two nulls match; one null does not. When Value is IComparable, the bound value is first
        /// converted to Value's type; for example, Value "True" from XAML and a bound bool true
        /// both become "True" and compare equal. If that cast fails, a type converter for Value's
        /// type is tried. Anything else falls back to reference equality.
        /// </summary>
        private bool AreValuesEqual(object triggerValue, object setValue)
        {
            if (triggerValue == null || setValue == null)
                return triggerValue == setValue;

            var type = setValue.GetType();
            var comp = setValue as IComparable;

            if (comp != null)
            {
                try
                {
                    return comp.CompareTo(System.Convert.ChangeType(triggerValue, type, null)) == 0;
                }
                catch (InvalidCastException)
                {
                    var converter = ConverterHelper.GetTypeConverter(type);
                    if (converter != null && converter.CanConvertFrom(triggerValue.GetType()))
                    {
                        object newVal = converter.ConvertFrom(triggerValue);
                        return newVal.Equals(setValue);
                    }
                }
            }
            return triggerValue == setValue;
        }
    }
}

/*
 * Moves the associated element to the visual state named by the bound value's text, with
 * transitions, adding Prefix in front if one is set; for example, Prefix "Mode" and a bound value
 * Edit give "ModeEdit". A null value leaves the state unchanged.
 */
using System.Windows;

using Expression = System.Linq.Expressions.Expression;
using Microsoft.Expression.Interactivity.Core;

namespace BrataLio.BaseUI.Behaviors
{
    public class GotoEnumState : BindingBehaviorBase<FrameworkElement>
    {
        public string Prefix { get; set; }

        protected override void OnBindingValueChanged()
        {
            if (BindingValue != null)
            {
                string stateName = string.IsNullOrEmpty(Prefix) ? BindingValue.ToString() : string.Format("{0}{1}", Prefix, BindingValue.ToString());
                ExtendedVisualStateManager.GoToElementState(AssociatedObject, stateName, true);
            }
        }
    }
}

/*
 * Keeps two attached properties per element: a list of callbacks and a binding to the element's
 * own DataContext. Attach installs both on first use, and the binding's change callback then runs
 * every registered callback. Detach removes a callback and tears both properties down when the
 * list empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace BrataLio.BaseUI.Behaviors
{
    /// <summary>
    /// Class that allows a DependencyObject to be notified of a DataContext change.
    /// This implementation is much more light than inheriting from the FrameworkElement class because it
    /// uses a Binding on a hidden DependencyProperty called DataContextInternal.
    /// </summary>
    internal static class DataContextChangedHelper
    {
        /// <summary>
        /// An empty Binding has no path, so its value is the element's DataContext itself, and this
        /// property changes whenever the DataContext does.
        /// </summary>
        private static readonly DependencyProperty DataContextInternalProperty =
            DependencyProperty.RegisterAttached("DataContextInternal", typeof(object), typeof(DataContextChangedHelper),
                                new PropertyMetadata(null, OnDataContextInternalChanged));
        /// <summary>
        /// Holds one element's callback list; null means no binding has been installed yet.
        /// </summary>
        private static readonly DependencyProperty DataContextChangedInternalProperty =
            DependencyProperty.RegisterAttached("DataContextChangedInternal", typeof(List<Action>), typeof(DataContextChangedHelper),
                                new PropertyMetadata(null));

        public static void Attach(FrameworkElement item, Action callback)
        {
            var callbacks = GetDataContextChangedInternal(item);

            if (callbacks == null)
            {
                callbacks = new List<Action>();
                SetDataContextChangedInternal(item, callbacks);
                item.SetBinding(DataContextInternalProperty, new Binding());
            }

            // Duplicates are kept: an action attached twice runs twice per change and needs two
            // Detach calls.
            callbacks.Add(callback);

            // New subscribers are called at once when a DataContext already exists, since no
            // change notification would report it.
            if (GetDataContextInternal(item) != null)
                callback();
        }

        public static void Detach(FrameworkElement item, Action callback)
        {
            var callbacks = GetDataContextChangedInternal(item);

            if (callbacks != null)
            {
                callbacks.Remove(callback);

                // When the last callback goes, both the list and the binding are removed, so a
                // later Attach starts from scratch.
                if (callbacks.Count == 0)
                {
                    item.ClearValue(DataContextChangedInternalProperty);
                    item.ClearValue(DataContextInternalProperty);
                }
            }
        }

        private static object GetDataContextInternal(DependencyObject obj)
        {
            return obj.GetValue(DataContextInternalProperty);
        }

        private static void SetDataContextInternal(DependencyObject obj, object value)
        {
            obj.SetValue(DataContextInternalProperty, value);
        }

        /// <summary>
        /// Callbacks take no arguments and read the new DataContext from their own element; they
        /// run in attach order.
        /// </summary>
        private static void OnDataContextInternalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var callbacks = GetDataContextChangedInternal(d);

            if (callbacks != null)
            {
                foreach (var callback in callbacks)
                {
                    callback();
                }
            }
        }

        private static List<Action> GetDataContextChangedInternal(DependencyObject obj)
        {
            return obj.GetValue(DataContextChangedInternalProperty) as List<Action>;
        }

        private static void SetDataContextChangedInternal(DependencyObject obj, List<Action> value)
        {
            obj.SetValue(DataContextChangedInternalProperty, value);
        }
    }
}

// Stand-in for the media platform's application framework helpers
// (Microsoft.Entertainment.ApplicationFramework): the UI-thread service and argument helpers.
using System;
using System.Globalization;
using System.Windows;

namespace Microsoft.Entertainment.ApplicationFramework
{
    /// <summary>
    /// Works on the UI thread that Deployment.Current.Dispatcher runs.
    /// </summary>
    public class ThreadingService
    {
        public void AssertOnUIThread()
        {
            if (!Deployment.Current.Dispatcher.CheckAccess())
                throw new InvalidOperationException("This call must be made on the UI thread.");
        }

        public void InvokeOnUIThread(Action work)
        {
            Deployment.Current.Dispatcher.BeginInvoke(work);
        }
    }

    public static class ArgumentExtensions
    {
        public static T CheckNonNull<T>(this T value, string name) where T : class
        {
            if (value == null)
                throw new ArgumentNullException(name);
            return value;
        }

        public static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}

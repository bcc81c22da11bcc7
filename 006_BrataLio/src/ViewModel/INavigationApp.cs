/*
 * Lists what view models need from the app: theme and language callbacks, resource lookup, the
 * current navigation service, the last session type and navigation helpers.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Navigation;

namespace BrataLio.ViewModel
{
    public interface INavigationApp
    {
        void OnThemeChanged(string theme);
        void OnLanguageChanged(string lang);
        string AppName { get; }
        string GetResourceString(string key);
        NavigationService CurrentNavigation { get; set; }
        SessionType OldSessionType { get; set; }
        void ClearBackStackNavigation ();
        void Navigate(Uri navUri);
    }
}

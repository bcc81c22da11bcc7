using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Threading;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// The app's main view model. The app creates it, handing in its navigation and its service
    /// request factory, and the view models reach it through InstanceBase.
    /// </summary>
    public class MainVMBase : ViewModelBase
    {
        private const string UrlMapperKey = "UrlMapper";
        private bool isInternetAvailable = true;

        public MainVMBase(INavigationApp appInstance, ServiceRequestFactory serviceFactory)
        {
            this.AppInstance = appInstance;
            this.ServiceFactory = serviceFactory;
            InstanceBase = this;
        }

        public static MainVMBase InstanceBase { get; private set; }

        /// <summary>
        /// Set when the app resumes with its instance still in memory.
        /// </summary>
        public static bool IsAppInstancePreserved { get; set; }

        /// <summary>
        /// Set when the app resumes after being tombstoned.
        /// </summary>
        public static bool IsFromTombStoning { get; set; }

        /// <summary>
        /// The page that shows a service's result.
        /// </summary>
        public static string PhonePage { get; set; }

        static MainVMBase()
        {
            PhonePage = "/MainPage.xaml";
        }

        public INavigationApp AppInstance { get; private set; }

        public ServiceRequestFactory ServiceFactory { get; private set; }

        public IServiceRequest CurrentService { get; set; }

        /// <summary>
        /// Tile addresses mapped to the page addresses they open, kept in the app's settings.
        /// </summary>
        public Dictionary<string, string> UrlMapper
        {
            get
            {
                Dictionary<string, string> urlMapper;
                if (!IsolatedStorageSettings.ApplicationSettings.TryGetValue(UrlMapperKey, out urlMapper))
                {
                    urlMapper = new Dictionary<string, string>();
                }
                return urlMapper;
            }
            set
            {
                IsolatedStorageSettings.ApplicationSettings[UrlMapperKey] = value;
                IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }

        /// <summary>
        /// A mapping kept only while the app runs.
        /// </summary>
        public Dictionary<string, string> VolatileUrlMapper { get; set; }

        public IsolatedStorageFile IsolatedStorage
        {
            get { return IsolatedStorageFile.GetUserStoreForApplication(); }
        }

        public Dispatcher Dispatcher
        {
            get { return Deployment.Current.Dispatcher; }
        }

        public bool IsInternetAvailable
        {
            get
            {
                return isInternetAvailable;
            }
            set
            {
                if (isInternetAvailable != value)
                {
                    isInternetAvailable = value;
                    RaisePropertyChanged("IsInternetAvailable");
                }
            }
        }

        public string GetStringResource(string key)
        {
            return this.AppInstance.GetResourceString(key);
        }

        /// <summary>
        /// The image shown for a saved state until its own image is loaded; the app overrides it.
        /// </summary>
        public virtual string GetPlaceHolder(StateInfo stateInfo)
        {
            return null;
        }

        /// <summary>
        /// Makes the item's service request the current one and shows its page, with the address
        /// that a tile pinned for it maps to.
        /// </summary>
        public void Navigate(ResultItem item)
        {
            var service = this.ServiceFactory.GetService(item);
            this.CurrentService = service;
            this.AppInstance.Navigate(new Uri(PhonePage + "?id=" + service.Id + "&StateInfo=" + service.WriteToState().ToString(), UriKind.Relative));
        }
    }
}

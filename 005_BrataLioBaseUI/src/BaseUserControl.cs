/*
 * Base class for views that ContentFrame hosts for an IResults list or a ResultItem. It loads
 * their images in windows tied to the scroll position. ContentFrame calls ResultAndControlLoaded
 * once the result has loaded, BackNavigated on the back key and NavigatedFrom when leaving; each
 * routes to a virtual hook that subclasses can override. The scroll offset is saved into the
 * page-supplied State dictionary on forward navigation and read back on return. Top and bottom
 * scroll hooks are attached only if the ScrollViewer given to RegisterForScroll already has
 * template children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Linq.Expressions;
using BrataLio.ServiceProvider;

using BrataLio.ViewModel;


namespace BrataLio.BaseUI
{
    public class BaseUserControl : UserControl
    {
        private int scrollItemcount;
        private int scrollItemoffset;
        protected ScrollViewer scrollViewer;
        protected bool isLoaded = false;
        private bool hasImage = false;

        #region Constructor
        public BaseUserControl()
            : base()
        {
            // By default ten images load per batch, starting two items before the first visible
            // one; subclasses change this through ScrollItemCount and ScrollItemOffset.
            scrollItemcount = 10;
            scrollItemoffset = -2;

            this.Loaded += new RoutedEventHandler(ThisControl_Loaded);
            // Subclasses may set another orientation in their constructor;
            // OnResultUserControlLoaded pushes it to the hosting page.
            SupportedOrientation = SupportedPageOrientation.Portrait;
        }        

        protected SupportedPageOrientation SupportedOrientation
        {
            get;
            set;
        }
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ApplicationBarProperty =
            DependencyProperty.Register("ApplicationBar", typeof(ApplicationBar),
            typeof(BaseUserControl), new PropertyMetadata(null));

        /// <summary>
        /// ContentFrame copies this bar onto the page each time the control is shown, so a view
        /// declares its app bar here.
        /// </summary>
        public ApplicationBar ApplicationBar
        {
            get { return (ApplicationBar)GetValue(ApplicationBarProperty); }
            set { SetValue(ApplicationBarProperty, value); }
        }

        /// <summary>
        /// ContentFrame sets this to the page's State dictionary; it carries the "scroll" offset
        /// between navigations.
        /// </summary>
        public IDictionary<string, Object> State { get; set; }

        #endregion

        #region Protected Properties

        protected virtual int ScrollItemCount
        {
            get { return scrollItemcount; }
        }

        protected virtual int ScrollItemOffset
        {
            get { return scrollItemoffset; }
        }
        #endregion

        #region Internal Methods

        private void ThisControl_Loaded(object sender, RoutedEventArgs e)
        {
            OnControlLoaded(sender, e);
        }

        protected virtual void OnControlLoaded(object sender, RoutedEventArgs e)
        {
           
        }


        /// <summary>
        /// Nothing is reloaded or re-scrolled when the app instance was preserved.
        /// </summary>
        internal void ResultAndControlLoaded(FrameworkElement frameworkElement, bool isBack)
        {
            if (!MainVMBase.IsAppInstancePreserved)
                OnResultUserControlLoaded(frameworkElement, isBack);
        }

        /// <summary>
        /// With a registered scroll viewer that has images, the view is positioned first: the saved
        /// offset on back, the top on forward. Images then load from the item nearest the current
        /// offset. Otherwise images load from the first item.
        /// </summary>
        protected virtual void OnResultUserControlLoaded(FrameworkElement basePage, bool isBack = false)
        {
            if (scrollViewer != null && hasImage)
            {
                if (isBack)
                {
                    if (State != null && State.ContainsKey("scroll"))
                        scrollViewer.ScrollToVerticalOffset(double.Parse(State["scroll"].ToString()));
                }
                else if (!MainVMBase.IsAppInstancePreserved)
                {
                    scrollViewer.ScrollToVerticalOffset(0);
                }
                // This is the fraction of the total content height that lies above the viewport.
                // Example: offset 500, scrollable 1500 and viewport 500 give 0.25; with 40 items
                // the start index is 10 + (-2) = 8, and 10 images load from there.
                var compensation = (scrollViewer.VerticalOffset / (scrollViewer.ScrollableHeight + scrollViewer.ViewportHeight));

                // A zero total height gives NaN (0/0) or infinity, so loading falls back to the
                // start of the list.
                if (double.IsNaN(compensation) || double.IsInfinity(compensation))
                    compensation = 0;

                if (scrollViewer.DataContext as IResults != null)
                    (scrollViewer.DataContext as IResults).LoadIsoImages(Convert.ToInt32(((scrollViewer.DataContext as IResults).Count) * compensation) + ScrollItemOffset,
                                                                    ScrollItemCount);
            }
            else if (this.DataContext as IResults != null)
            {
                (this.DataContext as IResults).LoadIsoImages(0, ScrollItemCount);
            }

            // A single-item context loads its images only on forward navigation.
            if (!isBack && this.DataContext as ResultItem != null)
            {
                (this.DataContext as ResultItem).LoadIsoImages();
            }
             
            var page = basePage as PhoneApplicationPage;
            // The page's orientation follows the SupportedOrientation of whichever view is shown.
            if (page != null && page.SupportedOrientations != SupportedOrientation)
                page.SupportedOrientations = SupportedOrientation;

        }
        
        /// <summary>
        /// Images are released only when the back navigation has not been cancelled.
        /// </summary>
        protected virtual void OnBackNavigation(CancelEventArgs cancelEvent)
        {
            if (!cancelEvent.Cancel)
            {
                if (this.DataContext as IResults != null)
                {
                    (this.DataContext as IResults).UnLoadImages();
                }
            }
        }

        /// <summary>
        /// Leaving by back discards this view's state: the current service is unloaded, State is
        /// cleared and the scroll is reset. Leaving forward records the offset under "scroll" so
        /// OnResultUserControlLoaded can restore it on return.
        /// </summary>
        protected virtual void OnNavigatedFrom(NavigationEventArgs args, bool isBack)
        {
            if (isBack)
            {
                //Unload the current service
                MainVMBase.InstanceBase.CurrentService.Unload();

                if (State != null)
                {
                    State.Clear();
                }
            }


            if (scrollViewer != null)
            {
                if (isBack)
                {
                    scrollViewer.ScrollToVerticalOffset(0);
                }
                else
                {
                    Helper.AddDictionaryValue(State, "scroll", scrollViewer.VerticalOffset);
                }
            }

        }

        internal void BackNavigated(CancelEventArgs e)
        {
            OnBackNavigation(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e, bool isBack)
        {
            OnNavigatedFrom(e, isBack);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// With hasImage false the viewer is stored, but neither scroll restoration nor the
        /// end-of-scroll hooks are set up.
        /// </summary>
        public void RegisterForScroll(ScrollViewer scroll, bool hasImage = true)
        {
            this.scrollViewer = scroll;
            this.hasImage = hasImage;
            AttachScroll();
        }

        /// <summary>
        /// isBottom is true when the bottom compression state is entered and false for the top one.
        /// </summary>
        protected virtual void OnVerticalScrollEnded(bool isBottom)
        {
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Returns without hooking if the viewer's template has no children yet. The hook is also
        /// set only when the viewer's DataContext is an IResults.
        /// </summary>
        internal void AttachScroll()
        {
            if (hasImage && scrollViewer != null)
            {
                if (VisualTreeHelper.GetChildrenCount(scrollViewer) == 0)
                    return;
                if ((scrollViewer.DataContext as IResults) != null)
                {
                    var fe = VisualTreeHelper.GetChild(scrollViewer, 0) as FrameworkElement;
                    if (fe != null)
                    {                       
                        // Visual state groups of a control template sit on its root element, so
                        // the lookup uses the viewer's first visual child.
                        var vgroup = FindVisualState(fe, "VerticalCompression");
                        if (vgroup != null)
                        {
                            vgroup.CurrentStateChanging += new EventHandler<VisualStateChangedEventArgs>(vgroup_CurrentStateChanging);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Runs as the state is about to change and maps the two compression states to the
        /// end-of-scroll hook; other states are ignored.
        /// </summary>
        private void vgroup_CurrentStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            if (e.NewState.Name == "CompressionTop")
            {
                OnVerticalScrollEnded(false);
            }
            if (e.NewState.Name == "CompressionBottom")
            {
                OnVerticalScrollEnded(true);
            }
        }

        /// <summary>
        /// Returns the first group with the given name, or null for a null element or no match.
        /// </summary>
        protected VisualStateGroup FindVisualState(FrameworkElement element, string name)
        {
            if (element == null)
                return null;

            IList groups = VisualStateManager.GetVisualStateGroups(element);
            foreach (VisualStateGroup group in groups)
                if (group.Name == name)
                    return group;
            return null;
        }

        /// <summary>
        /// Walks down only the first child at each level and returns the first element that is a T.
        /// </summary>
        private T FindSimpleVisualChild<T>(DependencyObject element)
            where T : class
        {
            while (element != null)
            {
                if (element is T)
                {
                    return element as T;
                }
                else
                {
                    element = VisualTreeHelper.GetChild(element, 0);
                }
            }
            return default(T);
        }
        #endregion
    }
}

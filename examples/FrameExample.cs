/*
 * Drives a ContentFrame on a phone page through a view's life and prints what the view and result
 * report. The frame is given a result that finishes downloading after its view is created. The
 * view is then scrolled, unloaded on forward navigation and loaded again on back, so the saved
 * scroll entry, the offset and whether the view object is reused can be printed. Leaving the page
 * backwards then shows how many page state entries remain. A second step attaches GotoEnumState to
 * a Player's State and prints the visual state changes when State moves from Stopped to Playing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using BrataLio.BaseUI;
using BrataLio.BaseUI.Behaviors;
using BrataLio.ViewModel;
using Microsoft.Phone.Controls;

namespace Examples
{
    /// <summary>
    /// Part 005: a page with a ContentFrame and two templates shows a result that finishes loading
    /// later, is scrolled, navigated from and back to; then a GotoEnumState follows a bound value.
    /// </summary>
    static class FrameExample
    {
        /// <summary>
        /// A result with a fixed count of 100 that logs the image ranges it is asked for and its
        /// unloading, so the frame's calls to it show in the output.
        /// </summary>
        class Songs : ResultItem, IResults
        {
            public int Count { get { return 100; } }
            public string GroupName { get; set; }
            public void LoadIsoImages(int startIndex, int count) { Console.WriteLine("  results asked for {0} images from {1}", count, startIndex); }
            public void UnLoadImages() { }
            public override void UnLoad() { Console.WriteLine("  result unloaded"); }
        }

        class Albums : ResultItem
        {
        }

        class SongsView : BaseUserControl
        {
            /// <summary>
            /// An extent of 4000 over a viewport of 800 puts the bottom at offset 3200. So 1600 is
            /// mid-list, and 5000 is past the bottom.
            /// </summary>
            public readonly ScrollViewer Scroll = new ScrollViewer { ViewportHeight = 800, ExtentHeight = 4000 };

            protected override void OnControlLoaded(object sender, RoutedEventArgs e)
            {
                // Content is set only on the first load. Loading the same view again on back
                // navigation keeps its ScrollViewer and does not register it for scrolling a
                // second time.
                if (this.Content == null)
                {
                    this.Content = this.Scroll;
                    this.RegisterForScroll(this.Scroll);
                }
            }

            protected override void OnResultUserControlLoaded(FrameworkElement basePage, bool isBack = false)
            {
                Console.WriteLine("  view told its result is loaded{0}", isBack ? " (back)" : "");
                base.OnResultUserControlLoaded(basePage, isBack);
            }

            protected override void OnVerticalScrollEnded(bool isBottom)
            {
                Console.WriteLine("  view scrolled to the {0} of its list", isBottom ? "bottom" : "top");
            }
        }

        class Player : INotifyPropertyChanged
        {
            private string state;
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            public string State
            {
                get { return this.state; }
                set { this.state = value; this.PropertyChanged(this, new PropertyChangedEventArgs("State")); }
            }
        }

        public static int Run()
        {
            // The new object is not kept; the run later reaches a MainVMBase through
            // MainVMBase.InstanceBase.
            new MainVMBase(null, null);
            var page = new PhoneApplicationPage();
            var frame = new ContentFrame
            {
                TemplateTypes = new TemplateTypeCollection
                {
                    new TemplateType { DataTypeName = "Songs", Template = new DataTemplate(() => new SongsView()) },
                    new TemplateType { DataTypeName = "Albums", Template = new DataTemplate(() => new BaseUserControl()) },
                }
            };
            page.Content = frame;
            var songs = new Songs();

            Console.WriteLine("load a result that is still downloading");
            // The last argument is false for this first load and true for the back-navigation load
            // further down. The result has not finished downloading yet.
            frame.LoadContent(page, songs, false);
            // The cast assumes the view built from the Songs template is the frame's first child.
            var view = (SongsView)frame.Children[0];
            Console.WriteLine("download finishes");
            // Finishing the download after the view exists lets the output show whether the view
            // is told its result is loaded.
            songs.DownloadFinished();
            Console.WriteLine("scroll to 1600, then past the bottom");
            // Scrolling past the bottom and back up leaves 1600 as the last offset before
            // navigating away.
            view.Scroll.ScrollToVerticalOffset(1600);
            view.Scroll.ScrollToVerticalOffset(5000);
            view.Scroll.ScrollToVerticalOffset(1600);
            Console.WriteLine("navigate forward");
            // false is passed for forward navigation. page.State is read right after for a
            // "scroll" entry, and its indexer throws if no such entry was written.
            frame.UnLoadContent(new NavigationEventArgs(), false);
            Console.WriteLine("  page state: scroll = {0}", page.State["scroll"]);
            Console.WriteLine("navigate back");
            frame.LoadContent(page, songs, true);
            Console.WriteLine("  view offset {0}, same view: {1}", view.Scroll.VerticalOffset, frame.Children[0] == view);
            MainVMBase.InstanceBase.CurrentService = new ExampleRequest { Result = songs };
            Console.WriteLine("navigate back out of the page");
            // true is passed for leaving the page backwards. The count of page.State entries
            // afterwards shows what the frame left in it.
            frame.UnLoadContent(new NavigationEventArgs(), true);
            Console.WriteLine("  page state entries: {0}", page.State.Count);

            Console.WriteLine("GotoEnumState with prefix \"Player\" follows State");
            var player = new Player { State = "Stopped" };
            var element = new FrameworkElement { DataContext = player };
            var group = new VisualStateGroup { Name = "PlayerStates" };
            foreach (var name in new[] { "PlayerStopped", "PlayerPlaying" })
                group.States.Add(new VisualState { Name = name });
            // Prints every transition, with (none) when no state was current before.
            group.CurrentStateChanging += (s, e) => Console.WriteLine("  state {0} -> {1}", e.OldState == null ? "(none)" : e.OldState.Name, e.NewState.Name);
            VisualStateManager.GetVisualStateGroups(element).Add(group);
            // The two state names added above are Prefix followed by each value the Player's State
            // takes: "Player" plus "Stopped" gives PlayerStopped.
            new GotoEnumState { Binding = new Binding("State"), Prefix = "Player" }.Attach(element);
            page.Content = element;
            player.State = "Playing";
            return 0;
        }

        class ExampleRequest : ServiceRequestBase
        {
        }
    }
}

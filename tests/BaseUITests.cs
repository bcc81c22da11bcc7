/*
 * Checks how a ContentFrame picks a view for a result through its templates, hands the view the
 * page's app bar, state and orientation, and saves and restores the view's scroll offset as the
 * page navigates away and back. Further tests cover reusing one view across frames, wrapping a
 * failing template in an exception, and reporting scrolls past either end. The last tests cover
 * two behaviors: DataTrigger runs its actions when a bound value equals its Value, and
 * GotoEnumState moves a visual state group to the state named after a bound enum. Tests share
 * static app state through TestApp.Start and MainVMBase.IsAppInstancePreserved, so each test
 * starts the app again before using it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Navigation;
using BrataLio.BaseUI;
using BrataLio.BaseUI.Behaviors;
using BrataLio.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

namespace Tests
{
    public class BaseUITests
    {
        /// <summary>
        /// A result with a fixed count of 40 that records each image request as "start+count", and
        /// an unload as "unloaded", so the tests can read back the range the frame asked for.
        /// </summary>
        class ListResult : ResultItem, IResults
        {
            public readonly List<string> ImageRequests = new List<string>();
            public int Count { get { return 40; } }
            public string GroupName { get; set; }
            public void LoadIsoImages(int startIndex, int count) { this.ImageRequests.Add(startIndex + "+" + count); }
            public void UnLoadImages() { this.ImageRequests.Add("unloaded"); }
        }

        /// <summary>
        /// A view that logs its load notices and scroll ends; its viewer shows 500 of an extent of
        /// 2000, so an offset of 1500 or more is the bottom.
        /// </summary>
        class ListView : BaseUserControl
        {
            public readonly List<string> Log = new List<string>();
            public readonly ScrollViewer Scroll = new ScrollViewer { ViewportHeight = 500, ExtentHeight = 2000 };
            public bool WithScroll = true;

            public ListView()
            {
                this.ApplicationBar = new ApplicationBar();
                this.SupportedOrientation = SupportedPageOrientation.Landscape;
            }

            protected override void OnControlLoaded(object sender, RoutedEventArgs e)
            {
                // The Content check keeps a view that is loaded again, after going back or into
                // another frame, from registering its viewer twice; with WithScroll false the view
                // never gets a viewer.
                if (this.WithScroll && this.Content == null)
                {
                    this.Content = this.Scroll;
                    this.RegisterForScroll(this.Scroll);
                }
            }

            protected override void OnResultUserControlLoaded(FrameworkElement basePage, bool isBack = false)
            {
                this.Log.Add(isBack ? "loaded back" : "loaded");
                base.OnResultUserControlLoaded(basePage, isBack);
            }

            protected override void OnVerticalScrollEnded(bool isBottom)
            {
                this.Log.Add(isBottom ? "bottom" : "top");
            }
        }

        static ContentFrame Frame(PhoneApplicationPage page, TemplateTypeCollection templates)
        {
            var frame = new ContentFrame { TemplateTypes = templates };
            page.Content = frame;
            return frame;
        }

        /// <summary>
        /// The DataTypeName "ListResult" matches the result class name, and the same name appears
        /// as "ClassID=ListResult" in the template failure message.
        /// </summary>
        static TemplateTypeCollection Templates(Func<DependencyObject> view)
        {
            return new TemplateTypeCollection { new TemplateType { DataTypeName = "ListResult", Template = new DataTemplate(view) } };
        }

        [Fact]
        public void TheFrameShowsTheResultsViewAndKeepsItsScrollAcrossNavigation()
        {
            var main = TestApp.Start();
            var page = new PhoneApplicationPage();
            var frame = Frame(page, Templates(() => new ListView()));
            var result = new ListResult();
            var request = new TestRequest { Result = result };
            // The frame unloads through the current service request's Result and not through the
            // result it loaded, which is why swapping request.Result below changes what gets
            // unloaded.
            main.CurrentService = request;

            frame.LoadContent(page, result, false);
            var view = (ListView)frame.Children[0];
            Assert.Same(view.ApplicationBar, page.ApplicationBar);
            Assert.Same(page.State, view.State);
            Assert.Same(result, view.Scroll.DataContext);
            // The "loaded" notice waits for the result's download to finish, so loading alone logs
            // nothing.
            Assert.Empty(view.Log);

            result.DownloadFinished();
            result.DownloadFinished();
            // Two finished downloads still log one "loaded", so the notice is raised once per
            // load.
            Assert.Equal(new[] { "loaded" }, view.Log);
            Assert.Equal(SupportedPageOrientation.Landscape, page.SupportedOrientations);
            Assert.True(result.CanLoadImage);

            // Unloading without back navigation keeps the offset of 500 in page.State under
            // "scroll" and empties the frame.
            view.Scroll.ScrollToVerticalOffset(500);
            frame.UnLoadContent(new NavigationEventArgs(), false);
            Assert.Equal(500.0, page.State["scroll"]);
            Assert.Empty(frame.Children);

            // Back again: the same view, scrolled back, asks for images around the first visible item.
            frame.LoadContent(page, result, true);
            Assert.Same(view, frame.Children[0]);
            Assert.Equal(500, view.Scroll.VerticalOffset);
            // With 40 items over an extent of 2000, and if items are even in height, offset 500
            // has item 10 at the top; the expected request starts at 8 and covers 10 items.
            Assert.Equal("8+10", result.ImageRequests[result.ImageRequests.Count - 1]);
            // Back navigation unloads the result's images, which is seen as the last "unloaded"
            // request.
            frame.OnBackNavigation(new CancelEventArgs());
            Assert.Equal("unloaded", result.ImageRequests[result.ImageRequests.Count - 1]);

            bool unloaded = false;
            request.Result = new UnloadResult(() => unloaded = true);
            // Unloading for back navigation calls UnLoad on the request's current result, clears
            // the page state and scrolls the view back to 0.
            frame.UnLoadContent(new NavigationEventArgs(), true);
            Assert.True(unloaded);
            Assert.Empty(page.State);
            Assert.Equal(0, view.Scroll.VerticalOffset);
        }

        /// <summary>
        /// A result whose UnLoad runs a callback, so a test can see that the frame unloaded it.
        /// </summary>
        class UnloadResult : ResultItem
        {
            private readonly Action unloaded;
            public UnloadResult(Action unloaded) { this.unloaded = unloaded; }
            public override void UnLoad() { this.unloaded(); }
        }

        [Fact]
        public void AViewIsReusedAcrossFramesAndABrokenTemplateThrowsWithItsDetails()
        {
            TestApp.Start();
            // Both frames share one template collection, and the view has no scroll viewer.
            var templates = Templates(() => new ListView { WithScroll = false });
            var first = Frame(new PhoneApplicationPage(), templates);
            var second = Frame(new PhoneApplicationPage(), templates);
            // A result that is already loaded gets its first image range, "0+10", as soon as the
            // view is shown.
            var result = new ListResult { IsLoaded = true };
            first.LoadContent(null, result, false);
            var view = (ListView)first.Children[0];
            Assert.Equal(new[] { "0+10" }, result.ImageRequests);

            // The second frame gets the same view instance, and the first frame loses it.
            second.LoadContent(null, new ListResult { IsLoaded = true }, false);
            Assert.Same(view, second.Children[0]);
            Assert.Empty(first.Children);

            var broken = Frame(new PhoneApplicationPage(), Templates(() => { throw new InvalidOperationException("no view"); }));
            // The template's own exception becomes the inner exception, and the result becomes the
            // error's Context.
            var error = Assert.Throws<ContentFrameTemplateLoadFailedException>(() => broken.LoadContent(null, result, false));
            Assert.Same(result, error.Context);
            Assert.Contains("ClassID=ListResult", error.Message);
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        [Fact]
        public void ScrollingPastTheEndsIsReportedAndAPreservedInstanceSkipsTheReload()
        {
            TestApp.Start();
            var page = new PhoneApplicationPage();
            var frame = Frame(page, Templates(() => new ListView()));
            // With the preserved flag set, the load skips the "loaded" notice; unloading later
            // clears the flag.
            MainVMBase.IsAppInstancePreserved = true;
            frame.LoadContent(page, new ListResult { IsLoaded = true }, false);
            var view = (ListView)frame.Children[0];
            Assert.Empty(view.Log);

            // -40 is past the top and 1600 is past the bottom at 2000 - 500 = 1500, while 100 is
            // in between and reports nothing.
            view.Scroll.ScrollToVerticalOffset(-40);
            view.Scroll.ScrollToVerticalOffset(100);
            view.Scroll.ScrollToVerticalOffset(1600);
            Assert.Equal(new[] { "top", "bottom" }, view.Log);

            frame.UnLoadContent(new NavigationEventArgs(), false);
            Assert.False(MainVMBase.IsAppInstancePreserved);
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even for an equal value; Mode is typed object so
        /// the tests can feed strings, numbers and enums.
        /// </summary>
        class Model : INotifyPropertyChanged
        {
            private object mode;
            public event PropertyChangedEventHandler PropertyChanged = delegate { };
            public object Mode
            {
                get { return this.mode; }
                set { this.mode = value; this.PropertyChanged(this, new PropertyChangedEventArgs("Mode")); }
            }
        }

        class CountAction : TriggerAction
        {
            public int Count;
            protected override void Invoke(object parameter) { this.Count++; }
        }

        /// <summary>
        /// The converter turns a string into a Level whose Value is the string's length, and Levels
        /// are equal when their Values are, so "abc" matches a Level of 3.
        /// </summary>
        [TypeConverter(typeof(LevelConverter))]
        class Level : IComparable
        {
            public int Value;
            public int CompareTo(object other) { return this.Value.CompareTo(((Level)other).Value); }
            public override bool Equals(object other) { return other is Level && ((Level)other).Value == this.Value; }
            public override int GetHashCode() { return this.Value; }
        }

        class LevelConverter : TypeConverter
        {
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { return new Level { Value = ((string)value).Length }; }
        }

        /// <summary>
        /// This enum shares its name with Model.Mode; its names "View" and "Edit" are the strings
        /// the last DataTrigger case matches.
        /// </summary>
        enum Mode { View, Edit }

        [Fact]
        public void DataTriggerRunsItsActionsWhenTheBoundValueEqualsValueWhileLoaded()
        {
            var model = new Model { Mode = "0" };
            var grid = new Grid { DataContext = model };
            new PhoneApplicationPage().Content = grid;
            var element = new FrameworkElement();
            var action = new CountAction();
            var trigger = new DataTrigger { Binding = new Binding("Mode"), Value = 1 };
            trigger.Actions.Add(action);
            // The trigger is attached before the element joins the grid, so the binding resolves
            // through the grid's DataContext only once the element is in the tree.
            trigger.Attach(element);
            grid.Children.Add(element);

            // The string "1" counts as equal to the Value 1; 2 does not match, but a new
            // DataContext whose Mode is 1 runs the actions again.
            model.Mode = "1";
            Assert.Equal(1, action.Count);
            model.Mode = 2;
            grid.DataContext = new Model { Mode = 1 };
            Assert.Equal(2, action.Count);

            // After the element leaves the tree, a matching value no longer runs the actions.
            grid.Children.Remove(element);
            ((Model)grid.DataContext).Mode = 1;
            Assert.Equal(2, action.Count);

            // A value that does not cast goes through the converter that its type names.
            var levels = new CountAction();
            var levelTrigger = new DataTrigger { Binding = new Binding("Mode"), Value = new Level { Value = 3 } };
            levelTrigger.Actions.Add(levels);
            var other = new FrameworkElement();
            levelTrigger.Attach(other);
            grid.Children.Add(other);
            ((Model)grid.DataContext).Mode = "abc";
            Assert.Equal(1, levels.Count);

            // An enum Value matches its name through the platform's converter.
            var edits = new CountAction();
            var editTrigger = new DataTrigger { Binding = new Binding("Mode"), Value = Mode.Edit };
            editTrigger.Actions.Add(edits);
            var third = new FrameworkElement();
            editTrigger.Attach(third);
            ((Model)grid.DataContext).Mode = "View";
            grid.Children.Add(third);
            ((Model)grid.DataContext).Mode = "Edit";
            Assert.Equal(1, edits.Count);
        }

        [Fact]
        public void GotoEnumStateGoesToThePrefixedStateOfTheBoundValue()
        {
            var model = new Model { Mode = Mode.View };
            var element = new FrameworkElement { DataContext = model };
            var group = new VisualStateGroup { Name = "Modes" };
            group.States.Add(new VisualState { Name = "ModeView" });
            group.States.Add(new VisualState { Name = "ModeEdit" });
            VisualStateManager.GetVisualStateGroups(element).Add(group);
            // The state name is the Prefix followed by the enum name, so Mode.View goes to
            // "ModeView".
            new GotoEnumState { Binding = new Binding("Mode"), Prefix = "Mode" }.Attach(element);

            // Placing the element on the page applies the state for the current value.
            var page = new PhoneApplicationPage { Content = element };
            Assert.Equal("ModeView", group.CurrentState.Name);
            model.Mode = Mode.Edit;
            Assert.Equal("ModeEdit", group.CurrentState.Name);

            // Once the element leaves the page, changes to the value no longer move the group.
            page.Content = null;
            model.Mode = Mode.View;
            Assert.Equal("ModeEdit", group.CurrentState.Name);
        }
    }
}

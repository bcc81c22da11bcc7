// Stand-in for the phone's controls (System.Windows.Controls) and data templates
// (System.Windows.DataTemplate). There is no XAML here: a template makes its content with a
// factory, and the host's part gives a scroll viewer the heights its layout would give.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows
{
    public class DataTemplate : DependencyObject
    {
        private readonly Func<DependencyObject> loadContent;

        public DataTemplate(Func<DependencyObject> loadContent)
        {
            this.loadContent = loadContent;
        }

        /// <summary>
        /// Makes a new content on each call.
        /// </summary>
        public DependencyObject LoadContent()
        {
            return this.loadContent();
        }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        private FrameworkElement content;

        public FrameworkElement Content
        {
            get
            {
                return this.content;
            }
            set
            {
                if (this.content != null)
                    this.content.SetParent(null);
                this.content = value;
                if (value != null)
                    value.SetParent(this);
            }
        }

        internal override IList<FrameworkElement> TreeChildren()
        {
            return this.content != null ? new[] { this.content } : new FrameworkElement[0];
        }
    }

    public sealed class UIElementCollection : Collection<FrameworkElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, FrameworkElement item)
        {
            base.InsertItem(index, item);
            item.SetParent(this.owner);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.SetParent(null);
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items)
                item.SetParent(null);
        }
    }

    public class Grid : FrameworkElement
    {
        private readonly UIElementCollection children;

        public Grid()
        {
            this.children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return this.children; }
        }

        internal override IList<FrameworkElement> TreeChildren()
        {
            return this.children;
        }
    }

    /// <summary>
    /// Its first child is the root of its template, which holds the VerticalCompression group
    /// that it goes through when scrolled past its top or its bottom.
    /// </summary>
    public class ScrollViewer : UserControl
    {
        private readonly FrameworkElement templateRoot = new FrameworkElement();

        public ScrollViewer()
        {
            var compression = new VisualStateGroup { Name = "VerticalCompression" };
            foreach (var name in new[] { "NoVerticalCompression", "CompressionTop", "CompressionBottom" })
                compression.States.Add(new VisualState { Name = name });
            VisualStateManager.GetVisualStateGroups(this.templateRoot).Add(compression);
            this.templateRoot.SetParent(this);
        }

        public double VerticalOffset { get; private set; }

        /// <summary>
        /// The host's part: the heights that layout gives the viewport and the content.
        /// </summary>
        public double ViewportHeight { get; set; }
        public double ExtentHeight { get; set; }

        public double ScrollableHeight
        {
            get { return Math.Max(0, this.ExtentHeight - this.ViewportHeight); }
        }

        public void ScrollToVerticalOffset(double offset)
        {
            VisualStateManager.GoToState(this, offset < 0 ? "CompressionTop" : offset > this.ScrollableHeight ? "CompressionBottom" : "NoVerticalCompression", true);
            this.VerticalOffset = Math.Min(Math.Max(offset, 0), this.ScrollableHeight);
        }

        internal override IList<FrameworkElement> TreeChildren()
        {
            return new[] { this.templateRoot }.Concat(base.TreeChildren()).ToList();
        }
    }
}

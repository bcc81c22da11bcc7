// Stand-in for the media platform's paged list (Microsoft.Entertainment.ApplicationFramework.Data):
// it reads a sequential source page by page and keeps at most MaxActivePages pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Entertainment.ApplicationFramework.Data
{
    public class PagedDataSourceConfiguration
    {
        public int MaxActivePages { get; set; }
        public int PageSize { get; set; }
        public int BackwardPagingWindowSize { get; set; }
        public int ForwardPagingWindowSize { get; set; }
    }

    public class PagedDataSource<T> : IDataSource<T>
    {
        private readonly ThreadingService threading;
        private readonly ISequentialDataSource<T> source;
        private readonly PagedDataSourceConfiguration configuration;
        // Pages by number, the most recently used last.
        private readonly List<KeyValuePair<int, T[]>> pages = new List<KeyValuePair<int, T[]>>();

        public PagedDataSource(ThreadingService threading, ISequentialDataSource<T> source, PagedDataSourceConfiguration configuration)
        {
            this.threading = threading;
            this.source = source;
            this.configuration = configuration;
            this.source.DataSourceChanged += this.OnSourceChanged;
        }

        public event EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        /// <summary>
        /// The numbers of the pages held now, the most recently used last.
        /// </summary>
        public IEnumerable<int> ActivePages
        {
            get { return this.pages.Select(page => page.Key).ToArray(); }
        }

        public Task<int> GetCountAsync()
        {
            return this.source.GetCountAsync();
        }

        public Task<GroupDefinitionsResult> GetGroupsAsync()
        {
            return this.source.GetGroupsAsync();
        }

        public async Task<T> GetItemAsync(int index)
        {
            this.threading.AssertOnUIThread();
            int pageNumber = index / this.configuration.PageSize;
            int found = this.pages.FindIndex(page => page.Key == pageNumber);
            T[] items;
            if (found >= 0)
            {
                items = this.pages[found].Value;
                this.pages.RemoveAt(found);
            }
            else
            {
                var rows = await this.source.GetRowsAsync(pageNumber * this.configuration.PageSize, this.configuration.PageSize, CancellationToken.None);
                items = (rows.Items ?? Enumerable.Empty<T>()).ToArray();
                if (this.pages.Count == this.configuration.MaxActivePages)
                    this.pages.RemoveAt(0);
            }
            this.pages.Add(new KeyValuePair<int, T[]>(pageNumber, items));

            int offset = index - pageNumber * this.configuration.PageSize;
            if (offset >= items.Length)
                throw new ArgumentOutOfRangeException("index");
            return items[offset];
        }

        public void Refresh()
        {
            this.pages.Clear();
            this.source.Refresh();
        }

        private void OnSourceChanged(object sender, DataSourceChangedEventArgs args)
        {
            // Any change can move rows between pages, so the held pages are read again.
            this.pages.Clear();
            var handler = this.DataSourceChanged;
            if (handler != null)
                handler(this, args);
        }
    }
}

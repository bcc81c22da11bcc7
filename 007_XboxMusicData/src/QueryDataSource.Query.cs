namespace XboxMusic.Data
{
    using Microsoft.Entertainment.Queries;

    public abstract partial class QueryDataSource<T, TQuery, TSort>
    {
        /// <summary>
        /// Creates the query on first use and listens to its changes; later calls return the same
        /// query until DisposeQuery drops it.
        /// </summary>
        private TQuery EnsureQuery()
        {
            lock (this.queryLock)
            {
                if (this.query == null)
                {
                    this.query = this.CreateQuery();
                    this.query.QueryChanged += this.OnQueryChanged;
                }

                return this.query;
            }
        }

        private void DisposeQuery()
        {
            lock (this.queryLock)
            {
                if (this.query != null)
                {
                    this.query.QueryChanged -= this.OnQueryChanged;
                    this.query = default(TQuery);
                }
            }
        }
    }
}

/*
 * Holds one fetched batch of items together with the total count reported by the query, as built
 * by a data source's ExecuteAsync.
 */
using Microsoft.Entertainment.ApplicationFramework.Data;
using Microsoft.Entertainment.Platform;
using System.Collections.Generic;

namespace XboxMusic.Data
{
    public class QueryDataSourceResult<T> : ISequentialDataSourceRowResult<T>
    {
        public QueryDataSourceResult(IEnumerable<T> items, int totalCount)
        {
            this.Items = items;
            this.TotalCount = totalCount;
        }

        public int TotalCount { get; set; }

        public IEnumerable<T> Items { get; set; }
    }
}

/*
 * Implements IPagedResult as a plain property bag with no logic; every value stays at its default
 * until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace Sage50.Core.Objects
{
    public class PagedResult<T, TKey> : IPagedResult<T, TKey>
    {
        public TKey PageNumber { get; set; }
        public TKey PageTotal { get; set; }
        public TKey PageSize { get; set; }
        public IEnumerable<T> PagedOutput { get; set; }
        public bool HasData { get; set; }
        public string OkMessage { get; set; }
        public string FailMessage { get; set; }
        public Exception Error { get; set; }
        public T Data { get; set; }
        /// <summary>
        /// This is not part of either interface, so callers must hold a PagedResult to reach it.
        /// </summary>
        public object Aggregates { get; set; }

    }
}

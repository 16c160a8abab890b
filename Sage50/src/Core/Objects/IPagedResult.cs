/*
 * Extends IResult with a page number, total, size and one page's items, all typed by TKey.
 */
using System.Collections.Generic;

namespace Sage50.Core.Objects
{
    public interface IPagedResult<T, TKey> : IResult<T>
    {
        TKey PageNumber { get; set; }
        TKey PageTotal { get; set; }
        TKey PageSize { get; set; }
        IEnumerable<T> PagedOutput { get; set; }
    }
}

/*
 * Declares receipt retrieval between two dates, in an unfiltered form and in a form that also
 * takes a list of strings.
 */
using System;
using System.Collections.Generic;
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface IReceiptBusiness
    {
        IPagedResult<Sage50APIReceipt, int> GetReceipts(string userName, string pass, DateTime FDate, DateTime TDate);

        IPagedResult<Sage50APIReceipt, int> GetReceiptsFiltered(string userName, string pass, DateTime FDate, DateTime TDate,List<string> data);
    }
}

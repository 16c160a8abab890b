/*
 * Declares receipt queries for an inclusive date range. The filtered form also excludes receipts
 * whose references appear in the given list.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;
using System.Collections.Generic;

namespace Sage50.Data.Interface
{
    public interface IReceiptRepository
    {
        IPagedResult<Sage50APIReceipt, Int32> GetReceipts(String userName, String pass, DateTime FDate, DateTime TDate);
        IPagedResult<Sage50APIReceipt, Int32> GetReceiptsFiltered(String userName, String pass, DateTime FDate, DateTime TDate, List<String> data);
    }
}

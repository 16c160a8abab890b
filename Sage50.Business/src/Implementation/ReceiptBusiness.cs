/*
 * Retrieves receipts for a date range by forwarding each call to an IReceiptRepository. That
 * repository is injected or created new, and its paged result is returned as-is.
 */
using System;
using System.Collections.Generic;
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class ReceiptBusiness : IReceiptBusiness
    {
        private readonly IReceiptRepository _receiptRepository;

        public ReceiptBusiness() : this(new ReceiptRepository())
        {
        }

        public ReceiptBusiness(IReceiptRepository receiptRepository)
        {
            _receiptRepository = receiptRepository;
        }

        public IPagedResult<Sage50APIReceipt, int> GetReceipts(string userName, string pass, DateTime FDate, DateTime TDate)
        {
            // FDate and TDate are forwarded in the same order, and their order is not checked
            // here.
            return _receiptRepository.GetReceipts(userName, pass, FDate, TDate);
        }

        public IPagedResult<Sage50APIReceipt, int> GetReceiptsFiltered(string userName, string pass, DateTime FDate, DateTime TDate, List<string> data)
        {
            // The string list is passed through unchanged; how it narrows the receipts is up to
            // the repository.
            return _receiptRepository.GetReceiptsFiltered(userName, pass, FDate, TDate,data);
        }
    }
}

/*
 * Creates sales credit notes through an IInvoiceRepository, the same repository interface the
 * invoice class uses.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class SalesCreditBusiness : ISalesCreditBusiness
    {
        /// <summary>
        /// This field is typed as the invoice repository because credit notes are created through
        /// its CreateCreditNote method.
        /// </summary>
        private readonly IInvoiceRepository _invoiceRepository;

        public SalesCreditBusiness() : this(new InvoiceRepository())
        {
        }

        public SalesCreditBusiness(IInvoiceRepository invoiceRepository)
        {
            _invoiceRepository = invoiceRepository;
        }

        public IResult<string> CreateCreditNote(Sage50APITransaction data, string userName, string pass)
        {
            return _invoiceRepository.CreateCreditNote(data, userName, pass);
        }
    }

}

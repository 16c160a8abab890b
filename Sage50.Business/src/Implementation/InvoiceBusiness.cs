/*
 * Offers invoice creation and deletion by forwarding each call unchanged to an IInvoiceRepository.
 * That repository is either injected or created new by the parameterless constructor.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class InvoiceBusiness : IInvoiceBusiness
    {
        private readonly IInvoiceRepository _invoiceRepository;

        public InvoiceBusiness() : this(new InvoiceRepository())
        {
        }

        public InvoiceBusiness(IInvoiceRepository invoiceRepository)
        {
            _invoiceRepository = invoiceRepository;
        }

        public IResult<string> CreateInvoice(Sage50APITransaction data, string userName, string pass)
        {
            return _invoiceRepository.CreateInvoice(data, userName, pass);
        }

        /// <summary>
        /// Unlike the customer calls, this one identifies the record by an int id and not by a
        /// string reference.
        /// </summary>
        public IResult<bool> DeleteInvoice(int invoiceId, string userName, string pass)
        {
            return _invoiceRepository.DeleteInvoice(invoiceId, userName, pass);
        }
    }
}

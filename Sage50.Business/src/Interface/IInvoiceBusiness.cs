/*
 * Declares invoice creation, which returns a string result, and deletion by int id, which returns
 * a bool result, each with credentials.
 */
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface IInvoiceBusiness
    {
        /// <summary>
        /// Create Invoice
        /// </summary>
        IResult<string> CreateInvoice(Sage50APITransaction data, string userName, string pass);
        IResult<bool> DeleteInvoice(int invoiceId, string userName, string pass);
    }
}

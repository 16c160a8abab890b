/*
 * Declares invoice and credit note creation from an API transaction, and deletion by numeric
 * invoice id.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;

namespace Sage50.Data.Interface
{
    public interface IInvoiceRepository
    {
        IResult<String> CreateInvoice(Sage50APITransaction data, String userName, String pass);
        IResult<String> CreateCreditNote(Sage50APITransaction data, String userName, String pass);
        IResult<Boolean> DeleteInvoice(Int32 invoiceId, String userName, String pass);
    }
}

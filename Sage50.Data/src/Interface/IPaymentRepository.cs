/*
 * Declares creating payments on account or allocated, from an API transaction with Sage
 * credentials.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;

namespace Sage50.Data.Interface
{
    public interface IPaymentRepository
    {
        IResult<String> CreatePaymentOnAccount(Sage50APITransaction data, String userName, String pass);
        IResult<string> CreateAllocatedPayment(Sage50APITransaction data, String userName, String pass);
    }
}

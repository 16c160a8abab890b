/*
 * Declares two ways to record a customer payment from a transaction, each returning a string
 * result.
 */
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface IPaymentBusiness
    {
        /// <summary>
        /// Create Customer Payment On Account
        /// </summary>
        IResult<string> CreatePaymentOnAccount(Sage50APITransaction data, string userName, string pass);

        IResult<string> CreateAllocatedPayment(Sage50APITransaction data, string userName, string pass);
    }
}

/*
 * Records customer payments by passing a transaction and credentials to an IPaymentRepository.
 * That repository is injected or created by default, and its string result is returned unchanged.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class PaymentBusiness : IPaymentBusiness
    {
        private readonly IPaymentRepository _paymentRepository;

        public PaymentBusiness() : this(new PaymentRepository())
        {
        }

        public PaymentBusiness(IPaymentRepository paymentRepository)
        {
            _paymentRepository = paymentRepository;
        }

        public IResult<string> CreatePaymentOnAccount(Sage50APITransaction data, string userName, string pass)
        {
            return _paymentRepository.CreatePaymentOnAccount(data, userName, pass);
        }

        /// <summary>
        /// Takes the same transaction type as CreatePaymentOnAccount; the two calls differ only in
        /// which repository method they reach.
        /// </summary>
        public IResult<string> CreateAllocatedPayment(Sage50APITransaction data, string userName, string pass)
        {
            return _paymentRepository.CreateAllocatedPayment(data, userName, pass);
        }
    }
}

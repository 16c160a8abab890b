/*
 * Provides the customer operations of the business layer by passing every call straight to an
 * ICustomerRepository. Arguments go to the repository unchanged, and its result comes back
 * unchanged, with no validation or mapping here. The credentials travel with each call, so this
 * class keeps no login state between calls.
 */
using System.Collections.Generic;
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class CustomerBusiness : ICustomerBusiness
    {
        /// <summary>
        /// Set once by the constructor and shared by all eight methods.
        /// </summary>
        private readonly ICustomerRepository _customerRepository;

        /// <summary>
        /// Chains to the injecting constructor with a new CustomerRepository, so each instance
        /// built this way gets its own repository.
        /// </summary>
        public CustomerBusiness() : this(new CustomerRepository())
        {
        }

        public CustomerBusiness(ICustomerRepository customerRepository)
        {
            // There is no null check here, so a null repository shows up as a
            // NullReferenceException on the first method call.
            _customerRepository = customerRepository;
        }

        public IResult<string> CreateCustomer(SageCustomer data, string userName, string pass)
        {
            return _customerRepository.CreateCustomer(data, userName, pass);
        }

        public IPagedResult<SageCustomer, int> GetActiveCustomers(string userName, string pass)
        {
            return _customerRepository.GetActiveCustomers(userName, pass);
        }

        public IResult<SageCustomer> GetCustomer(string accRef, string userName, string pass)
        {
            return _customerRepository.GetCustomer(accRef, userName, pass);
        }

        public IResult<bool> DeleteCustomer(string accRef, string userName, string pass)
        {
            return _customerRepository.DeleteCustomer(accRef, userName, pass);
        }

        /// <summary>
        /// The whole list is handed over in one call, and any per-item outcome is in the paged
        /// result the repository builds.
        /// </summary>
        public IPagedResult<SageCustomer, int> CreateCustomers(List<SageCustomer> data, string userName, string pass)
        {
            return _customerRepository.CreateCustomers(data, userName, pass);
        }

        public IPagedResult<SageCustomer, int> UpdateCustomers(List<SageCustomer> data, string userName, string pass)
        {
            return _customerRepository.UpdateCustomers(data, userName, pass);
        }

        public IResult<string> UpdateCustomer(SageCustomer data, string userName, string pass)
        {
            return _customerRepository.UpdateCustomer(data, userName, pass);
        }

        public IPagedResult<SageCustomer, int> GetActiveCustomersWithBalance(string userName, string pass)
        {
            return _customerRepository.GetActiveCustomersWithBalance(userName, pass);
        }
    }
}

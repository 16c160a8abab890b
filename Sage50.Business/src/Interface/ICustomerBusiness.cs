/*
 * Declares the customer contract that callers use in place of the repository. Every member takes a
 * user name and password. Single-record calls return IResult, while list and batch calls return a
 * paged result of customers.
 */
using System.Collections.Generic;
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface ICustomerBusiness
    {
        /// <summary>
        /// Create Customer
        /// </summary>
        IResult<string> CreateCustomer(SageCustomer data, string userName, string pass);

        /// <summary>
        /// Get Customers
        /// </summary>
        IPagedResult<SageCustomer, int> GetActiveCustomers(string userName, string pass);

        /// <summary>
        /// Lookups and deletes identify a customer by an account reference string.
        /// </summary>
        IResult<SageCustomer> GetCustomer(string accRef, string userName, string pass);

        IResult<bool> DeleteCustomer(string accRef, string userName, string pass);

        /// <summary>
        /// The batch forms take a list and return a paged customer result instead of one string
        /// result.
        /// </summary>
        IPagedResult<SageCustomer, int> CreateCustomers(List<SageCustomer> data, string userName, string pass);

        IPagedResult<SageCustomer, int> UpdateCustomers(List<SageCustomer> data, string userName, string pass);

        IResult<string> UpdateCustomer(SageCustomer data, string userName, string pass);

        /// <summary>
        /// Get Customers with balance
        /// </summary>
        IPagedResult<SageCustomer, int> GetActiveCustomersWithBalance(string userName, string pass);
    }
}

/*
 * Declares customer operations that take the Sage user name and password on every call. Methods
 * for one customer work by account reference and return single results. The list and batch methods
 * return paged results of customers.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;
using System.Collections.Generic;

namespace Sage50.Data.Interface
{
    public interface ICustomerRepository
    {
        IResult<String> CreateCustomer(SageCustomer data, String userName, String pass);
        IPagedResult<SageCustomer, int> GetActiveCustomers(String userName, String pass);
        IResult<SageCustomer> GetCustomer(String accRef, String userName, String pass);
        IResult<Boolean> DeleteCustomer(String accRef, String userName, String pass);
        IPagedResult<SageCustomer, int> CreateCustomers(List<SageCustomer> data, String userName, String pass);
        IPagedResult<SageCustomer, int> UpdateCustomers(List<SageCustomer> data, String userName, String pass);
        IResult<String> UpdateCustomer(SageCustomer data, String userName, String pass);
        IPagedResult<SageCustomer, int> GetActiveCustomersWithBalance(String userName, String pass);
    }
}

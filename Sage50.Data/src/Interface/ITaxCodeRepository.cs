/*
 * Declares listing all tax codes, with Sage credentials passed on each call.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;

namespace Sage50.Data.Interface
{
    public interface ITaxCodeRepository
    {
        IPagedResult<Sage50TaxCode, int> GetAllActiveTaxCodes(String userName, String pass);
    }
}

/*
 * Declares the one call that returns tax codes as a paged result.
 */
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface ITaxCodeBusiness
    {
        /// <summary>
        /// Get Tax Code
        /// </summary>
        IPagedResult<Sage50TaxCode, int> GetTaxCodes(string userName, string pass);
    }
}

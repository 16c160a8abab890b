/*
 * Declares the one call that creates a sales credit note from a transaction.
 */
using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    public interface ISalesCreditBusiness
    {
        /// <summary>
        /// Create Sales Credit
        /// </summary>
        IResult<string> CreateCreditNote(Sage50APITransaction data, string userName, string pass);
    }
}

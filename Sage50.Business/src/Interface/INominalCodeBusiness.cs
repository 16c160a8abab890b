using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    /// <summary>
    /// Nominal code listing and creation, each with caller credentials.
    /// </summary>
    public interface INominalCodeBusiness
    {
        /// <summary>
        /// Get All Nominal Codes
        /// </summary>
        IPagedResult<NominalCode, int> GetActiveNominalCodes(string userName, string pass);

        /// <summary>
        /// Create NominalCode
        /// </summary>
        IResult<bool> CreateNominalCode(NominalCode data, string userName, string pass);
    }
}

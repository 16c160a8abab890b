using Sage50.Core.Objects;
using Sage50.Entities;

namespace Sage50.Business.Interface
{
    /// <summary>
    /// Credential and connection checks against the ledger.
    /// </summary>
    public interface ILoginBusiness
    {
        /// <summary>
        /// Sage Login
        /// </summary>
        IResult<bool> CheckLogin(string userName, string pass);

        /// <summary>
        /// Sage Connection
        /// </summary>
        IResult<bool> CheckConnection();
    }
}

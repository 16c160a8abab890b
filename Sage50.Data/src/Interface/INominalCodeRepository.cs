/*
 * Declares listing active nominal codes and creating one, each call passing Sage credentials.
 */
using Sage50.Core.Objects;
using Sage50.Entities;
using System;

namespace Sage50.Data.Interface
{
    public interface INominalCodeRepository
    {
        IPagedResult<NominalCode, Int32> GetActiveNominalCodes(String userName, String pass);
        IResult<Boolean> CreateNominalCode(NominalCode data, String userName, String pass);
    }
}

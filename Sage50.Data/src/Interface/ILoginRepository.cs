/*
 * Declares a credential check and a connection check that needs no credentials.
 */
using Sage50.Core.Objects;
using System;

namespace Sage50.Data.Interface
{
    public interface ILoginRepository
    {
        IResult<Boolean> CheckLogin(String userName, String pass);
        IResult<Boolean> CheckConnection();
    }
}

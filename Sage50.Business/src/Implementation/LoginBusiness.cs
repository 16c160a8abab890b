/*
 * Wraps an ILoginRepository, which is injected or newly created, and returns its answers to login
 * and connection checks unchanged.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;

namespace Sage50.Business.Implementation
{
    public class LoginBusiness : ILoginBusiness
    {
        private readonly ILoginRepository _loginRepository;

        public LoginBusiness() : this(new LoginRepository())
        {
        }

        public LoginBusiness(ILoginRepository loginRepository)
        {
            _loginRepository = loginRepository;
        }

        public IResult<bool> CheckLogin(string userName, string pass)
        {
            return _loginRepository.CheckLogin(userName, pass);
        }

        /// <summary>
        /// This is the only call in the business classes that takes no user name or password.
        /// </summary>
        public IResult<bool> CheckConnection()
        {
            return _loginRepository.CheckConnection();
        }
    }
}

/*
 * Lists and creates nominal codes by forwarding each call, with its credentials, to an
 * INominalCodeRepository. That repository is injected or built by the parameterless constructor.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class NominalCodeBusiness : INominalCodeBusiness
    {
        private readonly INominalCodeRepository _nominalCodeRepository;

        public NominalCodeBusiness() : this(new NominalCodeRepository())
        {
        }

        public NominalCodeBusiness(INominalCodeRepository nominalCodeRepository)
        {
            _nominalCodeRepository = nominalCodeRepository;
        }

        public IPagedResult<NominalCode, int> GetActiveNominalCodes(string userName, string pass)
        {
            return _nominalCodeRepository.GetActiveNominalCodes(userName, pass);
        }

        /// <summary>
        /// Success comes back as a bool result here, while customer creation returns a string
        /// result; the repository sets both values.
        /// </summary>
        public IResult<bool> CreateNominalCode(NominalCode data, string userName, string pass)
        {
            return _nominalCodeRepository.CreateNominalCode(data, userName, pass);
        }
    }
}

/*
 * Exposes a tax code listing backed by an ITaxCodeRepository, which is injected or newly created.
 */
using Sage50.Business.Interface;
using Sage50.Core.Objects;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;

namespace Sage50.Business.Implementation
{
    public class TaxCodeBusiness : ITaxCodeBusiness
    {
        private readonly ITaxCodeRepository _taxCodeRepository;

        public TaxCodeBusiness() : this(new TaxCodeRepository())
        {
        }

        public TaxCodeBusiness(ITaxCodeRepository taxCodeRepository)
        {
            _taxCodeRepository = taxCodeRepository;
        }

        public IPagedResult<Sage50TaxCode, int> GetTaxCodes(string userName, string pass)
        {
            // GetTaxCodes is mapped here onto the repository's GetAllActiveTaxCodes.
            return _taxCodeRepository.GetAllActiveTaxCodes(userName, pass);
        }
    }
}

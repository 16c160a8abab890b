/*
 * Lists tax codes by loading them by consecutive index from 0. It stops after the first index
 * whose loaded TaxCodeID differs from that index. Connection failure or any exception gives
 * HasData false and a null PagedOutput; an exception also sets Error and disconnects.
 */
using System;
using System.Collections.Generic;
using Sage50.Core.Objects;
using Sage50.Data.Interface;
using Sage50.Entities;
using Sage50.Data.Helper;
using SageDataObject320;

namespace Sage50.Data.Implementation
{
    public class TaxCodeRepository : BaseRepository, ITaxCodeRepository
    {
        public IPagedResult<Sage50TaxCode, int> GetAllActiveTaxCodes(string userName, string pass)
        {
            PagedResult<Sage50TaxCode, int> result = new PagedResult<Sage50TaxCode, int>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    SageDataObject320.TaxCode myTaxCode = (SageDataObject320.TaxCode)SageWorkSpace.CreateObject("TaxCode");

                    bool isTaxOK = true;
                    // Index passed to Load; it is boxed into an object local each pass because
                    // Load takes it by ref.
                    int i = 0;
                    List<Sage50TaxCode> taxCodePaged = new List<Sage50TaxCode>();
                    while (isTaxOK)
                    {
                        object index = i;
                        myTaxCode.Load(ref index);
                        // The entry is added before the ID check, so the record loaded at the
                        // mismatching index is included. For example, if indexes 0–19 load IDs
                        // 0–19 and index 20 loads another ID, the list has 21 entries. AppliesTo
                        // and Reference both take the code's Name, and TaxGUID is the numeric ID
                        // as text.
                        taxCodePaged.Add(new Sage50TaxCode()
                        {
                            AppliesTo = myTaxCode.Name,
                            Rate = (decimal)myTaxCode.Rate,
                            Reference = myTaxCode.Name,
                            TaxGUID = myTaxCode.TaxCodeID.ToString()
                        });
                        // The loop ends only on such a mismatch or an exception; nothing caps i.
                        if(myTaxCode.TaxCodeID != i)
                        {
                            isTaxOK = false;
                        }
                        i = i + 1;
                    }
                    result.PagedOutput = taxCodePaged;
                    DisconnectSage();
                }
                else
                {
                    result.HasData = false;
                    result.PagedOutput = null;
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Error = ex;
                result.PagedOutput = null;
                DisconnectSage();
            }
            return result;
        }

    }
}

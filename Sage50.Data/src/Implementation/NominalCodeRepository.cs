/*
 * Reads and adds nominal ledger accounts in Sage 50 through the connection managed by
 * BaseRepository. Each method calls ConnectSage with the caller's credentials, works on a
 * NominalRecord created from SageWorkSpace, then calls DisconnectSage. Failures are turned into
 * result objects rather than thrown, with the exception kept in Error.
 */
using Sage50.Core.Objects;
using Sage50.Data.Helper;
using Sage50.Data.Interface;
using Sage50.Entities;
using SageDataObject320;
using System;
using System.Collections.Generic;

namespace Sage50.Data.Implementation
{
    public class NominalCodeRepository : BaseRepository, INominalCodeRepository
    {
        /// <summary>
        /// Returns each nominal record's account reference and name as strings; this method applies
        /// no filter, so every record counted by the NominalRecord is included.
        /// </summary>
        public IPagedResult<NominalCode, int> GetActiveNominalCodes(string userName, string pass)
        {
            var result = new PagedResult<NominalCode, int>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    Console.WriteLine("Connected!");
                    NominalRecord ledgers = (NominalRecord)SageWorkSpace.CreateObject("NominalRecord"); // Get an Empty record
                    ledgers.MoveFirst(); //Move to the first record
                    var nc = new List<NominalCode>();
                    // Steps by Count rather than by an end-of-file check: MoveFirst positions on
                    // the first record, and MoveNext after each Add moves on. With Count 3, the
                    // loop reads records one, two and three and builds a list of three.
                    for (var i = 0; i < ledgers.Count; i++)
                    {
                        nc.Add(new NominalCode()
                        {
                            SACODE = SDOHelper.Read(ledgers, "ACCOUNT_REF").ToString(),
                            SANAME = SDOHelper.Read(ledgers, "Name").ToString()
                        });
                        ledgers.MoveNext();
                    }
                    ledgers = null;
                    result.PagedOutput = nc;
                    DisconnectSage();
                }
                else
                {
                    // A failed login leaves no connection open, so no disconnect is attempted on
                    // this path.
                    result.HasData = false;
                    result.PagedOutput = null;
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.PagedOutput = null;
                result.Error = ex;
                // Also runs when the exception came from ConnectSage itself.
                DisconnectSage();
            }
            return result;
        }

        /// <summary>
        /// Adds one nominal account; any exception is reported as false, with the error and its
        /// message kept.
        /// </summary>
        public IResult<bool> CreateNominalCode(NominalCode data, string userName, string pass)
        {
            var result = new Result<bool>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    NominalRecord ledgers = (NominalRecord)SageWorkSpace.CreateObject("NominalRecord"); // Get an Empty record
                    // AddNew prepares a blank record, and the fields reach the ledger only when
                    // Update is called; Data repeats Update's return, so a rejected save reports
                    // false without an exception.
                    if(ledgers.AddNew())
                    {
                        ledgers.Fields["ACCOUNT_REF"].Value = data.SACODE;
                        ledgers.Fields["NAME"].Value = data.SANAME;
                        result.HasData = ledgers.Update();
                        result.Data = result.HasData;
                    }
                    else
                    {
                        result.HasData = false;
                        result.Data = false;
                    }
                    // Skipped if an assignment or Update throws; the catch then disconnects.
                    DisconnectSage();
                }
                else
                {
                    result.HasData = false;
                    result.Data = false;
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Data = false;
                result.Error = ex;
                result.FailMessage = ex.Message;
                DisconnectSage();
            }
            return result;
        }
    }
}

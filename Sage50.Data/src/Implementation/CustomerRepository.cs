/*
 * Reads, creates, updates and deletes customer records in a Sage 50 company through the SDO COM
 * objects. Each single-record and listing method connects with the supplied credentials through
 * ConnectSage, works on a SalesRecord taken from SageWorkSpace, disconnects, and wraps the outcome
 * in a Result or PagedResult carrying HasData, Data, Error and FailMessage. CreateCustomer and
 * UpdateCustomer hand work to each other: create passes an existing account to update, and update
 * passes an account it cannot find to create, each call opening its own connection. The batch
 * methods loop over the single-record calls and write each item's outcome back onto the input
 * objects.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;
using SageDataObject320;
using Sage50.Core.Objects;
using Sage50.Data.Helper;
using Sage50.Entities;

#endregion
namespace Sage50.Data.Implementation
{
    /// <summary>
    /// Connection handling (ConnectSage, DisconnectSage and the SageWorkSpace object) comes from
    /// BaseRepository; no fields are declared here, so the only state shared between calls is that
    /// workspace connection.
    /// </summary>
    public class CustomerRepository: BaseRepository, Interface.ICustomerRepository
    {
        #region ICustomerRepository Members

        /// <summary>
        /// Input items are changed in place and the same list is returned as PagedOutput, so
        /// HasData is true even when some items failed; per-item results live in Success and
        /// SageFailMessage. Each CreateCustomer call connects and disconnects on its own, one
        /// connection per item.
        /// </summary>
        public IPagedResult<SageCustomer, int> CreateCustomers(List<SageCustomer> data, string userName, string pass)
        {
            PagedResult<SageCustomer, int> sageResult = new PagedResult<SageCustomer, int>();
            try
            {

                foreach (var d in data)
                {
                    // CreateCustomer may delegate to UpdateCustomer when the account already
                    // exists, so a batch "create" also updates existing customers.
                    var res = CreateCustomer(d, userName, pass);
                    // Success is only ever set to true here; an item that fails keeps whatever
                    // Success value it arrived with.
                    if (res.HasData)
                        d.Success = true;

                    // Copied for every item, even on success, replacing any earlier
                    // SageFailMessage with whatever FailMessage the result carries.
                    d.SageFailMessage = res.FailMessage;
                   
                }


                sageResult.HasData = true;
                sageResult.PagedOutput = data;
            }
            catch (Exception ex)
            {
                // Reached only when something escapes the per-item calls, such as a null list or
                // an exception from ConnectSage; items handled before the throw keep their flags,
                // but PagedOutput is left unset.
                sageResult.HasData = false;
                sageResult.Error = ex;
            }

            return sageResult;
        }


        /// <summary>
        /// Mirrors CreateCustomers, calling UpdateCustomer per item, which creates any account it
        /// cannot find.
        /// </summary>
        public IPagedResult<SageCustomer, int> UpdateCustomers(List<SageCustomer> data, string userName, string pass)
        {
            PagedResult<SageCustomer, int> sageResult = new PagedResult<SageCustomer, int>();
            try
            {
                foreach (var d in data)
                {
                    var res = UpdateCustomer(d, userName, pass);

                    if (res.HasData)
                        d.Success = true;

                    d.SageFailMessage = res.FailMessage;


                }

                sageResult.HasData = true;
                sageResult.PagedOutput = data;
            }
            catch (Exception ex)
            {
                sageResult.HasData = false;
                sageResult.Error = ex;
            }

            return sageResult;
        }


        /// <summary>
        /// On success Data holds the account reference and HasData is true. An account that already
        /// exists is updated instead of duplicated.
        /// </summary>
        public IResult<string> CreateCustomer(SageCustomer data, string userName, string pass)
        {
            Result<string> sageResult = new Result<string>();
            if (ConnectSage(userName, pass))
            {
                try
                {
                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");

                    sagerecord.MoveFirst();
                    // The key goes into the ACCOUNT_REF field buffer first; Find then searches on
                    // that field.
                    sagerecord.Fields.Item("ACCOUNT_REF").Value = data.CustomerRef;
                    if (sagerecord.Find(true))
                    {
                        // The connection is closed before handing over because UpdateCustomer
                        // connects again itself; the early return skips the DisconnectSage further
                        // down.
                        DisconnectSage();

                        return UpdateCustomer(data, userName, pass);
                    }
                    else
                    {
                        //create customer
                        if (sagerecord.AddNew())
                        {
                            SDOHelper.Write(sagerecord, "ACCOUNT_REF", data.CustomerRef);
                            SDOHelper.Write(sagerecord, "NAME", data.CustomerName);

                            var addres = data.RegisteredAddress.Address1;
                            var addres2 = data.RegisteredAddress.Address2;
                            var addres3 = data.RegisteredAddress.TownCity;

                            // Address1 is capped at 60 characters and the excess is pushed
                            // forward. Example: a 150-character Address1 with a null Address2
                            // leaves 60 characters in ADDRESS_1; the other 90 become Address2,
                            // which is over 60, so its last 30 are prefixed to TownCity and
                            // ADDRESS_2 keeps 60. Pieces are joined with no separator, ADDRESS_3
                            // is not capped, and an Address2 over 60 is only trimmed when Address1
                            // overflowed too.
                            if (addres != null && addres.Length > 60)
                            {
                                string subaddres = addres.Substring(60, addres.Length - 60);
                                addres = addres.Substring(0, 60);
                                addres2 = subaddres + addres2;

                                if (addres2 != null && addres2.Length > 60)
                                {
                                    addres3 = addres2.Substring(60, addres2.Length - 60) + addres3;
                                    addres2 = addres2.Substring(0, 60);
                                }

                            }

                            SDOHelper.Write(sagerecord, "ADDRESS_1", addres);
                            SDOHelper.Write(sagerecord, "ADDRESS_2", addres2); 
                            SDOHelper.Write(sagerecord, "ADDRESS_3", addres3);
                            SDOHelper.Write(sagerecord, "ADDRESS_4", data.RegisteredAddress.County);
                            // The ?? chain tests only for null: an empty Country is written as-is,
                            // while a null Country writes TownCity here, so the town can appear in
                            // both ADDRESS_3 and ADDRESS_5.
                            SDOHelper.Write(sagerecord, "ADDRESS_5", data.RegisteredAddress.Country??data.RegisteredAddress.TownCity??"");
                            SDOHelper.Write(sagerecord, "CONTACT_NAME", data.FullName);

                            SDOHelper.Write(sagerecord, "TELEPHONE", data.RegisteredAddress.WorkPhone);
                            SDOHelper.Write(sagerecord, "TELEPHONE_2", data.RegisteredAddress.MobilePhone); 
                            SDOHelper.Write(sagerecord, "FAX", data.RegisteredAddress.HomePhone);
                            SDOHelper.Write(sagerecord, "E_MAIL", data.RegisteredAddress.EmailAddress);
                            // Every created account gets blank analysis fields and "30 Days" terms
                            // whatever the input holds.
                            SDOHelper.Write(sagerecord, "ANALYSIS_1", "");
                            SDOHelper.Write(sagerecord, "ANALYSIS_2", "");
                            SDOHelper.Write(sagerecord, "ANALYSIS_3", "");
                            SDOHelper.Write(sagerecord, "TERMS", "30 Days");
                            // CURRENCY is stored as the zero-based position of the matching
                            // currency record, not its code. Example: if the code matches the
                            // third record visited, CURRENCY becomes 2. When no record matches,
                            // CURRENCY is never written and the new record keeps its default.
                            if (!string.IsNullOrEmpty(data.CurrencyCode))
                            {
                                CurrencyData currencyRecord = (CurrencyData)SageWorkSpace.CreateObject("CurrencyData");
                                currencyRecord.MoveFirst();
                                for (int i = 0; i < currencyRecord.Count(); i++)
                                {
                                    if (currencyRecord.Fields.Item("CODE").Value == data.CurrencyCode)
                                    {
                                        SDOHelper.Write(sagerecord, "CURRENCY", (byte)i);
                                        // Setting i to Count() ends the loop after the pending
                                        // MoveNext, so only the first match is used.
                                        i = currencyRecord.Count();
                                    }

                                    currencyRecord.MoveNext();
                                }
                            }
                            // Update commits the new record. When it returns false, FailMessage is
                            // set and HasData keeps its default; when AddNew itself returns false,
                            // nothing is written and the result carries no message.
                            if (sagerecord.Update() == true)
                            {
                                sageResult.Data = data.CustomerRef;
                                sageResult.HasData = true;
                            }
                            else
                            {
                                sageResult.FailMessage = "Unable to update customer";
                            }
                        }
                    }

                    // Closes the connection on both the committed and the not-added paths.
                    DisconnectSage();
                }
                catch (Exception ex)
                {
                    // Any failure after connecting, including a null RegisteredAddress, lands here
                    // with the exception text as FailMessage and the connection closed.
                    sageResult.HasData = false;
                    sageResult.Data = null;
                    sageResult.Error = ex;
                    sageResult.FailMessage = ex.Message;

                    DisconnectSage();
                }
            }
            else
            {
                // No DisconnectSage here, since no connection was opened; Error stays unset and
                // only the fixed message tells the caller why.
                sageResult.HasData = false;
                sageResult.Data = null;
                sageResult.FailMessage = "Unable to connect sage";
            }

            return sageResult;
        }


        /// <summary>
        /// Returns every sales record visited from the first row onward; no field is checked to
        /// leave any out.
        /// </summary>
        public IPagedResult<SageCustomer, int> GetActiveCustomers(string userName, string pass)
        {
            PagedResult<SageCustomer, int> pagedResult = new PagedResult<SageCustomer, int>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    Console.WriteLine("Connected!");
                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");

                    sagerecord.MoveFirst();

                    var customers = new List<SageCustomer>();
                    for (int i = 0; i < sagerecord.Count; i++)
                    {
                        // CustomerName is filled from ACCOUNT_REF, not from the name field, and
                        // FirstName from "Name". Calling ToString on a null read throws, which
                        // sends the whole call to the catch block.
                        customers.Add(new SageCustomer() { CustomerName = SDOHelper.Read(sagerecord, "ACCOUNT_REF").ToString(), FirstName = SDOHelper.Read(sagerecord, "Name").ToString(), CustomerRef = SDOHelper.Read(sagerecord, "ACCOUNT_REF").ToString() });
                        sagerecord.MoveNext();
                    }

                    // Drops the reference to the COM record before disconnecting.
                    sagerecord = null;

                    pagedResult.PagedOutput = customers;
                    pagedResult.HasData = true;

                    DisconnectSage();
                }
                else
                {
                    // When the connection fails, HasData is false and the output is null.
                    pagedResult.HasData = false;
                    pagedResult.PagedOutput = null;

                }
            }
            catch (Exception ex)
            {
                // Any exception discards the partial list. DisconnectSage is called here even if
                // the exception came from ConnectSage itself.
                pagedResult.HasData = false;
                pagedResult.PagedOutput = null;
                pagedResult.Error = ex;
                DisconnectSage();
            }
            return pagedResult;


        }


        /// <summary>
        /// Get customer by the customer reference number.
        /// </summary>
        public IResult<SageCustomer> GetCustomer(string accRef, string userName, string pass)
        {
            // Only the name and the five address lines are read back; phones, e-mail and currency
            // are left empty on the returned customer.
            Result<SageCustomer> cusRes = new Result<SageCustomer>();

            try
            {
                if (ConnectSage(userName, pass))
                {

                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    sagerecord.MoveFirst();
                    sagerecord.Fields.Item("ACCOUNT_REF").Value = accRef;

                    // When no matching account exists, HasData is false with no FailMessage and no
                    // Error, the same as a failed connection.
                    var isFound = sagerecord.Find(true);
                    if (isFound)
                    {

                        var cus = new SageCustomer();
                        // CustomerRef is taken from the argument rather than read back from the
                        // record.
                        cus.CustomerRef = accRef;
                        cus.CustomerName = (string)SDOHelper.Read(sagerecord, "NAME");
                        cus.FirstName = SDOHelper.Read(sagerecord, "Name").ToString();
                        // ADDRESS_3 maps back to TownCity and ADDRESS_5 to Country, the same
                        // mapping the create and update writes use.
                        cus.RegisteredAddress = new SageAddress()
                        {
                            Address1 = (string)SDOHelper.Read(sagerecord, "ADDRESS_1"),
                            Address2 = (string)SDOHelper.Read(sagerecord, "ADDRESS_2"),
                            Country = (string)SDOHelper.Read(sagerecord, "ADDRESS_5"),
                            County = (string)SDOHelper.Read(sagerecord, "ADDRESS_4"),
                            TownCity = (string)SDOHelper.Read(sagerecord, "ADDRESS_3")
                        };
                        cusRes.Data = cus;
                        cusRes.HasData = true;

                    }
                    else
                    {
                        cusRes.HasData = false;
                    }


                    DisconnectSage();
                }
                else
                {
                    cusRes.HasData = false;
                }
            }
            catch (Exception ex)
            {
                // The caller sees HasData false with the Error and its message.
                cusRes.HasData = false;
                cusRes.Error = ex;
                cusRes.FailMessage = ex.Message;
                Console.WriteLine(ex.Message);
                DisconnectSage();
            }
            return cusRes;
        }


        /// <summary>
        /// HasData only says that a removal was attempted; Data carries the result of Remove. Not
        /// found, not removable and not connected all give HasData false with no message.
        /// </summary>
        public IResult<bool> DeleteCustomer(string accRef, string userName, string pass)
        {
            Result<bool> cusRes = new Result<bool>();

            try
            {
                if (ConnectSage(userName, pass))
                {

                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    sagerecord.MoveFirst();
                    sagerecord.Fields.Item("ACCOUNT_REF").Value = accRef;

                    var isFound = sagerecord.Find(true);
                    if(isFound)
                    {
                        if (sagerecord.CanRemove())
                        {
                            // HasData is true once CanRemove allows it, even if Remove then
                            // returns false, so callers must check Data to know the record is
                            // gone.
                            cusRes.HasData = true;
                            cusRes.Data = sagerecord.Remove();
                        }
                        else
                        {
                            cusRes.HasData = false;
                        }
                    }
                    else
                    {
                        cusRes.HasData = false;
                    }
                    

                    // Closes the connection on the found and not-found paths alike.
                    DisconnectSage();
                }
                else
                {
                    cusRes.HasData = false;
                }
            }
            catch (Exception ex)
            {
                cusRes.HasData = false;
                cusRes.Error = ex;
                cusRes.FailMessage = ex.Message;
                Console.WriteLine(ex.Message);
                DisconnectSage();
            }
            return cusRes;
        }


        /// <summary>
        /// Edits the record when both Find and Edit succeed. A found record that Edit refuses, one
        /// locked by another user say, is reported as a failure. When Find fails it falls through to
        /// CreateCustomer, which connects again on its own.
        /// </summary>
        public IResult<string> UpdateCustomer(SageCustomer data, string userName, string pass)
        {
            Result<string> sageResult = new Result<string>();
            if (ConnectSage(userName, pass))
            {
                try
                {
                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");

                    sagerecord.MoveFirst();
                    sagerecord.Fields.Item("ACCOUNT_REF").Value = data.CustomerRef;
                    // If Find succeeds but Edit() fails, the customer is not passed on to
                    // CreateCustomer: there Find would succeed again and send it back here.
                    var isFound = sagerecord.Find(true);
                    // Because of the &&, Edit is called only when Find succeeded, so a missing
                    // account never attempts an edit.
                    if (isFound && sagerecord.Edit())
                    {
                        var addres = data.RegisteredAddress.Address1;
                        var addres2 = data.RegisteredAddress.Address2;
                        var addres3 = data.RegisteredAddress.TownCity;

                        // Same 60-character overflow from ADDRESS_1 into ADDRESS_2 and ADDRESS_3
                        // as in CreateCustomer, so both paths store long addresses identically.
                        if (addres != null && addres.Length > 60)
                        {
                            string subaddres = addres.Substring(60, addres.Length - 60);
                            addres = addres.Substring(0, 60);
                            addres2 = subaddres + addres2;

                            if (addres2 != null && addres2.Length > 60)
                            {
                                addres3 = addres2.Substring(60, addres2.Length - 60) + addres3;
                                addres2 = addres2.Substring(0, 60);
                            }

                        }
                        // The key is written back with the value it was found by.
                        SDOHelper.Write(sagerecord, "ACCOUNT_REF", data.CustomerRef);
                        SDOHelper.Write(sagerecord, "NAME", data.CustomerName);
                     
                        SDOHelper.Write(sagerecord, "ADDRESS_1", addres);
                        SDOHelper.Write(sagerecord, "ADDRESS_2", addres2);
                        SDOHelper.Write(sagerecord, "ADDRESS_3", addres3);
                        SDOHelper.Write(sagerecord, "ADDRESS_4", data.RegisteredAddress.County);
                        SDOHelper.Write(sagerecord, "ADDRESS_5", data.RegisteredAddress.Country??data.RegisteredAddress.TownCity??"");


                        SDOHelper.Write(sagerecord, "CONTACT_NAME", data.FullName);
                        SDOHelper.Write(sagerecord, "CONTACT_NAME", data.FullName);

                        SDOHelper.Write(sagerecord, "TELEPHONE", data.RegisteredAddress.WorkPhone);
                        SDOHelper.Write(sagerecord, "TELEPHONE_2", data.RegisteredAddress.MobilePhone);
                        SDOHelper.Write(sagerecord, "FAX", data.RegisteredAddress.HomePhone);
                        SDOHelper.Write(sagerecord, "E_MAIL", data.RegisteredAddress.EmailAddress);
                        // Editing resets the analysis fields to blank and the terms to "30 Days",
                        // overwriting whatever the account held before.
                        SDOHelper.Write(sagerecord, "ANALYSIS_1", "");
                        SDOHelper.Write(sagerecord, "ANALYSIS_2", "");
                        SDOHelper.Write(sagerecord, "ANALYSIS_3", "");
                        SDOHelper.Write(sagerecord, "TERMS", "30 Days");
                        // Same position-based currency lookup as CreateCustomer; with no match,
                        // the account's existing currency is left untouched.
                        if (!string.IsNullOrEmpty(data.CurrencyCode))
                        {
                            CurrencyData currencyRecord = (CurrencyData)SageWorkSpace.CreateObject("CurrencyData");
                            currencyRecord.MoveFirst();
                            for (int i = 0; i < currencyRecord.Count(); i++)
                            {
                                if (currencyRecord.Fields.Item("CODE").Value == data.CurrencyCode)
                                {
                                    SDOHelper.Write(sagerecord, "CURRENCY", (byte)i);
                                    i = currencyRecord.Count();
                                }

                                currencyRecord.MoveNext();
                            }
                        }
                        // On false only FailMessage is set; HasData keeps its default and Data
                        // stays empty.
                        if (sagerecord.Update() == true)
                        {
                            sageResult.Data = data.CustomerRef;
                            sageResult.HasData = true;
                        }
                        else
                        {
                            sageResult.FailMessage = "Unable to update customer";
                        }
                        DisconnectSage();
                    }
                    else if (isFound)
                    {
                        sageResult.FailMessage = "Unable to update customer";
                        DisconnectSage();
                    }
                    else
                    {
                        // No DisconnectSage is called on this branch; the connection is still open
                        // when CreateCustomer calls ConnectSage again, and CreateCustomer's own
                        // DisconnectSage closes it.
                        var res= CreateCustomer(data, userName, pass);

                        // Only Data, HasData and FailMessage are copied across; an exception
                        // caught inside CreateCustomer reaches the caller as FailMessage text,
                        // with Error left unset.
                        sageResult.Data = res.Data;
                        sageResult.HasData = res.HasData;
                        sageResult.FailMessage = res.FailMessage;
                    }

                  
                }
                catch (Exception ex)
                {
                    sageResult.HasData = false;
                    sageResult.Data = null;
                    sageResult.Error = ex;
                    sageResult.FailMessage = ex.Message;

                    DisconnectSage();
                }
            }
            else
            {
                // As in CreateCustomer, a failed connection gives a fixed message, no Error, and
                // no disconnect.
                sageResult.HasData = false;
                sageResult.Data = null;
                sageResult.FailMessage = "Unable to connect sage";
            }

            return sageResult;
        }


        /// <summary>
        /// Like GetActiveCustomers, but each row also gets an aged-balance calculation, so the cost
        /// grows with the number of accounts.
        /// </summary>
        public IPagedResult<SageCustomer, int> GetActiveCustomersWithBalance(string userName, string pass)
        {
            PagedResult<SageCustomer, int> pagedResult = new PagedResult<SageCustomer, int>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    Console.WriteLine("Connected!");
                    SalesRecord sagerecord = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");

                    sagerecord.MoveFirst();

                    var customers = new List<SageCustomer>();
                    for (int i = 0; i < sagerecord.Count; i++)
                    {
                        // The aged-balance object is late-bound through dynamic, so misnamed
                        // members or bad return values fail only at run time and end up in the
                        // catch block.
                        dynamic agedBalances = sagerecord.GetAgedBalances();

                        // Both dates are set to the current local time before Calculate, so the
                        // balance reflects the moment of the call.
                        agedBalances.SetAgedBalanceDate(DateTime.Now);
                        agedBalances.SetIncludePaymentDate(DateTime.Now);
                        agedBalances.Calculate();

                        customers.Add(new SageCustomer()
                        {
                            CustomerName = SDOHelper.Read(sagerecord, "ACCOUNT_REF").ToString(),
                            FirstName = SDOHelper.Read(sagerecord, "Name").ToString(),
                            CustomerRef = SDOHelper.Read(sagerecord, "ACCOUNT_REF").ToString(),
                            CurrentBalance = Convert.ToDecimal(agedBalances.GetTotalBalance())
                        });

                        sagerecord.MoveNext();
                    }

                    // Drops the reference to the COM record before disconnecting.
                    sagerecord = null;

                    pagedResult.PagedOutput = customers;
                    pagedResult.HasData = true;

                    DisconnectSage();
                }
                else
                {
                    pagedResult.HasData = false;
                    pagedResult.PagedOutput = null;

                }
            }
            catch (Exception ex)
            {
                // If any record throws, the partly built list is thrown away and PagedOutput is
                // null. The connection is closed on this path too.
                pagedResult.HasData = false;
                pagedResult.PagedOutput = null;
                pagedResult.Error = ex;
                DisconnectSage();
            }
            return pagedResult;
        }

        #endregion
    }
}

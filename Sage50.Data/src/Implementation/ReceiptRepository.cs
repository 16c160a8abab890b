/*
 * Collects sales receipts from a Sage company for a date range. Both methods connect with the
 * given credentials through the base class. They then walk every sales account, each account's
 * linked header records, and each qualifying header's linked split records. Each header of TYPE 3
 * or 4 whose date lies in the inclusive range becomes a receipt, with one line per split.
 * GetReceiptsFiltered also skips headers whose UNIQUE_REF is in the caller's list. On a failed
 * connection or an exception, HasData is false and PagedOutput is null; an exception also fills
 * Error and disconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage50.Core.Objects;
using Sage50.Data.Interface;
using Sage50.Entities;
using Sage50.Data.Helper;
using SageDataObject320;

namespace Sage50.Data.Implementation
{
    /// <summary>
    /// Relies on BaseRepository for ConnectSage, DisconnectSage and the SageWorkSpace used to
    /// create the record objects.
    /// </summary>
    public class ReceiptRepository : BaseRepository, IReceiptRepository
    {
        /// <summary>
        /// data holds UNIQUE_REF values to leave out. Both date bounds are compared as full
        /// DateTime values, so if DATE carries a time, a TDate of midnight on a day excludes that
        /// day's later entries.
        /// </summary>
        public IPagedResult<Sage50APIReceipt, int> GetReceiptsFiltered(string userName, string pass, DateTime FDate, DateTime TDate, List<string> data)
        {
            PagedResult<Sage50APIReceipt, int> result = new PagedResult<Sage50APIReceipt, int>();

            try
            {
                // When the connection fails, the else branch returns an empty result without
                // calling DisconnectSage.
                if (ConnectSage(userName, pass))
                {
                    Console.WriteLine("Connected!");
                    dynamic SDOEngine = new SageDataObject320.SDOEngine();
                    TransactionPost myTrans = (TransactionPost)SageWorkSpace.CreateObject("TransactionPost");
                    InvoiceRecord myInv = (InvoiceRecord)SageWorkSpace.CreateObject("InvoiceRecord");

                    //Customer
                    SalesRecord mySales = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    HeaderData mySalesHeader;
                    // The three nested loops treat a false from MoveFirst or MoveNext as the end
                    // of their records, so an empty company yields an empty list rather than null.
                    bool isSalesOk = mySales.MoveFirst();
                    bool isHeaderOk = true;
                    List<Sage50APIReceipt> output = new List<Sage50APIReceipt>();
                    SplitData mySplit;
                    while (isSalesOk)
                    {
                        // The header link is fetched again for each account, so its cursor walks
                        // only the current account's headers.
                        mySalesHeader = mySales.Link;
                        isHeaderOk = mySalesHeader.MoveFirst();

                        while (isHeaderOk)
                        {
                            // These two reads are console logging and run for every header, before
                            // the type filter.
                            Console.WriteLine((String)SDOHelper.Read(mySalesHeader, "ACCOUNT_REF"));
                            Console.WriteLine(Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")).ToString());
                            // Only TYPE values 3 and 4 pass. Convert.ToByte throws for a value
                            // outside 0–255; that exception, like any other conversion failure,
                            // reaches the catch below and discards every receipt gathered so far.
                            if (Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")) == 4 || Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")) == 3)
                            {
                                DateTime transDate = Convert.ToDateTime(SDOHelper.Read(mySalesHeader, "DATE"));
                                if (transDate >= FDate && transDate <= TDate)
                                {
                                    string uuid = Convert.ToString(SDOHelper.Read(mySalesHeader, "UNIQUE_REF"));

                                    // List.Contains compares whole strings exactly and scans the
                                    // full list per header. A null data list throws here and fails
                                    // the whole call through the catch.
                                    if (!data.Contains(uuid))
                                    {
                                        // CustomerName is read from the account record and every
                                        // other field from the header. GrossTotal is filled from
                                        // the header's NET_AMOUNT, and both Reference and UUID
                                        // hold UNIQUE_REF.
                                        Sage50APIReceipt receiptData = new Sage50APIReceipt()
                                        {
                                            TransactionDate = Convert.ToDateTime(SDOHelper.Read(mySalesHeader, "DATE")),
                                            CustomerName = Convert.ToString(SDOHelper.Read(mySales, "NAME")),
                                            CustomerRef = Convert.ToString(SDOHelper.Read(mySalesHeader, "ACCOUNT_REF")),
                                            Description = Convert.ToString(SDOHelper.Read(mySalesHeader, "DETAILS")),
                                            GrossTotal = Convert.ToDecimal(SDOHelper.Read(mySalesHeader, "NET_AMOUNT")),
                                            Reference = Convert.ToString(SDOHelper.Read(mySalesHeader, "UNIQUE_REF")),
                                            TaxTotal = Convert.ToDecimal(SDOHelper.Read(mySalesHeader, "TAX_AMOUNT")),
                                            UUID = Convert.ToString(SDOHelper.Read(mySalesHeader, "UNIQUE_REF"))
                                        };
                                        // The list is set before the split loop, so a header with
                                        // no splits gives a receipt with an empty Lines list
                                        // rather than null.
                                        receiptData.Lines = new List<Sage50APIReceiptLine>();
                                        mySplit = mySalesHeader.Link;
                                        Boolean isSplitOK = mySplit.MoveFirst();

                                        while (isSplitOK)
                                        {
                                            Console.WriteLine("*Split*");
                                            Sage50APIReceiptLine line = new Sage50APIReceiptLine();
                                            line.NominalCode = Convert.ToString(SDOHelper.Read(mySplit, "NOMINAL_CODE"));
                                            line.TaxCode = Convert.ToString(SDOHelper.Read(mySplit, "TAX_CODE"));
                                            line.TaxValue = Convert.ToDecimal(SDOHelper.Read(mySplit, "TAX_AMOUNT"));
                                            // Like the header total, a line's GrossValue is filled
                                            // from the split's NET_AMOUNT.
                                            line.GrossValue = Convert.ToDecimal(SDOHelper.Read(mySplit, "NET_AMOUNT"));

                                            receiptData.Lines.Add(line);

                                            isSplitOK = mySplit.MoveNext();
                                        }
                                        

                                        // A receipt is added only after all of its splits have
                                        // been read, so a failure while reading lines never leaves
                                        // a partial receipt in the output.
                                        output.Add(receiptData);
                                    }

                                }
                            }                                

                            // The header cursor advances whether or not this header matched;
                            // skipping this step would loop forever on the same record.
                            isHeaderOk = mySalesHeader.MoveNext();
                        }

                        isSalesOk = mySales.MoveNext();
                    }
                    // The list is stored as built, in account order and then header order within
                    // each account; it may be empty.
                    result.PagedOutput = output;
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
                // Results read before the failure are dropped, not returned.
                result.HasData = false;
                result.PagedOutput = null;
                result.Error = ex;
                // DisconnectSage runs here even when the exception came from ConnectSage itself.
                DisconnectSage();
            }
            return result;
        }


        /// <summary>
        /// Same walk as GetReceiptsFiltered but with no exclusion list, so every type 3 or 4 header
        /// in range is returned on each call.
        /// </summary>
        public IPagedResult<Sage50APIReceipt, int> GetReceipts(string userName, string pass, DateTime FDate, DateTime TDate)
        {
            PagedResult<Sage50APIReceipt, int> result = new PagedResult<Sage50APIReceipt, int>();

            try
            {
                if (ConnectSage(userName, pass))
                {
                    Console.WriteLine("Connected!");
                    dynamic SDOEngine = new SageDataObject320.SDOEngine();
                    TransactionPost myTrans = (TransactionPost)SageWorkSpace.CreateObject("TransactionPost");
                    InvoiceRecord myInv = (InvoiceRecord)SageWorkSpace.CreateObject("InvoiceRecord");

                    //Customer
                    SalesRecord mySales = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    HeaderData mySalesHeader;
                    bool isSalesOk = mySales.MoveFirst();
                    bool isHeaderOk = true;
                    List<Sage50APIReceipt> output = new List<Sage50APIReceipt>();
                    SplitData mySplit;
                    while (isSalesOk)
                    {
                        mySalesHeader = mySales.Link;
                        isHeaderOk = mySalesHeader.MoveFirst();

                        while (isHeaderOk)
                        {
                            Console.WriteLine((String)SDOHelper.Read(mySalesHeader, "ACCOUNT_REF"));
                            Console.WriteLine(Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")).ToString());
                            if (Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")) == 4 || Convert.ToByte(SDOHelper.Read(mySalesHeader, "TYPE")) == 3)
                            {
                                DateTime transDate = Convert.ToDateTime(SDOHelper.Read(mySalesHeader, "DATE"));
                                if (transDate >= FDate && transDate <= TDate)
                                {                                    

                                    Sage50APIReceipt receiptData = new Sage50APIReceipt()
                                    {
                                        TransactionDate = Convert.ToDateTime(SDOHelper.Read(mySalesHeader, "DATE")),
                                        CustomerName = Convert.ToString(SDOHelper.Read(mySales, "NAME")),
                                        CustomerRef = Convert.ToString(SDOHelper.Read(mySalesHeader, "ACCOUNT_REF")),
                                        Description = Convert.ToString(SDOHelper.Read(mySalesHeader, "DETAILS")),
                                        GrossTotal = Convert.ToDecimal(SDOHelper.Read(mySalesHeader, "NET_AMOUNT")),
                                        Reference = Convert.ToString(SDOHelper.Read(mySalesHeader, "UNIQUE_REF")),
                                        TaxTotal = Convert.ToDecimal(SDOHelper.Read(mySalesHeader, "TAX_AMOUNT")),
                                        UUID = Convert.ToString(SDOHelper.Read(mySalesHeader, "UNIQUE_REF"))
                                    };
                                    receiptData.Lines = new List<Sage50APIReceiptLine>();
                                    mySplit = mySalesHeader.Link;
                                    Boolean isSplitOK = mySplit.MoveFirst();

                                    while (isSplitOK)
                                    {
                                        Console.WriteLine("*Split*");
                                        Sage50APIReceiptLine line = new Sage50APIReceiptLine();
                                        line.NominalCode = Convert.ToString(SDOHelper.Read(mySplit, "NOMINAL_CODE"));
                                        line.TaxCode = Convert.ToString(SDOHelper.Read(mySplit, "TAX_CODE"));
                                        line.TaxValue = Convert.ToDecimal(SDOHelper.Read(mySplit, "TAX_AMOUNT"));
                                        line.GrossValue = Convert.ToDecimal(SDOHelper.Read(mySplit, "NET_AMOUNT"));

                                        receiptData.Lines.Add(line);

                                        isSplitOK = mySplit.MoveNext();
                                    }

                                    output.Add(receiptData);
                                }
                            }                                

                            isHeaderOk = mySalesHeader.MoveNext();
                        }

                        isSalesOk = mySales.MoveNext();
                    }
                    result.PagedOutput = output;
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
                result.PagedOutput = null;
                result.Error = ex;
                DisconnectSage();
            }
            return result;
        }
    }
}

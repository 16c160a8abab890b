/*
 * Posts customer receipts into Sage 50 through its SDO objects and returns the new transaction's
 * UNIQUE_REF inside an IResult<string>. Each method logs in with the given user and password,
 * finds the customer's sales record, fills a TransactionPost header and one split per input line,
 * posts it with Update, then disconnects. CreateAllocatedPayment also reads the posted header back
 * and spends the receipt's total across the splits of each invoice listed in PaymentAllocations.
 * Exceptions raised inside the try come back as HasData false with the exception text in
 * FailMessage.
 */
namespace Sage50.Data.Implementation
{
    using System;

    using Sage50.Core.Objects;
    using Sage50.Data.Helper;
    using Sage50.Data.Interface;
    using Sage50.Entities;
    using SageDataObject320;

    /// <summary>
    /// Both methods share the same sequence: ConnectSage first, work through SageWorkSpace objects,
    /// then DisconnectSage on every path that got connected.
    /// </summary>
    public class PaymentRepository : BaseRepository, IPaymentRepository
    {
        /// <summary>
        /// Posts an unallocated receipt and returns its UNIQUE_REF, or HasData false with a reason
        /// when login, the customer lookup or the exception path fails.
        /// </summary>
        public IResult<string> CreatePaymentOnAccount(Sage50APITransaction data, string userName, string pass)
        {
            Result<string> result = new Result<string>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    SalesRecord sales = SageWorkSpace.CreateObject("SalesRecord");
                    TransactionPost transaction = SageWorkSpace.CreateObject("TransactionPost");
                    // The lookup works by writing the customer reference into the ACCOUNT_REF
                    // field and calling Find, so the record must be positioned and keyed before
                    // Find runs.
                    sales.MoveFirst();
                    sales.Fields.Item("ACCOUNT_REF").Value = data.CustomerGuid;
                    if (sales.Find(true))
                    {
                        // ACCOUNT_REF and CURRENCY are read back from the found record rather than
                        // taken from the input, so the header matches the stored account.
                        SDOHelper.Write(transaction.Header, "ACCOUNT_REF", (string)SDOHelper.Read(sales, "ACCOUNT_REF"));
                        // DATE is the caller's transaction date, while POSTED_DATE is always the
                        // day the code runs.
                        SDOHelper.Write(transaction.Header, "DATE", data.TransactionDate);
                        SDOHelper.Write(transaction.Header, "POSTED_DATE", DateTime.Today);
                        SDOHelper.Write(transaction.Header, "TYPE", (byte)4);
                        SDOHelper.Write(transaction.Header, "DETAILS", data.TransDesc);
                        SDOHelper.Write(transaction.Header, "CURRENCY", SDOHelper.Read(sales, "CURRENCY"));
                        SDOHelper.Write(transaction.Header, "INV_REF", data.OurRef);
                        // The first line's nominal code doubles as the bank code; an empty Lines
                        // fails here when indexed, and the catch turns that into a failed result.
                        SDOHelper.Write(transaction.Header, "BANK_CODE", data.Lines[0].NominalCode);
                        foreach (Sage50APITransactionLine line in data.Lines)
                        {
                            SplitData split = (SplitData)SDOHelper.Add(transaction.Items);
                            // Each split copies TYPE back from the header, so header and splits
                            // always agree.
                            SDOHelper.Write(split, "TYPE", Convert.ToByte(SDOHelper.Read(transaction.Header, "TYPE")));
                            SDOHelper.Write(split, "NOMINAL_CODE", line.NominalCode);
                            SDOHelper.Write(split, "TAX_CODE", Convert.ToInt16(line.TaxCode));
                            // A null NetTotal throws here and ends in the catch, with nothing
                            // posted.
                            SDOHelper.Write(split, "NET_AMOUNT", (double) line.NetTotal.Value);
                            SDOHelper.Write(split, "TAX_AMOUNT", Convert.ToDouble(line.TaxAmount));
                            SDOHelper.Write(split, "DETAILS", line.LineItemText);
                            SDOHelper.Write(split, "DATE", DateTime.Today);
                        }
                        if (transaction.Update())
                        {
                            // UNIQUE_REF only has a value once Update has succeeded, so it is read
                            // after posting.
                            result.Data = Convert.ToString(SDOHelper.Read(transaction.Header, "UNIQUE_REF"));

                            result.HasData = true;
                        }
                        else
                        {
                            // A refused Update leaves Data and FailMessage unset.
                            result.HasData = false;
                        }
                    }
                    else
                    {
                        result.FailMessage = "Customer not available in Sage";
                        result.HasData = false;
                    }
                    // Reached whether or not the customer was found; a failed login skips it
                    // because no session was opened.
                    DisconnectSage();
                }
                else
                {
                    result.FailMessage = "Unable to login to Sage, please logout if the same user is logged anywhere";
                    result.HasData = false;
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.FailMessage = ex.Message;
                // The message is both written to the console and returned, and the session is
                // closed so the next call can log in again.
                Console.WriteLine(ex.Message);
                DisconnectSage();
            }

            return result;
        }

        /// <summary>
        /// Posts the receipt like CreatePaymentOnAccount, then allocates it against the
        /// outstanding splits of each listed invoice, in turn, until the receipt is used up.
        /// </summary>
        public IResult<string> CreateAllocatedPayment(Sage50APITransaction data, string userName, string pass)
        {
            Result<string> result = new Result<string>();
            SalesRecord sales;
            TransactionPost transaction;
            SplitData split;
            InvoiceRecord invoice;
            HeaderData header;
            int firstSplitLineNumber = 0;
            try
            {
                if (ConnectSage(userName, pass))
                {
                    sales = SageWorkSpace.CreateObject("SalesRecord");
                    transaction = SageWorkSpace.CreateObject("TransactionPost");
                    invoice = SageWorkSpace.CreateObject("InvoiceRecord");
                    sales.MoveFirst();
                    sales.Fields.Item("ACCOUNT_REF").Value = data.CustomerGuid;
                    if (sales.Find(true))
                    {
                        SDOHelper.Write(transaction.Header, "ACCOUNT_REF", (string)SDOHelper.Read(sales, "ACCOUNT_REF"));
                        SDOHelper.Write(transaction.Header, "DATE", data.TransactionDate);
                        SDOHelper.Write(transaction.Header, "POSTED_DATE", DateTime.Today);
                        SDOHelper.Write(transaction.Header, "TYPE", (byte)4);
                        SDOHelper.Write(transaction.Header, "DETAILS", data.TransDesc);
                        SDOHelper.Write(transaction.Header, "CURRENCY", SDOHelper.Read(sales, "CURRENCY"));
                        SDOHelper.Write(transaction.Header, "INV_REF", data.OurRef);
                        SDOHelper.Write(transaction.Header, "BANK_CODE", data.Lines[0].NominalCode);

                        // The sales record's linked header object is reused twice later: first to
                        // load the posted receipt, then to load each invoice named in the
                        // allocations.
                        header = sales.Link;

                        foreach (Sage50APITransactionLine line in data.Lines)
                        {
                            split = (SplitData)SDOHelper.Add(transaction.Items);
                            SDOHelper.Write(split, "TYPE", Convert.ToByte(SDOHelper.Read(transaction.Header, "TYPE")));
                            SDOHelper.Write(split, "NOMINAL_CODE", line.NominalCode);
                            SDOHelper.Write(split, "TAX_CODE", Convert.ToInt16(line.TaxCode));
                            SDOHelper.Write(split, "NET_AMOUNT", (double) line.NetTotal.Value);
                            SDOHelper.Write(split, "TAX_AMOUNT", Convert.ToDouble(line.TaxAmount));
                            SDOHelper.Write(split, "DETAILS", line.LineItemText);
                            SDOHelper.Write(split, "DATE", DateTime.Today);
                        }

                        if (transaction.Update())
                        {
                            object refNumber = SDOHelper.Read(transaction.Header, "UNIQUE_REF");
                            // Loading the receipt's own header by its posting number gives
                            // FIRST_SPLIT, the record of the receipt split that AllocatePayment
                            // pays from.
                            header.Read(transaction.PostingNumber);
                            firstSplitLineNumber = (int)SDOHelper.Read(header, "FIRST_SPLIT");
                            // What the receipt has left to allocate, starting from its whole amount.
                            double remaining = (double)SDOHelper.Read(header, "NET_AMOUNT") + (double)SDOHelper.Read(header, "TAX_AMOUNT");
                           
                            foreach (Sage50APIAllocations allocation in data.PaymentAllocations)
                            {
                                if (!string.IsNullOrEmpty(allocation.RefGUID))
                                {
                                    // RefGUID is taken as a header record number; a value that is
                                    // not an integer throws, which lands in the catch after the
                                    // receipt is already posted, so Data stays empty.
                                    header.Read(Convert.ToInt32(allocation.RefGUID));
                                    // The do-while handles the first split before calling
                                    // MoveNext, so each invoice header is expected to own at least
                                    // one split.
                                    split = (SplitData)header.Link;
                                    do
                                    {
                                        // The outstanding balance of one invoice split is net plus
                                        // tax minus what is already paid, e.g. 100 + 20 - 50 = 70,
                                        // and no more than the receipt has left. Fully paid or
                                        // credit splits, or a used-up receipt, give zero or less and
                                        // are skipped.
                                        double amount = Math.Min((double)SDOHelper.Read(split, "NET_AMOUNT") + (double)SDOHelper.Read(split, "TAX_AMOUNT") - (double)SDOHelper.Read(split, "AMOUNT_PAID"), remaining);
                                        if (amount > 0)
                                        {
                                            // A refused allocation sets FailMessage and the loop
                                            // goes on; the result then keeps the new reference but
                                            // reports no success.
                                            if (!transaction.AllocatePayment(split.RecordNumber, firstSplitLineNumber, amount, DateTime.Now))
                                            {
                                                // Every refusal writes the same text, so later
                                                // failures overwrite earlier ones and only the fact
                                                // of a failure survives.
                                                result.FailMessage = "Unable to allocated payment for Invoice";
                                            }
                                            else
                                            {
                                                // remaining shrinks only for accepted allocations,
                                                // e.g. a 150 receipt against splits owing 70 and 100
                                                // allocates 70, then 80, then zero for anything
                                                // after.
                                                remaining -= amount;
                                            }
                                        }
                                    }
                                    while (split.MoveNext());
                                }
                            }

                            // The reference is returned even when some allocations were refused,
                            // because the receipt itself has already been posted.
                            result.Data = Convert.ToString(refNumber);


                            result.HasData = result.FailMessage == null;
                        }
                        else
                        {
                            result.HasData = false;
                        }
                    }
                    else
                    {
                        // An unknown customer fails here without a FailMessage.
                        result.HasData = false;
                    }
                    DisconnectSage();
                }
                else
                {
                    result.HasData = false;
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.FailMessage = ex.Message;
                Console.WriteLine(ex.Message);
                // Posting or allocation work done before the exception is not undone here; only
                // the session is closed.
                DisconnectSage();
            }

            return result;
        }
    }
}

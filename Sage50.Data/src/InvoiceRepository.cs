/*
 * Posts sales invoices and credit notes to Sage 50 through the SageDataObject320 workspace, and
 * removes an invoice by its number. Each public method opens its own connection with the supplied
 * credentials through the inherited ConnectSage, works on objects created from SageWorkSpace, and
 * calls DisconnectSage on both the normal path and the exception path. The two create methods look
 * up the customer's sales record by account reference and copy its name, address, contact, tax
 * code and currency into an InvoicePost header. They then add one item per transaction line and
 * call Update. Outcomes come back in a Result object rather than as exceptions, and if an
 * exception is raised after a posted number has been read back, DeleteInvoice is called to remove
 * that record.
 */
using System;
using Sage50.Core.Objects;
using Sage50.Data.Helper;
using Sage50.Data.Implementation;
using Sage50.Data.Interface;
using Sage50.Entities;
using SageDataObject320;

namespace Sage50.Data
{
    /// <summary>
    /// ConnectSage, DisconnectSage and SageWorkSpace come from BaseRepository and hold shared
    /// connection state, so each method connects before it creates workspace objects and
    /// disconnects before it returns.
    /// </summary>
    public class InvoiceRepository : BaseRepository, IInvoiceRepository
    {
        /// <summary>
        /// Returns the posted invoice number as text in Data, with HasData true. Data stays "NA"
        /// and HasData is false when the connection fails (FailMessage set), when the account
        /// reference is not found, or when Update returns false; the last two cases set no
        /// FailMessage. Exceptions are caught and stored in Error and FailMessage.
        /// </summary>
        public IResult<string> CreateInvoice(Sage50APITransaction data, string userName, string pass)
        {
            var result = new Result<string>();
            // "NA" is what the caller sees on every failure path, because Data is only replaced
            // after a successful Update.
            result.Data = "NA";
            // Stays 0 until Update succeeds and the number is read back; the catch block treats a
            // positive value as the signal to delete the posted invoice.
            int invoiceId = 0;
            try
            {
                if (ConnectSage(userName, pass))
                {
                    // The sales record serves as a cursor for the customer lookup, while the
                    // InvoicePost collects header fields and items until Update.
                    var account = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    var invoiceSdo = (InvoicePost)SageWorkSpace.CreateObject("InvoicePost");

                    invoiceSdo.Type = InvoiceType.sopInvoice;

                    //Finding account 
                    account.MoveFirst();

                    // The value written into the field buffer after MoveFirst becomes the search
                    // key for the Find that follows.
                    account.Fields["ACCOUNT_REF"].Value = data.CustomerGuid;

                    // When no account matches, nothing is posted, and the method falls through to
                    // HasData false with Data still "NA".
                    if (account.Find(true))
                    {
                        // The header name and invoice address are copied from the found account,
                        // not from the request.
                        SDOHelper.Write(invoiceSdo.Header, "ACCOUNT_REF", (string)SDOHelper.Read(account, "ACCOUNT_REF"));
                        SDOHelper.Write(invoiceSdo.Header, "NAME", (string)SDOHelper.Read(account, "NAME"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_1", (string)SDOHelper.Read(account, "ADDRESS_1"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_2", (string)SDOHelper.Read(account, "ADDRESS_2"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_3", (string)SDOHelper.Read(account, "ADDRESS_3"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_4", (string)SDOHelper.Read(account, "ADDRESS_4"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_5", (string)SDOHelper.Read(account, "ADDRESS_5"));

                        // Setting delivery address for Invoice : If no delivery address is given, the account's delivery address is used
                        if (data.DeliveryAddress != null)
                        {
                            // The request's parts map in order: Address1, Address2, County,
                            // PostalCode and Country go into DEL_ADDRESS_1 through DEL_ADDRESS_5.
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_1", data.DeliveryAddress.Address1);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_2", data.DeliveryAddress.Address2);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_3", data.DeliveryAddress.County);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_4", data.DeliveryAddress.PostalCode);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_5", data.DeliveryAddress.Country);
                        }
                        else
                        {
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_1", (string)SDOHelper.Read(account, "DEL_ADDRESS_1"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_2", (string)SDOHelper.Read(account, "DEL_ADDRESS_2"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_3", (string)SDOHelper.Read(account, "DEL_ADDRESS_3"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_4", (string)SDOHelper.Read(account, "DEL_ADDRESS_4"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_5", (string)SDOHelper.Read(account, "DEL_ADDRESS_5"));
                        }

                        SDOHelper.Write(invoiceSdo.Header, "CUST_TEL_NUMBER", (string)SDOHelper.Read(account, "TELEPHONE"));
                        SDOHelper.Write(invoiceSdo.Header, "CONTACT_NAME", (string)SDOHelper.Read(account, "CONTACT_NAME"));
                        // The account's tax code is read as a short and becomes the header-wide
                        // code; each item below also carries its own TAX_CODE.
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_TAX_CODE", (short)SDOHelper.Read(account, "DEF_TAX_CODE"));
                        SDOHelper.Write(invoiceSdo.Header, "INVOICE_DATE", data.TransactionDate);
                        // The three notes fields hold the description, our reference and the
                        // organisation name, in that order.
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_1", data.TransDesc);
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_2", data.OurRef);
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_3", data.OrganizationName);
                        SDOHelper.Write(invoiceSdo.Header, "TAKEN_BY", "SDO");
                        // Keeps at most the first six characters of OurRef, so "REF12345" becomes
                        // "REF123", "ABC" stays "ABC", and null or empty becomes "". NOTES_2 above
                        // still holds the full value.
                        SDOHelper.Write(invoiceSdo.Header, "ORDER_NUMBER", string.IsNullOrEmpty(data.OurRef) ? "" : (data.OurRef.Length > 6) ? data.OurRef.Substring(0, 6) : data.OurRef);
                        SDOHelper.Write(invoiceSdo.Header, "CUST_ORDER_NUMBER", string.IsNullOrEmpty(data.YourRef) ? "" : data.YourRef);
                        SDOHelper.Write(invoiceSdo.Header, "PAYMENT_REF", "");
                        // Invoice_Number is written from ReferenceId only when the flag is false;
                        // when it is true, the field is left untouched here.
                        if (!data.UseInterfaceInvoiceNumber)
                        {
                            SDOHelper.Write(invoiceSdo.Header, "Invoice_Number", data.ReferenceId);
                        }
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_NOM_CODE", "");
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_DETAILS", "");
                        // Paired with the sopInvoice Type set above; the credit-note method writes
                        // 4 here instead.
                        SDOHelper.Write(invoiceSdo.Header, "INVOICE_TYPE_CODE", (byte)2);
                        SDOHelper.Write(invoiceSdo.Header, "CURRENCY", (byte)account.Fields["CURRENCY"].Value);
                        // PostInvoice is passed straight through; CreateCreditNote writes no
                        // POSTED_CODE at all.
                        SDOHelper.Write(invoiceSdo.Header, "POSTED_CODE", data.PostInvoice);

                        // Each line becomes one item. An empty Lines collection still reaches
                        // Update with only a header, and a null one throws into the catch block.
                        foreach (var line in data.Lines)
                        {
                            InvoiceItem dataItem = (InvoiceItem)SDOHelper.Add(invoiceSdo.Items);
                            // Item Text comes from LineItemExtras while DESCRIPTION gets
                            // LineItemText; the credit note uses LineItemText for both.
                            dataItem.Text = line.LineItemExtras;
                            SDOHelper.Write(dataItem, "QTY_ORDER", line.Quantity);
                            SDOHelper.Write(dataItem, "DESCRIPTION", line.LineItemText);
                            SDOHelper.Write(dataItem, "UNIT_PRICE", (double)line.UnitPrice);
                            SDOHelper.Write(dataItem, "SERVICE_ITEM_LINES", line.LineItemNumber);
                            // The same NetTotal goes into both net fields, and this code does not
                            // recompute amounts from quantity and unit price, so the caller
                            // supplies consistent values, for example 3 at 10.00 with NetTotal
                            // 30.00.
                            SDOHelper.Write(dataItem, "NET_AMOUNT", (double)line.NetTotal);
                            SDOHelper.Write(dataItem, "FULL_NET_AMOUNT", (double)line.NetTotal);
                            SDOHelper.Write(dataItem, "NOMINAL_CODE", line.NominalCode);
                            // Convert.ToInt16 throws for a value outside -32768 to 32767, or for
                            // non-numeric text if TaxCode is a string, and the catch block below
                            // handles that exception.
                            SDOHelper.Write(dataItem, "TAX_CODE", Convert.ToInt16(line.TaxCode));
                            SDOHelper.Write(dataItem, "TAX_FLAG", 1);
                            SDOHelper.Write(dataItem, "TAX_RATE", (double)line.TaxRate);
                            // Tax rate and tax amount are both taken as given; nothing here checks
                            // that one follows from the other.
                            SDOHelper.Write(dataItem, "TAX_AMOUNT", (double)line.TaxAmount);
                        }
                        // GetNextNumber runs after the whole header is filled, including when
                        // Invoice_Number was set from ReferenceId; Update then commits the
                        // posting.
                        invoiceSdo.GetNextNumber();
                        if (invoiceSdo.Update())
                        {
                            result.HasData = true;
                            // The number is read back from the header after Update, and this is
                            // the only place where invoiceId becomes positive.
                            invoiceId = SDOHelper.Read(invoiceSdo.Header, "Invoice_Number");
                            result.Data = Convert.ToString(invoiceId);
                        }
                        else
                        {
                            result.HasData = false;
                        }
                    }
                    else
                    {
                        result.HasData = false;
                    }
                    // Reached on every non-exception path after a successful connection, whether
                    // or not the account was found or Update succeeded.
                    DisconnectSage();
                }
                else
                {
                    result.HasData = false;
                    // On the non-exception paths, only a connection failure sets FailMessage.
                    result.FailMessage = "Unable to connect to Sage";
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Error = ex;
                result.FailMessage = ex.Message;
                Console.WriteLine(ex.Message);
                // Disconnects first, because DeleteInvoice opens a fresh connection of its own
                // with the same credentials.
                DisconnectSage();
                // invoiceId is positive only when the exception came after Update succeeded and
                // the number was read, so only a posting that went through is removed; the
                // delete's own result is discarded.
                if (invoiceId > 0)
                {
                    DeleteInvoice(invoiceId, userName, pass);
                }
            }
            return result;
        }

        /// <summary>
        /// Finds an invoice by INVOICE_NUMBER and removes it. HasData is true only when the record
        /// was found, with Data holding the return value of Remove. A failed connection or a
        /// missing record sets nothing, so the result keeps the values of a new Result.
        /// </summary>
        public IResult<bool> DeleteInvoice(int invoiceId, string userName, string pass)
        {
            Result<bool> result = new Result<bool>();
            try
            {
                if (ConnectSage(userName, pass))
                {
                    InvoiceRecord dataSource = (InvoiceRecord)SageWorkSpace.CreateObject("InvoiceRecord");
                    // Same lookup pattern as the account search: move to the first record, write
                    // the key into the field buffer, then call Find.
                    dataSource.MoveFirst();
                    dataSource.Fields["INVOICE_NUMBER"].Value = invoiceId;
                    if (dataSource.Find(true))
                    {
                        result.HasData = true;
                        result.Data = dataSource.Remove();
                    }
                    DisconnectSage();
                }
            }
            catch (Exception ex)
            {
                // Unlike the create methods, no FailMessage is set here; only Error carries the
                // exception.
                result.HasData = false;
                result.Data = false;
                result.Error = ex;
                DisconnectSage();
            }
            return result;
        }

        /// <summary>
        /// Builds and posts a credit note the same way CreateInvoice builds an invoice and reports
        /// results and failures the same way; the differences are noted on the lines below.
        /// </summary>
        public IResult<string> CreateCreditNote(Sage50APITransaction data, string userName, string pass)
        {
            var result = new Result<string>();
            result.Data = "NA";
            int invoiceId = 0;
            try
            {
                if (ConnectSage(userName, pass))
                {
                    var account = (SalesRecord)SageWorkSpace.CreateObject("SalesRecord");
                    var invoiceSdo = (InvoicePost)SageWorkSpace.CreateObject("InvoicePost");

                    invoiceSdo.Type = InvoiceType.sopCreditNote;

                    //Finding account 
                    account.MoveFirst();

                    account.Fields["ACCOUNT_REF"].Value = data.CustomerGuid;

                    if (account.Find(true))
                    {
                        SDOHelper.Write(invoiceSdo.Header, "ACCOUNT_REF", (string)SDOHelper.Read(account, "ACCOUNT_REF"));
                        SDOHelper.Write(invoiceSdo.Header, "NAME", (string)SDOHelper.Read(account, "NAME"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_1", (string)SDOHelper.Read(account, "ADDRESS_1"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_2", (string)SDOHelper.Read(account, "ADDRESS_2"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_3", (string)SDOHelper.Read(account, "ADDRESS_3"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_4", (string)SDOHelper.Read(account, "ADDRESS_4"));
                        SDOHelper.Write(invoiceSdo.Header, "ADDRESS_5", (string)SDOHelper.Read(account, "ADDRESS_5"));

                        // Setting delivery address for Invoice : If no delivery address is given, the account's delivery address is used
                        if (data.DeliveryAddress != null)
                        {
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_1", data.DeliveryAddress.Address1);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_2", data.DeliveryAddress.Address2);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_3", data.DeliveryAddress.County);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_4", data.DeliveryAddress.PostalCode);
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_5", data.DeliveryAddress.Country);
                        }
                        else
                        {
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_1", (string)SDOHelper.Read(account, "DEL_ADDRESS_1"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_2", (string)SDOHelper.Read(account, "DEL_ADDRESS_2"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_3", (string)SDOHelper.Read(account, "DEL_ADDRESS_3"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_4", (string)SDOHelper.Read(account, "DEL_ADDRESS_4"));
                            SDOHelper.Write(invoiceSdo.Header, "DEL_ADDRESS_5", (string)SDOHelper.Read(account, "DEL_ADDRESS_5"));
                        }

                        SDOHelper.Write(invoiceSdo.Header, "CUST_TEL_NUMBER", (string)SDOHelper.Read(account, "TELEPHONE"));
                        SDOHelper.Write(invoiceSdo.Header, "CONTACT_NAME", (string)SDOHelper.Read(account, "CONTACT_NAME"));
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_TAX_CODE", (short)SDOHelper.Read(account, "DEF_TAX_CODE"));
                        SDOHelper.Write(invoiceSdo.Header, "INVOICE_DATE", data.TransactionDate);
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_1", data.TransDesc);
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_2", data.OurRef);
                        SDOHelper.Write(invoiceSdo.Header, "NOTES_3", data.OrganizationName);
                        SDOHelper.Write(invoiceSdo.Header, "TAKEN_BY", "SDO");
                        // ORDER_NUMBER gets the full ReferenceId without truncation and
                        // CUST_ORDER_NUMBER is blank, whereas the invoice uses OurRef and YourRef.
                        SDOHelper.Write(invoiceSdo.Header, "ORDER_NUMBER", data.ReferenceId);
                        SDOHelper.Write(invoiceSdo.Header, "CUST_ORDER_NUMBER", "");
                        SDOHelper.Write(invoiceSdo.Header, "PAYMENT_REF", "");
                        if (!data.UseInterfaceInvoiceNumber)
                        {
                            SDOHelper.Write(invoiceSdo.Header, "Invoice_Number", data.ReferenceId);
                        }
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_NOM_CODE", "");
                        SDOHelper.Write(invoiceSdo.Header, "GLOBAL_DETAILS", "");
                        // Paired with the sopCreditNote Type set above, where CreateInvoice writes
                        // 2.
                        SDOHelper.Write(invoiceSdo.Header, "INVOICE_TYPE_CODE", (byte)4);
                        SDOHelper.Write(invoiceSdo.Header, "CURRENCY", (byte)account.Fields["CURRENCY"].Value);

                        foreach (var line in data.Lines)
                        {
                            InvoiceItem dataItem = (InvoiceItem)SDOHelper.Add(invoiceSdo.Items);
                            // Item Text and DESCRIPTION both take LineItemText here.
                            dataItem.Text = line.LineItemText;
                            // The quantity is passed unchanged, as on invoices, so it matches the
                            // net and tax amounts.
                            SDOHelper.Write(dataItem, "QTY_ORDER", line.Quantity);
                            SDOHelper.Write(dataItem, "DESCRIPTION", line.LineItemText);
                            SDOHelper.Write(dataItem, "UNIT_PRICE", (double)line.UnitPrice);
                            SDOHelper.Write(dataItem, "SERVICE_ITEM_LINES", line.LineItemNumber);
                            SDOHelper.Write(dataItem, "NET_AMOUNT", (double)line.NetTotal);
                            SDOHelper.Write(dataItem, "FULL_NET_AMOUNT", (double)line.NetTotal);
                            SDOHelper.Write(dataItem, "NOMINAL_CODE", line.NominalCode);
                            SDOHelper.Write(dataItem, "TAX_CODE", Convert.ToInt16(line.TaxCode));
                            SDOHelper.Write(dataItem, "TAX_FLAG", 1);
                            SDOHelper.Write(dataItem, "TAX_RATE", (double)line.TaxRate);
                            SDOHelper.Write(dataItem, "TAX_AMOUNT", (double)line.TaxAmount);
                        }

                        // Update runs directly after the items, with no GetNextNumber call as in
                        // CreateInvoice.
                        if (invoiceSdo.Update())
                        {
                            invoiceId = SDOHelper.Read(invoiceSdo.Header, "Invoice_Number");
                            result.Data = Convert.ToString(invoiceId);
                            result.HasData = true;
                        }
                        else
                        {
                            result.HasData = false;
                        }
                    }
                    else
                    {
                        result.HasData = false;
                    }
                    DisconnectSage();
                }
                else
                {
                    result.HasData = false;
                    result.FailMessage = "Unable to connect to Sage";
                }
            }
            catch (Exception ex)
            {
                result.HasData = false;
                result.Error = ex;
                result.FailMessage = ex.Message;
                Console.WriteLine(ex.Message);
                DisconnectSage();
                if (invoiceId > 0)
                {
                    // Same rollback rule as in CreateInvoice: the call runs only if Update
                    // succeeded and the number was read before the exception.
                    DeleteInvoice(invoiceId, userName, pass);
                }
            }
            return result;
        }
    }
}

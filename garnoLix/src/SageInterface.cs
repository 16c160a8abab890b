/*
 * Serves an HTTP JSON API over Sage 50. ProcessAPI takes one HttpListener request, loads
 * credentials from headers, reads the whole body and picks an operation from the URL. It then
 * hands the deserialized body and the credentials to one of the injected business objects and
 * writes the result as JSON, or as plain text for login. _userName and _pass are set by
 * _getCredentials at the start of each request and read by every branch afterwards. Every reply
 * closes the output stream, and any exception becomes a 500 JSON error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using Sage50.Core.Objects;
using Sage50.Entities;
using Sage50.Business.Interface;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using Sage50.Business.Implementation;
using Newtonsoft.Json;

namespace garnoLix
{
    public class SageInterface
    {
        private readonly IInvoiceBusiness _invoiceBusiness;
        private readonly ILoginBusiness _loginBusiness;
        private readonly ICustomerBusiness _customerBusiness;
        private readonly INominalCodeBusiness _nominalCodeBusiness;
        private readonly ITaxCodeBusiness _taxCodeBusiness;
        private readonly IReceiptBusiness _receiptBusiness;
        private readonly IPaymentBusiness _paymentBusiness;
        private readonly ISalesCreditBusiness _salesCreditBusiness;
        /// <summary>
        /// Credentials of the request being handled, overwritten by each _getCredentials call and
        /// shared by all requests served by one instance.
        /// </summary>
        string _userName = string.Empty;
        string _pass = string.Empty;

        /// <summary>
        /// Stores the services without null checks; a null one only fails, as a 500, when its route
        /// is hit.
        /// </summary>
        public SageInterface(IInvoiceBusiness invoiceBusiness,
            ILoginBusiness loginBusiness,
            ICustomerBusiness customerBusiness,
            INominalCodeBusiness nominalCodeBusiness,
            ITaxCodeBusiness taxCodeBusiness,
            IReceiptBusiness receiptBusiness,
            IPaymentBusiness paymentBusiness,
            ISalesCreditBusiness salesCreditBusiness)
        {
            _loginBusiness = loginBusiness;
            _invoiceBusiness = invoiceBusiness;
            _customerBusiness = customerBusiness;
            _nominalCodeBusiness = nominalCodeBusiness;
            _taxCodeBusiness = taxCodeBusiness;
            _receiptBusiness = receiptBusiness;
            _paymentBusiness = paymentBusiness;
            _salesCreditBusiness = salesCreditBusiness;
        }

        /// <summary>
        /// Builds each concrete Sage50 business class with new, for callers that inject nothing.
        /// </summary>
        public SageInterface() : this(new InvoiceBusiness(), 
            new LoginBusiness(),
            new CustomerBusiness(),
            new NominalCodeBusiness(),
            new TaxCodeBusiness(),
            new ReceiptBusiness(),
            new PaymentBusiness(),
            new SalesCreditBusiness())
        { }
        public async Task ProcessAPI(HttpListenerRequest request, HttpListenerResponse response)
        {
            try
            {
                // url includes the query, so the EndsWith routes match only without one:
                // '/api/Invoice?x=1' falls through to the default OK reply, while Contains routes
                // still match.
                string queryString = request.Url.Query;
                string url = request.Url.ToString();
                // Must run before any branch, since every business call reads the fields it sets.
                _getCredentials(request);
                string requestBody;
                // Read request body
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    // Read once, up front, for all routes, including those that ignore it.
                    requestBody = await reader.ReadToEndAsync();
                }
                // '/api/AllocatedPayment' does not end with '/api/Payment', because the character
                // before 'Payment' is 'd', so those two branches cannot overlap.
                if (url.EndsWith("/api/Invoice", StringComparison.OrdinalIgnoreCase))
                {
                    Sage50APITransaction transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Sage50APITransaction>(requestBody);
                    IResult<string> invoiceResult = _invoiceBusiness.CreateInvoice(transaction, _userName, _pass);
                    ReturnJsonResponseFromObj(response, invoiceResult);
                    request.InputStream.Close();
                }
                else if (url.EndsWith("/api/SalesCredit", StringComparison.OrdinalIgnoreCase))
                {
                    Sage50APITransaction transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Sage50APITransaction>(requestBody);
                    IResult<string> creditResult = _salesCreditBusiness.CreateCreditNote(transaction, _userName, _pass);
                    ReturnJsonResponseFromObj(response, creditResult);
                    request.InputStream.Close();
                }
                else if (url.EndsWith("/api/AllocatedPayment", StringComparison.OrdinalIgnoreCase))
                {
                    Sage50APITransaction transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Sage50APITransaction>(requestBody);
                    IResult<string> payResult = _paymentBusiness.CreateAllocatedPayment(transaction, _userName, _pass);
                    ReturnJsonResponseFromObj(response, payResult);
                    request.InputStream.Close();
                }
                else if (url.EndsWith("/api/Payment", StringComparison.OrdinalIgnoreCase))
                {
                    Sage50APITransaction transaction = Newtonsoft.Json.JsonConvert.DeserializeObject<Sage50APITransaction>(requestBody);
                    IResult<string> payResult = _paymentBusiness.CreatePaymentOnAccount(transaction, _userName, _pass);
                    ReturnJsonResponseFromObj(response, payResult);
                    request.InputStream.Close();
                }
                else if (url.EndsWith("/api/Login", StringComparison.OrdinalIgnoreCase))
                {
                    // Login gets the header values as sent, because _getCredentials skips
                    // decryption for this URL.
                    var result = _loginBusiness.CheckLogin(_userName, _pass);
                    string loginResult = "";
                    // Only data equal to true counts as success; otherwise FailMessage goes back
                    // as plain text.
                    if (result.HasData && result.Data)
                    {
                        loginResult = "Login Success";
                    }
                    else
                    {
                        loginResult = result.FailMessage;
                    }
                    ReturnTextResponse(response, loginResult);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/Customer", StringComparison.OrdinalIgnoreCase))
                {
                    SageCustomer customer = Newtonsoft.Json.JsonConvert.DeserializeObject<SageCustomer>(requestBody);
                    IResult<string> customerResult = new Result<string>();
                    // A CustomerRef that already exists returns 'Customer already exists' with
                    // HasData false, and CreateCustomer is not called.
                    var getCustRslt = _customerBusiness.GetCustomer(customer.CustomerRef, _userName, _pass);
                    if (getCustRslt.HasData && getCustRslt.Data != null)
                    {
                        customerResult.FailMessage = "Customer already exists";
                        customerResult.HasData = false;
                    }
                    else
                    {
                        customerResult = _customerBusiness.CreateCustomer(customer, _userName, _pass);
                    }

                    ReturnJsonResponseFromObj(response, customerResult);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/GetCustomers", StringComparison.OrdinalIgnoreCase))
                {
                    PagedResult<SageCustomer, int> final = new PagedResult<SageCustomer, int>();
                    var customers = _customerBusiness.GetActiveCustomers(_userName, _pass).PagedOutput.ToList();
                    // The body is read as 'filter=text'. Every 'filter=' is removed and the rest
                    // is lowercased, so 'filter=AB' keeps customers whose CustomerRef or FirstName
                    // contains 'ab' in any case. An empty body returns all active customers.
                    if(!string.IsNullOrEmpty(requestBody))
                    {
                        string filterval = requestBody.Replace("filter=", "").ToLower();
                        customers = customers.Where(x => x.CustomerRef.ToLower().Contains(filterval) || x.FirstName.ToLower().Contains(filterval)).ToList();
                    }
                    final.PagedOutput = customers;
                    // HasData is false when the filter leaves nothing, even though the lookup
                    // succeeded.
                    final.HasData = customers.Count > 0;
                    ReturnJsonResponseFromObj(response, final);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/NominalCode", StringComparison.OrdinalIgnoreCase))
                {
                    IPagedResult<NominalCode, int> nominalCodes = _nominalCodeBusiness.GetActiveNominalCodes(_userName, _pass);
                    ReturnJsonResponseFromObj(response, nominalCodes);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/TaxCode", StringComparison.OrdinalIgnoreCase))
                {
                    IPagedResult<Sage50TaxCode, int> taxCodes = _taxCodeBusiness.GetTaxCodes(_userName, _pass);
                    ReturnJsonResponseFromObj(response, taxCodes);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/ModifyCustomer", StringComparison.OrdinalIgnoreCase))
                {
                    // The body is a JSON array, so several customers are updated in one call.
                    var customers = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SageCustomer>>(requestBody);
                    var res = _customerBusiness.UpdateCustomers(customers, _userName, _pass);
                    ReturnJsonResponseFromObj(response, res);
                    request.InputStream.Close();
                }
                else if (url.Contains("/api/Receipt", StringComparison.OrdinalIgnoreCase))
                {
                    var queryParameters = HttpUtility.ParseQueryString(queryString);

                    // Dates come from the query string, while account references come from the
                    // body as a JSON string array.
                    string startDate = queryParameters["fromDate"];
                    string endDate = queryParameters["toDate"];

                    // A missing date becomes the current moment. A present one is parsed under the
                    // current culture, and an unparsable one throws into the 500 handler.
                    DateTime startDateDate = string.IsNullOrEmpty(startDate) ? DateTime.Now : Convert.ToDateTime(startDate);
                    DateTime endDateDate = string.IsNullOrEmpty(endDate) ? DateTime.Now : Convert.ToDateTime(endDate);
                    List<string> accountRefs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(requestBody);
                    IPagedResult<Sage50APIReceipt, int> receipts = _receiptBusiness.GetReceiptsFiltered(_userName, _pass, startDateDate, endDateDate, accountRefs);
                    ReturnJsonResponseFromObj(response, receipts);
                    request.InputStream.Close();
                }
                else
                {
                    // Reached by any unmatched URL; no operation runs.
                    response.StatusCode = 200;
                    string responseString = "{\"status\":\"OK\"}";
                    byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                    response.ContentType = "application/json";
                    response.ContentLength64 = buffer.Length;
                    response.OutputStream.Write(buffer, 0, buffer.Length);
                    response.OutputStream.Close();
                }

            }
            catch (Exception ex)
            {
                response.StatusCode = 500;
                // The message is serialized on its own so quotes stay escaped, e.g. bad "x" gives
                // {"error":"bad \"x\""}.
                string responseString = "{\"error\":" + JsonConvert.SerializeObject(ex.Message) + "}";
                byte[] buffer = Encoding.UTF8.GetBytes(responseString);
                response.ContentType = "application/json";
                response.ContentLength64 = buffer.Length;
                response.OutputStream.Write(buffer, 0, buffer.Length);
                response.OutputStream.Close();
            }
        }

        private void _getCredentials(HttpListenerRequest request)
        {
            bool gotCreds = false;
            // A request without the headers must not act with the previous caller's credentials.
            _userName = string.Empty;
            _pass = string.Empty;
            var headers = request.Headers;
            if (headers != null && headers.Count > 0)
            {
                // Keys are compared exactly: 'susr' fills _userName and 'scre' fills _pass, and
                // either header alone sets gotCreds.
                foreach (var key in headers)
                {
                    switch (key)
                    {
                        case "susr":
                            _userName = request.Headers[key.ToString()];
                            gotCreds = true;
                            break;
                        case "scre":
                            _pass = request.Headers[key.ToString()];
                            gotCreds = true;
                            break;
                    }
                }
            }
            //decrypt
            if (!gotCreds)
                return;

            // Other routes expect Encrypt output. A value that fails to decrypt comes back as sent
            // apart from spaces turned to '+', and a missing one stays empty, because Decrypt
            // returns empty input unchanged.
            if (!request.Url.ToString().EndsWith("/api/Login", StringComparison.OrdinalIgnoreCase))
            {
                EncryptDecrypt ed = new EncryptDecrypt();
                _userName = ed.Decrypt(_userName);
                _pass = ed.Decrypt(_pass);
            }
        }

        private void ReturnJsonResponseFromObj(HttpListenerResponse response, object obj)
        {
            // The status is left at its default 200, so business failures inside obj still go out
            // as HTTP 200 and callers must read HasData or FailMessage.
            string jsonResponse = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
            byte[] buffer = Encoding.UTF8.GetBytes(jsonResponse);
            response.ContentType = "application/json";
            // The length is set before writing, and closing the stream sends the reply, so nothing
            // may be written after it.
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
            response.OutputStream.Close();
        }
        /// <summary>
        /// Same steps with text/plain, used only by the Login route.
        /// </summary>
        private void ReturnTextResponse(HttpListenerResponse response, string text)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain";
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer, 0, buffer.Length);
            response.OutputStream.Close();
        }
    }
}

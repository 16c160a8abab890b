/*
 * Each test sends a request to the listener fixture's address through the inherited Post. It then
 * checks either the reply text or the company file read back from disk, which the workspace
 * rewrites in full on every save. The expected numbers assume the company as each test starts: one
 * invoice, two posted transactions (the second a receipt) and the accounts ABC001 and XYZ002.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sage50.Entities;
using Xunit;

namespace garnoLix.Tests
{
    /// <summary>
    /// The HTTP API's jobs, each a request to the program's own listener.
    /// </summary>
    public class ApiTests : Company, IClassFixture<Listener>
    {
        private readonly Listener listener;

        public ApiTests(Listener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// This blocks on Result and gives only the body text; user and password default to the
        /// base class's User and Pass.
        /// </summary>
        private string Send(string path, string body = "", string user = User, string pass = Pass)
        {
            return Post(listener.Address, path, body, user, pass).Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void OtherPathAnswersOk()
        {
            // An unknown path with an empty body still gets the OK status and the wildcard CORS
            // header set by the listener loop.
            var response = Post(listener.Address, "/");

            Assert.Equal("{\"status\":\"OK\"}", response.Content.ReadAsStringAsync().Result);
            Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        private JObject Json(string path, object body)
        {
            return JObject.Parse(Send(path, JsonConvert.SerializeObject(body)));
        }

        private static JObject Saved()
        {
            // The path is relative to the test's working directory and points at the data path the
            // listener was started on, so this reads what the last save wrote.
            return JObject.Parse(File.ReadAllText(Path.Combine("Company", "company.json")));
        }

        [Fact]
        public void LoginAcceptsTheCompanyUser()
        {
            Assert.Equal("Login Success", Send("/api/Login"));
        }

        [Fact]
        public void LoginRefusesAWrongPassword()
        {
            // A refused login is not an HTTP error: the status is still a success, and only the
            // body tells the outcome.
            var response = Post(listener.Address, "/api/Login", pass: "wrong");

            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal("Unable to connect to Sage", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void CustomerIsCreated()
        {
            var result = Json("/api/Customer", Customer("NEW001"));

            Assert.Equal("NEW001", (string)result["Data"]);
            var saved = Saved()["SalesRecord"].Single(c => (string)c["ACCOUNT_REF"] == "NEW001");
            Assert.Equal("Name of NEW001", (string)saved["NAME"]);
            // A new customer is expected to be saved with currency 1.
            Assert.Equal(1, (int)saved["CURRENCY"]);
        }

        [Fact]
        public void ExistingCustomerIsRefused()
        {
            var result = Json("/api/Customer", Customer("ABC001"));

            Assert.Equal("Customer already exists", (string)result["FailMessage"]);
            // The refused request must leave the stored name of the existing account unchanged.
            Assert.Equal("ABC Trading Ltd", (string)Saved()["SalesRecord"].Single(c => (string)c["ACCOUNT_REF"] == "ABC001")["NAME"]);
        }

        [Fact]
        public void GetCustomersFiltersByReferenceOrName()
        {
            var all = JObject.Parse(Send("/api/GetCustomers"))["PagedOutput"];
            // "services" must match XYZ002 through its name "XYZ Services", so the filter is
            // expected to be case-insensitive and to search names as well as references.
            var filtered = JObject.Parse(Send("/api/GetCustomers", "filter=services"))["PagedOutput"];

            Assert.Equal(new[] { "ABC001", "XYZ002" }, all.Select(c => (string)c["CustomerRef"]));
            Assert.Equal(new[] { "XYZ002" }, filtered.Select(c => (string)c["CustomerRef"]));
        }

        [Fact]
        public void ModifyCustomerUpdatesOrCreates()
        {
            var changed = Customer("ABC001");

            // ABC001 exists and is updated; NEW001 does not exist and is created. The count of 3
            // (two seed accounts plus NEW001) shows no second ABC001 row was added, and
            // ToDictionary would throw on a duplicate reference anyway.
            var result = Json("/api/ModifyCustomer", new List<SageCustomer> { changed, Customer("NEW001") });

            Assert.All(result["PagedOutput"], c => Assert.True((bool)c["Success"]));
            var names = Saved()["SalesRecord"].ToDictionary(c => (string)c["ACCOUNT_REF"], c => (string)c["NAME"]);
            Assert.Equal("Name of ABC001", names["ABC001"]);
            Assert.Equal("Name of NEW001", names["NEW001"]);
            Assert.Equal(3, names.Count);
        }

        [Fact]
        public void NominalCodesAreListed()
        {
            var codes = JObject.Parse(Send("/api/NominalCode"))["PagedOutput"];

            // The codes come back ordered by code, so index 1 is 1200.
            Assert.Equal(new[] { "1100", "1200", "2200", "4000", "4001" }, codes.Select(c => (string)c["SACODE"]));
            Assert.Equal("Bank Current Account", (string)codes[1]["SANAME"]);
            using (var client = new HttpClient())
            {
                // A request without credentials, after one with them, reads nothing.
                var anonymous = client.PostAsync(listener.Address + "/api/NominalCode", new StringContent("")).Result;
                // The credentials of the earlier request are not reused, so PagedOutput is null.
                Assert.Equal(JTokenType.Null, JObject.Parse(anonymous.Content.ReadAsStringAsync().Result)["PagedOutput"].Type);
            }
        }

        [Fact]
        public void TaxCodesAreListedWithRates()
        {
            var codes = JObject.Parse(Send("/api/TaxCode"))["PagedOutput"];

            Assert.Equal(20m, (decimal)codes.Single(c => (string)c["TaxGUID"] == "1")["Rate"]);
            // Distinct is needed because several codes may share a reference.
            Assert.Equal(new[] { "T0", "T1", "T2", "T5" }, codes.Select(c => (string)c["Reference"]).Distinct());
        }

        [Fact]
        public void PostedInvoiceIsSavedAndPosted()
        {
            var invoice = Transaction("XYZ002", DateTime.Today);
            invoice.PostInvoice = true;

            var result = Json("/api/Invoice", invoice);

            // The invoice number is one past the highest stored, so 2. Posting adds a transaction
            // of type 1 for the account, whose net and tax amounts are the totals of the lines.
            Assert.Equal("2", (string)result["Data"]);
            var posted = Saved()["HeaderData"].Single(h => (string)h["ACCOUNT_REF"] == "XYZ002");
            Assert.Equal(1, (int)posted["TYPE"]);
            Assert.Equal(60.0, (double)posted["NET_AMOUNT"] + (double)posted["TAX_AMOUNT"]);
        }

        [Fact]
        public void CreditNoteIsSaved()
        {
            var result = Json("/api/SalesCredit", Transaction("ABC001", DateTime.Today));

            Assert.Equal("2", (string)result["Data"]);
            // Credit notes are expected to be stored with invoice type code 4.
            Assert.Equal(4, (int)Saved()["InvoiceRecord"].Single(i => (int)i["INVOICE_NUMBER"] == 2)["INVOICE_TYPE_CODE"]);
        }

        [Fact]
        public void PaymentIsPostedOnAccount()
        {
            var result = Json("/api/Payment", Transaction("XYZ002", DateTime.Today));

            // The payment becomes transaction 3, after the two already posted, and is stored with
            // type 4.
            Assert.Equal("3", (string)result["Data"]);
            Assert.Equal(4, (int)Saved()["HeaderData"].Single(h => (int)h["UNIQUE_REF"] == 3)["TYPE"]);
        }

        [Fact]
        public void PaymentForAnUnknownCustomerIsRefused()
        {
            var result = Json("/api/Payment", Transaction("NONE99", DateTime.Today));

            Assert.Equal("Customer not available in Sage", (string)result["FailMessage"]);
            // A refused payment must post nothing, so the transaction count stays at 2.
            Assert.Equal(2, Saved()["HeaderData"].Count());
        }

        [Fact]
        public void AllocatedPaymentPaysTheInvoice()
        {
            var invoice = Transaction("XYZ002", DateTime.Today);
            invoice.PostInvoice = true;
            // The posted invoice becomes transaction 3, which the allocation below names by
            // RefGUID "3", and the payment becomes 4. Every split of transaction 3 must then be
            // fully paid.
            Json("/api/Invoice", invoice);
            var payment = Transaction("XYZ002", DateTime.Today);
            payment.PaymentAllocations.Add(new Sage50APIAllocations { RefGUID = "3" });

            var result = Json("/api/AllocatedPayment", payment);

            Assert.Equal("4", (string)result["Data"]);
            var splits = Saved()["SplitData"].Where(s => (int)s["HEADER_NUMBER"] == 3).ToList();
            Assert.NotEmpty(splits);
            Assert.All(splits, s => Assert.Equal((double)s["NET_AMOUNT"] + (double)s["TAX_AMOUNT"], (double)s["AMOUNT_PAID"]));

            // A receipt of 30 against a second invoice of 60 pays 30 of it.
            Json("/api/Invoice", invoice);
            payment.Lines[0].NetTotal = 25;
            payment.Lines[0].TaxAmount = 5;
            payment.PaymentAllocations[0].RefGUID = "5";
            // The second invoice is posted as transaction 5 and this payment as 6. The allocation
            // adds 30 to AMOUNT_PAID on the invoice split and on the receipt split, so the splits
            // of 5 and 6 each read 30.
            Assert.Equal("6", (string)Json("/api/AllocatedPayment", payment)["Data"]);
            Assert.Equal(new[] { 30.0, 30.0 }, Saved()["SplitData"].Where(s => (int)s["HEADER_NUMBER"] >= 5).Select(s => (double)s["AMOUNT_PAID"]));
        }

        [Fact]
        public void ReceiptsLeaveOutTheListed()
        {
            string posted = (string)Json("/api/Payment", Transaction("XYZ002", new DateTime(2026, 3, 1)))["Data"];

            // The body lists transaction 2, the receipt already in the company, so only the new
            // payment, dated inside the range, should be returned.
            var receipts = JObject.Parse(Send("/api/Receipt?fromDate=2026-01-01&toDate=2026-12-31", "[\"2\"]"))["PagedOutput"];

            Assert.Equal(new[] { posted }, receipts.Select(r => (string)r["UUID"]));
            Assert.Equal("XYZ Services", (string)receipts[0]["CustomerName"]);
        }
    }
}

/*
 * Test base class: each constructor overwrites one shared company file, so test parallelization is
 * turned off for the assembly. The Post helper sends requests with credential headers, and the
 * other helpers build a sample transaction and a sample customer for tests to send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Sage50.Entities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace garnoLix.Tests
{
    /// <summary>
    /// Lays a fresh copy of the sample company where the settings' data path points, before each test.
    /// </summary>
    public abstract class Company
    {
        protected const string User = "MANAGER";
        protected const string Pass = "sample";

        protected Company()
        {
            // Relative paths below resolve against the build output, so "SampleCompany" and
            // "Company" are found however the runner sets the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory("Company");
            // Overwriting with true resets any changes an earlier test saved, so each test starts
            // from identical data.
            File.Copy(Path.Combine("SampleCompany", "company.json"), Path.Combine("Company", "company.json"), true);
        }

        /// <summary>
        /// Sends a POST to the program with a user's credentials, as its web client does.
        /// </summary>
        protected static HttpResponseMessage Post(string address, string path, string body = "", string user = User, string pass = Pass)
        {
            var encrypt = new EncryptDecrypt();
            var request = new HttpRequestMessage(HttpMethod.Post, address + path) { Content = new StringContent(body) };
            // Only the login path gets the credentials as plain text; every other path gets them
            // through EncryptDecrypt.Encrypt.
            bool login = path == "/api/Login";
            request.Headers.Add("susr", login ? user : encrypt.Encrypt(user));
            request.Headers.Add("scre", login ? pass : encrypt.Encrypt(pass));
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                // Blocking on Result returns the response before the client is disposed; a request
                // slower than 30 seconds throws instead.
                return client.SendAsync(request).Result;
            }
        }

        /// <summary>
        /// A transaction of one line: 50 net and 10 tax on nominal code 4000.
        /// </summary>
        protected static Sage50APITransaction Transaction(string account, DateTime date)
        {
            return new Sage50APITransaction
            {
                CustomerGuid = account,
                TransactionDate = date,
                UseInterfaceInvoiceNumber = true,
                TransDesc = "Test",
                Lines = new List<Sage50APITransactionLine>
                {
                    new Sage50APITransactionLine { LineItemText = "Work", Quantity = 1, UnitPrice = 50, NetTotal = 50, TaxAmount = 10, TaxRate = 20, NominalCode = "4000", TaxCode = "1" }
                },
                PaymentAllocations = new List<Sage50APIAllocations>()
            };
        }

        protected static SageCustomer Customer(string reference)
        {
            return new SageCustomer { CustomerRef = reference, CustomerName = "Name of " + reference, CurrencyCode = "EUR", RegisteredAddress = new SageAddress { Address1 = "1 Road" } };
        }
    }
}

/*
 * Exercises the Business classes directly against a sample company whose User and Pass credentials
 * come from the Company base class. Each test drives one class (login, customers, invoices,
 * nominal codes, payments and receipts) through a create, list, read or delete. Most tests then
 * check the result by reading it back through a second call. Several also check that a wrong
 * password gives a result with no data rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage50.Business.Implementation;
using Sage50.Data;
using Sage50.Entities;
using Xunit;

namespace garnoLix.Tests
{
    /// <summary>
    /// The library's jobs that no endpoint reaches, through the Business classes as SageInterface builds them.
    /// </summary>
    public class LibraryTests : Company
    {
        [Fact]
        public void CheckConnectionUsesTheSettingsUser()
        {
            // CheckConnection takes no credentials, so it succeeds only if the user in the
            // settings can open the company.
            Assert.True(new LoginBusiness().CheckConnection().Data);
        }

        [Fact]
        public void CreateCustomersReportsEachRecord()
        {
            // broken is built without the Customer helper and has no address. The test expects
            // CreateCustomers to mark the failure on that object rather than throw, while still
            // creating NEW001 in the same call.
            var broken = new SageCustomer { CustomerRef = "BAD001", CustomerName = "No address" };
            var customer = Customer("NEW001");
            customer.RegisteredAddress.TownCity = "Leeds";
            customer.RegisteredAddress.Country = "United Kingdom";
            var result = new CustomerBusiness().CreateCustomers(new List<SageCustomer> { customer, broken }, User, Pass);

            // The first output item is the created customer, but the failure is read off the
            // passed-in broken object, so the outcome is expected to be written back onto each
            // input record.
            var created = result.PagedOutput.First();
            Assert.True(created.Success);
            Assert.Null(created.SageFailMessage);
            Assert.False(broken.Success);
            Assert.NotNull(broken.SageFailMessage);
            var listed = new CustomerBusiness().GetActiveCustomers(User, Pass);
            Assert.True(listed.HasData);
            Assert.Contains(listed.PagedOutput, c => c.CustomerRef == "NEW001");
            // A wrong password must give an empty result, not an exception.
            Assert.False(new CustomerBusiness().GetActiveCustomers(User, "wrong").HasData);
            var read = new CustomerBusiness().GetCustomer("NEW001", User, Pass).Data.RegisteredAddress;
            Assert.Equal(("Leeds", "United Kingdom"), (read.TownCity, read.Country));
        }

        [Fact]
        public void PostedInvoiceShowsInTheBalance()
        {
            // The first invoice leaves PostInvoice unset. The 60 expected for XYZ002 below matches
            // one Transaction's total (see the receipt test), so this draft is expected not to add
            // to the balance.
            Assert.True(new InvoiceBusiness().CreateInvoice(Transaction("XYZ002", DateTime.Today.AddDays(-1)), User, Pass).HasData);
            var invoice = Transaction("XYZ002", DateTime.Today.AddDays(-1));
            invoice.PostInvoice = true;
            new InvoiceBusiness().CreateInvoice(invoice, User, Pass);

            var listed = new CustomerBusiness().GetActiveCustomersWithBalance(User, Pass);
            var balances = listed.PagedOutput.ToDictionary(c => c.CustomerRef, c => c.CurrentBalance);

            Assert.Equal(60m, balances["XYZ002"]);
            // ABC001 is given no invoice here, so its balance is expected to be zero.
            Assert.Equal(0m, balances["ABC001"]);
            Assert.True(listed.HasData);
            Assert.False(new CustomerBusiness().GetActiveCustomersWithBalance(User, "wrong").HasData);
        }

        [Fact]
        public void DeleteCustomerKeepsOneWithTransactions()
        {
            var business = new CustomerBusiness();

            var deleted = business.DeleteCustomer("XYZ002", User, Pass);
            Assert.True(deleted.HasData && deleted.Data);
            // ABC001 is expected to be refused, and the listing after both calls must hold ABC001
            // alone, so XYZ002 really went and nothing else did.
            Assert.False(business.DeleteCustomer("ABC001", User, Pass).Data);

            Assert.Equal(new[] { "ABC001" }, business.GetActiveCustomers(User, Pass).PagedOutput.Select(c => c.CustomerRef));
        }

        [Fact]
        public void DeletedInvoiceIsGone()
        {
            var repository = new InvoiceRepository();
            var business = new InvoiceBusiness(repository);
            // CreateInvoice returns the new invoice number in Data, which DeleteInvoice needs as
            // an int.
            int number = Convert.ToInt32(business.CreateInvoice(Transaction("ABC001", DateTime.Today), User, Pass).Data);

            var deleted = business.DeleteInvoice(number, User, Pass);

            Assert.True(deleted.HasData && deleted.Data);
            // A second delete of the same number has nothing to remove, so it must report no data.
            Assert.False(business.DeleteInvoice(number, User, Pass).HasData);
            // The repository is handed in so the test can check that the connection is closed once
            // the business calls return.
            Assert.False(repository.isSageConnected);
        }

        [Fact]
        public void CreatedNominalCodeIsListedOnce()
        {
            var business = new NominalCodeBusiness();

            Assert.True(business.CreateNominalCode(new NominalCode { SACODE = "4100", SANAME = "Sales Type C" }, User, Pass).Data);
            // A second code with the same SACODE must be refused, and the listing below must still
            // show the first name exactly once.
            Assert.False(business.CreateNominalCode(new NominalCode { SACODE = "4100", SANAME = "Duplicate" }, User, Pass).Data);

            Assert.Equal("Sales Type C", Assert.Single(business.GetActiveNominalCodes(User, Pass).PagedOutput, n => n.SACODE == "4100").SANAME);
        }

        [Fact]
        public void GetReceiptsGivesThoseInTheRange()
        {
            string posted = new PaymentBusiness().CreatePaymentOnAccount(Transaction("XYZ002", new DateTime(2026, 3, 1)), User, Pass).Data;
            var business = new ReceiptBusiness();

            var year = business.GetReceipts(User, Pass, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31)).PagedOutput;
            var february = business.GetReceipts(User, Pass, new DateTime(2026, 2, 1), new DateTime(2026, 2, 28)).PagedOutput;

            // The year range is expected to yield exactly two receipts in this order: one with
            // UUID "2" and the payment just posted.
            Assert.Equal(new[] { "2", posted }, year.Select(r => r.UUID));
            // The posted receipt's gross plus tax across its lines is expected to equal 60.
            Assert.Equal(60m, year.Last().Lines.Sum(l => l.GrossValue + l.TaxValue));
            // No receipt falls in February 2026, so the range filter must return an empty list.
            Assert.Empty(february);
        }
    }
}

 /*
  * Plain data carriers for customers, receipts, sales and tax codes, payment allocations,
  * transactions and addresses, with no behavior beyond a few computed getters. Several classes
  * come in pairs: an API-prefixed shape and a plainer one with mostly matching members. Nested
  * collections and addresses link the types, as transactions hold lines and allocations and
  * customers and transactions hold a SageAddress. Sage50Receipt is the one type that changes
  * values on read, flipping stored signs, so what its setters store is not what its getters
  * return. Collection properties have no initializers and stay null until a caller assigns them.
  */
 using Sage50.Entities.Enums;

namespace Sage50.Entities
{
    #region Customer
    public class SageCustomer
    {
        public System.Guid UUID { get; set; } //will be used as a Guid
        public int CustID { get; set; }
        public string CustomerName { get; set; }

        public string CustomerRef { get; set; }
        public SageAddress RegisteredAddress { get; set; }
        public string Prefix { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Joins the three parts with single spaces and trims only the ends, so a null Prefix with
        /// "Ann" and "Lee" gives "Ann Lee", but a null FirstName between "Mr" and "Lee" leaves "Mr
        /// Lee" with a double space inside.
        /// </summary>
        public string FullName { get { return string.Format("{0} {1} {2}", Prefix, FirstName, LastName).Trim(); } }

        /// <summary>
        /// Currency set as a number 1 = Sterling, 2=Euro, 3=USA dollars ( Used when making payments ).
        /// Sage 50 for desktop uses two different settings for currency, one when you make a payment, which is this number and another value when
        /// you enter amounts in a transaction, that is this CurrencyCode (string) which can have values: GBP, EUR and USD.
        /// </summary>
        public byte Currency { get; set; }
        public string CurrencyCode { get; set; }

        public string SageFailMessage { get; set; }
        public bool Success { get; set; }
        // Withtout setting Currency and Customer ref ( and maybe some others too) Sage Transactions don't save or save with the default currency. Weird but true.

        public decimal CurrentBalance { get; set; }
    }
    #endregion

    #region Receipt

    public class Sage50Receipt
    {
        public System.Guid UUID { get; set; }
        public System.Guid CustomerUUID { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Holds the raw tax value for both TaxTotal and GrossTotal, which read it negated.
        /// </summary>
        private decimal _taxTotal { get; set; }


        /// <summary>
        /// Reads back the negation of what was set, so setting 12.50 reads -12.50.
        /// </summary>
        public decimal TaxTotal { get => _taxTotal * decimal.MinusOne; set => _taxTotal = value; }

        private decimal _grossTotal;


        /// <summary>
        /// Reads the negated gross minus the negated tax rather than the stored gross. With gross
        /// 120 and tax 20 stored, this returns -120 - (-20) = -100, the negated net amount, so
        /// setting and then getting does not round-trip.
        /// </summary>
        public decimal GrossTotal { get => (_grossTotal * decimal.MinusOne) -  (_taxTotal * decimal.MinusOne); set => _grossTotal = value; }

        public string CustomerName { get; set; }

        public string CustomerRef { get; set; }

        public System.DateTime TransactionDate { get; set; }
    }

    public class Sage50SalesCode
    {
        public System.String SANAME { get; set; }

        public System.String SACODE { get; set; }
        public bool IsExist { get; set; }
        public string RefGUID { get; set; }
    }

    /// <summary>
    /// Carries the same members as Sage50APIAllocations. TotalAmount is stored on its own and is
    /// not derived from Net_Amount plus VAT_Amount.
    /// </summary>
    public class Sage50Allocations
    {
        public System.String RefGUID { get; set; }
        public int TransID { get; set; }
        public int PAY { get; set; }
        public bool Allocated { get; set; }
        public int INV { get; set; }
        public decimal Net_Amount { get; set; }
        public decimal VAT_Amount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    public class Sage50TaxCode
    {
        public string Reference { get; set; }
        public string AppliesTo { get; set; }
        /// <summary>
        /// Nullable, so a missing rate stays distinct from a zero rate.
        /// </summary>
        public decimal? Rate { get; set; }
        public string TaxGUID { get; set; }
    }

    /// <summary>
    /// Unlike Sage50Receipt, the values are stored as given with no sign flip. NetTotal is a
    /// separate property and is not computed from GrossTotal and TaxTotal.
    /// </summary>
    public class Sage50APIReceipt
    {
        public string UUID { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal GrossTotal { get; set; }

        public decimal NetTotal { get; set; }

        public string CustomerName { get; set; }

        public string CustomerRef { get; set; }

        public System.DateTime TransactionDate { get; set; }

        public System.Collections.Generic.IList<Sage50APIReceiptLine> Lines { get; set; }
    }

    public class Sage50APIReceiptLine
    {
        public string Description { get; set; }

        public decimal TaxValue { get; set; }

        public decimal GrossValue { get; set; }

        public string NominalCode { get; set; }

        public string TaxCode { get; set; }
    }
    #endregion
    #region Accounts

    /// <summary>
    /// Lines and PaymentAllocations start null, so readers must check them before iterating. The
    /// two flags default to false when unset.
    /// </summary>
    public class Sage50APITransaction
    {
        public System.DateTime TransactionDate { get; set; }

        public string TransType { get; set; }

        public int? TransactionId { get; set; }

        public string ReferenceId { get; set; }

        public string OrganizationName { get; set; }

        public decimal NetSub { get; set; }

        public string TransDesc { get; set; }

        public decimal VatSub { get; set; }

        public string CustomerGuid { get; set; }

        public System.Collections.Generic.IList<Sage50APITransactionLine> Lines { get; set; }

        public System.Collections.Generic.IList<Sage50APIAllocations> PaymentAllocations { get; set; }
        public string OurRef { get; set; }
        public string YourRef { get; set; }
        public bool PostInvoice { get; set; }
        public bool UseInterfaceInvoiceNumber { get; set; }
        public SageAddress DeliveryAddress { get; set; }
    }

    public class Sage50APIAllocations
    {
        public string RefGUID { get; set; }
        public int TransID { get; set; }
        public int PAY { get; set; }
        public bool Allocated { get; set; }
        public int INV { get; set; }
        public decimal Net_Amount { get; set; }
        public decimal VAT_Amount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// A narrower shape of Sage50APITransaction with no allocations, posting flags or delivery
    /// address. Its lines also lack tax rate, tax amount and extras.
    /// </summary>
    public class Sage50Transaction
    {
        public System.DateTime TransactionDate { get; set; }

        public string TransType { get; set; }

        public int? TransactionId { get; set; }


        public string ReferenceId { get; set; }

        public string OrganizationName { get; set; }

        public decimal NetSub { get; set; }

        public string TransDesc { get; set; }

        public decimal VatSub { get; set; }

        public string CustomerGuid { get; set; }

        public System.Collections.Generic.IList<Sage50TransactionLine> Lines { get; set; }
        public string OurRef { get; set; }
        public string YourRef { get; set; }
    }

    public class Sage50APITransactionLine
    {
        /// <summary>
        /// Defaults to S1 (value 0) when never assigned, since an enum's default is its zero value.
        /// </summary>
        public SalesInvoiceTypeEnum LineItemType { get; set; }

        public int LineItemNumber { get; set; }

        public string LineItemReference { get; set; }

        public string LineItemText { get; set; }

        /// <summary>
        /// Quantity and TaxRate are doubles while the money amounts are decimals, so mixing them in
        /// arithmetic needs an explicit conversion.
        /// </summary>
        public double? Quantity { get; set; }

        public decimal? NetTotal { get; set; }

        public decimal? UnitPrice { get; set; }

        public string NominalCode { get; set; }

        public string TaxCode { get; set; }

        public double? TaxRate { get; set; }

        public string LineItemExtras { get; set; }

        public decimal? TaxAmount { get; set; }
    }

    public class Sage50TransactionLine
    {
        public SalesInvoiceTypeEnum LineItemType { get; set; }

        public int LineItemNumber { get; set; }

        public string LineItemReference { get; set; }

        public string LineItemText { get; set; }

        public double? Quantity { get; set; }

        public decimal? NetTotal { get; set; }

        public decimal? UnitPrice { get; set; }

        public string NominalCode { get; set; }

        public string TaxCode { get; set; }

    }

    /// <summary>
    /// Used both as a customer's registered address and as a transaction's delivery address. Every
    /// field is an optional string with no defaults.
    /// </summary>
    public class SageAddress
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string TownCity { get; set; }
        public string County { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string WorkPhone { get; set; }
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    #endregion
}

namespace Sage50.Entities.Enums
{
    /// <summary>
    /// The Description attributes hold display text that can be read through reflection on
    /// DescriptionAttribute. The enum member names themselves are not that text.
    /// </summary>
    public enum SalesInvoiceTypeEnum
    {
        [System.ComponentModel.Description("Free Text")]
        S1 = 0,
        [System.ComponentModel.Description("Commentary")]
        MessageLine = 1
    }

}

// Stand-in for the accounting package's data-object COM engine: the objects that save invoices and
// post transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SageDataObject320
{
    /// <summary>
    /// The lines of a posting object; Add gives a new, empty line.
    /// </summary>
    public class Items<T> : List<T>
    {
        private readonly Func<T> create;

        internal Items(Func<T> create)
        {
            this.create = create;
        }

        public T Add()
        {
            T item = create();
            Add(item);
            return item;
        }
    }

    public class InvoiceItem
    {
        public Fields Fields { get; } = new Fields();

        public string Text
        {
            get => Fields["TEXT"].Value;
            set => Fields["TEXT"].Value = value;
        }
    }

    public class InvoicePost
    {
        private readonly WorkSpace workSpace;

        internal InvoicePost(WorkSpace workSpace)
        {
            this.workSpace = workSpace;
            Header = new InvoiceRecord(workSpace);
        }

        public InvoiceType Type { get; set; }

        public InvoiceRecord Header { get; }

        public Items<InvoiceItem> Items { get; } = new Items<InvoiceItem>(() => new InvoiceItem());

        public int GetNextNumber()
        {
            return workSpace.NextNumber("InvoiceRecord", "INVOICE_NUMBER");
        }

        /// <summary>
        /// Saves the invoice under its number, or the next free one when it has none; a number in use
        /// is refused. A POSTED_CODE invoice is also posted to its account.
        /// </summary>
        public bool Update()
        {
            int number = Header.Fields["INVOICE_NUMBER"].Value;
            if (number == 0)
            {
                number = GetNextNumber();
            }
            else if (workSpace.Find("InvoiceRecord", "INVOICE_NUMBER", number) != null)
            {
                return false;
            }
            Header.Fields["INVOICE_NUMBER"].Value = number;
            workSpace.Table("InvoiceRecord").Add(new Row(Header.Fields.Values));
            foreach (var item in Items)
            {
                item.Fields["INVOICE_NUMBER"].Value = number;
                workSpace.Table("InvoiceItem").Add(new Row(item.Fields.Values));
            }
            if (Header.Fields["POSTED_CODE"].Value)
            {
                var header = new Fields();
                header["ACCOUNT_REF"].Value = Header.Fields["ACCOUNT_REF"].Value;
                header["TYPE"].Value = Type == InvoiceType.sopCreditNote ? 2 : 1;
                header["DATE"].Value = Header.Fields["INVOICE_DATE"].Value;
                header["INV_REF"].Value = number;
                header["CURRENCY"].Value = Header.Fields["CURRENCY"].Value;
                workSpace.Post(header, Items.Select(item => Split(item, header)).ToList());
            }
            workSpace.Save();
            return true;
        }

        private static Fields Split(InvoiceItem item, Fields header)
        {
            var split = new Fields();
            split["TYPE"].Value = header["TYPE"].Value;
            split["DATE"].Value = header["DATE"].Value;
            split["NOMINAL_CODE"].Value = item.Fields["NOMINAL_CODE"].Value;
            split["TAX_CODE"].Value = item.Fields["TAX_CODE"].Value;
            split["NET_AMOUNT"].Value = item.Fields["NET_AMOUNT"].Value;
            split["TAX_AMOUNT"].Value = item.Fields["TAX_AMOUNT"].Value;
            split["DETAILS"].Value = item.Fields["DESCRIPTION"].Value;
            return split;
        }
    }

    public class TransactionPost
    {
        private readonly WorkSpace workSpace;

        internal TransactionPost(WorkSpace workSpace)
        {
            this.workSpace = workSpace;
            Header = new HeaderData(workSpace);
            Items = new Items<SplitData>(() => new SplitData(workSpace));
        }

        public HeaderData Header { get; }

        public Items<SplitData> Items { get; }

        /// <summary>
        /// The number of the transaction that Update posted.
        /// </summary>
        public int PostingNumber { get; private set; }

        public bool Update()
        {
            PostingNumber = workSpace.Post(Header.Fields, Items.Select(split => split.Fields).ToList());
            workSpace.Save();
            return true;
        }

        /// <summary>
        /// Records the amount as paid on both splits; false when either is unknown.
        /// </summary>
        public bool AllocatePayment(int invoiceSplit, int receiptSplit, double amount, DateTime date)
        {
            Row invoice = Split(invoiceSplit);
            Row receipt = Split(receiptSplit);
            if (invoice == null || receipt == null)
            {
                return false;
            }
            invoice["AMOUNT_PAID"] = (double)Fields.Get(invoice, "AMOUNT_PAID") + amount;
            receipt["AMOUNT_PAID"] = (double)Fields.Get(receipt, "AMOUNT_PAID") + amount;
            workSpace.Save();
            return true;
        }

        private Row Split(int number)
        {
            return workSpace.Find("SplitData", "SPLIT_NUMBER", number);
        }
    }
}

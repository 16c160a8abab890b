// Stand-in for the accounting package's data-object COM engine: record cursors over the company's
// tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SageDataObject320
{
    /// <summary>
    /// A cursor over the rows of one table, or of those a link selects. Fields is a copy of the
    /// current row: writes to it are kept only by Update.
    /// </summary>
    public class Record
    {
        private readonly string table;
        private readonly string key;
        private readonly Func<Row, bool> selects;
        private Row current;
        private int position;

        internal Record(WorkSpace workSpace, string table, string key, Func<Row, bool> selects = null)
        {
            WorkSpace = workSpace;
            this.table = table;
            this.key = key;
            this.selects = selects ?? (r => true);
        }

        internal WorkSpace WorkSpace { get; }

        public Fields Fields { get; } = new Fields();

        private List<Row> Rows => WorkSpace.Table(table).Where(selects).ToList();

        public int Count => Rows.Count;

        public bool MoveFirst()
        {
            return MoveTo(0);
        }

        public bool MoveNext()
        {
            return MoveTo(position + 1);
        }

        private bool MoveTo(int index)
        {
            var rows = Rows;
            position = index;
            return index < rows.Count && Load(rows[index]);
        }

        protected bool Load(Row row)
        {
            current = row;
            Fields.Values = new Row(row);
            return true;
        }

        /// <summary>
        /// Moves to the first row whose field holds the value; stays where it is when none does.
        /// </summary>
        protected bool MoveTo(string field, object value)
        {
            object wanted = Fields.ConvertTo(field, value);
            int index = Rows.FindIndex(r => Equals(Fields.Get(r, field.ToUpperInvariant()), wanted));
            return index >= 0 && MoveTo(index);
        }

        /// <summary>
        /// Finds the row with the key written into the current record.
        /// </summary>
        public bool Find(bool partial)
        {
            return MoveTo(key, Fields[key].Value);
        }

        public bool AddNew()
        {
            current = null;
            Fields.Values = new Row();
            return true;
        }

        public bool Edit()
        {
            return current != null;
        }

        /// <summary>
        /// Saves the fields into the current row, or as a new row after AddNew; a new row whose key is
        /// in use is refused.
        /// </summary>
        public bool Update()
        {
            if (current == null)
            {
                if (WorkSpace.Find(table, key, Fields.Get(Fields.Values, key)) != null)
                {
                    return false;
                }
                current = new Row();
                WorkSpace.Table(table).Add(current);
            }
            foreach (var field in Fields.Values)
            {
                current[field.Key] = field.Value;
            }
            WorkSpace.Save();
            return true;
        }

        public virtual bool Remove()
        {
            bool removed = WorkSpace.Table(table).Remove(current);
            WorkSpace.Save();
            return removed;
        }
    }

    public class SalesRecord : Record
    {
        internal SalesRecord(WorkSpace workSpace) : base(workSpace, "SalesRecord", "ACCOUNT_REF")
        {
        }

        /// <summary>
        /// The transactions of the current account.
        /// </summary>
        public HeaderData Link
        {
            get
            {
                object account = Fields["ACCOUNT_REF"].Value;
                return new HeaderData(WorkSpace, r => Equals(Fields.Get(r, "ACCOUNT_REF"), account));
            }
        }

        public bool CanRemove()
        {
            return Link.Count == 0;
        }

        public AgedBalances GetAgedBalances()
        {
            return new AgedBalances(Link);
        }
    }

    /// <summary>
    /// What an account owes: its invoices up to the balance date, less its credits and payments up
    /// to the payment date.
    /// </summary>
    public class AgedBalances
    {
        private readonly HeaderData transactions;
        private DateTime balanceDate = DateTime.Now;
        private DateTime paymentDate = DateTime.Now;
        private double total;

        internal AgedBalances(HeaderData transactions)
        {
            this.transactions = transactions;
        }

        public void SetAgedBalanceDate(DateTime date)
        {
            balanceDate = date;
        }

        public void SetIncludePaymentDate(DateTime date)
        {
            paymentDate = date;
        }

        public void Calculate()
        {
            total = 0;
            for (bool more = transactions.MoveFirst(); more; more = transactions.MoveNext())
            {
                bool invoice = transactions.Fields["TYPE"].Value == 1;
                if (transactions.Fields["DATE"].Value <= (invoice ? balanceDate : paymentDate))
                {
                    total += (invoice ? 1 : -1) * (transactions.Fields["NET_AMOUNT"].Value + transactions.Fields["TAX_AMOUNT"].Value);
                }
            }
        }

        public double GetTotalBalance()
        {
            return total;
        }
    }

    public class NominalRecord : Record
    {
        internal NominalRecord(WorkSpace workSpace) : base(workSpace, "NominalRecord", "ACCOUNT_REF")
        {
        }
    }

    public class CurrencyData : Record
    {
        internal CurrencyData(WorkSpace workSpace) : base(workSpace, "CurrencyData", "CODE")
        {
        }

        public new int Count()
        {
            return base.Count;
        }

        public bool FindFirst(string field, object value)
        {
            return MoveTo(field, value);
        }
    }

    public class InvoiceRecord : Record
    {
        internal InvoiceRecord(WorkSpace workSpace) : base(workSpace, "InvoiceRecord", "INVOICE_NUMBER")
        {
        }

        /// <summary>
        /// Removes the invoice with its items.
        /// </summary>
        public override bool Remove()
        {
            object number = Fields["INVOICE_NUMBER"].Value;
            WorkSpace.Table("InvoiceItem").RemoveAll(r => Equals(Fields.Get(r, "INVOICE_NUMBER"), number));
            return base.Remove();
        }
    }

    public class HeaderData : Record
    {
        internal HeaderData(WorkSpace workSpace, Func<Row, bool> selects = null) : base(workSpace, "HeaderData", "UNIQUE_REF", selects)
        {
        }

        /// <summary>
        /// Reads the transaction with that number, wherever the cursor stands.
        /// </summary>
        public bool Read(int number)
        {
            Row row = WorkSpace.Find("HeaderData", "UNIQUE_REF", number);
            return row != null && Load(row);
        }

        /// <summary>
        /// The splits of the current transaction, positioned on the first.
        /// </summary>
        public SplitData Link
        {
            get
            {
                object number = Fields["UNIQUE_REF"].Value;
                var splits = new SplitData(WorkSpace, r => Equals(Fields.Get(r, "HEADER_NUMBER"), number));
                splits.MoveFirst();
                return splits;
            }
        }
    }

    public class SplitData : Record
    {
        internal SplitData(WorkSpace workSpace, Func<Row, bool> selects = null) : base(workSpace, "SplitData", "SPLIT_NUMBER", selects)
        {
        }

        public int RecordNumber => Fields["SPLIT_NUMBER"].Value;
    }

    public class TaxCode : Record
    {
        internal TaxCode(WorkSpace workSpace) : base(workSpace, "TaxCode", "TAX_CODE_ID")
        {
        }

        public string Name => Fields["NAME"].Value;

        public double Rate => Fields["RATE"].Value;

        public int TaxCodeID => Fields["TAX_CODE_ID"].Value;

        /// <summary>
        /// Loads the tax code with that ID; one the company does not hold leaves the object as it was.
        /// </summary>
        public void Load(ref object index)
        {
            MoveTo("TAX_CODE_ID", index);
        }
    }
}

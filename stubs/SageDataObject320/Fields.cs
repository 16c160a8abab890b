// Stand-in for the accounting package's data-object COM engine: the named, typed fields of a record.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SageDataObject320
{
    public class Fields
    {
        /// <summary>
        /// The type of each field that does not hold text; a name keeps its type in every record.
        /// </summary>
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
        {
            ["CURRENCY"] = typeof(byte), ["TYPE"] = typeof(byte), ["INVOICE_TYPE_CODE"] = typeof(byte),
            ["DEF_TAX_CODE"] = typeof(short), ["GLOBAL_TAX_CODE"] = typeof(short), ["TAX_CODE"] = typeof(short),
            ["INVOICE_NUMBER"] = typeof(int), ["UNIQUE_REF"] = typeof(int), ["FIRST_SPLIT"] = typeof(int), ["HEADER_NUMBER"] = typeof(int),
            ["SPLIT_NUMBER"] = typeof(int), ["TAX_CODE_ID"] = typeof(int), ["SERVICE_ITEM_LINES"] = typeof(int), ["TAX_FLAG"] = typeof(int),
            ["NET_AMOUNT"] = typeof(double), ["TAX_AMOUNT"] = typeof(double), ["AMOUNT_PAID"] = typeof(double), ["QTY_ORDER"] = typeof(double),
            ["UNIT_PRICE"] = typeof(double), ["FULL_NET_AMOUNT"] = typeof(double), ["TAX_RATE"] = typeof(double), ["RATE"] = typeof(double),
            ["DATE"] = typeof(DateTime), ["POSTED_DATE"] = typeof(DateTime), ["INVOICE_DATE"] = typeof(DateTime),
            ["POSTED_CODE"] = typeof(bool)
        };

        internal Row Values { get; set; } = new Row();

        public Field Item(object name)
        {
            return new Field(Values, name.ToString().ToUpperInvariant());
        }

        public Field Item(ref object name)
        {
            return Item(name);
        }

        [IndexerName("Field")]
        public Field this[string name] => Item(name);

        /// <summary>
        /// The value converted to the field's type; null gives the type's default.
        /// </summary>
        internal static object ConvertTo(string name, object value)
        {
            Type type = Types.TryGetValue(name.ToUpperInvariant(), out var t) ? t : typeof(string);
            if (value == null)
            {
                return type == typeof(string) ? "" : Activator.CreateInstance(type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A row's value of the field, or the type's default when the row has none.
        /// </summary>
        internal static object Get(Row row, string name)
        {
            return row.TryGetValue(name, out var value) ? value : ConvertTo(name, null);
        }
    }

    public class Field
    {
        private readonly Row values;
        private readonly string name;

        internal Field(Row values, string name)
        {
            this.values = values;
            this.name = name;
        }

        public dynamic Value
        {
            get => Fields.Get(values, name);
            set => values[name] = Fields.ConvertTo(name, (object)value);
        }
    }
}

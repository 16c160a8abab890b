// Stand-in for the accounting package's data-object COM engine, which can't be had here: the engine
// and its workspaces, working on a company kept as one JSON file in the data path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace SageDataObject320
{
    public class SDOEngine
    {
        public Workspaces Workspaces { get; } = new Workspaces();
    }

    public class Workspaces
    {
        public WorkSpace Add(string Name)
        {
            return new WorkSpace();
        }
    }

    public class WorkSpace : IWorkSpace
    {
        /// <summary>
        /// The file that holds the company inside the data path.
        /// </summary>
        public const string CompanyFile = "company.json";

        private string path;
        private Dictionary<string, List<Row>> tables;

        /// <summary>
        /// Opens the company in Path; false when it holds no such user and password.
        /// </summary>
        public bool Connect(string Path = "", string Usr = "", string Psw = "", string Unique = "")
        {
            string file = System.IO.Path.Combine(Path ?? "", CompanyFile);
            if (!File.Exists(file))
            {
                throw new DirectoryNotFoundException("No company data found in " + Path);
            }
            var read = JsonConvert.DeserializeObject<Dictionary<string, List<Row>>>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            // Every value is turned into its field's type once, so rows compare and read as typed values.
            var company = read.ToDictionary(t => t.Key, t => t.Value.Select(r => r.ToDictionary(f => f.Key.ToUpperInvariant(), f => Fields.ConvertTo(f.Key, f.Value))).ToList());
            bool known = company["Users"].Any(u => string.Equals((string)u["NAME"], Usr, StringComparison.OrdinalIgnoreCase) && (string)u["PASSWORD"] == Psw);
            if (known)
            {
                path = file;
                tables = company;
            }
            return known;
        }

        public void Disconnect()
        {
            tables = null;
        }

        /// <summary>
        /// Creates a record or posting object of this workspace by its type name.
        /// </summary>
        public dynamic CreateObject(string Name)
        {
            Type type = typeof(WorkSpace).Assembly.GetType(typeof(WorkSpace).Namespace + "." + Name, true);
            return Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { this }, null);
        }

        internal List<Row> Table(string name)
        {
            if (tables == null)
            {
                throw new InvalidOperationException("The workspace is not connected");
            }
            if (!tables.TryGetValue(name, out var rows))
            {
                tables[name] = rows = new List<Row>();
            }
            return rows;
        }

        /// <summary>
        /// The table's first row whose field holds the value, or null.
        /// </summary>
        internal Row Find(string table, string field, object value)
        {
            return Table(table).FirstOrDefault(r => Equals(Fields.Get(r, field), value));
        }

        /// <summary>
        /// One more than the highest number in the table's field, so 1 for an empty table.
        /// </summary>
        internal int NextNumber(string table, string field)
        {
            return Table(table).Select(r => (int)Fields.Get(r, field)).DefaultIfEmpty().Max() + 1;
        }

        /// <summary>
        /// Adds a transaction header and its splits, numbering them and totalling the splits into the
        /// header; gives the header's number.
        /// </summary>
        internal int Post(Fields header, IEnumerable<Fields> splits)
        {
            int number = NextNumber("HeaderData", "UNIQUE_REF");
            int splitNumber = NextNumber("SplitData", "SPLIT_NUMBER");
            header["UNIQUE_REF"].Value = number;
            header["FIRST_SPLIT"].Value = splitNumber;
            header["NET_AMOUNT"].Value = splits.Sum(s => (double)s["NET_AMOUNT"].Value);
            header["TAX_AMOUNT"].Value = splits.Sum(s => (double)s["TAX_AMOUNT"].Value);
            foreach (var split in splits)
            {
                split["HEADER_NUMBER"].Value = number;
                split["SPLIT_NUMBER"].Value = splitNumber++;
                Table("SplitData").Add(new Row(split.Values));
            }
            Table("HeaderData").Add(new Row(header.Values));
            return number;
        }

        internal void Save()
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(tables, Formatting.Indented));
        }
    }
}

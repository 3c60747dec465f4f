// Stand-in for SQL Server: one result set of a T-SQL batch, with the column types the schema declares.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Describe maps a declared type to a .NET type, precision and length; Convert coerces each
    /// SQLite value to that type; SettleTypes types the remaining columns after all rows are read.
    /// </summary>
    public class ResultColumn
    {
        public string Name;
        /// <summary>T-SQL type as declared in the schema (lower case, e.g. "nvarchar(50)"), or "" for an expression.</summary>
        public string DeclaredType = "";
        public Type DataType;
        /// <summary>Character length of (n)char/(n)varchar columns; -1 when unbounded or unknown.</summary>
        public int MaxLength = -1;
        public byte Precision;
        public byte Scale;

        internal static ResultColumn Describe(string name, string decl, IDictionary<string, string> identityTypes)
        {
            var c = new ResultColumn { Name = name, DeclaredType = (decl ?? "").Trim().ToLowerInvariant() };
            string d = c.DeclaredType;
            if (d == "integer")
            {
                string t;
                d = identityTypes.TryGetValue(name.ToLowerInvariant(), out t) ? t : "";
                c.DeclaredType = d;
            }
            var m = Regex.Match(d, @"^([a-z_][a-z_0-9 ]*?)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?$");
            string b = m.Success ? m.Groups[1].Value.Trim() : d;
            int n1 = m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1;
            int n2 = m.Success && m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
            switch (b)
            {
                case "int": case "int identity": c.DataType = typeof(int); c.Precision = 10; break;
                case "smallint": c.DataType = typeof(short); c.Precision = 5; break;
                case "tinyint": c.DataType = typeof(byte); c.Precision = 3; break;
                // Here timestamp and rowversion read as long, while SQL Server returns them as
                // 8-byte binary.
                case "bigint": case "timestamp": case "rowversion": c.DataType = typeof(long); c.Precision = 19; break;
                case "bit": case "boolean": c.DataType = typeof(bool); break;
                case "decimal": case "numeric": c.DataType = typeof(decimal); c.Precision = (byte)(n1 > 0 ? n1 : 18); c.Scale = (byte)n2; break;
                case "money": c.DataType = typeof(decimal); c.Precision = 19; c.Scale = 4; break;
                case "smallmoney": c.DataType = typeof(decimal); c.Precision = 10; c.Scale = 4; break;
                case "float": case "double": c.DataType = typeof(double); c.Precision = 15; break;
                case "real": c.DataType = typeof(float); c.Precision = 7; break;
                case "datetime": case "date": case "smalldatetime": case "datetime2": case "datetimeoffset":
                    c.DataType = typeof(DateTime); break;
                case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext": case "uniqueidentifier":
                case "xml": case "sysname": case "time":
                    c.DataType = typeof(string);
                    c.MaxLength = b == "uniqueidentifier" ? 36 : n1;
                    break;
                case "image": case "binary": case "varbinary": case "blob": c.DataType = typeof(byte[]); c.MaxLength = n1; break;
                default: c.DataType = null; break;
            }
            return c;
        }

        /// <summary>Converts a value read from SQLite to this column's declared type (or, without one, by the value).</summary>
        internal object Convert(object raw)
        {
            if (raw == null || raw is DBNull) return DBNull.Value;
            if (DataType == null) return ByValue(raw);
            if (raw.GetType() == DataType) return raw;
            try
            {
                if (DataType == typeof(string))
                    return raw is DateTime ? ((DateTime)raw).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                        : raw is byte[] ? System.Text.Encoding.UTF8.GetString((byte[])raw)
                        : System.Convert.ToString(raw, CultureInfo.InvariantCulture);
                if (DataType == typeof(bool))
                {
                    if (raw is string)
                    {
                        string s = ((string)raw).Trim();
                        double dv;
                        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dv)) return dv != 0;
                        return bool.Parse(s);
                    }
                    return System.Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0;
                }
                if (DataType == typeof(DateTime))
                {
                    if (raw is string)
                    {
                        DateTime dt;
                        if (DateTime.TryParse((string)raw, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) return dt;
                        if (DateTime.TryParse((string)raw, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt)) return dt;
                    }
                    return raw;
                }
                if (DataType == typeof(byte[]))
                    return raw is string ? System.Text.Encoding.UTF8.GetBytes((string)raw) : raw;
                if (raw is string && ((string)raw).Trim().Length == 0 && DataType != typeof(decimal))
                    return System.Convert.ChangeType(0, DataType, CultureInfo.InvariantCulture); // SQL Server reads '' as 0 for int and float
                if (raw is string)
                    raw = decimal.Parse(((string)raw).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(raw, DataType, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // A failed conversion returns the raw value unchanged, where SQL Server raises a
                // conversion error.
                return raw;
            }
        }

        internal static object ByValue(object raw)
        {
            if (raw is long)
            {
                long l = (long)raw;
                return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
            }
            return raw;
        }
    }

    public class ResultSet
    {
        public List<ResultColumn> Columns = new List<ResultColumn>();
        public List<object[]> Rows = new List<object[]>();

        /// <summary>Gives columns without a declared type one type for all their values.</summary>
        internal void SettleTypes()
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                var col = Columns[i];
                if (col.DataType != null) continue;
                var types = new HashSet<Type>();
                foreach (var row in Rows)
                    if (!(row[i] is DBNull)) types.Add(row[i].GetType());
                Type t;
                // Untyped columns get a type only from their values: no non-null value gives
                // string, int with long gives long, int with double gives double, and anything
                // else gives string; a settled decimal gets a fixed 28,6. SQL Server fixes an
                // expression's type before any row is read.
                if (types.Count == 0) t = typeof(string);
                else if (types.Count == 1) t = types.First();
                else if (types.IsSubsetOf(new[] { typeof(int), typeof(long) })) t = typeof(long);
                else if (types.IsSubsetOf(new[] { typeof(int), typeof(long), typeof(double), typeof(decimal) })) t = typeof(double);
                else t = typeof(string);
                col.DataType = t;
                foreach (var row in Rows)
                    row[i] = col.Convert(row[i]);
                if (t == typeof(string)) col.MaxLength = -1;
                if (t == typeof(decimal)) { col.Precision = 28; col.Scale = 6; }
            }
        }
    }
}

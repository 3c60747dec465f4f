// Stand-in for the ADODB COM interop: Recordset, Fields and Field over the stand-in's result sets, and Save as ADO's persisted XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using SqlServerStandIn;

namespace ADODB
{
    public class Field
    {
        private readonly Recordset owner;
        private readonly int index;
        internal readonly ResultColumn Column;

        internal Field(Recordset owner, int index, ResultColumn column)
        {
            this.owner = owner;
            this.index = index;
            Column = column;
        }

        public string Name { get { return Column.Name; } }
        public DataTypeEnum Type { get { return TypeOf(Column); } }
        public int DefinedSize { get { return Column.MaxLength > 0 ? Column.MaxLength : Column.DataType == typeof(string) ? 1073741823 : 8; } }
        public byte Precision { get { return Column.Precision; } }
        public byte NumericScale { get { return Column.Scale; } }
        public object Value { get { return owner.Current[index]; } }

        internal static DataTypeEnum TypeOf(ResultColumn c)
        {
            Type t = c.DataType;
            if (t == typeof(int)) return DataTypeEnum.adInteger;
            if (t == typeof(short)) return DataTypeEnum.adSmallInt;
            if (t == typeof(byte)) return DataTypeEnum.adUnsignedTinyInt;
            if (t == typeof(long)) return DataTypeEnum.adBigInt;
            if (t == typeof(bool)) return DataTypeEnum.adBoolean;
            if (t == typeof(decimal)) return c.DeclaredType.StartsWith("money") || c.DeclaredType.StartsWith("smallmoney") ? DataTypeEnum.adCurrency : DataTypeEnum.adNumeric;
            if (t == typeof(double)) return DataTypeEnum.adDouble;
            if (t == typeof(float)) return DataTypeEnum.adSingle;
            if (t == typeof(DateTime)) return DataTypeEnum.adDBTimeStamp;
            if (t == typeof(byte[])) return DataTypeEnum.adVarBinary;
            if (t == typeof(string)) return c.MaxLength > 0 ? DataTypeEnum.adVarWChar : DataTypeEnum.adLongVarWChar;
            return DataTypeEnum.adVariant;
        }
    }

    public class Fields : IEnumerable
    {
        private readonly List<Field> items;

        internal Fields(List<Field> items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public Field this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    var f = items.FirstOrDefault(x => string.Equals(x.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
                    if (f == null) throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                    return f;
                }
                return items[Convert.ToInt32(Index)];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Recordset
    {
        private readonly List<ResultSet> results;
        private readonly int which;
        private ResultSet data;
        private int position;

        public Recordset()
        {
        }

        /// <summary>The first row-returning result set at or after index start of results (closed when there is none).</summary>
        internal Recordset(List<ResultSet> results, int start)
        {
            this.results = results;
            which = start;
            data = start < results.Count ? results[start] : null;
            Fields = new Fields(data == null ? new List<Field>() : data.Columns.Select((c, i) => new Field(this, i, c)).ToList());
        }

        public Fields Fields { get; private set; } = new Fields(new List<Field>());
        public int State { get { return data == null ? (int)ObjectStateEnum.adStateClosed : (int)ObjectStateEnum.adStateOpen; } }
        public int RecordCount { get { return data == null ? -1 : data.Rows.Count; } }
        public bool EOF { get { return data == null || position >= data.Rows.Count; } }
        public bool BOF { get { return data == null || position < 0 || data.Rows.Count == 0; } }

        internal object[] Current
        {
            get
            {
                if (BOF || EOF) throw new Exception("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.");
                return data.Rows[position];
            }
        }

        public void MoveFirst() { position = 0; }
        public void MoveLast() { position = data == null ? 0 : data.Rows.Count - 1; }
        public void MoveNext() { if (!EOF) position++; }
        public void MovePrevious() { if (position >= 0) position--; }

        public void Close()
        {
            if (data == null) throw new Exception("Operation is not allowed when the object is closed.");
            data = null;
            Fields = new Fields(new List<Field>());
        }

        /// <summary>The next result set of the same command, or null when there is none.</summary>
        public Recordset NextRecordset(out object RecordsAffected)
        {
            RecordsAffected = -1;
            if (results == null || which + 1 >= results.Count) return null;
            return new Recordset(results, which + 1);
        }

        /// <summary>
        /// adPersistXML: writes ADO's persisted XML into Destination, a DOM object (its loadXML is called) or a file name.
        /// </summary>
        public void Save(object Destination, PersistFormatEnum PersistFormat = PersistFormatEnum.adPersistXML)
        {
            if (data == null) throw new Exception("Operation is not allowed when the object is closed.");
            if (PersistFormat != PersistFormatEnum.adPersistXML) throw new NotSupportedException("Only adPersistXML is supported.");
            string xml = ToXml();
            if (Destination is string)
            {
                File.WriteAllText((string)Destination, xml, Encoding.UTF8);
                return;
            }
            MethodInfo load = Destination.GetType().GetMethod("loadXML", new[] { typeof(string) })
                ?? Destination.GetType().GetInterfaces().Select(i => i.GetMethod("loadXML", new[] { typeof(string) })).FirstOrDefault(m => m != null);
            if (load == null) throw new ArgumentException("The destination of Recordset.Save has no loadXML(string).");
            load.Invoke(Destination, new object[] { xml });
        }

        private string ToXml()
        {
            var sb = new StringBuilder();
            sb.Append("<xml xmlns:s='uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882' xmlns:dt='uuid:C2F41010-65B3-11d1-A29F-00AA00C14882' xmlns:rs='urn:schemas-microsoft-com:rowset' xmlns:z='#RowsetSchema'>\n");
            sb.Append("<s:Schema id='RowsetSchema'>\n<s:ElementType name='row' content='eltOnly' rs:updatable='true'>\n");
            var names = new List<string>();
            for (int i = 0; i < data.Columns.Count; i++)
            {
                var c = data.Columns[i];
                string name = XmlConvert.EncodeLocalName(c.Name.Length == 0 ? "c" + i : c.Name);
                if (names.Contains(name, StringComparer.OrdinalIgnoreCase)) name = "c" + i;
                names.Add(name);
                sb.Append("<s:AttributeType name='").Append(Esc(name)).Append("'");
                if (name != c.Name) sb.Append(" rs:name='").Append(Esc(c.Name)).Append("'");
                sb.Append(" rs:number='").Append(i + 1).Append("' rs:nullable='true' rs:writeunknown='true'>\n");
                sb.Append("<s:datatype ").Append(DataTypeAttributes(c)).Append("/>\n</s:AttributeType>\n");
            }
            sb.Append("<s:extends type='rs:rowbase'/>\n</s:ElementType>\n</s:Schema>\n<rs:data>\n");
            foreach (var row in data.Rows)
            {
                sb.Append("<z:row");
                for (int i = 0; i < row.Length; i++)
                {
                    if (row[i] == null || row[i] is DBNull) continue;
                    sb.Append(' ').Append(names[i]).Append("='").Append(Esc(Text(row[i]))).Append("'");
                }
                sb.Append("/>\n");
            }
            sb.Append("</rs:data>\n</xml>");
            return sb.ToString();
        }

        private static string DataTypeAttributes(ResultColumn c)
        {
            Type t = c.DataType;
            if (t == typeof(int)) return "dt:type='int' dt:maxLength='4' rs:precision='10' rs:fixedlength='true'";
            if (t == typeof(short)) return "dt:type='i2' dt:maxLength='2' rs:precision='5' rs:fixedlength='true'";
            if (t == typeof(long)) return "dt:type='i8' dt:maxLength='8' rs:precision='19' rs:fixedlength='true'";
            if (t == typeof(byte)) return "dt:type='ui1' dt:maxLength='1' rs:precision='3' rs:fixedlength='true'";
            if (t == typeof(bool)) return "dt:type='boolean' dt:maxLength='2' rs:fixedlength='true'";
            if (t == typeof(decimal) && Field.TypeOf(c) == DataTypeEnum.adCurrency)
                return "dt:type='number' rs:dbtype='currency' dt:maxLength='8' rs:precision='19' rs:fixedlength='true'";
            if (t == typeof(decimal))
                return "dt:type='number' rs:dbtype='numeric' dt:maxLength='19' rs:scale='" + c.Scale + "' rs:precision='" + c.Precision + "' rs:fixedlength='true'";
            if (t == typeof(double)) return "dt:type='float' dt:maxLength='8' rs:precision='15' rs:fixedlength='true'";
            if (t == typeof(float)) return "dt:type='r4' dt:maxLength='4' rs:precision='7' rs:fixedlength='true'";
            if (t == typeof(DateTime)) return "dt:type='dateTime' rs:dbtype='timestamp' dt:maxLength='16' rs:scale='3' rs:precision='23' rs:fixedlength='true'";
            if (t == typeof(byte[])) return "dt:type='bin.hex' dt:maxLength='" + (c.MaxLength > 0 ? c.MaxLength : 2147483647) + "'";
            return c.MaxLength > 0 ? "dt:type='string' dt:maxLength='" + c.MaxLength + "'" : "dt:type='string' dt:maxLength='1073741823' rs:long='true'";
        }

        private static string Text(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "True" : "False";
            if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "").ToLowerInvariant();
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is float) return ((float)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        private static string Esc(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '\'': sb.Append("&apos;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\n': sb.Append("&#xA;"); break;
                    case '\r': sb.Append("&#xD;"); break;
                    case '\t': sb.Append("&#x9;"); break;
                    default:
                        if (ch >= ' ' || ch == '\t') sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }
    }

    public class RecordsetClass : Recordset
    {
    }
}

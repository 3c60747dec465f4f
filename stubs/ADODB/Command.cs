// Stand-in for the ADODB COM interop: Command, Parameter and Parameters, running SQL text ('?' bound in order) or stored procedures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ADODB
{
    public class Parameter
    {
        public string Name { get; set; } = "";
        public DataTypeEnum Type { get; set; } = DataTypeEnum.adEmpty;
        public ParameterDirectionEnum Direction { get; set; } = ParameterDirectionEnum.adParamInput;
        public int Size { get; set; }
        public object Value { get; set; }
        public byte Precision { get; set; }
        public byte NumericScale { get; set; }

        /// <summary>The value as the stand-in should bind it, converted by the parameter's ADO type.</summary>
        internal object BindValue()
        {
            object v = Value;
            if (v == null || v is DBNull || v == System.Reflection.Missing.Value) return null;
            string s = v as string;
            if (s == null) return v;
            try
            {
                switch (Type)
                {
                    case DataTypeEnum.adInteger: case DataTypeEnum.adSmallInt: case DataTypeEnum.adTinyInt:
                    case DataTypeEnum.adUnsignedTinyInt: case DataTypeEnum.adBigInt:
                        return s.Trim().Length == 0 ? null : (object)Convert.ToInt64(decimal.Parse(s, CultureInfo.InvariantCulture));
                    case DataTypeEnum.adDecimal: case DataTypeEnum.adNumeric: case DataTypeEnum.adCurrency:
                    case DataTypeEnum.adDouble: case DataTypeEnum.adSingle:
                        return s.Trim().Length == 0 ? null : (object)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case DataTypeEnum.adBoolean:
                        return s.Trim() == "1" || s.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
                    case DataTypeEnum.adDate: case DataTypeEnum.adDBDate: case DataTypeEnum.adDBTimeStamp:
                        return s.Trim().Length == 0 ? null : (object)DateTime.Parse(s, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException) { }
            // Text longer than the declared Size is cut to it, as a varchar(Size) parameter is.
            return Size > 0 && s.Length > Size ? s.Substring(0, Size) : v;
        }
    }

    public class ParameterClass : Parameter
    {
    }

    /// <summary>What Command.CreateParameter hands back.</summary>
    public class InternalParameter : ParameterClass
    {
    }

    public class Parameters : IEnumerable
    {
        private readonly List<Parameter> items = new List<Parameter>();

        public int Count { get { return items.Count; } }

        public Parameter this[object Index]
        {
            get
            {
                if (Index is string)
                {
                    var p = items.FirstOrDefault(x => string.Equals(x.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
                    if (p == null) throw new IndexOutOfRangeException("Item cannot be found in the collection corresponding to the requested name or ordinal.");
                    return p;
                }
                return items[Convert.ToInt32(Index)];
            }
        }

        public void Append(object Object)
        {
            var p = Object as Parameter;
            if (p == null) throw new ArgumentException("Append takes an ADODB.Parameter.");
            items.Add(p);
        }

        public void Delete(object Index)
        {
            items.Remove(this[Index]);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class Command
    {
        public Connection ActiveConnection { get; set; }
        public string CommandText { get; set; } = "";
        public CommandTypeEnum CommandType { get; set; } = CommandTypeEnum.adCmdText;
        public bool NamedParameters { get; set; }
        public int CommandTimeout { get; set; } = 30;
        public Parameters Parameters { get; } = new Parameters();

        public Parameter CreateParameter(string Name = "", DataTypeEnum Type = DataTypeEnum.adEmpty,
            ParameterDirectionEnum Direction = ParameterDirectionEnum.adParamInput, int Size = 0, object Value = null)
        {
            return new InternalParameter { Name = Name, Type = Type, Direction = Direction, Size = Size, Value = Value };
        }

        /// <summary>
        /// Runs CommandText on ActiveConnection (inside its transaction when one is open) and returns the first result set.
        /// Parameters (the argument) is not used: the values come from the Parameters collection.
        /// </summary>
        public Recordset Execute(out object RecordsAffected, object Parameters = null, int Options = -1)
        {
            // Options is never read in this stub, unlike ADO, where it sets how CommandText is
            // evaluated, for example adExecuteNoRecords.
            if (ActiveConnection == null)
                throw new Exception("The connection cannot be used to perform this operation. It is either closed or invalid in this context.");
            var con = ActiveConnection.Live();
            int affected;
            List<SqlServerStandIn.ResultSet> results;
            if (CommandType == CommandTypeEnum.adCmdStoredProc)
            {
                // Stored procedures are always bound by name in this stub, whatever
                // NamedParameters says, whereas ADO binds them by position unless NamedParameters
                // is true.
                var named = new Dictionary<string, object>();
                var list = this.Parameters.Cast<Parameter>().ToList();
                foreach (var p in list)
                    if (p.Direction != ParameterDirectionEnum.adParamReturnValue)
                        named[p.Name] = p.BindValue();
                results = con.ExecuteProcedure(CommandText, named, out affected);
                foreach (var p in list)
                {
                    // A return-value parameter always gets 0 in this stub, unlike ADO, which hands
                    // back the procedure's RETURN value.
                    if (p.Direction == ParameterDirectionEnum.adParamReturnValue)
                        p.Value = 0;
                    else if (p.Direction != ParameterDirectionEnum.adParamInput && named.ContainsKey(p.Name))
                        p.Value = named[p.Name];
                }
            }
            else
            {
                // Text commands bind every parameter by position and never read NamedParameters,
                // unlike ADO, which passes names to the provider when NamedParameters is true.
                var values = this.Parameters.Cast<Parameter>().Select(p => p.BindValue()).ToList();
                results = con.Execute(CommandText, values, null, out affected);
            }
            RecordsAffected = affected;
            return new Recordset(results, 0);
        }
    }

    public class CommandClass : Command
    {
    }
}

// Stand-in for the ERP's stock voucher component (ProgID USERPCO.VoucherCO), its save half: Insert writes a voucher's head and body rows into the account's catalog of the database stand-in; CheckBody recomputes one body row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ADODB;
using MSXML2;

namespace USERPCO
{
    public partial class VoucherCO
    {
        /// <summary>Voucher type -> head table, body table, code column of the head.</summary>
        static readonly Dictionary<string, string[]> SaveTables = new Dictionary<string, string[]>
        {
            { "01", new[] { "RdRecord01", "rdrecords01", "cCode" } },
            { "08", new[] { "RdRecord08", "rdrecords08", "cCode" } },
            { "09", new[] { "RdRecord09", "rdrecords09", "cCode" } },
            { "10", new[] { "RdRecord10", "rdrecords10", "cCode" } },
            { "11", new[] { "RdRecord11", "rdrecords11", "cCode" } },
            { "32", new[] { "RdRecord32", "rdrecords32", "cCode" } },
            { "12", new[] { "TransVouch", "TransVouchs", "cTVCode" } },
            { "15", new[] { "AssemVouch", "AssemVouchs", "cAVCode" } },
            { "19", new[] { "AdjustPVouch", "AdjustPVouchs", "cVouchCode" } },
        };

        /// <summary>
        /// Saves a voucher: the head z:row of DomHead into the type's head table and each z:row of domBody into its body table,
        /// in cnnFrom (inside its transaction) or, when that is not open, in the login's account catalog. Attributes that are no
        /// column of the table are left out. The ids are the highest + 1; a code that the head table holds already is refused.
        /// Returns the head id through VouchId; false with errMsg when a row can't be written.
        /// </summary>
        public bool Insert(string sVouchType, object DomHead, object domBody, object domPosition, ref string errMsg, ref object cnnFrom,
            ref string VouchId, ref object domMsg, ref bool bCheck, ref bool bBeforCheckStock, bool bIsRedVouch, string sAddedState, bool bReMote)
        {
            errMsg = "";
            string[] tables;
            if (sVouchType == null || !SaveTables.TryGetValue(sVouchType, out tables))
            {
                errMsg = "不支持的单据类型(unknown voucher type): " + sVouchType;
                return false;
            }
            List<XmlElement> heads = SaveRows(DomHead), bodies = SaveRows(domBody);
            if (heads.Count == 0)
            {
                errMsg = "单据表头数据为空(no head row)";
                return false;
            }
            if (bodies.Count == 0)
            {
                errMsg = "单据表体数据为空(no body rows)";
                return false;
            }

            Connection conn = cnnFrom as Connection;
            bool own = conn == null || conn.State != (int)ObjectStateEnum.adStateOpen;
            long id = 0;
            try
            {
                if (own)
                {
                    U8Login.clsLogin login = Login as U8Login.clsLogin;
                    if (login == null || login.LogState != 0)
                    {
                        errMsg = "登录对象无效(not logged in)";
                        return false;
                    }
                    conn = new Connection { ConnectionString = login.UfDbName, ConnectionTimeout = 30 };
                    conn.Open();
                    conn.BeginTrans();
                }
                try
                {
                    Dictionary<string, Field> headColumns = SaveColumns(conn, tables[0]);
                    Dictionary<string, Field> bodyColumns = SaveColumns(conn, tables[1]);
                    id = SaveNextId(conn, tables[0], "ID");
                    long autoId = SaveNextId(conn, tables[1], "AutoID");

                    var head = SaveValues(heads[0], headColumns, "ID");
                    head["ID"] = id.ToString(CultureInfo.InvariantCulture);
                    if (headColumns.ContainsKey("cVouchType") && !head.ContainsKey("cVouchType"))
                        head["cVouchType"] = sVouchType;
                    if (headColumns.ContainsKey("dnmaketime") && !head.ContainsKey("dnmaketime"))
                        head["dnmaketime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    U8Login.clsLogin user = Login as U8Login.clsLogin;
                    if (headColumns.ContainsKey("cMaker") && !head.ContainsKey("cMaker") && user != null)
                        head["cMaker"] = user.cUserName;
                    string code;
                    if (head.TryGetValue(tables[2], out code))
                        SaveCodeFree(conn, tables[0], tables[2], code);
                    SaveInsert(conn, tables[0], headColumns, head);

                    foreach (XmlElement row in bodies)
                    {
                        var body = SaveValues(row, bodyColumns, "AutoID", "ID");
                        body["AutoID"] = (autoId++).ToString(CultureInfo.InvariantCulture);
                        body["ID"] = id.ToString(CultureInfo.InvariantCulture);
                        if (code != null && bodyColumns.ContainsKey(tables[2]))
                            body[tables[2]] = code;
                        SaveInsert(conn, tables[1], bodyColumns, body);
                    }
                    if (own)
                        conn.CommitTrans();
                }
                catch (Exception)
                {
                    if (own)
                        conn.RollbackTrans();
                    else if (id > 0)
                    {
                        // The caller's transaction stays open: take back what was written.
                        SaveExecute(conn, "DELETE FROM " + tables[1] + " WHERE ID = ?", id);
                        SaveExecute(conn, "DELETE FROM " + tables[0] + " WHERE ID = ?", id);
                    }
                    throw;
                }
                finally
                {
                    if (own && conn.State == (int)ObjectStateEnum.adStateOpen)
                        conn.Close();
                }
            }
            catch (Exception ex)
            {
                errMsg = "单据保存失败(voucher not saved): " + ex.Message;
                return false;
            }
            VouchId = id.ToString(CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Recomputes row nRow (0-based) of domBody after its sKey changed (sState 2 = a row modified): iUnitCost or iQuantity give
        /// iPrice = iQuantity * iUnitCost; iPrice gives iUnitCost = iPrice / iQuantity. Other keys change nothing.
        /// </summary>
        public bool CheckBody(string sVouchType, int sState, ref int nRow, string sKey, ref object domBody, ref string errMsg, object DomHead)
        {
            errMsg = "";
            IXMLDOMNode doc = domBody as IXMLDOMNode;
            IXMLDOMElement row = doc == null ? null : doc.selectNodes("//rs:data/z:row").item(nRow) as IXMLDOMElement;
            if (row == null)
            {
                errMsg = "表体行不存在(no body row " + nRow + ")";
                return false;
            }
            string key = (sKey ?? "").ToLowerInvariant();
            if (key != "iunitcost" && key != "iquantity" && key != "iprice")
                return true;
            decimal quantity, cost, price;
            bool hasQuantity = SaveNumber(row.getAttribute("iQuantity"), out quantity);
            bool hasCost = SaveNumber(row.getAttribute("iUnitCost"), out cost);
            bool hasPrice = SaveNumber(row.getAttribute("iPrice"), out price);
            if (key == "iprice")
            {
                if (hasPrice && hasQuantity && quantity != 0)
                    row.setAttribute("iUnitCost", Math.Round(price / quantity, 6));
            }
            else if (hasCost && hasQuantity)
                row.setAttribute("iPrice", Math.Round(quantity * cost, 2));
            return true;
        }

        static bool SaveNumber(object text, out decimal value)
        {
            return decimal.TryParse(Convert.ToString(text, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>The z:row elements of an ADO persisted-XML document (any prefixes).</summary>
        static List<XmlElement> SaveRows(object dom)
        {
            var rows = new List<XmlElement>();
            IXMLDOMNode node = dom as IXMLDOMNode;
            if (node == null || string.IsNullOrEmpty(node.xml))
                return rows;
            var doc = new XmlDocument();
            doc.LoadXml(node.xml);
            foreach (XmlNode n in doc.SelectNodes("//*[local-name()='data']/*[local-name()='row']"))
                rows.Add((XmlElement)n);
            return rows;
        }

        /// <summary>The table's columns by name (any case), read from an empty select.</summary>
        static Dictionary<string, Field> SaveColumns(Connection conn, string table)
        {
            var columns = new Dictionary<string, Field>(StringComparer.OrdinalIgnoreCase);
            foreach (Field f in SaveExecute(conn, "SELECT * FROM " + table + " WHERE 1=2").Fields)
                columns[f.Name] = f;
            return columns;
        }

        /// <summary>
        /// The row's attributes that are columns of the table (key columns and rowversion left out), by column name; of two
        /// attributes naming one column in different case, the one spelt as the column wins.
        /// </summary>
        static Dictionary<string, string> SaveValues(XmlElement row, Dictionary<string, Field> columns, params string[] keys)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlAttribute a in row.Attributes)
            {
                Field f;
                if (a.Prefix == "xmlns" || a.Name == "xmlns" || !columns.TryGetValue(a.LocalName, out f) || f.Name.Equals("ufts", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (Array.Exists(keys, k => k.Equals(f.Name, StringComparison.OrdinalIgnoreCase)))
                    continue;
                if (values.ContainsKey(f.Name) && a.LocalName != f.Name)
                    continue;
                values[f.Name] = a.Value;
            }
            return values;
        }

        static long SaveNextId(Connection conn, string table, string key)
        {
            Recordset rs = SaveExecute(conn, "SELECT ISNULL(MAX(" + key + "),0) + 1 AS id FROM " + table);
            return Convert.ToInt64(rs.Fields["id"].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>Throws when the head table holds the code already: the component refuses a code that is taken.</summary>
        static void SaveCodeFree(Connection conn, string table, string column, string code)
        {
            string sql = "SELECT COUNT(*) AS n FROM " + table + " WHERE " + column + " = ?";
            if (Convert.ToInt64(SaveExecute(conn, sql, code).Fields["n"].Value) > 0)
                throw new Exception("单据号重复(code already used): " + code);
        }

        /// <summary>Inserts one row; each text is converted to its column's type first (a text that does not convert fails the row).</summary>
        static void SaveInsert(Connection conn, string table, Dictionary<string, Field> columns, Dictionary<string, string> values)
        {
            var names = new List<string>();
            var args = new List<object>();
            foreach (var kv in values)
            {
                names.Add(columns[kv.Key].Name);
                args.Add(SaveConvert(columns[kv.Key], kv.Value));
            }
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", names.ConvertAll(n => "?")) + ")";
            SaveExecute(conn, sql, args.ToArray());
        }

        static object SaveConvert(Field f, string text)
        {
            string s = (text ?? "").Trim();
            try
            {
                switch (f.Type)
                {
                    case DataTypeEnum.adInteger: case DataTypeEnum.adSmallInt: case DataTypeEnum.adTinyInt:
                    case DataTypeEnum.adUnsignedTinyInt: case DataTypeEnum.adBigInt:
                        return s.Length == 0 ? null : (object)Convert.ToInt64(decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
                    case DataTypeEnum.adDecimal: case DataTypeEnum.adNumeric: case DataTypeEnum.adCurrency:
                    case DataTypeEnum.adDouble: case DataTypeEnum.adSingle:
                        return s.Length == 0 ? null : (object)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case DataTypeEnum.adBoolean:
                        if (s.Length == 0) return null;
                        if (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                        if (s == "0" || s.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                        throw new FormatException();
                    case DataTypeEnum.adDate: case DataTypeEnum.adDBDate: case DataTypeEnum.adDBTimeStamp:
                        return s.Length == 0 ? null : (object)DateTime.Parse(s, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new Exception("列 " + f.Name + " 的值无效(value of column " + f.Name + " not valid): " + text);
            }
            return text;
        }

        /// <summary>Runs SQL text with '?' values in order on the connection (inside its transaction).</summary>
        static Recordset SaveExecute(Connection conn, string sql, params object[] values)
        {
            Command cmd = new CommandClass();
            cmd.ActiveConnection = conn;
            cmd.CommandType = CommandTypeEnum.adCmdText;
            cmd.CommandText = sql;
            foreach (object v in values)
                cmd.Parameters.Append(cmd.CreateParameter("p", DataTypeEnum.adVariant, ParameterDirectionEnum.adParamInput, 0, v));
            object affected;
            return cmd.Execute(out affected, System.Reflection.Missing.Value, -1);
        }
    }
}

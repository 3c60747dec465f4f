// Stand-in for SQL Server: a connection to one catalog (a SQLite file) that runs T-SQL batches, scripts and stored procedures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInConnection : IDisposable
    {
        internal const string SideTablesSql =
            "CREATE TABLE IF NOT EXISTS __identity(tbl TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, type TEXT);" +
            "CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT);";
        private const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private SqliteConnection con;
        private readonly HashSet<string> attached = new HashSet<string>();
        private readonly Dictionary<string, string> identityTypes = new Dictionary<string, string>();
        private bool scriptMode;

        private class Var
        {
            public string Type;
            public object Value;
        }

        static StandInConnection()
        {
            SqliteFunction.RegisterFunction(typeof(XmlNodes));
        }

        public StandInConnection(string connectionString)
        {
            ConnectionString = connectionString ?? "";
            var keys = ParseConnectionString(ConnectionString);
            string cat;
            // Only the catalog is read from the connection string; server, user and password are
            // ignored, so there is no login check as SQL Server makes.
            if (keys.TryGetValue("initial catalog", out cat) || keys.TryGetValue("database", out cat))
                Catalog = cat.Trim().Trim('[', ']');
        }

        public string ConnectionString { get; private set; }
        public string Catalog { get; private set; }
        public bool IsOpen { get { return con != null; } }
        public int TransactionLevel { get; private set; }

        /// <summary>OLE DB / SqlClient connection string: keys case-insensitive, spaces around '=' allowed.</summary>
        public static Dictionary<string, string> ParseConnectionString(string s)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Values are split on every ';', so a quoted value that contains ';' is cut, while
            // SqlClient and OLE DB accept such quoted values.
            foreach (string part in (s ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                string key = Regex.Replace(part.Substring(0, eq).Trim(), @"\s+", " ");
                d[key] = part.Substring(eq + 1).Trim();
            }
            return d;
        }

        public void Open()
        {
            // A second Open on an open connection returns quietly, where ADO and SqlConnection
            // raise an error.
            if (con != null) return;
            if (string.IsNullOrWhiteSpace(Catalog))
                throw new Exception("Cannot open database: the connection string names no initial catalog.");
            string path = StandIn.CatalogPath(Catalog);
            if (!File.Exists(path))
                throw new Exception("Cannot open database \"" + Catalog + "\" requested by the login. The login failed.");
            // Journal Mode: Mono.Data.Sqlite would otherwise switch the catalog back to DELETE on every open, and then a reader
            // holding a transaction (a DAL that read before calling a component on its own connection) blocks that writer.
            var c = new SqliteConnection("Data Source=" + path + ";Default Timeout=10;Journal Mode=WAL");
            c.Open();
            con = c;
            Raw("PRAGMA busy_timeout=10000");
            LoadIdentities("main");
        }

        public void Close()
        {
            if (con == null) return;
            try
            {
                if (TransactionLevel > 0) Raw("ROLLBACK");
            }
            catch (Exception) { }
            TransactionLevel = 0;
            con.Dispose();
            con = null;
            attached.Clear();
            columnTypes = null;
            identityTypes.Clear();
        }

        public void Dispose()
        {
            Close();
        }

        public int BeginTrans()
        {
            CheckOpen();
            if (TransactionLevel == 0) Raw("BEGIN");
            return ++TransactionLevel;
        }

        public void CommitTrans()
        {
            CheckOpen();
            if (TransactionLevel == 0) throw new Exception("The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TransactionLevel == 0) Raw("COMMIT");
        }

        public void RollbackTrans()
        {
            CheckOpen();
            if (TransactionLevel == 0) throw new Exception("The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TransactionLevel = 0;
            Raw("ROLLBACK");
        }

        /// <summary>
        /// Runs a T-SQL batch. '?' placeholders take the positional values in order; '@name' takes the named values.
        /// Returns the result sets of the statements that return rows, in order.
        /// </summary>
        public List<ResultSet> Execute(string tsql, IList<object> positional, IDictionary<string, object> named, out int recordsAffected)
        {
            CheckOpen();
            var vars = new Dictionary<string, Var>();
            if (named != null)
                foreach (var kv in named)
                    vars[Key(kv.Key)] = new Var { Value = kv.Value };
            var p = new Protected(tsql);
            int n = 0;
            string code = Regex.Replace(p.Code, @"\?", m => "@__p" + (n++));
            for (int i = 0; positional != null && i < positional.Count; i++)
                vars["__p" + i] = new Var { Value = positional[i] };
            var results = new List<ResultSet>();
            recordsAffected = RunBatch(p, code, vars, results);
            return results;
        }

        public List<ResultSet> Execute(string tsql, params object[] positional)
        {
            int affected;
            return Execute(tsql, positional, null, out affected);
        }

        /// <summary>
        /// Runs a stored procedure saved by a script. Parameters are matched by name (with or without '@');
        /// afterwards each given parameter holds the value its variable has at the end (so output parameters come back).
        /// </summary>
        public List<ResultSet> ExecuteProcedure(string name, IDictionary<string, object> parameters, out int recordsAffected)
        {
            CheckOpen();
            var results = new List<ResultSet>();
            recordsAffected = RunProcedure(name, parameters ?? new Dictionary<string, object>(), new List<object>(), results);
            return results;
        }

        /// <summary>Runs a script: batches split on GO; CREATE PROCEDURE batches are saved for later calls.</summary>
        public void ExecuteScript(string tsql)
        {
            CheckOpen();
            scriptMode = true;
            try
            {
                foreach (string batch in TSql.SplitBatches(tsql))
                {
                    var p = new Protected(batch);
                    string code = p.Code.Trim();
                    // The procedure is stored as text without its body being parsed, so syntax
                    // errors that SQL Server rejects at CREATE time only surface when the
                    // procedure runs.
                    if (Regex.IsMatch(code, @"^(CREATE|ALTER)\s+PROC(EDURE)?\b", I))
                        SaveProcedure(p, code);
                    else
                        RunBatch(p, code, new Dictionary<string, Var>(), new List<ResultSet>());
                }
            }
            finally
            {
                scriptMode = false;
            }
        }

        private static string Key(string name)
        {
            return name.Trim().TrimStart('@').ToLowerInvariant();
        }

        private void CheckOpen()
        {
            if (con == null) throw new Exception("Operation is not allowed when the object is closed.");
        }

        private void Raw(string sql)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        private void LoadIdentities(string schema)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "SELECT col, type FROM \"" + schema + "\".__identity";
                try
                {
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            string col = r.GetString(0).ToLowerInvariant(), type = r.GetString(1);
                            // Identity types are keyed by column name alone across all tables, and
                            // bigint wins: if one table's identity "Id" is int and another's is
                            // bigint, every integer "Id" reads as bigint, where SQL Server reports
                            // each table's own type.
                            if (!identityTypes.ContainsKey(col) || type == "bigint")
                                identityTypes[col] = type;
                        }
                }
                catch (SqliteException) { }
            }
        }

        private void Attach(IEnumerable<string> catalogs)
        {
            foreach (string cat in catalogs)
            {
                if (attached.Contains(cat)) continue;
                string path = StandIn.CatalogPath(cat);
                if (!File.Exists(path))
                    throw new Exception("Database '" + cat + "' does not exist. Make sure that the name is entered correctly.");
                Raw("ATTACH DATABASE '" + path.Replace("'", "''") + "' AS \"" + cat + "\"");
                attached.Add(cat);
                columnTypes = null;
                LoadIdentities(cat);
            }
        }

        private class ReturnSignal : Exception
        {
        }

        /// <summary>Runs the statements of a protected batch; returns the rows affected (-1 when no statement changed rows).</summary>
        private int RunBatch(Protected p, string code, Dictionary<string, Var> vars, List<ResultSet> results)
        {
            // NOLOCK hints are dropped, so such reads keep SQLite's isolation and never see
            // another connection's uncommitted rows, as SQL Server's NOLOCK can.
            code = Regex.Replace(code, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", I);
            var list = TSql.SplitBlocks(TSql.SplitStatements(code));
            int affected = -1, i = 0;
            try
            {
                while (i < list.Count)
                    RunOne(p, list, ref i, vars, results, ref affected, true);
            }
            catch (ReturnSignal) { }
            return affected;
        }

        /// <summary>Runs (or, when exec is false, steps over) the statement or BEGIN..END block at list[i], with IF/ELSE.</summary>
        private void RunOne(Protected p, List<string> list, ref int i, Dictionary<string, Var> vars, List<ResultSet> results, ref int affected, bool exec)
        {
            string s = list[i];
            if (s == "BEGIN")
            {
                i++;
                while (i < list.Count && list[i] != "END")
                    RunOne(p, list, ref i, vars, results, ref affected, exec);
                i++;
                return;
            }
            if (Regex.IsMatch(s, @"^IF\b", I))
            {
                bool c = exec && Condition(p, s.Substring(2), vars);
                i++;
                if (i < list.Count)
                    RunOne(p, list, ref i, vars, results, ref affected, exec && c);
                if (i < list.Count && list[i] == "ELSE")
                {
                    i++;
                    if (i < list.Count)
                        RunOne(p, list, ref i, vars, results, ref affected, exec && !c);
                }
                return;
            }
            i++;
            if (!exec || s == "ELSE" || s == "END")
                return;
            try
            {
                if (!RunStatement(p, s, vars, results, ref affected))
                    throw new ReturnSignal();
            }
            catch (Exception e) when (!(e is ReturnSignal))
            {
                // In script mode a failing ALTER TABLE, sp_ or sys. procedure call, GRANT, DENY or
                // DROP is only logged and skipped; SQL Server would report the error.
                if (scriptMode && Regex.IsMatch(s, @"^(ALTER\s+TABLE|EXEC(UTE)?\s+sp_|EXEC(UTE)?\s+sys\.|GRANT|DENY|DROP)\b", I))
                {
                    Console.Error.WriteLine("SqlServerStandIn: skipped statement: " + First(p.Restore(s)) + " (" + e.Message + ")");
                    return;
                }
                if (e is SqliteException)
                    throw new Exception(e.Message.Replace("\r", " ").Replace("\n", " ") + " [statement: " + First(p.Restore(s)) + "]", e);
                throw;
            }
        }

        private bool Condition(Protected p, string cond, Dictionary<string, Var> vars)
        {
            try
            {
                object v = Eval(p, "CASE WHEN " + cond + " THEN 1 ELSE 0 END", vars);
                return v != null && !(v is DBNull) && Convert.ToInt64(v) != 0;
            }
            catch (Exception e)
            {
                // In script mode a condition that fails to evaluate counts as false, where SQL
                // Server raises the error.
                if (!scriptMode) throw;
                Console.Error.WriteLine("SqlServerStandIn: IF condition taken as false: " + First(p.Restore(cond)) + " (" + e.Message + ")");
                return false;
            }
        }

        private static string First(string s)
        {
            s = Regex.Replace(s, @"\s+", " ").Trim();
            return s.Length > 300 ? s.Substring(0, 300) + "..." : s;
        }

        /// <summary>Runs one statement; false stops the batch (RETURN).</summary>
        private bool RunStatement(Protected p, string stmt, Dictionary<string, Var> vars, List<ResultSet> results, ref int affected)
        {
            Match m;
            // SET options, USE and PRINT do nothing here: the catalog does not change, no message
            // is sent, and row counts are still reported after SET NOCOUNT ON.
            if (Regex.IsMatch(stmt, @"^(SET\s+(?!@)|USE\b|PRINT\b|GO\b)", I))
                return true;
            if (Regex.IsMatch(stmt, @"^RETURN\b", I))
                return false;
            if (Regex.IsMatch(stmt, @"^BEGIN\s+TRAN(SACTION)?\b", I)) { BeginTrans(); return true; }
            // COMMIT or ROLLBACK with no open transaction is ignored, while SQL Server raises an
            // error.
            if (Regex.IsMatch(stmt, @"^COMMIT\b", I)) { if (TransactionLevel > 0) CommitTrans(); return true; }
            if (Regex.IsMatch(stmt, @"^ROLLBACK\b", I)) { if (TransactionLevel > 0) RollbackTrans(); return true; }
            m = Regex.Match(stmt, @"^RAISERROR\s*\((.*)\)(\s*WITH\s+\w+)?$", I);
            if (m.Success)
            {
                // severity 11 and above is an error that ends the batch; 10 and below only a message
                var args = TSql.SplitTopLevel(m.Groups[1].Value);
                // The message is not formatted with the substitution arguments, and state and WITH
                // options are ignored. Severity above 10 throws and ends the batch, whereas SQL
                // Server carries on with the next statement unless a TRY block catches it.
                if (args.Count < 2 || Convert.ToInt32(Eval(p, args[1], vars)) > 10)
                    throw new Exception(Convert.ToString(Eval(p, args[0], vars), CultureInfo.InvariantCulture));
                return true;
            }
            // SQL Server runs WHILE and GOTO; here they throw.
            if (Regex.IsMatch(stmt, @"^(WHILE|GOTO)\b", I))
                throw new NotSupportedException("The SQL Server stand-in does not run T-SQL control flow: " + First(p.Restore(stmt)));
            if (Regex.IsMatch(stmt, @"^DECLARE\b", I))
            {
                foreach (string decl in TSql.SplitTopLevel(stmt.Substring(7)))
                {
                    m = Regex.Match(decl.Trim(), @"^@(\w+)\s+(?:AS\s+)?(\w+(?:\s*\([^)]*\))?)\s*(?:=\s*(.+))?$", I);
                    if (!m.Success) throw new NotSupportedException("DECLARE not understood: " + First(p.Restore(decl)));
                    string type = m.Groups[2].Value.ToLowerInvariant();
                    if (type == "table") throw new NotSupportedException("Table variables are not supported by the SQL Server stand-in.");
                    object value = m.Groups[3].Success ? Eval(p, m.Groups[3].Value, vars) : null;
                    vars[Key(m.Groups[1].Value)] = new Var { Type = type, Value = CoerceVar(value, type) };
                }
                return true;
            }
            m = Regex.Match(stmt, @"^SET\s+@(\w+)\s*=\s*(.+)$", I);
            if (m.Success)
            {
                Assign(vars, m.Groups[1].Value, Eval(p, m.Groups[2].Value, vars));
                return true;
            }
            if (Regex.IsMatch(stmt, @"^SELECT\s+@\w+\s*=", I))
            {
                var from = Regex.Match(stmt, @"\bFROM\b", I);
                int cut = from.Success ? from.Index : stmt.Length;
                var names = new List<string>();
                string head = Regex.Replace(stmt.Substring(0, cut), @"@(\w+)\s*=(?!=)", x => { names.Add(x.Groups[1].Value); return ""; });
                var rs = Query(p, head + " " + stmt.Substring(cut), vars, ref affected);
                if (rs != null && rs.Rows.Count > 0)
                    for (int i = 0; i < names.Count && i < rs.Columns.Count; i++)
                        Assign(vars, names[i], rs.Rows[rs.Rows.Count - 1][i]);
                return true;
            }
            m = Regex.Match(stmt, @"^EXEC(?:UTE)?\s+(?:@(\w+)\s*=\s*)?([\w.\[\]""]+)\s*(.*)$", I);
            if (m.Success)
            {
                RunExec(p, m.Groups[2].Value, m.Groups[3].Value, m.Groups[1].Success ? m.Groups[1].Value : null, vars, results, ref affected);
                return true;
            }
            if (Regex.IsMatch(stmt, @"^(CREATE|ALTER)\s+PROC(EDURE)?\b", I))
            {
                SaveProcedure(p, stmt);
                return true;
            }
            m = Regex.Match(stmt, @"^SELECT\b(.*?)\bINTO\s+(#\w+)\s+(.*)$", I);
            if (m.Success)
            {
                SelectInto(p, "SELECT " + m.Groups[1].Value + " " + m.Groups[3].Value, m.Groups[2].Value, vars, ref affected);
                return true;
            }
            var rs2 = Query(p, stmt, vars, ref affected);
            if (rs2 != null) results.Add(rs2);
            return true;
        }

        /// <summary>SELECT ... INTO #T: a temp table with the query's column types, filled with its rows.</summary>
        private void SelectInto(Protected p, string select, string table, Dictionary<string, Var> vars, ref int affected)
        {
            int none = -1;
            var rs = Query(p, select, vars, ref none);
            string name = "\"" + table + "\"";
            var cols = rs.Columns.Select(c => "\"" + c.Name.Replace("\"", "") + "\" " + TypeName(c)).ToList();
            Raw("CREATE TEMP TABLE " + name + " (" + string.Join(", ", cols) + ")");
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "INSERT INTO " + name + " VALUES (" + string.Join(", ", rs.Columns.Select((c, k) => "@c" + k)) + ")";
                foreach (var row in rs.Rows)
                {
                    cmd.Parameters.Clear();
                    for (int k = 0; k < row.Length; k++)
                        cmd.Parameters.Add(new SqliteParameter("@c" + k, ToDb(row[k])));
                    cmd.ExecuteNonQuery();
                }
            }
            affected = Math.Max(affected, 0) + rs.Rows.Count;
        }

        private static string TypeName(ResultColumn c)
        {
            if (c.DeclaredType.Length > 0 && c.DeclaredType != "integer") return c.DeclaredType;
            Type t = c.DataType;
            return t == typeof(int) ? "int" : t == typeof(long) ? "bigint" : t == typeof(short) ? "smallint" : t == typeof(byte) ? "tinyint"
                : t == typeof(bool) ? "bit" : t == typeof(decimal) ? "decimal(" + c.Precision + "," + c.Scale + ")" : t == typeof(double) ? "float"
                : t == typeof(float) ? "real" : t == typeof(DateTime) ? "datetime" : t == typeof(byte[]) ? "varbinary" : "nvarchar";
        }

        private void Assign(Dictionary<string, Var> vars, string name, object value)
        {
            Var v;
            if (!vars.TryGetValue(Key(name), out v))
                throw new Exception("Must declare the scalar variable \"@" + name + "\".");
            v.Value = CoerceVar(value, v.Type);
        }

        /// <summary>
        /// Unlike SQL Server, decimal, numeric and money values become double and lose exactness,
        /// and all integer types including bit become long, rounded rather than truncated (12.7
        /// gives 13, where SQL Server stores 12). char(n) values are not cut to n, and a failed
        /// conversion keeps the value instead of raising an error.
        /// </summary>
        private static object CoerceVar(object value, string type)
        {
            if (value == null || value is DBNull || type == null) return value;
            try
            {
                string b = Regex.Match(type, @"^\w+").Value;
                if (Regex.IsMatch(b, "char|text|xml|sysname|uniqueidentifier"))
                    return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                        : Convert.ToString(value, CultureInfo.InvariantCulture);
                if (Regex.IsMatch(b, "^(int|bigint|smallint|tinyint|bit)$"))
                    return Convert.ToInt64(value is string ? decimal.Parse((string)value, CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture);
                if (Regex.IsMatch(b, "^(decimal|numeric|money|smallmoney|float|real)$"))
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return value;
        }

        private object Eval(Protected p, string expr, Dictionary<string, Var> vars)
        {
            int affected = -1;
            var rs = Query(p, "SELECT " + expr, vars, ref affected);
            return rs == null || rs.Rows.Count == 0 ? null : rs.Rows[0][0];
        }

        /// <summary>Rewrites and runs one statement; returns its result set (or null when it returns no rows).</summary>
        private ResultSet Query(Protected p, string stmt, Dictionary<string, Var> vars, ref int affected)
        {
            var catalogs = new HashSet<string>();
            string code;
            if (Regex.IsMatch(stmt, @"^CREATE\s+TABLE\b", I))
            {
                code = TSql.Rewrite(p, stmt, Catalog, catalogs, true);
                string table;
                var ids = new List<KeyValuePair<string, string>>();
                code = TSql.RewriteCreateTable(code, out table, ids);
                columnTypes = null;
                if (table.StartsWith("\"#"))
                {
                    code = "CREATE TEMP TABLE" + code.Substring("CREATE TABLE".Length);
                    ids.Clear();
                }
                Attach(catalogs);
                RunSql(p, code, vars, ref affected);
                foreach (var id in ids)
                {
                    string schema = Regex.Match(table, @"^""(\w+)""\.").Groups[1].Value;
                    string bare = Regex.Replace(table, @"^""\w+""\.", "").Trim('[', ']', '"');
                    RunSql(p, "INSERT INTO \"" + (schema == "" ? "main" : schema) + "\".__identity(tbl,col,type) VALUES('" + bare.Replace("'", "''")
                        + "','" + id.Key.Replace("'", "''") + "','" + id.Value + "')", vars, ref affected);
                    identityTypes[id.Key.ToLowerInvariant()] = id.Value;
                }
                return null;
            }
            bool ddl = Regex.IsMatch(stmt, @"^(CREATE|ALTER|DROP)\b", I);
            if (ddl) columnTypes = null;
            code = TSql.Rewrite(p, stmt, Catalog, catalogs, ddl);
            if (Regex.IsMatch(code, @"^CREATE\s+(UNIQUE\s+)?(NON)?(CLUSTERED\s+)?INDEX\b", I))
            {
                // CLUSTERED, INCLUDE columns, WITH options and ON PRIMARY are dropped. The table
                // name is prefixed because SQLite needs index names unique in the schema, while
                // SQL Server only needs them unique per table: CREATE INDEX IX_A ON Orders(Id)
                // becomes index "Orders_IX_A".
                code = Regex.Replace(code, @"\b(NON)?CLUSTERED\s+", "", I);
                code = Regex.Replace(code, @"\b(INCLUDE\s*\([^)]*\)|WITH\s*\((?:[^()]|\([^()]*\))*\)|ON\s+\[?PRIMARY\]?)", "", I);
                code = Regex.Replace(code, @"\bINDEX\s+(\S+)\s+ON\s+(\S+?)\s*\(", x => "INDEX \"" + (x.Groups[2].Value + "_" + x.Groups[1].Value).Replace("\"", "").Replace("[", "").Replace("]", "") + "\" ON " + x.Groups[2].Value + "(", I);
            }
            Attach(catalogs);
            return RunSql(p, code, vars, ref affected, TSql.ItemTypes(stmt));
        }

        private Dictionary<string, string> columnTypes;

        // Numeric types by SQL Server's precedence: an arithmetic result takes the highest of its columns'.
        private static readonly string[] Precedence = { "float", "real", "decimal", "numeric", "money", "smallmoney", "bigint", "int", "smallint", "tinyint", "bit" };

        /// <summary>Type of a select item that ItemTypes named: "=col" that column's, "~col,col.." the highest numeric of them.</summary>
        private string ItemType(string item)
        {
            if (item.StartsWith("="))
                return ColumnType(item.Substring(1));
            if (!item.StartsWith("~"))
                return item;
            var types = item.Substring(1).Split(',').Select(ColumnType).ToList();
            return Precedence.Select(n => types.FirstOrDefault(t => Regex.Match(t, @"^\w+").Value == n)).FirstOrDefault(t => t != null) ?? "";
        }

        /// <summary>
        /// Declared type of a column in the open catalogs: "table.col" that table's or view's, else (or for a bare name) the first
        /// table that has it.
        /// </summary>
        private string ColumnType(string column)
        {
            if (columnTypes == null)
            {
                columnTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string schema in new[] { "main" }.Concat(attached))
                {
                    var tables = new List<string>();
                    using (var cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "SELECT name, type FROM \"" + schema + "\".sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%'";
                        using (var r = cmd.ExecuteReader())
                            while (r.Read()) tables.Add((r.GetString(1) == "view" ? "." : "") + r.GetString(0));
                    }
                    foreach (string t in tables)
                        using (var cmd = con.CreateCommand())
                        {
                            cmd.CommandText = "PRAGMA \"" + schema + "\".table_info(\"" + t.TrimStart('.').Replace("\"", "\"\"") + "\")";
                            using (var r = cmd.ExecuteReader())
                                while (r.Read())
                                {
                                    string name = Convert.ToString(r["name"]), type = Convert.ToString(r["type"]).ToLowerInvariant();
                                    if (type == "integer") { string it; type = identityTypes.TryGetValue(name.ToLowerInvariant(), out it) ? it : ""; }
                                    // A bare name takes its type from the first table listed that
                                    // has the column, main catalog first, whatever tables the
                                    // query uses; SQL Server resolves it against the query's own
                                    // tables.
                                    if (!columnTypes.ContainsKey(name) && !t.StartsWith(".")) columnTypes[name] = type;
                                    if (!columnTypes.ContainsKey(t.TrimStart('.') + "." + name)) columnTypes[t.TrimStart('.') + "." + name] = type;
                                }
                        }
                }
            }
            string decl;
            if (columnTypes.TryGetValue(column, out decl) && decl != "")
                return decl;
            return columnTypes.TryGetValue(Regex.Replace(column, @"^.*\.", ""), out decl) ? decl : "";
        }

        private ResultSet RunSql(Protected p, string code, Dictionary<string, Var> vars, ref int affected, Dictionary<string, string> itemTypes = null)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = p.Restore(code);
                var bound = new HashSet<string>();
                foreach (Match m in Regex.Matches(code, @"@(\w+)"))
                {
                    string name = m.Groups[1].Value.ToLowerInvariant();
                    if (!bound.Add(name)) continue;
                    Var v;
                    if (!vars.TryGetValue(name, out v))
                        throw new Exception("Must declare the scalar variable \"@" + name + "\".");
                    cmd.Parameters.Add(new SqliteParameter("@" + name, ToDb(v.Value)));
                }
                using (var r = cmd.ExecuteReader())
                {
                    if (r.FieldCount == 0)
                    {
                        if (r.RecordsAffected >= 0 && Regex.IsMatch(code, @"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase))
                            affected = Math.Max(affected, 0) + r.RecordsAffected;
                        return null;
                    }
                    var rs = new ResultSet();
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        string name = r.GetName(i), decl = r.GetDataTypeName(i), item;
                        if (string.IsNullOrEmpty(decl) && itemTypes != null && itemTypes.TryGetValue(name, out item))
                            decl = ItemType(item);
                        rs.Columns.Add(ResultColumn.Describe(name, decl, identityTypes));
                    }
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                        {
                            object raw;
                            try { raw = r.GetValue(i); }
                            catch (Exception)
                            {
                                try { raw = r.GetString(i); }
                                catch (Exception) { raw = DBNull.Value; }
                            }
                            row[i] = rs.Columns[i].Convert(raw);
                        }
                        rs.Rows.Add(row);
                    }
                    rs.SettleTypes();
                    return rs;
                }
            }
        }

        /// <summary>.NET value -> value SQLite stores the way SQL Server would compare it.</summary>
        internal static object ToDb(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is DateTime)
            {
                var d = (DateTime)v;
                return d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            // Decimals are stored as double and lose digits beyond double precision, unlike SQL
            // Server's exact decimal.
            if (v is decimal) return (double)(decimal)v;
            if (v is float) return (double)(float)v;
            if (v is Guid || v is char) return v.ToString();
            if (v is Enum) return Convert.ToInt64(v);
            if (v is byte || v is short || v is int || v is ushort || v is uint || v is sbyte) return Convert.ToInt64(v);
            return v;
        }

        private static string ProcName(string name)
        {
            string n = name.Trim();
            // The schema is stripped, so dbo.P and x.P are one procedure, while SQL Server keeps
            // them apart.
            n = Regex.Replace(n, @"^.*\.", "");
            return n.Trim('[', ']', '"');
        }

        private void SaveProcedure(Protected p, string code)
        {
            var head = Regex.Match(code, @"^(?:CREATE|ALTER)\s+PROC(?:EDURE)?\s+((?:\[[^\]]+\]|[\w""]+)(?:\s*\.\s*(?:\[[^\]]+\]|[\w""]+))*)", I);
            string name = ProcName(head.Groups[1].Value);
            string rest = code.Substring(head.Length);
            int asAt = -1;
            foreach (Match m in Regex.Matches(rest, @"\bAS\b", RegexOptions.IgnoreCase))
                if (TSql.Depth(rest.Substring(0, m.Index)) == 0) { asAt = m.Index; break; }
            if (asAt < 0) throw new Exception("CREATE PROCEDURE " + name + ": no AS found.");
            string pars = rest.Substring(0, asAt).Trim();
            if (pars.StartsWith("(") && TSql.Closing(pars, 0) == pars.Length - 1)
                pars = pars.Substring(1, pars.Length - 2);
            string body = rest.Substring(asAt + 2).Trim();
            var be = Regex.Match(body, @"^BEGIN\b(.*)\bEND$", I);
            if (be.Success) body = be.Groups[1].Value;
            using (var cmd = con.CreateCommand())
            {
                // CREATE over an existing procedure replaces it, and ALTER of a missing one
                // creates it; SQL Server raises an error in both cases.
                cmd.CommandText = "INSERT OR REPLACE INTO main.__procs(name, params, body) VALUES(@n, @p, @b)";
                cmd.Parameters.Add(new SqliteParameter("@n", name));
                cmd.Parameters.Add(new SqliteParameter("@p", p.Restore(pars)));
                cmd.Parameters.Add(new SqliteParameter("@b", p.Restore(body)));
                cmd.ExecuteNonQuery();
            }
        }

        private class ProcParam
        {
            public string Name, Type, Default;
            public bool Output;
        }

        private List<ProcParam> LoadProcedure(string name, out string body)
        {
            string pars = null;
            body = null;
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = "SELECT params, body FROM main.__procs WHERE name=@n";
                cmd.Parameters.Add(new SqliteParameter("@n", ProcName(name)));
                using (var r = cmd.ExecuteReader())
                    if (r.Read()) { pars = r.GetString(0); body = r.GetString(1); }
            }
            if (body == null) throw new Exception("Could not find stored procedure '" + name + "'.");
            var list = new List<ProcParam>();
            var pp = new Protected(pars);
            foreach (string d in TSql.SplitTopLevel(pp.Code))
            {
                if (d.Trim().Length == 0) continue;
                var m = Regex.Match(d.Trim(), @"^@(\w+)\s+(?:AS\s+)?(\w+(?:\s*\([^)]*\))?)\s*(?:=\s*(.+?))?\s*(\bOUT(?:PUT)?\b)?\s*(\bREADONLY\b)?$", I);
                if (!m.Success) continue;
                list.Add(new ProcParam
                {
                    Name = m.Groups[1].Value,
                    Type = m.Groups[2].Value.ToLowerInvariant(),
                    Default = m.Groups[3].Success ? pp.Restore(m.Groups[3].Value) : null,
                    Output = m.Groups[4].Success
                });
            }
            return list;
        }

        private int RunProcedure(string name, IDictionary<string, object> named, List<object> positional, List<ResultSet> results)
        {
            string body;
            var pars = LoadProcedure(name, out body);
            var vars = new Dictionary<string, Var>();
            for (int i = 0; i < pars.Count; i++)
            {
                var pp = pars[i];
                object value = null;
                bool given = false;
                foreach (var kv in named)
                    if (Key(kv.Key) == pp.Name.ToLowerInvariant()) { value = kv.Value; given = true; }
                if (!given && i < positional.Count) { value = positional[i]; given = true; }
                // A parameter with no value and no default gets NULL, and named values matching no
                // parameter are ignored; SQL Server raises an error in both cases.
                if (!given && pp.Default != null)
                {
                    var dp = new Protected(pp.Default);
                    value = Eval(dp, dp.Code, vars);
                }
                vars[pp.Name.ToLowerInvariant()] = new Var { Type = pp.Type, Value = CoerceVar(value, pp.Type) };
            }
            var bp = new Protected(body);
            int affected = RunBatch(bp, bp.Code, vars, results);
            // Input-only parameters are overwritten too, while SQL Server passes back only those
            // declared OUTPUT.
            foreach (var key in named.Keys.ToList())
            {
                Var v;
                if (vars.TryGetValue(Key(key), out v))
                    named[key] = v.Value ?? DBNull.Value;
            }
            return affected;
        }

        /// <summary>EXEC name [@p =] value [OUTPUT], ... inside a batch.</summary>
        private void RunExec(Protected p, string name, string args, string returnVar, Dictionary<string, Var> vars, List<ResultSet> results, ref int affected)
        {
            var named = new Dictionary<string, object>();
            var positional = new List<object>();
            var outputs = new Dictionary<string, string>();
            foreach (string a in TSql.SplitTopLevel(args))
            {
                string t = a.Trim();
                if (t.Length == 0) continue;
                bool output = Regex.IsMatch(t, @"\bOUT(PUT)?$", I);
                t = Regex.Replace(t, @"\s+OUT(PUT)?$", "", I);
                var m = Regex.Match(t, @"^@(\w+)\s*=\s*(.+)$", I);
                string expr = m.Success ? m.Groups[2].Value.Trim() : t;
                var vm = Regex.Match(expr, @"^@(\w+)$");
                object value = vm.Success && vars.ContainsKey(Key(vm.Groups[1].Value)) ? vars[Key(vm.Groups[1].Value)].Value : Eval(p, expr, vars);
                if (m.Success)
                {
                    named["@" + m.Groups[1].Value] = value;
                    if (output && vm.Success) outputs["@" + m.Groups[1].Value] = vm.Groups[1].Value;
                }
                else
                    positional.Add(value);
            }
            int n = RunProcedure(p.Restore(name), named, positional, results);
            if (n >= 0) affected = Math.Max(affected, 0) + n;
            foreach (var o in outputs)
                Assign(vars, o.Value, named[o.Key]);
            // The return variable gets 0 whatever the procedure's RETURN value, because RETURN
            // only ends the batch here, whereas SQL Server passes that value back.
            if (returnVar != null)
                Assign(vars, returnVar, 0);
        }
    }
}

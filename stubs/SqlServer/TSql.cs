// Stand-in for SQL Server: the plain, table-driven rewrite of the project's T-SQL into SQLite's dialect (no parser).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// A T-SQL text whose string literals are held aside as \x01n\x02 markers and whose comments are dropped,
    /// so the rewrites below never touch the inside of a literal.
    /// </summary>
    public class Protected
    {
        public string Code;
        public List<string> Literals = new List<string>();

        public Protected(string sql)
        {
            var sb = new StringBuilder();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (c == '\'')
                {
                    var lit = new StringBuilder("'");
                    int j = i + 1;
                    while (j < sql.Length)
                    {
                        if (sql[j] == '\'')
                        {
                            if (j + 1 < sql.Length && sql[j + 1] == '\'') { lit.Append("''"); j += 2; continue; }
                            break;
                        }
                        lit.Append(sql[j++]);
                    }
                    lit.Append('\'');
                    // N'..' -> '..'
                    if (sb.Length > 0 && char.ToUpperInvariant(sb[sb.Length - 1]) == 'N' && (sb.Length == 1 || !TSql.IsWord(sb[sb.Length - 2])))
                        sb.Length--;
                    sb.Append(Add(lit.ToString()));
                    i = j + 1;
                }
                else if (c == '-' && next == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? sql.Length : end + 2;
                    sb.Append(' ');
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    int end = sql.IndexOf(close, i + 1);
                    if (end < 0) end = sql.Length - 1;
                    sb.Append(sql, i, end - i + 1);
                    i = end + 1;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            Code = sb.ToString();
        }

        /// <summary>Holds a literal aside and returns its marker.</summary>
        public string Add(string literal)
        {
            Literals.Add(literal);
            return "\x01" + (Literals.Count - 1) + "\x02";
        }

        public string Restore(string code)
        {
            return Regex.Replace(code, "\x01(\\d+)\x02", m => Literals[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>The text of a literal marker without its quotes, or null when s is not one marker.</summary>
        public string LiteralText(string s)
        {
            var m = Regex.Match(s.Trim(), "^\x01(\\d+)\x02$");
            if (!m.Success) return null;
            string lit = Literals[int.Parse(m.Groups[1].Value)];
            return lit.Substring(1, lit.Length - 2).Replace("''", "'");
        }
    }

    public static class TSql
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;

        internal static bool IsWord(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';
        }

        /// <summary>Splits a script into batches on lines that are just GO.</summary>
        public static List<string> SplitBatches(string script)
        {
            return Regex.Split(script, @"^[ \t]*GO[ \t]*(?:--.*)?\r?$", RegexOptions.Multiline | I)
                .Where(b => b.Trim().Length > 0).ToList();
        }

        private static readonly string[] AlwaysNew = { "INSERT", "UPDATE", "DELETE", "DECLARE", "EXEC", "EXECUTE", "PRINT", "TRUNCATE", "CREATE", "DROP", "ALTER", "WITH", "USE", "MERGE" };

        /// <summary>
        /// Splits protected batch code into statements: on ';', and at a line that starts a new statement
        /// (T-SQL lets statements follow each other without ';').
        /// </summary>
        public static List<string> SplitStatements(string code)
        {
            var result = new List<string>();
            foreach (string piece in code.Split(';'))
            {
                var cur = new StringBuilder();
                foreach (string line in piece.Split('\n'))
                {
                    string t = line.Trim();
                    if (cur.ToString().Trim().Length > 0 && StartsNew(t, cur.ToString().Trim()))
                    {
                        result.Add(cur.ToString().Trim());
                        cur.Clear();
                    }
                    cur.Append(line).Append('\n');
                }
                if (cur.ToString().Trim().Length > 0)
                    result.Add(cur.ToString().Trim());
            }
            return result;
        }

        private static bool StartsNew(string line, string cur)
        {
            if (Depth(cur) != 0) return false;
            string kw = FirstWord(line).ToUpperInvariant();
            string curKw = FirstWord(cur).ToUpperInvariant();
            if (curKw == "CREATE" && Regex.IsMatch(cur, @"^CREATE\s+(PROC|PROCEDURE|VIEW|FUNCTION|TRIGGER)\b", I))
                return false;
            bool curIsVariable = curKw == "DECLARE" || curKw == "SET" || Regex.IsMatch(cur, @"^SELECT\s+@\w+\s*=", I);
            if (AlwaysNew.Contains(kw)) return true;
            if (kw == "IF" || kw == "BEGIN" || kw == "ELSE" || kw == "END")
                return Regex.Matches(cur, @"\bCASE\b", I).Count <= Regex.Matches(cur, @"\bEND\b", I).Count;
            if (kw == "SET")
                return curIsVariable || Regex.IsMatch(line, @"^SET\s+(@|NOCOUNT|ANSI_|QUOTED_IDENTIFIER|XACT_ABORT|ARITHABORT|IDENTITY_INSERT|DATEFORMAT|LANGUAGE|TRANSACTION|CONCAT_NULL)", I);
            if (kw == "SELECT")
            {
                if (Regex.IsMatch(cur, @"\b(UNION(\s+ALL)?|EXCEPT|INTERSECT)$", I)) return false;
                if (curKw == "INSERT" && !Regex.IsMatch(cur, @"\b(VALUES|SELECT)\b", I)) return false;
                return curKw != "WITH";
            }
            return false;
        }

        private static readonly Regex BlockWord = new Regex(@"^(BEGIN(?!\s+TRAN)|END|ELSE)\b", I);
        private static readonly Regex IfBodyStart = new Regex(@"\b(BEGIN|SELECT|INSERT|UPDATE|DELETE|SET|EXEC|EXECUTE|RETURN|DECLARE|PRINT|DROP|CREATE|TRUNCATE|RAISERROR)\b", I);

        /// <summary>Puts IF conditions, BEGIN, END and ELSE on statements of their own.</summary>
        public static List<string> SplitBlocks(List<string> statements)
        {
            var result = new List<string>();
            foreach (string st in statements)
            {
                string s = st.Trim();
                while (s.Length > 0)
                {
                    var m = BlockWord.Match(s);
                    if (m.Success)
                    {
                        result.Add(m.Value.ToUpperInvariant());
                        s = s.Substring(m.Length).Trim();
                        continue;
                    }
                    if (Regex.IsMatch(s, @"^IF\b", I))
                    {
                        int cut = -1;
                        foreach (Match b in IfBodyStart.Matches(s, 2))
                            if (Depth(s.Substring(0, b.Index)) == 0) { cut = b.Index; break; }
                        if (cut < 0) { result.Add(s); break; }
                        result.Add(s.Substring(0, cut).Trim());
                        s = s.Substring(cut).Trim();
                        continue;
                    }
                    result.Add(s);
                    break;
                }
            }
            return result;
        }

        private static readonly HashSet<string> NotAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FROM", "WHERE", "AND", "OR", "THEN", "ELSE", "END", "WHEN", "ORDER", "GROUP", "ON", "JOIN", "INNER", "LEFT", "RIGHT",
            "AS", "INTO", "UNION", "HAVING", "IS", "NOT", "IN", "LIKE", "BETWEEN", "ASC", "DESC", "LIMIT"
        };

        /// <summary>
        /// Types of select items that SQLite reports without a declared type: "CAST(x AS T) [AS] a" and "CONVERT(T, x) a" give
        /// a -> T; "ISNULL(t.col, ..) [AS] a" gives a -> "=table.col" (the column's own type; table from t's FROM/JOIN);
        /// an arithmetic item "x - y [AS] a" gives a -> "~table.x,table.y" (the numeric type of highest precedence among them).
        /// </summary>
        public static Dictionary<string, string> ItemTypes(string code)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match t in Regex.Matches(code, @"\b(?:FROM|JOIN)\s+(?:\[?\w*\]?\s*\.\s*)*\[?(\w+)\]?(?:\s+(?:AS\s+)?(\w+))?", I))
            {
                tables[t.Groups[1].Value] = t.Groups[1].Value;
                if (t.Groups[2].Success && !NotAlias.Contains(t.Groups[2].Value) && !t.Groups[2].Value.Equals("WITH", StringComparison.OrdinalIgnoreCase))
                    tables[t.Groups[2].Value] = t.Groups[1].Value;
            }
            Func<string, string> column = c =>
            {
                var q = Regex.Match(c, @"^(\w+)\.\[?(\w+)\]?$");
                string table;
                return q.Success && tables.TryGetValue(q.Groups[1].Value, out table) ? table + "." + q.Groups[2].Value : Regex.Replace(c, @"^\w+\.", "").Trim('[', ']');
            };
            foreach (Match m in Regex.Matches(code, @"(?<![\w.])(CAST|CONVERT|ISNULL)\s*\(", I))
            {
                int open = m.Index + m.Length - 1;
                int close = Closing(code, open);
                if (close < 0) continue;
                var a = Regex.Match(code.Substring(close + 1), @"^\s*(?:AS\s+)?(\[[^\]]+\]|""[^""]+""|[A-Za-z_]\w*)", I);
                if (!a.Success || NotAlias.Contains(a.Groups[1].Value)) continue;
                string inner = code.Substring(open + 1, close - open - 1), type = null;
                string fn = m.Groups[1].Value.ToUpperInvariant();
                if (fn == "CAST")
                {
                    foreach (Match x in Regex.Matches(inner, @"\bAS\b", I))
                        if (Depth(inner.Substring(0, x.Index)) == 0) type = inner.Substring(x.Index + 2);
                }
                else if (fn == "CONVERT")
                    type = SplitTopLevel(inner)[0];
                else
                {
                    var col = Regex.Match(SplitTopLevel(inner)[0].Trim(), @"^(?:\w+\.)?\[?(\w+)\]?$");
                    if (col.Success) type = "=" + column(col.Value);
                }
                if (type != null)
                    d[a.Groups[1].Value.Trim('[', ']', '"')] = Regex.Replace(type.Trim(), @"\(\s*max\s*\)", "", I).ToLowerInvariant();
            }
            foreach (Match s in Regex.Matches(code, @"\bSELECT(\s+DISTINCT)?(\s+TOP\s*\(?\s*\d+\s*\)?)?\s", I))
            {
                int start = s.Index + s.Length, depth = 0, end = code.Length;
                for (int i = start; i < code.Length && end == code.Length; i++)
                {
                    if (code[i] == '(') depth++;
                    else if (code[i] == ')' && --depth < 0) end = i;
                    else if (depth == 0 && !IsWord(code[i - 1]) && FromWord.IsMatch(code, i)) end = i;
                }
                foreach (string item in SplitTopLevel(code.Substring(start, end - start)))
                {
                    var m = Regex.Match(item.Trim(), @"^(.+?)\s+(?:AS\s+)?([A-Za-z_]\w*)$", I | RegexOptions.Singleline);
                    if (!m.Success || NotAlias.Contains(m.Groups[2].Value) || d.ContainsKey(m.Groups[2].Value)
                        || !Regex.IsMatch(m.Groups[1].Value, @"[-+*/]") || Regex.IsMatch(m.Groups[1].Value, @"[-+*/%=<>,(]\s*$"))
                        continue;
                    var cols = Regex.Matches(m.Groups[1].Value, @"(?<![\w.@#\x01])(?:\w+\.)?\[?[A-Za-z_]\w*\]?(?![\w.]|\s*\()").Cast<Match>()
                        .Select(c => column(c.Value)).ToList();
                    if (cols.Count > 0)
                        d[m.Groups[2].Value] = "~" + string.Join(",", cols).ToLowerInvariant();
                }
            }
            return d;
        }

        private static readonly Regex FromWord = new Regex(@"\GFROM\b", I);

        internal static string FirstWord(string s)
        {
            var m = Regex.Match(s, @"^\s*([A-Za-z_]+)");
            return m.Success ? m.Groups[1].Value : "";
        }

        internal static int Depth(string s)
        {
            int d = 0;
            foreach (char c in s)
            {
                if (c == '(') d++;
                else if (c == ')') d--;
            }
            return d;
        }

        /// <summary>Splits on commas that are not inside parentheses.</summary>
        internal static List<string> SplitTopLevel(string s, char sep = ',')
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')') depth--;
                else if (s[i] == sep && depth == 0)
                {
                    parts.Add(s.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        /// <summary>Index of the parenthesis closing the one at open, or -1.</summary>
        internal static int Closing(string s, int open)
        {
            int depth = 0;
            for (int i = open; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) return i;
            }
            return -1;
        }

        /// <summary>Replaces every call NAME(args) by build(args) (innermost calls first are not needed: args are rewritten too).</summary>
        private static string RewriteCall(string code, string name, Func<List<string>, string> build)
        {
            var re = new Regex(@"(?<![\w.@])" + name + @"\s*\(", I);
            int from = 0;
            while (true)
            {
                var m = re.Match(code, from);
                if (!m.Success) return code;
                int open = m.Index + m.Length - 1;
                int close = Closing(code, open);
                if (close < 0) return code;
                var args = SplitTopLevel(code.Substring(open + 1, close - open - 1)).Select(a => RewriteCall(a.Trim(), name, build)).ToList();
                string repl = build(args);
                if (repl == null) { from = close; continue; }
                code = code.Substring(0, m.Index) + repl + code.Substring(close + 1);
                from = m.Index + 1;
            }
        }

        // Plain text rewrites, in order (applied outside string literals).
        private static readonly string[][] Table =
        {
            new[] { @"\bWITH\s*\(\s*NOLOCK\s*\)", "" },
            new[] { @"\(\s*NOLOCK\s*\)", "" },
            new[] { @"@@ROWCOUNT", "changes()" },
            new[] { @"@@IDENTITY|\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()" },
            new[] { @"(?<![\w.])ISNULL\s*\(", "IFNULL(" },
            new[] { @"(?<![\w.])LEN\s*\(", "length(" },
            new[] { @"(?<![\w.])DATALENGTH\s*\(", "length(" },
            new[] { @"(?<![\w.])CEILING\s*\(", "ceil(" },
            new[] { @"(?<![\w.])SUBSTRING\s*\(", "substr(" },
            new[] { @"(?<![\w.])NEWID\s*\(\s*\)", "lower(hex(randomblob(16)))" },
            new[] { @"(?<![\w.])JSON_VALUE\s*\(", "json_extract(" },
            new[] { @"\(\s*max\s*\)", "" },
            new[] { @"(?<![\w""#\]])#(\w+)", "\"#$1\"" },
            new[] { @"(\x01\d+\x02)\s*\+", "$1 ||" },
            new[] { @"\+\s*(\x01\d+\x02)", "|| $1" },
        };

        /// <summary>
        /// Rewrites one protected T-SQL statement into SQLite. catalogs receives the other catalogs named by three-part names
        /// (lower case); current is the connection's own catalog.
        /// </summary>
        public static string Rewrite(Protected p, string code, string current, ISet<string> catalogs, bool ddl)
        {
            code = Shred(p, code);
            // three-part names: X..T, X.dbo.T -> X.T (or T when X is the current catalog)
            code = Regex.Replace(code, @"(?<![\w\].@])\[?(\w+)\]?\s*\.\s*(?:\[?dbo\]?)?\s*\.(?=\s*[\[\w])", m =>
            {
                string cat = m.Groups[1].Value.ToLowerInvariant();
                if (cat.Equals(current, StringComparison.OrdinalIgnoreCase)) return "";
                catalogs.Add(cat);
                return "\"" + cat + "\".";
            }, I);
            code = Regex.Replace(code, @"(?<![\w\].])\[?dbo\]?\s*\.", "", I);
            // Outside DDL, GETDATE() is frozen into a literal when Rewrite runs, to whole seconds.
            // SQL Server evaluates it each time the statement executes and keeps fractions of a
            // second.
            code = Regex.Replace(code, @"(?<![\w.])GETDATE\s*\(\s*\)", m => ddl
                ? "(datetime('now','localtime'))"
                : p.Add("'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'"), I);
            // @@ROWCOUNT becomes changes(), which counts only rows changed by the last INSERT,
            // UPDATE or DELETE. SQL Server's @@ROWCOUNT also counts rows returned by a SELECT.
            // NEWID() becomes 32 lower-case hex digits with no hyphens, unlike SQL Server's
            // hyphenated GUID text.
            foreach (var r in Table)
                code = Regex.Replace(code, r[0], r[1], I);
            // T UNPIVOT (v FOR a IN (c1, c2)) -> (SELECT *, c1 AS v, 'c1' AS a FROM T WHERE c1 IS NOT NULL UNION ALL ...)
            code = Regex.Replace(code, @"([\w.""\[\]]+)\s+UNPIVOT\s*\(\s*(\w+)\s+FOR\s+(\w+)\s+IN\s*\(([^)]*)\)\s*\)", m => "(" + string.Join(" UNION ALL ",
                m.Groups[4].Value.Split(',').Select(c => c.Trim()).Select(c => "SELECT *, " + c + " AS " + m.Groups[2].Value + ", "
                    + p.Add("'" + c.Trim('[', ']') + "'") + " AS " + m.Groups[3].Value + " FROM " + m.Groups[1].Value + " WHERE " + c + " IS NOT NULL")) + ")", I);
            code = RewriteCall(code, "LEFT", a => a.Count == 2 ? "substr(" + a[0] + ",1," + a[1] + ")" : null);
            code = RewriteCall(code, "RIGHT", a => a.Count == 2 ? "substr(" + a[0] + ",-(" + a[1] + "))" : null);
            code = RewriteCall(code, "CHARINDEX", a => a.Count == 2 ? "instr(" + a[1] + "," + a[0] + ")" : null);
            code = RewriteCall(code, "CONVERT", a => Convert(p, a));
            code = Top(code);
            code = Regex.Replace(code, @"@(\w+)", m => "@" + m.Groups[1].Value.ToLowerInvariant());
            return code;
        }

        /// <summary>
        /// XML and JSON shredding: "@x.nodes('path') [AS] T(c)" -> "json_each(xml_nodes(@x,'path')) AS T" (XmlNodes.cs), and then
        /// "[T.]c.value('@attr' or '(@attr)[1]', 'type')" -> "CAST(json_extract(T.value,'$.attr') AS type)";
        /// "OPENJSON(json[, 'path']) WITH (col type ['$.path'], ...)" -> "(SELECT CAST(json_extract(value,'$.path') AS type) AS col, ...
        /// FROM json_each(json[, 'path']))" (date types are not cast: SQLite would make them numbers).
        /// </summary>
        private static string Shred(Protected p, string code)
        {
            var rows = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            code = Regex.Replace(code, @"(@\w+)\.nodes\s*\(\s*(\x01\d+\x02)\s*\)\s*(?:AS\s+)?(\w+)\s*\(\s*(\w+)\s*\)", m =>
            {
                rows[m.Groups[4].Value] = m.Groups[3].Value;
                return "json_each(xml_nodes(" + m.Groups[1].Value + "," + m.Groups[2].Value + ")) AS " + m.Groups[3].Value;
            }, I);
            code = Regex.Replace(code, @"(?<![\w.])(?:\w+\.)?(\w+)\.value\s*\(\s*(\x01\d+\x02)\s*,\s*(\x01\d+\x02)\s*\)", m =>
            {
                string table;
                if (!rows.TryGetValue(m.Groups[1].Value, out table)) return m.Value;
                string attr = Regex.Replace(p.LiteralText(m.Groups[2].Value).Trim(), @"^\(?@(\w+)\)?(\[1\])?$", "$1");
                return JsonCast(table + ".value," + p.Add("'$." + attr + "'"), p.LiteralText(m.Groups[3].Value));
            }, I);
            var open = new Regex(@"(?<![\w.])OPENJSON\s*\(", I);
            for (var m = open.Match(code); m.Success; m = open.Match(code))
            {
                int close = Closing(code, m.Index + m.Length - 1);
                var with = Regex.Match(code.Substring(close + 1), @"^\s*WITH\s*\(", I);
                string source = "json_each(" + code.Substring(m.Index + m.Length, close - m.Index - m.Length) + ")";
                if (!with.Success) { code = code.Substring(0, m.Index) + source + code.Substring(close + 1); continue; }
                int wOpen = close + with.Length, wClose = Closing(code, wOpen);
                var cols = SplitTopLevel(code.Substring(wOpen + 1, wClose - wOpen - 1)).Select(c =>
                {
                    var cm = Regex.Match(c.Trim(), @"^(\w+)\s+(.+?)(?:\s+(\x01\d+\x02))?$", RegexOptions.Singleline);
                    string path = cm.Groups[3].Success ? cm.Groups[3].Value : p.Add("'$." + cm.Groups[1].Value + "'");
                    return JsonCast("value," + path, cm.Groups[2].Value) + " AS " + cm.Groups[1].Value;
                });
                code = code.Substring(0, m.Index) + "(SELECT " + string.Join(", ", cols) + " FROM " + source + ")" + code.Substring(wClose + 1);
            }
            return code;
        }

        private static string JsonCast(string args, string type)
        {
            string value = "json_extract(" + args + ")";
            return Regex.IsMatch(type, @"^\s*(date|datetime|smalldatetime|datetime2)\b", I) ? value : "CAST(" + value + " AS " + type.Trim() + ")";
        }

        private static string Convert(Protected p, List<string> a)
        {
            if (a.Count < 2) return null;
            string type = a[0].Trim();
            if (a.Count == 3)
            {
                string style = a[2].Trim();
                if (style == "23" || style == "102" || style == "111" || style == "112")
                {
                    string fmt = style == "23" ? "%Y-%m-%d" : style == "102" ? "%Y.%m.%d" : style == "111" ? "%Y/%m/%d" : "%Y%m%d";
                    return "strftime('" + fmt + "'," + a[1] + ")";
                }
                if (style == "120" || style == "20")
                    return "strftime('%Y-%m-%d %H:%M:%S'," + a[1] + ")";
                if (style == "108" || style == "8")
                    return "strftime('%H:%M:%S'," + a[1] + ")";
            }
            // Only the CONVERT styles checked above are honoured. Any other style argument is
            // ignored and the call becomes a plain CAST, whereas SQL Server formats by that style.
            return "CAST(" + a[1] + " AS " + type + ")";
        }

        /// <summary>SELECT [DISTINCT] TOP n ... -> SELECT [DISTINCT] ... LIMIT n (at the end of the statement or of its subquery).</summary>
        private static string Top(string code)
        {
            // PERCENT is matched but dropped, so TOP 10 PERCENT gives at most 10 rows in this
            // stub. SQL Server returns that share of the rows instead. A TOP whose count is a
            // variable or an expression is not matched at all.
            var re = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*\(?\s*(\d+)\s*\)?(\s+PERCENT)?", I);
            while (true)
            {
                var m = re.Match(code);
                if (!m.Success) return code;
                int depth = 0, end = code.Length;
                for (int i = m.Index + m.Length; i < code.Length; i++)
                {
                    if (code[i] == '(') depth++;
                    else if (code[i] == ')' && --depth < 0) { end = i; break; }
                }
                string rest = code.Substring(m.Index + m.Length, end - m.Index - m.Length).TrimEnd();
                code = code.Substring(0, m.Index) + "SELECT" + m.Groups[1].Value + " " + rest + " LIMIT " + m.Groups[2].Value + code.Substring(end);
            }
        }

        /// <summary>CREATE TABLE in T-SQL -> SQLite; identities receives (column, declared type) of IDENTITY columns.</summary>
        public static string RewriteCreateTable(string code, out string table, List<KeyValuePair<string, string>> identities)
        {
            int open = code.IndexOf('(');
            int close = Closing(code, open);
            var head = Regex.Match(code.Substring(0, open), @"^CREATE\s+TABLE\s+(.+)$", I | RegexOptions.Singleline);
            table = head.Groups[1].Value.Trim();
            string ident = null;
            var defs = new List<string>();
            var constraints = new List<string>();
            foreach (string raw in SplitTopLevel(code.Substring(open + 1, close - open - 1)))
            {
                string d = raw.Trim();
                if (d.Length == 0) continue;
                d = Regex.Replace(d, @"\b(NON)?CLUSTERED\b|\bCOLLATE\s+\w+|\bROWGUIDCOL\b|\bSPARSE\b|\bNOT\s+FOR\s+REPLICATION\b", "", I);
                d = Regex.Replace(d, @"\bWITH\s*\((?:[^()]|\([^()]*\))*\)", "", I);
                d = Regex.Replace(d, @"\bON\s+\[?PRIMARY\]?", "", I);
                if (Regex.IsMatch(d, @"^(CONSTRAINT|PRIMARY\s+KEY|UNIQUE|FOREIGN\s+KEY|CHECK|INDEX)\b", I))
                {
                    constraints.Add(d);
                    continue;
                }
                var col = Regex.Match(d, @"^(\[[^\]]+\]|""[^""]+""|\S+)\s*(.*)$", RegexOptions.Singleline);
                string name = col.Groups[1].Value, rest = col.Groups[2].Value;
                if (Regex.IsMatch(rest, @"^AS\b", I))
                    continue; // computed column
                var typeM = Regex.Match(rest, @"^(\[?\w+\]?)\s*(\(\s*(\d+|max)\s*(,\s*\d+\s*)?\))?", I);
                string type = typeM.Groups[1].Value.Trim('[', ']').ToLowerInvariant();
                string size = typeM.Groups[2].Value;
                rest = rest.Substring(typeM.Length);
                if (Regex.IsMatch(rest, @"\bIDENTITY\b", I))
                {
                    ident = name.Trim('[', ']', '"');
                    identities.Add(new KeyValuePair<string, string>(ident, type));
                    // Any IDENTITY(seed, increment) arguments are ignored. SQLite's AUTOINCREMENT
                    // numbers from 1 in steps of 1, unlike SQL Server, which uses the given seed
                    // and step.
                    defs.Add(name + " INTEGER PRIMARY KEY AUTOINCREMENT");
                    continue;
                }
                if (Regex.IsMatch(size, @"max", I)) size = "";
                // uniqueidentifier is stored as 36-character text, so it gets none of SQL Server's
                // GUID validation or GUID ordering.
                if (type == "uniqueidentifier") { type = "nvarchar"; size = "(36)"; }
                // rowversion/timestamp becomes a bigint that defaults to 0 and never changes. SQL
                // Server sets a new value on every insert and update of the row.
                if (type == "timestamp" || type == "rowversion") { type = "bigint"; size = ""; rest = "DEFAULT 0 " + rest; }
                if (type == "sysname") { type = "nvarchar"; size = "(128)"; }
                if (Regex.IsMatch(type, @"char$|text$"))
                    size += " COLLATE NOCASE";
                defs.Add(name + " " + type + size + " " + rest.Trim());
            }
            foreach (string c in constraints)
            {
                var pk = Regex.Match(c, @"PRIMARY\s+KEY\s*\(([^)]*)\)", I);
                if (ident != null && pk.Success)
                {
                    var cols = pk.Groups[1].Value.Split(',').Select(x => Regex.Replace(x, @"\s+(ASC|DESC)\s*$", "", I).Trim().Trim('[', ']', '"')).ToList();
                    if (cols.Count == 1 && cols[0].Equals(ident, StringComparison.OrdinalIgnoreCase))
                        continue;
                    // When the table has an IDENTITY column, a composite primary key becomes only
                    // a UNIQUE constraint. SQLite allows one primary key, and the identity column
                    // has already taken it.
                    defs.Add(Regex.Replace(c, @"PRIMARY\s+KEY", "UNIQUE", I));
                    continue;
                }
                // Foreign keys are dropped, so no referential check is made here, unlike SQL
                // Server, which rejects rows that break them.
                if (Regex.IsMatch(c, @"^(FOREIGN\s+KEY|CONSTRAINT\s+\S+\s+FOREIGN\s+KEY)", I))
                    continue;
                defs.Add(c);
            }
            table = table.Trim();
            return "CREATE TABLE " + table + " (\n  " + string.Join(",\n  ", defs) + "\n)";
        }
    }
}

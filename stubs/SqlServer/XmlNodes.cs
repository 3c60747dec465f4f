// Stand-in for SQL Server: the SQLite function xml_nodes(xml, path) behind the rewrite of T-SQL's xml.nodes()/.value():
// the elements that the path selects, as a JSON array of objects of their attributes (json_each then gives one row each).
using System.Text;
using System.Xml;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    [SqliteFunction(Name = "xml_nodes", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class XmlNodes : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            var doc = new XmlDocument();
            doc.LoadXml(args[0] as string ?? "<x/>");
            var json = new StringBuilder("[");
            foreach (XmlNode node in doc.SelectNodes((string)args[1]))
            {
                if (json.Length > 1) json.Append(',');
                json.Append('{');
                for (int i = 0; node.Attributes != null && i < node.Attributes.Count; i++)
                    json.Append(i > 0 ? "," : "").Append(Quote(node.Attributes[i].Name)).Append(':').Append(Quote(node.Attributes[i].Value));
                json.Append('}');
            }
            return json.Append(']').ToString();
        }

        private static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}

// Stand-in for the SqlSugar ORM: client, config, column attribute and SimpleClient<T>, running parameterized SQL on the SQL Server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SqlServerStandIn;

namespace SqlSugar
{
    public enum DbType
    {
        SqlServer = 1
    }

    public enum InitKeyType
    {
        Attribute = 1
    }

    public class ConnectionConfig
    {
        public string ConnectionString { get; set; }
        public DbType DbType { get; set; }
        public bool IsAutoCloseConnection { get; set; }
        public InitKeyType InitKeyType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        /// <summary>Left out of INSERT (the database fills it, e.g. an identity).</summary>
        public bool IsOnlyIgnoreInsert { get; set; }
    }

    /// <summary>The client's Ado object (IAdo in SqlSugar).</summary>
    public class AdoProvider
    {
        /// <summary>
        /// No command in this stub reads this value, unlike SqlSugar, which applies it as the
        /// command timeout.
        /// </summary>
        public int CommandTimeOut { get; set; } = 30;
    }

    public class SqlSugarClient
    {
        public SqlSugarClient(ConnectionConfig config)
        {
            CurrentConnectionConfig = config ?? throw new ArgumentNullException("config");
        }

        public ConnectionConfig CurrentConnectionConfig { get; private set; }
        public AdoProvider Ado { get; } = new AdoProvider();

        /// <summary>Opens a connection for one call and closes it afterwards.</summary>
        internal TResult Run<TResult>(Func<StandInConnection, TResult> work)
        {
            // Every call opens and closes its own connection whatever IsAutoCloseConnection says,
            // unlike SqlSugar, which keeps the connection open when that flag is false.
            using (var con = new StandInConnection(CurrentConnectionConfig.ConnectionString))
            {
                con.Open();
                return work(con);
            }
        }
    }

    public class SimpleClient<T> where T : class, new()
    {
        private readonly SqlSugarClient client;

        public SimpleClient(SqlSugarClient client)
        {
            this.client = client;
        }

        private static string Table { get { return "[" + typeof(T).Name + "]"; } }

        private static List<PropertyInfo> Columns
        {
            get
            {
                return typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType)).ToList();
            }
        }

        private static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(byte[]);
        }

        private static SugarColumnAttribute Sugar(PropertyInfo p)
        {
            return p.GetCustomAttribute<SugarColumnAttribute>() ?? new SugarColumnAttribute();
        }

        private static PropertyInfo PrimaryKey
        {
            get
            {
                var pk = Columns.FirstOrDefault(p => Sugar(p).IsPrimaryKey);
                if (pk == null) throw new Exception(typeof(T).Name + " has no property marked [SugarColumn(IsPrimaryKey = true)].");
                return pk;
            }
        }

        private static int Insert(StandInConnection con, T item)
        {
            var cols = Columns.Where(p => !Sugar(p).IsOnlyIgnoreInsert).ToList();
            string sql = "INSERT INTO " + Table + " (" + string.Join(", ", cols.Select(p => "[" + p.Name + "]")) + ") VALUES ("
                + string.Join(", ", cols.Select(p => "@" + p.Name)) + ")";
            int affected;
            con.Execute(sql, null, cols.ToDictionary(p => p.Name, p => p.GetValue(item)), out affected);
            return affected;
        }

        public bool Insert(T insertObj)
        {
            return client.Run(con => Insert(con, insertObj)) > 0;
        }

        /// <summary>Inserts all rows in one transaction.</summary>
        public bool InsertRange(List<T> insertObjs)
        {
            return client.Run(con =>
            {
                con.BeginTrans();
                try
                {
                    int n = 0;
                    foreach (var item in insertObjs)
                        n += Insert(con, item);
                    con.CommitTrans();
                    return n > 0;
                }
                catch
                {
                    con.RollbackTrans();
                    throw;
                }
            });
        }

        public List<T> GetList()
        {
            return client.Run(con =>
            {
                var rs = con.Execute("SELECT * FROM " + Table).FirstOrDefault();
                var list = new List<T>();
                if (rs == null) return list;
                var props = Columns.Where(p => p.CanWrite).ToList();
                foreach (var row in rs.Rows)
                {
                    var item = new T();
                    for (int i = 0; i < rs.Columns.Count; i++)
                    {
                        var p = props.FirstOrDefault(x => x.Name.Equals(rs.Columns[i].Name, StringComparison.OrdinalIgnoreCase));
                        if (p != null) p.SetValue(item, To(row[i], p.PropertyType));
                    }
                    list.Add(item);
                }
                return list;
            });
        }

        /// <summary>Deletes the row whose primary key is id.</summary>
        public bool Delete(object id)
        {
            var pk = PrimaryKey;
            return client.Run(con =>
            {
                int affected;
                con.Execute("DELETE FROM " + Table + " WHERE [" + pk.Name + "] = @id", null,
                    new Dictionary<string, object> { { "id", id } }, out affected);
                return affected > 0;
            });
        }

        /// <summary>Updates every column of the row with updateObj's primary key.</summary>
        public bool Update(T updateObj)
        {
            var pk = PrimaryKey;
            var cols = Columns.Where(p => p != pk).ToList();
            string sql = "UPDATE " + Table + " SET " + string.Join(", ", cols.Select(p => "[" + p.Name + "] = @" + p.Name))
                + " WHERE [" + pk.Name + "] = @" + pk.Name;
            return client.Run(con =>
            {
                int affected;
                con.Execute(sql, null, Columns.ToDictionary(p => p.Name, p => p.GetValue(updateObj)), out affected);
                return affected > 0;
            });
        }

        private static object To(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value));
            if (t == typeof(Guid)) return Guid.Parse(value.ToString());
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for SQL Server: where the catalogs live (one SQLite file per catalog) and how they are created from T-SQL scripts.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Keeps each catalog as a lower-cased "&lt;name&gt;.db" SQLite file under Folder, which is
    /// read from the environment or config on each access unless Main or a caller has set it.
    /// CreateCatalog deletes any old file and its WAL side files, creates the identity and
    /// procedure side tables, runs each T-SQL file through StandInConnection, then lists the
    /// catalog in master's sysdatabases; creating master lists every catalog file already present.
    /// </summary>
    public static class StandIn
    {
        private static string folder;

        /// <summary>
        /// Folder of the catalog files: SQLSERVER_STANDIN_DIR, else appSettings "SqlServerStandInFolder" against the base directory.
        /// </summary>
        public static string Folder
        {
            get
            {
                if (folder != null)
                    return folder;
                string dir = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    string setting = ConfigurationManager.AppSettings["SqlServerStandInFolder"];
                    if (string.IsNullOrEmpty(setting))
                        throw new Exception("The SQL Server stand-in has no folder: set SQLSERVER_STANDIN_DIR or appSettings SqlServerStandInFolder.");
                    dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting.Replace('\\', Path.DirectorySeparatorChar));
                }
                return Path.GetFullPath(dir);
            }
            set { folder = value; }
        }

        public static string CatalogPath(string catalog)
        {
            return Path.Combine(Folder, catalog.Trim().Trim('[', ']').ToLowerInvariant() + ".db");
        }

        public static bool CatalogExists(string catalog)
        {
            return !string.IsNullOrWhiteSpace(catalog) && File.Exists(CatalogPath(catalog));
        }

        /// <summary>
        /// Creates (or replaces) the catalog, runs the T-SQL files into it and records it in master's sysdatabases.
        /// </summary>
        public static void CreateCatalog(string catalog, params string[] tsqlFiles)
        {
            Directory.CreateDirectory(Folder);
            string path = CatalogPath(catalog);
            foreach (string f in new[] { path, path + "-wal", path + "-shm", path + "-journal" })
                if (File.Exists(f))
                    File.Delete(f);
            using (var con = new SqliteConnection("Data Source=" + path))
            {
                con.Open();
                Run(con, "PRAGMA journal_mode=WAL");
                Run(con, StandInConnection.SideTablesSql);
            }
            foreach (string file in tsqlFiles ?? new string[0])
                ExecuteScript(catalog, File.ReadAllText(file));
            Register(catalog);
            if (catalog.Trim().Equals("master", StringComparison.OrdinalIgnoreCase))
                foreach (string f in Directory.GetFiles(Folder, "*.db"))
                    Register(Path.GetFileNameWithoutExtension(f));
        }

        /// <summary>Runs a T-SQL script (batches separated by GO lines) in the catalog.</summary>
        public static void ExecuteScript(string catalog, string tsql)
        {
            using (var con = new StandInConnection("initial catalog=" + catalog))
            {
                con.Open();
                con.ExecuteScript(tsql);
            }
        }

        private static void Register(string catalog)
        {
            string path = CatalogPath("master");
            bool created = !File.Exists(path);
            using (var con = new SqliteConnection("Data Source=" + path))
            {
                con.Open();
                if (created)
                {
                    Run(con, "PRAGMA journal_mode=WAL");
                    Run(con, StandInConnection.SideTablesSql);
                }
                Run(con, "CREATE TABLE IF NOT EXISTS sysdatabases(name nvarchar(128) COLLATE NOCASE)");
                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO sysdatabases(name) SELECT @n WHERE NOT EXISTS(SELECT 1 FROM sysdatabases WHERE name=@n)";
                    cmd.Parameters.Add(new SqliteParameter("@n", catalog.Trim()));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static void Run(SqliteConnection con, string sql)
        {
            using (var cmd = con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>mono SqlServerStandIn.exe &lt;folder&gt; &lt;catalog&gt; [file.sql ...]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe <folder> <catalog> [file.sql ...]");
                return 2;
            }
            try
            {
                Folder = Path.GetFullPath(args[0]);
                CreateCatalog(args[1], args.Skip(2).ToArray());
                Console.WriteLine("catalog " + args[1] + " -> " + CatalogPath(args[1]));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}

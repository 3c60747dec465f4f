/*
 * Test helpers that reach the running service over HTTP and create a separate ERP account database
 * for each test. Service finds the repository root, points StandIn at the shared database folder,
 * sends JSON with the raw token in the Authorization header, and parses every answer as a JObject.
 * Account creates a catalog from the two schema scripts and registers its account and user in
 * UFSystem. Login then gets a token through the service, and Exec and Query work on the catalog
 * directly. Test parallelization is turned off, so tests run one at a time against the single
 * service.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlServerStandIn;
using System;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriroRen.Tests
{
    /// <summary>The running service (test.sh starts it) and the SQL Server stand-in's folder that it shares.</summary>
    public static class Service
    {
        public static readonly string Root = FindRoot();
        public static readonly string Url = Environment.GetEnvironmentVariable("BRIROREN_URL") ?? "http://127.0.0.1:8089/";
        private static readonly HttpClient http = new HttpClient { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(3) };

        static Service()
        {
            // Any Account use touches Service.Root, which runs this constructor before
            // StandIn.CreateCatalog, so the folder is always set before the first catalog is made.
            StandIn.Folder = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_DIR") ?? Path.Combine(Root, "001_BriroRen", "App_Data", "SqlServer");
        }

        private static string FindRoot()
        {
            // Walks up from the test binaries' folder until one contains 001_BriroRen, and returns
            // that folder as the root.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_BriroRen")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static HttpResponseMessage Send(HttpMethod method, string path, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, path);
            // A string body is sent as it stands and any other object is serialized to JSON, so
            // callers can post raw text such as "[]".
            if (body != null)
                request.Content = new StringContent(body as string ?? JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null)
                request.Headers.TryAddWithoutValidation("Authorization", token);
            // Blocks until the response arrives, up to the client's three-minute timeout.
            return http.SendAsync(request).Result;
        }

        /// <summary>POST (or GET when body is null and get is set) and parse the JSON answer.</summary>
        public static JObject Post(string path, object body, string token = null)
        {
            // A null body becomes an empty JSON object, so every POST sends a body.
            return Parse(Send(HttpMethod.Post, path, body ?? new { }, token));
        }

        public static JObject Get(string path, string token = null)
        {
            return Parse(Send(HttpMethod.Get, path, null, token));
        }

        /// <summary>Runs a command on the service's Redis (port of Web.config's Redis setting).</summary>
        public static void Redis(string command)
        {
            // Runs redis-cli on REDIS_PORT, or port 6391 when that is unset, and waits for it to
            // exit.
            System.Diagnostics.Process.Start("redis-cli", "-p " + (Environment.GetEnvironmentVariable("REDIS_PORT") ?? "6391") + " " + command).WaitForExit();
        }

        public static JObject Parse(HttpResponseMessage response)
        {
            // The body is parsed whatever the status code, so any answer that is not a JSON object
            // throws here.
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }
    }

    /// <summary>A fresh ERP account database (UFDATA_nnn_2020) in the stand-in, with one user in UFSystem.</summary>
    public class Account
    {
        /// <summary>
        /// Ids start at a random number from 100 to 799 so that runs reuse earlier databases less
        /// often. Each new account increments this counter.
        /// </summary>
        private static int next = new Random().Next(100, 800);
        public readonly string Id, DbName, UserId, Password;

        /// <summary>A new account; id/user/password name a fixed one, e.g. Web.config's DefaultLoginInfo ("001", "demo", "demo").</summary>
        public Account(string id = null, string userId = null, string password = "pw1")
        {
            // A counter value of 457 gives Id "457", DbName "UFDATA_457_2020" and user "u457".
            Id = id ?? Interlocked.Increment(ref next).ToString("000");
            DbName = "UFDATA_" + Id + "_2020";
            UserId = userId ?? "u" + Id;
            Password = password;
            StandIn.CreateCatalog(DbName, Path.Combine(Service.Root, "stubs", "U8", "schema", "UFDATA.sql"),
                Path.Combine(Service.Root, "001_BriroRen", "Sql", "Schema.sql"));
            // Any earlier rows with this account or user id are deleted first, so a fixed id such
            // as "001" can be registered again.
            StandIn.ExecuteScript("UFSystem", $@"
                DELETE FROM UA_Account WHERE cAcc_Id='{Id}';
                INSERT INTO UA_Account(cAcc_Id,cAcc_Name,iYear,iMonth,cUnitName,cUnitAbbre) VALUES('{Id}','Acc {Id}',2020,1,'Unit {Id}','U{Id}');
                DELETE FROM UA_User WHERE cUser_Id='{UserId}';
                INSERT INTO UA_User(cUser_Id,cUser_Name,cPassword,cDept) VALUES('{UserId}','User {Id}','{Password}','Dep');");
        }

        public object LoginBody(string password = null)
        {
            // The login date is fixed at 2020-06-01, inside the year 2020 that the account row and
            // catalog name use.
            return new { U8DbName = DbName, sUserId = UserId, sPassword = password ?? Password, LoginDateTime = "2020-06-01 00:00:00" };
        }

        /// <summary>Logs in through api/System/GetToken and returns the token.</summary>
        public string Login()
        {
            JObject answer = Service.Post("api/System/GetToken", LoginBody());
            // A failed login fails the test at once with the service's message.
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            return (string)answer["Data"]["Token"];
        }

        public void Exec(string tsql)
        {
            StandIn.ExecuteScript(DbName, tsql);
        }

        public DataTable Query(string sql)
        {
            using (var connection = new StandInConnection("initial catalog=" + DbName))
            {
                connection.Open();
                // Only the first result set is read, and every column is typed object so values
                // keep the types the reader gives them.
                ResultSet rows = connection.Execute(sql)[0];
                var table = new DataTable();
                foreach (ResultColumn column in rows.Columns)
                    table.Columns.Add(column.Name, typeof(object));
                foreach (object[] row in rows.Rows)
                    table.Rows.Add(row);
                return table;
            }
        }
    }
}

/*
 * Exercises the service's system endpoints over HTTP: token login and its input checks, the user
 * lookup, the cached account list, text encryption, the connection probes, refusal of calls
 * without a valid session, and the logging and exception filters. Most tests make a fresh Account
 * and log in through Service to get a token, call one endpoint and check the JSON Flag and Msg.
 * They then read the account's database back to find rows the service wrote, such as
 * KL_BAR_WebApiLogs entries. The account-list test clears its Redis key first, so its first call
 * rebuilds the cache.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>Login, session, accounts, DES helpers, the test endpoints and the filters.</summary>
    public class SystemTests
    {
        [Fact]
        public void GetToken_logs_in_and_keeps_the_session()
        {
            var account = new Account();
            JObject answer = Service.Post("api/System/GetToken", account.LoginBody());
            Assert.Equal("OK", (string)answer["Flag"]);
            // The token is 32 characters long and ExpiresIn is in seconds, so 4 * 3600 is a
            // four-hour session.
            Assert.Equal(32, ((string)answer["Data"]["Token"]).Length);
            Assert.Equal(4 * 3600, (int)answer["Data"]["ExpiresIn"]);
            Assert.Equal("User " + account.Id, (string)answer["Data"]["sUserName"]);
        }

        [Fact]
        public void GetToken_refuses_bad_input_and_a_wrong_password()
        {
            var account = new Account();
            // Each body leaves out or spoils exactly one field, so each message pins one check: an
            // empty password, then a database name made only of the prefix and account id without
            // the trailing part the message asks for, then a missing login date.
            JObject noPassword = Service.Post("api/System/GetToken", new { U8DbName = account.DbName, sUserId = account.UserId, sPassword = "", LoginDateTime = "2020-06-01 00:00:00" });
            Assert.Equal("系统登录用户密码不能为空!", (string)noPassword["Msg"]);
            JObject badName = Service.Post("api/System/GetToken", new { U8DbName = "UFDATA_" + account.Id, sUserId = account.UserId, sPassword = "x", LoginDateTime = "2020-06-01 00:00:00" });
            Assert.Equal("U8账套数据库名称错误,应如:UFDATA_001_2020", (string)badName["Msg"]);
            JObject noDate = Service.Post("api/System/GetToken", new { U8DbName = account.DbName, sUserId = account.UserId, sPassword = "x" });
            Assert.Equal("登陆日期不能为空!", (string)noDate["Msg"]);
            // A wrong password passes the input checks and reaches the ERP login, whose failure is
            // answered as NG with the reason after a fixed prefix.
            JObject wrong = Service.Post("api/System/GetToken", account.LoginBody("wrong"));
            Assert.Equal("NG", (string)wrong["Flag"]);
            Assert.StartsWith("登陆失败,原因:", (string)wrong["Msg"]);
        }

        [Fact]
        public void UserInfo_returns_the_user_joined_with_SysUser()
        {
            var account = new Account();
            // UserInfo joins the ERP user with this SysUser row, so the default department and
            // warehouse come back beside the ERP user name.
            account.Exec($"INSERT INTO SysUser(UserID,UserName,cDepCode_Default,cDepName_Default,cWhCode_Default,cWhName_Default) VALUES('{account.UserId}','x','D01','Dep 1','W01','Wh 1');");
            string token = account.Login();
            JObject answer = Service.Post("api/System/UserInfo", new { sUserId = account.UserId }, token);
            Assert.Equal("OK", (string)answer["Flag"]);
            Assert.Equal("User " + account.Id, (string)answer["Data"]["cUser_Name"]);
            Assert.Equal("D01", (string)answer["Data"]["cDepCode"]);
            Assert.Equal("Wh 1", (string)answer["Data"]["cWhName_Default"]);

            JObject empty = Service.Post("api/System/UserInfo", new { sUserId = "" }, token);
            Assert.Equal("获取数据失败:用户ID不能为空!", (string)empty["Msg"]);
        }

        [Fact]
        public void GetU8Account_lists_the_accounts_and_caches_them()
        {
            var account = new Account();
            // Deleting the key makes the first call read the accounts from the database and store
            // them, so the second call can show the stored copy.
            Service.Redis("DEL System-GetU8Account");
            JObject first = Service.Get("api/System/GetU8Account");
            Assert.Equal("OK", (string)first["Flag"]);
            // Single fails if this account's id is listed twice or not at all.
            JToken row = first["Data"].Single(a => (string)a["cAcc_Id"] == account.Id);
            Assert.Equal(account.DbName, (string)row["DbName"]);
            Assert.Equal(account.Id + "_2020-Acc " + account.Id, (string)row["cAcc_Name"]);

            // A second account made now is not seen: the list comes from Redis.
            var later = new Account();
            JObject second = Service.Get("api/System/GetU8Account");
            Assert.Contains(second["Data"], a => (string)a["cAcc_Id"] == account.Id);
            Assert.DoesNotContain(second["Data"], a => (string)a["cAcc_Id"] == later.Id);
        }

        [Fact]
        public void EncryptData_and_DecryptData_round_trip()
        {
            // The text has non-ASCII characters and a space, so it is escaped for the query
            // string; the cipher text comes back in Msg, not in Data.
            JObject encrypted = Service.Get("api/System/EncryptData?sText=" + Uri.EscapeDataString("仓库 A-01"));
            Assert.Equal("OK", (string)encrypted["Flag"]);
            Assert.NotEqual("仓库 A-01", (string)encrypted["Msg"]);
            JObject decrypted = Service.Get("api/System/DecryptData?sText=" + (string)encrypted["Msg"]);
            Assert.Equal("仓库 A-01", (string)decrypted["Msg"]);
            Assert.Equal("要加密的数据不能为空!", (string)Service.Get("api/System/EncryptData?sText=")["Msg"]);
        }

        [Fact]
        public void TestConnect_and_TestWithToken_answer_and_log()
        {
            Assert.StartsWith("TestConnect连接成功:", (string)Service.Get("api/BarCode/TestConnect")["Msg"]);
            var account = new Account();
            string token = account.Login();
            JObject answer = Service.Get("api/BarCode/TestWithToken", token);
            Assert.StartsWith("TestWithToken连接成功:", (string)answer["Msg"]);
            // TestWithToken is expected to write exactly one log row for its action.
            Assert.Equal(1, account.Query("SELECT * FROM KL_BAR_WebApiLogs WHERE Action='TestWithToken' AND UserID='demo'").Rows.Count);
        }

        [Fact]
        public void A_job_that_needs_a_session_refuses_no_token_and_an_expired_one()
        {
            // Send returns the raw response, so the status code can be checked before Parse reads
            // the body.
            HttpResponseMessage none = Service.Send(HttpMethod.Post, "api/System/UserInfo", new { sUserId = "demo" });
            Assert.Equal(HttpStatusCode.Unauthorized, none.StatusCode);
            Assert.Equal("身份验证失败:无授权令牌或令牌授权时间已到!", (string)Service.Parse(none)["Msg"]);
            // A well-formed 32-character token that no login issued is answered as a timed-out
            // session, not as a missing token.
            HttpResponseMessage expired = Service.Send(HttpMethod.Post, "api/System/UserInfo", new { sUserId = "demo" }, "0123456789abcdef0123456789abcdef");
            Assert.Equal(HttpStatusCode.Unauthorized, expired.StatusCode);
            Assert.Equal("当前登录用户已超时!", (string)Service.Parse(expired)["Msg"]);
        }

        [Fact]
        public void Filters_log_calls_with_a_token_and_answer_errors_as_NG()
        {
            var account = new Account();
            string token = account.Login();
            // The answer is ignored here; the check is that ActionFilter logged one row carrying
            // the caller's user id.
            Service.Post("api/System/UserInfo", new { sUserId = account.UserId }, token);
            DataTable logged = account.Query("SELECT * FROM KL_BAR_WebApiLogs WHERE Action='UserInfo' AND cMemo='ActionFilter'");
            Assert.Equal(1, logged.Rows.Count);
            Assert.Equal(account.UserId, logged.Rows[0]["UserID"]);

            // ZZ cannot be decrypted, so the call fails with a 500 whose body is still an NG
            // result, and the failure is logged under the memo OnException.
            HttpResponseMessage failed = Service.Send(HttpMethod.Get, "api/System/DecryptData?sText=ZZ", null, token);
            Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
            JObject body = Service.Parse(failed);
            Assert.Equal("NG", (string)body["Flag"]);
            Assert.Equal("解密数据有误请检查", (string)body["Msg"]);
            DataTable error = account.Query("SELECT * FROM KL_BAR_WebApiLogs WHERE Action='DecryptData' AND cMemo='OnException'");
            Assert.Equal("InternalServerError", error.Rows[0]["ExceptionType"]);
        }

        [Fact]
        public void A_job_logs_in_again_from_the_session()
        {
            // MuiltVouchAdd logs in to the ERP with the session's (encrypted) password before it saves anything.
            var account = new Account();
            string token = account.Login();
            JObject answer = Service.Post("api/System/MuiltVouchAdd", "[]", token);
            // Msg is passed as the assertion's failure text, so a refused re-login shows its
            // reason.
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
        }
    }
}

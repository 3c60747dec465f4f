// Stand-in for the ERP's login component (ProgID U8Login.clsLogin): checks user and account in the UFSystem catalog of the database stand-in.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ADODB;

namespace U8Login
{
    [ComVisible(true), ProgId("U8Login.clsLogin")]
    public class clsLogin
    {
        /// <summary>Why the last Login failed.</summary>
        public string ShareString { get; private set; } = "";
        public string cUserName { get; private set; } = "";
        /// <summary>ADODB connection string of the account's catalog UFDATA_acc_year.</summary>
        public string UfDbName { get; private set; } = "";
        public string userToken { get; private set; } = "";
        /// <summary>The login date (sDate, yyyy-MM-dd): the business date the voucher components write.</summary>
        public string CurDate { get; private set; } = "";
        /// <summary>0 while logged in (the project's callers require "0"); 1 before login, after a failed login and after ShutDown.</summary>
        public int LogState { get; private set; } = 1;

        public bool Login(string sSubId, string sAccId, string sYear, string sUserId, string sPassword, string sDate, string sServer, string sSerial)
        {
            LogState = 1;
            ShareString = "";
            string server = sServer ?? "";
            string catalog = "UFDATA_" + sAccId + "_" + sYear;
            string userName;
            try
            {
                Connection sys = Open("PROVIDER=SQLOLEDB;data source=" + server + ";initial catalog=UFSystem;");
                try
                {
                    Recordset rs = Query(sys, "SELECT cUser_Name, cPassword FROM UA_User WHERE cUser_Id = ?", sUserId);
                    bool found = !rs.EOF;
                    userName = found ? Text(rs.Fields["cUser_Name"].Value) : "";
                    string password = found ? Text(rs.Fields["cPassword"].Value) : "";
                    rs.Close();
                    if (!found)
                        return Fail("用户不存在(user not found): " + sUserId);
                    if (password != (sPassword ?? ""))
                        return Fail("密码错误(wrong password)");

                    rs = Query(sys, "SELECT cAcc_Id FROM UA_Account WHERE cAcc_Id = ?", sAccId);
                    found = !rs.EOF;
                    rs.Close();
                    if (!found)
                        return Fail("账套不存在(account not found): " + sAccId);
                }
                finally
                {
                    sys.Close();
                }
            }
            catch (Exception ex)
            {
                return Fail("系统库UFSystem访问失败(UFSystem unavailable): " + ex.Message);
            }

            string ufDbName = "PROVIDER=SQLOLEDB;data source=" + server + ";user id=" + sUserId + ";initial catalog=" + catalog + ";";
            try
            {
                Open(ufDbName).Close();
            }
            catch (Exception)
            {
                return Fail("账套数据库不存在(account database missing): " + catalog);
            }

            cUserName = userName;
            UfDbName = ufDbName;
            CurDate = sDate ?? "";
            userToken = Guid.NewGuid().ToString("N");
            LogState = 0;
            lock (ByToken) ByToken[userToken] = this;
            return true;
        }

        public string GetVersionInfo()
        {
            return "12.5";
        }

        /// <summary>Logs out: the token is dropped and LogState no longer reads 0.</summary>
        public void ShutDown()
        {
            lock (ByToken) ByToken.Remove(userToken);
            userToken = "";
            LogState = 1;
        }

        /// <summary>The live logins by userToken: the audit service finds the caller's account through the token.</summary>
        static readonly Dictionary<string, clsLogin> ByToken = new Dictionary<string, clsLogin>();

        internal static clsLogin FromToken(string token)
        {
            clsLogin login;
            lock (ByToken) return ByToken.TryGetValue(token ?? "", out login) ? login : null;
        }

        bool Fail(string reason)
        {
            ShareString = reason;
            return false;
        }

        static Connection Open(string connectionString)
        {
            Connection conn = new Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
            conn.Open();
            return conn;
        }

        /// <summary>Runs a one-parameter text query.</summary>
        static Recordset Query(Connection conn, string sql, string value)
        {
            Command cmd = new CommandClass();
            cmd.ActiveConnection = conn;
            cmd.CommandType = CommandTypeEnum.adCmdText;
            cmd.CommandText = sql;
            value = value ?? "";
            cmd.Parameters.Append(cmd.CreateParameter("p", DataTypeEnum.adVarWChar, ParameterDirectionEnum.adParamInput, Math.Max(1, value.Length), value));
            object affected;
            return cmd.Execute(out affected, System.Reflection.Missing.Value, -1);
        }

        static string Text(object value)
        {
            return value == null || value is DBNull ? "" : value.ToString();
        }
    }
}

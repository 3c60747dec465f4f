/*
 * Serves two POST lookups of storage positions joined to their warehouse, returning only rows
 * whose bPosEnd is 1. Each action builds an ADO connection string from the caller's data read off
 * the request, with the stored password decrypted. It opens the connection and a transaction, runs
 * a parameterised read through DBhelper.ExecuteReturnT, and commits. Any exception rolls back an
 * open connection and comes back as Flag NG with the message, and the finally block closes the
 * connection. The warehouse-wide lookup checks a Redis cache first and fills it on a miss.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using BriroRen.ControllerTool;
using BriroRen.Models;
using System.Data.SqlClient;
using EVVIVO.Api.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ADODB;

namespace BriroRen.Controllers.AS
{
    /// <summary>
    /// 货位档案
    /// </summary>
    public class PositionController : ApiController
    {
        /// <summary>
        /// 获取货位的单条信息(根据编码)
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Get([FromBody] MP_U8CommonParms commonParms)
        {
            // Flag starts as NG and becomes OK only after the commit, so any exception leaves the
            // result marked as failed.
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            // Declared outside the try so catch and finally can reach it. It stays null if reading
            // the user data or decrypting throws, which the null checks below guard against.
            ADODB.Connection conn = null;

            ControllerHelper apiBase = new ControllerHelper();
            NormalDAL normaldal = new NormalDAL();
            try
            {

                //通过标牌获取U8的连接字符串信息
                MP_U8CommonParms u8Parm = apiBase.GetCurrentUserData(base.Request);
                // The password is kept encrypted in the caller's data and is decrypted only here,
                // straight into the connection string.
                string connString = u8Parm.UfDbName + "password=" + apiBase.Decrypt(u8Parm.UfDbPwd) + ";";
                ADODB.Connection con = new ADODB.Connection();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;

                conn = con;
                conn.Open();
                // Validation runs after the transaction has started, so an empty code goes through
                // the catch, which rolls back and then closes in finally.
                conn.BeginTrans();

                //验证参数
                if (string.IsNullOrEmpty(commonParms.cPosCode))
                {
                    throw new Exception("货位编码不能为空!");
                }

                //拼接SQL语句
                string sql = "\r\n" +
                             "                SELECT P.cPosCode,P.cPosName,W.cWhCode,W.cWhName,ISNULL(W.cWhAddress,'') cWhAddress\r\n" +
                             "                 FROM dbo.Position P  WITH(NOLOCK) INNER JOIN dbo.Warehouse W WITH(NOLOCK) ON W.cWhCode = P.cWhCode\r\n" +
                             "                WHERE p.cPosCode=@cPosCode AND P.bPosEnd=1\r\n                ";
                // The position code is bound as a parameter instead of being concatenated into the
                // SQL text.
                SqlParameter[] parameters = { new SqlParameter("@cPosCode", commonParms.cPosCode) };
                // The row count is not checked, so a code with no matching end-level position
                // still ends with Flag OK.
                List<Position> pols = DBhelper.ExecuteReturnT<Position>(conn, sql, parameters);

                apiResult.Data = pols;
                conn.CommitTrans();
                apiResult.Flag = "OK";
                apiResult.Msg = "";

            }
            catch (Exception ex)
            {
                // State 1 is ADO's open state. Rollback and close are attempted only on a
                // connection that actually opened.
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                    conn.Close();
            }
            return apiResult;
        }

        /// <summary>
        /// 根据仓库编码获取对应货位列表
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetAllByWhCode([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            ADODB.Connection conn = null;

            ControllerHelper apiBase = new ControllerHelper();
            NormalDAL normaldal = new NormalDAL();
            try
            {





                //验证参数
                if (string.IsNullOrEmpty(commonParms.cWhCode))
                {
                    // This check runs before any connection exists, so a missing warehouse code
                    // fails without touching Redis or the database.
                    throw new Exception("仓库编码不能为空!");
                }

                // Uses Redis database 0, and the key holds one entry per account database and
                // warehouse code.
                var redisHelper = new RedisHelper(0);

                // The key is built from U8DbName and the warehouse code. For example, "A" and "01"
                // give BarCode-GetAllByWhCode-A-01.
                var key = "BarCode-GetAllByWhCode-" + apiBase.GetCurrentUserData(base.Request).U8DbName + "-" + commonParms.cWhCode;

                //如果存在
                if (redisHelper.KeyExists(key))
                {
                    var redisResult = redisHelper.StringGet<List<Position>>(key);
                    apiResult.Flag = "OK";
                    apiResult.Data = redisResult;
                    return apiResult;
                }

                //通过标牌获取U8的连接字符串信息
                MP_U8CommonParms u8Parm = apiBase.GetCurrentUserData(base.Request);
                string connString = u8Parm.UfDbName + "password=" + apiBase.Decrypt(u8Parm.UfDbPwd) + ";";

                ADODB.Connection con = new ADODB.ConnectionClass();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;

                conn = con;
                conn.Open();
                conn.BeginTrans();



                //拼接SQL语句=>注意你的基础数据必须要分页返回(参数需要调整), 否则数据量大了,手机来承载导致崩溃,这里可以不用调整所有方法的参数.
                string sql = "\r\n" +
                             "                SELECT P.cPosCode,P.cPosName,W.cWhCode,W.cWhName,ISNULL(W.cWhAddress,'') cWhAddress\r\n" +
                             "                 FROM dbo.Position P  WITH(NOLOCK) INNER JOIN dbo.Warehouse W WITH(NOLOCK) ON W.cWhCode = P.cWhCode\r\n" +
                             "                WHERE W.cWhCode=@cWhCode AND P.bPosEnd=1 ORDER BY P.cPosCode ASC\r\n                ";
                SqlParameter[] parameters = { new SqlParameter("@cWhCode", commonParms.cWhCode) };
                // Rows come back ordered by position code, and the whole warehouse is returned in
                // one list.
                List<Position> pols = DBhelper.ExecuteReturnT<Position>(conn, sql, parameters);
                apiResult.Data = pols;
                //将加入到Redis
                redisHelper.StringSet(key, pols, TimeSpan.FromSeconds(10));


                conn.CommitTrans();
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                    conn.Close();
            }
            return apiResult;
        }
    }
}

/*
 * Serves warehouse records joined to their department name, through one lookup by code and one
 * paged listing. Both actions read the caller's data from the request and build the ADO connection
 * string with the decrypted password. They open a connection and transaction, read Warehouse
 * objects through DBhelper.ExecuteReturnT, and commit. Any exception rolls back an open connection
 * and returns Flag NG with the message, and the finally block closes the connection.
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

namespace BriroRen.Controllers.BasicArchives
{
    /// <summary>
    /// 仓库档案
    /// </summary>
    public class WareHouseController : ApiController
    {
        /// <summary>
        /// 获取仓库的单条信息(根据编码)
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Get([FromBody] MP_U8CommonParms commonParms)
        {
            // Flag stays NG unless the commit succeeds, so every failure path reports NG.
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            NormalDAL normaldal = new NormalDAL();
            ADODB.Connection conn = null;

            ControllerHelper apiBase = new ControllerHelper();
            try
            {

                //通过标牌获取U8的连接字符串信息
                MP_U8CommonParms u8Parm = apiBase.GetCurrentUserData(base.Request);
                // The decrypted password is appended to UfDbName and ends with a semicolon.
                string connString = u8Parm.UfDbName + "password=" + apiBase.Decrypt(u8Parm.UfDbPwd) + ";";

                ADODB.Connection con = new ADODB.ConnectionClass();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;


                conn = con;

                conn.Open();
                conn.BeginTrans();

                // The code is checked only after the connection and transaction are open, so a
                // missing code is rolled back and closed by the catch and finally blocks.
                if (string.IsNullOrEmpty(commonParms.cWhCode))
                {
                    throw new Exception("仓库编码不能为空!");
                }

                //拼接SQL语句
                string sql = "\r\n" +
                             "                SELECT cWhCode,cWhName,cWhAddress,W.cDepCode,D.cDepName,W.bWhPos,W.dWhEndDate \r\n" +
                             "                FROM dbo.Warehouse W WITH(NOLOCK) LEFT JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode = W.cDepCode\r\n" +
                             "                WHERE cWhCode=@cWhCode\r\n                ";
                SqlParameter[] parameters = { new SqlParameter("@cWhCode", commonParms.cWhCode) };
                // The LEFT JOIN keeps warehouses that have no department, leaving cDepName empty
                // for them. An unknown code gives an empty list with Flag OK.
                List<Warehouse> pols = DBhelper.ExecuteReturnT<Warehouse>(conn, sql, parameters);

                apiResult.Data = pols;
                conn.CommitTrans();
                apiResult.Flag = "OK";
                apiResult.Msg = "";

            }
            catch (Exception ex)
            {
                // The connection is set just before Open. If Open itself throws, the connection
                // is not open and has no transaction to roll back.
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
        /// 分页获取仓库档案
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult BatchGet([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            NormalDAL normaldal = new NormalDAL();
            ADODB.Connection conn = null;

            ControllerHelper apiBase = new ControllerHelper();
            try
            {
                MP_U8CommonParms u8Parm = apiBase.GetCurrentUserData(base.Request);
                string connString = u8Parm.UfDbName + "password=" + apiBase.Decrypt(u8Parm.UfDbPwd) + ";";

                ADODB.Connection con = new ADODB.ConnectionClass();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;


                conn = con;
                conn.Open();
                conn.BeginTrans();

                // Both values must be nonzero. Negative values are not rejected here and flow into
                // the range computed below.
                if (commonParms.PageIndex == 0 || commonParms.PageSize == 0)
                {
                    throw new Exception("页大小和页码不能为空!");
                }

                //拼接SQL语句=>注意你的基础数据必须要分页返回(参数需要调整), 否则数据量大了,手机来承载导致崩溃,这里可以不用调整所有方法的参数.

                string sql = string.Format(@"
                SELECT idx,cWhCode,cWhName,cWhAddress,cDepCode,cDepName,bWhPos,dWhEndDate  FROM 
                (
	                SELECT ROW_NUMBER() OVER(ORDER BY W.cWhCode ASC) AS idx,cWhCode,cWhName,cWhAddress,W.cDepCode,D.cDepName,W.bWhPos,W.dWhEndDate 
	                FROM dbo.Warehouse W WITH(NOLOCK) LEFT JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode = W.cDepCode
                )W WHERE W.idx BETWEEN {0} AND {1} ORDER BY W.cWhCode ASC
                ", (commonParms.PageIndex - 1) * commonParms.PageSize + 1, (commonParms.PageIndex - 1) * commonParms.PageSize + commonParms.PageSize);

                // The row range is inlined through string.Format, so no parameters are passed.
                // Page 3 with size 20 selects idx 41 through 60, and page 1 selects 1 through
                // PageSize. ROW_NUMBER orders by cWhCode, so pages stay stable while the table is
                // unchanged.
                List<Warehouse> pols = DBhelper.ExecuteReturnT<Warehouse>(conn, sql, null);

                conn.CommitTrans();
                apiResult.Flag = "OK";
                // Data is assigned after the commit, so if the commit throws, the result carries
                // no rows.
                apiResult.Data = pols;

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

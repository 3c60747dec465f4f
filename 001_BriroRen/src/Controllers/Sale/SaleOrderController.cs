/*
 * Audits and un-audits a sales order through SaleOrderDAL.Verify, and both actions accept
 * anonymous callers. Each builds its connection and a U8 login object from
 * SystemController.GetU8CommonParms rather than from the request. It opens the connection without
 * a transaction and passes the VouchId, connection and login object to Verify, which reports
 * failure through a ref message. The finally block closes the connection and shuts down the login
 * object through NormalDAL.InvokeMethod, whether the call succeeds, throws or returns early.
 */
using System;
using System.Web.Http;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using System.Data.SqlClient;
using ADODB;
using EVVIVO.Api.Model;
using Newtonsoft.Json;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;

namespace BriroRen.Controllers.Sale
{
    public class SaleOrderController : ApiController
    {
        /// <summary>
        /// 实例化单据保存核心 
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = new VouchSaveCore();

        /// <summary>
        /// These static settings are shared by every request: null properties are skipped, and
        /// dates use the yyyy-MM-dd HH:mm:ss pattern.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"///日期反序列化格式

        };


        /// <summary>
        /// 销售订单--审核
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            //反射调用U8Login组件
            object u8Login = null;
            ControllerHelper apiBase = new ControllerHelper();
            try
            {

                MP_U8CommonParms u8Parm = SystemController.GetU8CommonParms();
                // The password is appended exactly as GetU8CommonParms returns it, with no Decrypt
                // call here.
                string connString = u8Parm.UfDbName + "password=" + u8Parm.UfDbPwd + ";";
                // The login object is created with "SA" before the connection opens. If a later
                // step throws, the finally block still shuts it down.
                u8Login = apiBase.GetCurrentU8Object(u8Parm, "SA");

                Connection con = new ADODB.Connection();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;
                conn = con;
                conn.Open();
                SaleOrderDAL dal = new SaleOrderDAL();
                string u8ErrMsg = "";
                // The fourth argument, true, selects audit, while UnVerify passes false. A
                // non-empty u8ErrMsg marks failure, and that text becomes the result message.
                dal.Verify(commonParms.VouchId, conn, u8Login, true, false, ref u8ErrMsg);
                if (u8ErrMsg != "")
                {
                    apiResult.Msg = u8ErrMsg;
                    // Returning inside the try still runs the finally block, so the connection and
                    // login object are released.
                    return apiResult;
                }
                else
                {
                    apiResult.Msg = "审核销售订单成功!";
                    apiResult.Flag = "OK";
                }

            }
            catch (System.Exception ex)
            {
                // If the body is null, the access to VouchId above throws and lands here, and the
                // null-conditional leaves the id suffix empty.
                apiResult.Msg = "审核销售订单失败:" + ex.Message + commonParms?.VouchId;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                    conn.Close();
                // The login object is held as a plain object, so ShutDown is invoked by name
                // through NormalDAL.
                if (u8Login != null)
                    new NormalDAL().InvokeMethod(u8Login, "ShutDown", null, null, null);
            }
            return apiResult;

        }
        /// <summary>
        /// 销售订单--弃审核
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            //反射调用U8Login组件
            object u8Login = null;
            ControllerHelper apiBase = new ControllerHelper();
            try
            {

                MP_U8CommonParms u8Parm = SystemController.GetU8CommonParms();
                string connString = u8Parm.UfDbName + "password=" + u8Parm.UfDbPwd + ";";
                // This obtains the same "SA" login object as Verify, and it is shut down in
                // finally.
                u8Login = apiBase.GetCurrentU8Object(u8Parm, "SA");

                Connection con = new ADODB.Connection();
                con.ConnectionString = connString;
                con.ConnectionTimeout = 30;
                conn = con;
                conn.Open();
                SaleOrderDAL dal = new SaleOrderDAL();
                string u8ErrMsg = "";
                // Passing false selects un-audit. Everything else matches Verify, including
                // treating a non-empty u8ErrMsg as failure.
                dal.Verify(commonParms.VouchId, conn, u8Login, false, false, ref u8ErrMsg);
                if (u8ErrMsg != "")
                {
                    apiResult.Msg = u8ErrMsg;
                    return apiResult;
                }
                else
                {
                    apiResult.Msg = "弃审销售订单成功!";
                    apiResult.Flag = "OK";
                }

            }
            catch (System.Exception ex)
            {
                apiResult.Msg = "弃审销销售订单失败:" + ex.Message + commonParms?.VouchId;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                    conn.Close();
                if (u8Login != null)
                    new NormalDAL().InvokeMethod(u8Login, "ShutDown", null, null, null);
            }
            return apiResult;
        }
    }
}

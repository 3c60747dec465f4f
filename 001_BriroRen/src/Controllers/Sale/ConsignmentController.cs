/*
 * Provides Web API actions that verify and unverify a dispatch document through DispatchDAL and
 * delete a sale-out document through SaleOutDAL. Verify and UnVerify allow anonymous calls and
 * take their U8 parameters from SystemController.GetU8CommonParms. They use the "SA" API object,
 * open no transaction, and learn of DAL errors both through exceptions and through an errMsg
 * string. Delete instead resolves the caller from the request, uses the "ST" object and wraps its
 * work in a transaction.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.AS;
using EVVIVO.Api.Model.XS;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Web.Http;

namespace BriroRen.Controllers.Sale
{
    public class ConsignmentController : ApiController
    {
        private static readonly VouchSaveCore vouchSaveCore = new VouchSaveCore();
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"//值为需要的转化格式；只有在NullValueHandling.Ignore,情况下才有效
        };

        /// <summary>
        /// 审核发货单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult Verify([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            ADODB.Connection conn = null;
            object objSA = null;
            ControllerHelper hp = new ControllerHelper();
            MP_U8CommonParms data = null;
            NormalDAL bal = new NormalDAL();
            try
            {
                // Parameters come from SystemController, not from a request token, so these calls
                // do not depend on the caller's Authorization header.
                data = SystemController.GetU8CommonParms();

                // The stored password is appended as held, without the Decrypt step used in
                // ExceptionFilter. UfDbName must end with a separator for the pair to parse.
                string dbstr = data.UfDbName + "password=" + data.UfDbPwd + ";";
                //判断调用那版本的API
                objSA = hp.GetCurrentU8Object(data, "SA");

                conn = new ADODB.Connection()
                {
                    ConnectionString = dbstr,
                    ConnectionTimeout = 30
                };
                // No transaction is begun on this connection, so the catch has nothing to roll
                // back.
                conn.Open();

                DispatchDAL dispatchDAL = new DispatchDAL();
                string errMsg = "";
                // The fourth argument is true here and false in UnVerify; the fifth is false in
                // both.
                dispatchDAL.Verify(commonParms.VouchId, conn, objSA, true, false,ref errMsg);
                // A non-empty errMsg becomes the message with Flag still NG. The early return
                // still runs the finally block, which closes the connection and shuts down objSA.
                if (errMsg != "")
                {
                    apiResult.Msg = errMsg;
                    return apiResult;
                }
                apiResult.Msg = "审核发货单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                // The VouchId is appended right after the exception text: message "timeout" with
                // VouchId 15 gives 审核发货单失败:timeout15. With a null body, commonParms?. yields null
                // and nothing is appended.
                apiResult.Msg = "审核发货单失败:" + ex.Message + commonParms?.VouchId;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (objSA != null)
                {
                    bal.InvokeMethod(objSA, "ShutDown", null);
                }
            }
            return apiResult;
        }


        /// <summary>
        /// 弃审发货单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult UnVerify([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            ADODB.Connection conn = null;
            object objSA = null;
            ControllerHelper hp = new ControllerHelper();
            MP_U8CommonParms data = null;
            NormalDAL bal = new NormalDAL();
            try
            {
                data = SystemController.GetU8CommonParms();

                string dbstr = data.UfDbName + "password=" + data.UfDbPwd + ";";
                //判断调用那版本的API
                objSA = hp.GetCurrentU8Object(data, "SA");

                conn = new ADODB.Connection()
                {
                    ConnectionString = dbstr,
                    ConnectionTimeout = 30
                };
                conn.Open();

                DispatchDAL dispatchDAL = new DispatchDAL();
                string errMsg = "";
                // Same call as Verify but with the fourth argument false.
                dispatchDAL.Verify(commonParms.VouchId, conn, objSA, false, false,ref errMsg);
                if (errMsg != "")
                {
                    apiResult.Msg = errMsg;
                    return apiResult;
                }
                apiResult.Msg = "弃审发货单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "弃审销发货单失败:" + ex.Message + commonParms?.VouchId;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (objSA != null)
                {
                    bal.InvokeMethod(objSA, "ShutDown", null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 删除销售出库单接口
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };
            ADODB.Connection conn = null;
            object objAPI = null;
            ControllerHelper hp = new ControllerHelper();
            NormalDAL bal = new NormalDAL();
            try
            {
                // Unlike Verify and UnVerify, Delete takes the user from the request and uses the
                // ST API object, whose UfDbName gives the connection string.
                MP_U8CommonParms data = hp.GetCurrentUserData(Request);
                objAPI = hp.GetCurrentU8Object(data, "ST");
                string connstr = bal.InvokeProperty(objAPI, "UfDbName");

                conn = new ADODB.Connection()
                {
                    ConnectionString = connstr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();
                SaleOutDAL bus = new SaleOutDAL();
                // Deletes the sale-out document inside the transaction. An exception rolls it back
                // and returns NG with the exception message.
                bus.Delete(commonParms.VouchId, objAPI, conn);
                conn.CommitTrans();
                apiResult.Msg = "删除销售出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "删除销售出库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (objAPI != null)
                {
                    bal.InvokeMethod(objAPI, "ShutDown", null);
                }
            }
            return apiResult;
        }
    }
}

/*
 * Exposes HTTP POST endpoints for U8 "other outbound" vouchers: batch saving, verifying,
 * unverifying, deleting, reading one voucher by code, and a handheld-device path that first runs a
 * stored procedure over scanned lines. The write endpoints share one shape: get the caller's
 * parameters, get a U8 login object for the "ST" module, open an ADODB connection, begin a
 * transaction, call a DAL or the shared VouchSaveCore, and commit. On an exception they roll back
 * and report the message in an NG result. Their finally blocks close an open connection and call
 * ShutDown on the login object. Add and AddByPDA save while holding the shared vouchSaveCore lock.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Util;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Xml;//引入XmlDocument类
using EVVIVO.Api.CO;

namespace BriroRen.Controllers
{
    /// <summary>
    /// 其他出库单控制器
    /// </summary>
    public class OtherOutController : ApiController
    {
        /// <summary>
        /// SystemController's instance, shared by the whole process. Add and AddByPDA use it as
        /// the lock object, so saves run one at a time within this process.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;
        /// <summary>
        /// Used only to turn request bodies into the actionParams text. Null properties are
        /// dropped, and dates are written as "2024-01-31 08:05:09". Quoting ':' makes it a literal
        /// colon rather than the culture's time separator.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };
        /// <summary>
        /// OtherOut 新增其他出库单信息 支持批量新增
        /// </summary>
        /// <param name="listVouchDatas">请求参数</param>
        /// <remarks>
        /// >> OtherOut 新增其他出库单信息 支持批量新增 
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult Add([FromBody] List<MP_SaveVouchDatas<OtherOut>> listVouchDatas)
        {
            // Saves only the elements whose Inum is exactly "OtherOut"; any other element is
            // skipped and adds no entry to Data. For example, a batch of three with one
            // "PurchaseIn" element returns two results. All saves share one transaction, so if the
            // third save fails, the first two are rolled back as well. An empty list commits an
            // empty transaction and returns OK with an empty list. A null list throws in the
            // foreach inside the try and returns NG.
            string inum = "OtherOut";
            string action = "Add";
            string busName = "其他出库单";
            string OK = "OK";
            string NG = "NG";
            // Starts as NG, so any path that never reaches the success assignments reports
            // failure.
            MP_ApiResult result = new MP_ApiResult() { Flag = NG, Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            ControllerHelper help = new ControllerHelper();
            DateTime execStartDateTime = DateTime.Now;
            DateTime execEndDaTime;
            MP_U8CommonParms p = null;
            NormalDAL dal = new NormalDAL();
            // Serialized before the try, so the same text is available to the success record, the
            // failure log and every OtherOutAdd call. A null body serializes to "null" rather than
            // throwing.
            string actionParams = JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);//返回参数信息
            try
            {

                // p is declared outside the try so the catch can read it. If this call throws, p
                // is still null, which is why the log below uses p?.
                p = help.GetCurrentUserData(Request);
                // The login object is held until finally, which calls ShutDown on it whether the
                // save succeeded or not.
                u8Login = help.GetCurrentU8Object(p, "ST");

                // Unlike GetOtherOutData and AddByPDA, the connection string here is read from the
                // login object itself.
                string UfDbName = dal.InvokeProperty(u8Login, "UfDbName"); //U8 DB连接字符串

                u8Connection = new Connection()
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30
                };
                u8Connection.Open();
                // The transaction is opened before the lock is taken, so a request waiting for the
                // lock already holds an open transaction.
                u8Connection.BeginTrans();
                List<MP_SaveVouchResult> mP_SaveVouchResults = new List<MP_SaveVouchResult>();
                // Holds the same object AddByPDA locks, so the two endpoints never save at the
                // same time within this process.
                lock (vouchSaveCore)
                {
                    foreach (MP_SaveVouchDatas<OtherOut> vouchData in listVouchDatas)
                    {
                        // string.Equals is an ordinal, case-sensitive comparison, so "otherout" is
                        // skipped. A null Inum throws and fails the whole batch.
                        if (vouchData.Inum.Equals(inum))
                        {
                            // Each call receives actionParams, which holds the whole batch's JSON
                            // and not just this voucher. All calls use the same connection, so
                            // they all run in the one transaction.
                            MP_SaveVouchResult vouchResult = vouchSaveCore.OtherOutAdd(u8Login, u8Connection, vouchData.Data, p, inum, action, actionParams);
                            mP_SaveVouchResults.Add(vouchResult);
                        }

                    }
                }
                result.Msg = "";
                result.Data = mP_SaveVouchResults;
                result.Flag = OK;
                // Records the batch tagged "OtherOut-OK" before CommitTrans. If the commit throws,
                // the catch also records it tagged "OtherOut-NG".
                help.SaveTxtData(actionParams, inum + "-" + OK);
                // Only this commit makes the saved vouchers permanent. Every earlier step can
                // still be undone by the rollback in the catch.
                u8Connection.CommitTrans();
            }
            catch (Exception e)
            {
                // The connection is not open when the failure happens before or in Open, for
                // example during login. In that case there is nothing to roll back.
                if (u8Connection != null && u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen) u8Connection.RollbackTrans();
                // Flag and Data are reset because the failure can happen after they were set to
                // success, for example in CommitTrans.
                result.Flag = NG;
                result.Data = null;
                result.Msg = "新增其他出库单失败:" + e.Message;
                help.SaveTxtData(actionParams, inum + "-" + NG);
                // The end time is taken here so that ExecCostTime covers everything up to the
                // failure. For example, a start at 10:00:00.000 and an end at 10:00:01.250 log
                // 1250.
                execEndDaTime = DateTime.Now;
                // The failure is logged for the batch as a whole, so VouchCode is empty and
                // VouchID is 0 rather than pointing at one voucher.
                KL_BAR_WebApiLogs logs = new KL_BAR_WebApiLogs
                {
                    Action = action,
                    ActionParms = actionParams,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (execEndDaTime - execStartDateTime).TotalMilliseconds,
                    ExecStartTime = execStartDateTime,
                    ExecEndTime = execEndDaTime,
                    ExecFlag = false,
                    ExecResult = result.Msg,
                    UserID = p?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存其他出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(p?.DeviceMAC) ? "" : p.DeviceMAC
                };
                // If the connection was opened, it is still open here because it is closed only in
                // finally. Its transaction has already been rolled back above.
                help.SaveLogs(u8Connection, logs);
            }
            finally
            {


                // The connection stays null if the failure came before it was created, and closing
                // is attempted only when it is open.
                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                // Runs even when the connection was never opened, so a login obtained before a
                // failed Open is still shut down.
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }
        /// <summary>
        /// Verify 审核其他出库单
        /// </summary>
        /// <param name="commonParms">请求参数</param>
        /// <remarks>
        /// >> Verify 审核其他出库单
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            // The voucher comes from the body's VouchId, while the request's own user data is used
            // only to obtain the login object.
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            // null1 exists only because IsFlowEnabled takes a ref string. Its value is not read
            // again here.
            string null1 = String.Empty;
            ControllerHelper help = new ControllerHelper();
            NormalDAL dal = new NormalDAL();
            try
            {
                MP_U8CommonParms p = help.GetCurrentUserData(Request);
                u8Login = help.GetCurrentU8Object(p, "ST");
                string UfDbName = dal.InvokeProperty(u8Login, "UfDbName");//U8 DB连接字符串
                u8Connection = new Connection()
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30
                };
                u8Connection.Open();
                u8Connection.BeginTrans();
                WorkFlowDAL flowDAL = new WorkFlowDAL();
                // When approval workflow is enabled for other outbound vouchers, this endpoint
                // refuses. The exception rolls back the still-empty transaction and is returned as
                // the failure message.
                bool isFlowEnabled = flowDAL.IsFlowEnabled(u8Connection, VouchCardNumber.OtherOutVouch, ref null1);
                if (isFlowEnabled)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }
                OtherOutDAL othOutDAL = new OtherOutDAL();
                // OtherOutDAL.Verify works on the same connection, so its changes are committed
                // only together, on the next line.
                othOutDAL.Verify(commonParms.VouchId, u8Login, u8Connection);
                u8Connection.CommitTrans();
                result.Msg = "审核其他出库单成功!";
                result.Flag = "OK";
            }
            catch (Exception e)
            {
                if (u8Connection != null && u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen) u8Connection.RollbackTrans();
                result.Msg = "审核其他出库单失败:" + e.Message;
            }
            finally
            {

                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }
        /// <summary>
        /// UnVerify 弃审其他出库单
        /// </summary>
        /// <param name="commonParms">请求参数</param>
        /// <remarks>
        /// >> UnVerify 弃审其他出库单
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            // Same flow as Verify, but it reverses the verification. It is refused under the same
            // workflow condition.
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            ControllerHelper help = new ControllerHelper();
            NormalDAL dal = new NormalDAL();
            string null1 = string.Empty;
            try
            {
                MP_U8CommonParms p = help.GetCurrentUserData(Request);
                u8Login = help.GetCurrentU8Object(p, "ST");
                string UfDbName = dal.InvokeProperty(u8Login, "UfDbName");//U8 DB连接字符串
                u8Connection = new Connection()
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30
                };
                u8Connection.Open();
                u8Connection.BeginTrans();
                WorkFlowDAL flowDAL = new WorkFlowDAL();
                // Repeats the workflow check from Verify, so unverifying is blocked exactly when
                // verifying is.
                bool isFlowEnabled = flowDAL.IsFlowEnabled(u8Connection, VouchCardNumber.OtherOutVouch, ref null1);
                if (isFlowEnabled)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!");
                }
                OtherOutDAL othOutDAL = new OtherOutDAL();
                // Runs inside the transaction, so a failure inside UnVerify leaves the voucher as
                // it was after the rollback.
                othOutDAL.UnVerify(commonParms.VouchId, u8Login, u8Connection);
                u8Connection.CommitTrans();
                result.Msg = "弃审其他出库单成功!";
                result.Flag = "OK";
            }
            catch (Exception e)
            {
                if (u8Connection != null && u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen) u8Connection.RollbackTrans();
                result.Msg = "弃审其他出库单失败:" + e.Message;
            }
            finally
            {

                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }
        /// <summary>
        /// Delete 删除其他出库单
        /// </summary>
        /// <param name="commonParms">请求参数</param>
        /// <remarks>
        /// >> Delete 删除其他出库单
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult Delete([FromBody] MP_U8CommonParms commonParms)
        {
            // Unlike Verify and UnVerify, no workflow check is made before deleting.
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            ControllerHelper help = new ControllerHelper();
            NormalDAL dal = new NormalDAL();
            try
            {
                MP_U8CommonParms p = help.GetCurrentUserData(Request);
                u8Login = help.GetCurrentU8Object(p, "ST");
                string UfDbName = dal.InvokeProperty(u8Login, "UfDbName");//U8 DB连接字符串
                u8Connection = new Connection()
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30
                };
                u8Connection.Open();
                u8Connection.BeginTrans();
                OtherOutDAL dal1 = new OtherOutDAL();
                // The voucher is chosen by the body's VouchId, and the delete becomes permanent
                // only with the commit that follows.
                dal1.Delete(commonParms.VouchId, u8Login, u8Connection);
                u8Connection.CommitTrans();
                result.Msg = "删除其他出库单成功!";
                result.Flag = "OK";
            }
            catch (Exception e)
            {
                if (u8Connection != null && u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen) u8Connection.RollbackTrans();
                result.Msg = "删除其他出库单失败:" + e.Message;
            }
            finally
            {

                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }
        /// <summary>
        /// GetOtherOutData 获取其他出库单详细信息
        /// </summary>
        /// <param name="commonParms">请求参数</param>
        /// <remarks>
        /// >> GetOtherOutData 获取其他出库单详细信息
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult GetOtherOutData([FromBody] MP_U8CommonParms commonParms)
        {
            // A read-only lookup by voucher code: it opens no transaction and creates no login
            // object.
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ControllerHelper help = new ControllerHelper();
            MP_U8CommonParms p = help.GetCurrentUserData(Request);
            // "password=" is appended directly, so UfDbName must already end in a separator. For
            // example, "A;" becomes "A;password=pwd;". The stored password is decrypted here.
            string connectionString = p.UfDbName + "password=" + help.Decrypt(p.UfDbPwd) + ";";
            Connection u8Connection = new Connection()
            {
                ConnectionString = connectionString,
                ConnectionTimeout = 30
            };
            // An empty code returns before any connection is opened.
            if (String.IsNullOrEmpty(commonParms.VouchCode))
            {
                result.Msg = "单据号不能为空!";
                return result;
            }
            // Open is called before the try, so the finally's Close runs only once the connection
            // is open.
            u8Connection.Open();
            try
            {
                // Each single quote is doubled so the code fits inside the quoted SQL literal. For
                // example, O'1 becomes O''1.
                string vouchCode = commonParms.VouchCode.Replace("'", "''");
                //取出单据的表头信息
                string sqlText =
                $@"
            SELECT * FROM dbo.KCOtherOutH WHERE ccode='{vouchCode}';
            SELECT pb.* FROM dbo.KCOtherOutB pb WITH(NOLOCK) INNER JOIN dbo.KCOtherOutH pa WITH(NOLOCK) ON pb.id=pa.ID WHERE pa.cCode='{vouchCode}';
            ";
                // The batch returns two tables: the header rows for the code, then the detail rows
                // joined to those headers by id.
                System.Data.DataSet ds = DBhelper.ExecuteReturnDs(u8Connection, sqlText, null);
                // Both tables must be present and at least one header row must exist. If several
                // headers share the code, only the first is returned as bill, but lineList holds
                // the detail rows of all of them.
                if (ds.Tables.Count == 2 && ds.Tables[0].Rows.Count >= 1)
                {
                    KCOtherOutH bill = DBhelper.ConvertDtToModel<KCOtherOutH>(ds.Tables[0]).FirstOrDefault();
                    List<KCOtherOutB> lineList = DBhelper.ConvertDtToModel<KCOtherOutB>(ds.Tables[1]);
                    // An anonymous object, so callers see properties named bill and lineList.
                    result.Data = new { bill, lineList };
                    result.Msg = "";
                    result.Flag = "OK";
                }
                else
                {
                    // Flag keeps its initial NG value.
                    result.Msg = "获取数据失败:当前单据不存在请检查!";
                }

            }
            finally
            {
                u8Connection.Close();
            }
            return result;
        }


        /// <summary>
        /// VerifyByPDA 审核其他出库单
        /// </summary>
        /// <param name="Parms">请求参数</param>
        /// <remarks>
        /// >> VerifyByPDA 审核其他出库单
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        public MP_ApiResult VerifyByPDA([FromBody] List<MP_VerifyByPDA> Parms)
        {
            // Verifies a voucher from scanned lines. The lines are first passed as XML to
            // dbo.s_g_VerifyByPDA, then the voucher is verified through OtherOutDAL, all in one
            // transaction.
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            string null1 = String.Empty;
            ControllerHelper help = new ControllerHelper();
            NormalDAL dal = new NormalDAL();
            try
            {
                MP_U8CommonParms p = help.GetCurrentUserData(Request);
                u8Login = help.GetCurrentU8Object(p, "ST");
                string UfDbName = dal.InvokeProperty(u8Login, "UfDbName");//U8 DB连接字符串
                u8Connection = new Connection()
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30
                };
                u8Connection.Open();
                u8Connection.BeginTrans();
                WorkFlowDAL flowDAL = new WorkFlowDAL();
                // The workflow check runs before the null check on Parms, so with workflow enabled
                // an empty body still reports the workflow message.
                bool isFlowEnabled = flowDAL.IsFlowEnabled(u8Connection, VouchCardNumber.OtherOutVouch, ref null1);
                if (isFlowEnabled)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }
                // Parms is checked inside the try, so an empty list becomes an NG result rather
                // than an unhandled exception.
                if (Parms == null || Parms.Count < 1)
                {
                    throw new Exception("传入数据不能为空!");
                }

                #region 为下发验证的数据合并当前XML
                // Builds one Details element per scanned line under a Voucher root. For example,
                // one line gives <Voucher><Details autoid="5" cposcode="A1" VouchId="9"
                // cBarCode="X" iQuantity="2" iRowNo="1" /></Voucher>.
                XmlDocument xml = new XmlDocument();
                XmlElement ListRoot = xml.CreateElement("Voucher");
                XmlElement Detail = null;
                xml.AppendChild(ListRoot);
                // Selects the Voucher root appended just above, which is the same node as
                // ListRoot.
                XmlNode xNode = xml.SelectSingleNode("Voucher");

                foreach (var line in Parms)
                {
                    Detail = xml.CreateElement("Details");
                    Detail.SetAttribute("autoid", line.autoid.ToString());
                    Detail.SetAttribute("cposcode", line.cposcode);
                    Detail.SetAttribute("VouchId", line.VouchId.ToString());
                    Detail.SetAttribute("cBarCode", line.cBarCode);
                    Detail.SetAttribute("iQuantity", line.iQuantity.ToString());
                    Detail.SetAttribute("iRowNo", line.iRowNo.ToString());
                    xNode.AppendChild(Detail);
                }

                // The XML is passed to the procedure as one text parameter whose declared size holds
                // XML of any length.
                List<ADODB.Parameter> parms = new List<ADODB.Parameter>();
                ADODB.Parameter p1 = new ADODB.Parameter()
                {
                    Name = "@VerifyDatas",
                    Type = ADODB.DataTypeEnum.adLongVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = int.MaxValue,
                    Value = xml.OuterXml
                };
                // Tells the procedure which kind of voucher the lines belong to.
                ADODB.Parameter p2 = new ADODB.Parameter()
                {
                    Name = "@VouchName",
                    Type = ADODB.DataTypeEnum.adVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = 100,
                    Value = "OtherOut"
                };
                parms.Add(p1);
                parms.Add(p2);
                #endregion



                // The procedure runs on the transaction's connection, so what it changes is
                // committed or rolled back together with the verify that follows.
                System.Data.DataTable dtResult = DBhelper.ExecuteProc(u8Connection, "dbo.s_g_VerifyByPDA", parms);

                OtherOutDAL othOutDAL = new OtherOutDAL();
                // Only the first line's VouchId is verified. For lines with VouchId 9, 9 and 12,
                // voucher 9 is verified, although all three lines went to the procedure.
                othOutDAL.Verify(Parms[0].VouchId, u8Login, u8Connection);
                u8Connection.CommitTrans();
                result.Msg = "审核其他出库单成功!";
                result.Flag = "OK";
            }
            catch (Exception e)
            {
                // The rollback undoes the procedure's work as well as the DAL verify, when the
                // connection is open.
                if (u8Connection != null && u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen) u8Connection.RollbackTrans();
                result.Msg = "审核其他出库单失败:" + e.Message;
            }
            finally
            {
                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }

        /// <summary>
        /// OtherOut 新增其他出库单信息 支持批量新增 PDA适用
        /// </summary>
        /// <param name="listVouchDatas">请求参数</param>
        /// <remarks>
        /// >> OtherOut 新增其他出库单信息 支持批量新增 PDA适用
        /// </remarks>
        /// <response code="200">{Code:404,Message:"返回信息!"}</response>  
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody] List<MP_SaveVouchDatas<OtherOut>> listVouchDatas)
        {
            // The handheld-device variant of Add. It gets its U8 parameters from SystemController
            // rather than from the request, and opens the connection only after taking the lock.
            string inum = "OtherOut";
            string action = "AddByPDA";
            string busName = "其他出库单";
            string OK = "OK";
            string NG = "NG";
            MP_ApiResult result = new MP_ApiResult() { Flag = NG, Msg = "" };
            Connection u8Connection = null;
            object u8Login = null;
            ControllerHelper help = new ControllerHelper();
            DateTime execStartDateTime = DateTime.Now;
            DateTime execEndDaTime;
            MP_U8CommonParms p = null;
            NormalDAL dal = new NormalDAL();
            // As in Add, this runs before any change to the data. Edits made below, such as
            // cDefine3, do not appear in the logged text.
            string actionParams = JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);//返回参数信息
            // True only between BeginTrans and CommitTrans. A failure after the commit, for
            // example in SaveTxtData, therefore attempts no rollback.
            bool inTrans = false;
            try
            {
                // The parameters come from SystemController.GetU8CommonParms and not from the
                // request.
                p = SystemController.GetU8CommonParms();
                // The connection string is built from p, as in GetOtherOutData, but the stored
                // password is appended without a Decrypt call.
                string connectionString = p.UfDbName + "password=" + p.UfDbPwd + ";";
                // The login object is still obtained, because OtherOutAdd needs it and finally
                // shuts it down. It is not used for the connection string.
                u8Login = help.GetCurrentU8Object(p, "ST");

                u8Connection = new Connection()
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 30
                };
                List<MP_SaveVouchResult> mP_SaveVouchResults = new List<MP_SaveVouchResult>();
                // This class's vouchSaveCore is SystemController.vouchSaveCore, so this method
                // serializes with Add and with every other save that locks that object.
                lock (SystemController.vouchSaveCore)
                {
                    // Opening and beginning the transaction inside the lock means a waiting
                    // request holds no open transaction, unlike in Add.
                    u8Connection.Open();
                    u8Connection.BeginTrans();
                    inTrans = true;
                    foreach (MP_SaveVouchDatas<OtherOut> vouchData in listVouchDatas)
                    {
                        if (vouchData.Inum.Equals(inum))
                        {
                            // The request's own object is changed: cDefine3 takes the header's
                            // cCode before saving, so the voucher number given by the device is
                            // kept on the saved record.
                            OtherOut otherOut = vouchData.Data;
                            //PDA以制定单据号为主
                            otherOut.iHead.cDefine3 = otherOut.iHead.cCode;
                            // As in Add, every voucher in the batch shares one transaction. If a
                            // later voucher fails, the ones before it are rolled back with it.
                            MP_SaveVouchResult vouchResult = vouchSaveCore.OtherOutAdd(u8Login, u8Connection, otherOut, p, inum, action, actionParams);
                            mP_SaveVouchResults.Add(vouchResult);
                        }

                    }
                    // The commit happens inside the lock, so the next batch cannot begin saving
                    // until this one is final.
                    u8Connection.CommitTrans();
                    inTrans = false;
                }
                result.Msg = "";
                result.Data = mP_SaveVouchResults;
                result.Flag = OK;
                // Recorded only after the commit, so an OK record here means the batch was
                // committed.
                help.SaveTxtData(actionParams, inum + "-" + OK);

            }
            catch (Exception e)
            {
                // The rollback here undoes the whole batch, if its transaction had begun.
                if (inTrans) u8Connection.RollbackTrans();
                // Unlike Add, Flag and Data are not reset, since neither is set before the commit
                // inside the lock.
                result.Msg = "新增其他出库单失败:" + e.Message;
                help.SaveTxtData(actionParams, inum + "-" + NG);
                execEndDaTime = DateTime.Now;
                // Logged for the batch as a whole, with VouchCode empty and VouchID 0, and the
                // duration taken from the start of the method.
                KL_BAR_WebApiLogs logs = new KL_BAR_WebApiLogs
                {
                    Action = action,
                    ActionParms = actionParams,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (execEndDaTime - execStartDateTime).TotalMilliseconds,
                    ExecStartTime = execStartDateTime,
                    ExecEndTime = execEndDaTime,
                    ExecFlag = false,
                    ExecResult = result.Msg,
                    UserID = p.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存其他出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(p.DeviceMAC) ? "" : p.DeviceMAC
                };
                // Passes the same connection, which is still open here if it was opened, with its
                // transaction already rolled back.
                help.SaveLogs(u8Connection, logs);
            }
            finally
            {


                // The connection is closed only when open. It exists but was never opened if the
                // failure happened while waiting for or entering the lock.
                if (u8Connection != null)
                {
                    if (u8Connection.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                    { u8Connection.Close(); }

                }
                // Shuts down the login object obtained from GetCurrentU8Object, on both success
                // and failure.
                if (u8Login != null)
                {
                    dal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return result;
        }
    }
}

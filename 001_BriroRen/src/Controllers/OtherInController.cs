/*
 * Serves HTTP POST actions for the other-receipt voucher: verify, approve, unapprove, unverify,
 * delete, add (from the web side and from PDA scans) and read. Every write action except AddByPDA
 * follows one path. It resolves the caller from the request and creates a U8 login COM object for
 * the "ST" module. It uses that object's UfDbName property as an ADODB connection string, opens a
 * transaction, and hands the work to OtherInDAL or the shared VouchSaveCore. It then commits and
 * reports Flag "OK" or "NG" with a message. On failure it rolls back while the connection is open,
 * and finally blocks close the connection and call ShutDown on the COM object. The read actions
 * build their own connection string from the user's stored database name and decrypted password,
 * run SQL with no transaction, and let exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Xml;
using ADODB;
using ConnectionClass = ADODB.ConnectionClass;

using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.Model.MP_Models;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using Newtonsoft.Json;
using ST = EVVIVO.Api.Model.ST;

namespace BriroRen.Controllers
{
    /// <summary>
    /// 其它入库单
    /// </summary>
    public class OtherInController : ApiController
    {
        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            // The result starts as a failure with an empty message and becomes "OK" only after the
            // commit succeeds, so every exception path returns "NG".
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            var normalDal = new NormalDAL();
            // sExc receives the workflow check's error text by ref and is not read afterwards.
            string sExc = string.Empty;
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                // The login object is kept outside the try so finally can shut it down even when a
                // later step throws.
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                // The login object's UfDbName property is used as the complete ADODB connection
                // string.
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");

                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                // Blank user, password and options are passed because the credentials come from
                // the connection string.
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                // One transaction covers the workflow check and the DAL verify, so a failure in
                // either leaves nothing committed.
                conn.BeginTrans();

                //判断该单据是否启用审批流
                WorkFlowDAL wfDal = new WorkFlowDAL();
                // When approval workflow is enabled for this voucher type, direct verification is
                // refused. The exception goes to the catch, which rolls back and prefixes the
                // failure text.
                bool isEnable = wfDal.IsFlowEnabled(conn, VouchCardNumber.OtherInVouch, ref sExc);
                if (isEnable)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }

                var bus = new OtherInDAL();
                // The verification runs on this open connection, so its changes become permanent
                // only at the commit below.
                bus.Verify(commonParms.VouchId, U8Login, conn);
                    
                conn.CommitTrans();

                r.Msg = "审核其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                // A rollback is tried only while the connection is open; if Open itself failed
                // there is no transaction to undo.
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }

                r.Msg = "审核其他入库单失败:" + ex.Message;
            }
            finally
            {

                // Closing runs on both success and failure; the state check skips a connection
                // that never opened.
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                // ShutDown releases the U8 login session even when no database connection was
                // created.
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }


        /// <summary>
        /// 审批
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Audit([FromBody] MP_U8CommonParms commonParms)
        {
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            var normalDal = new NormalDAL();
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                // Same connection source as Verify: the login object's database property.
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");


                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                // Unlike Verify, no workflow-enabled check is made before approving.
                conn.BeginTrans();

                var bus = new OtherInDAL();
                // The caller's opinion text is passed with the voucher id to the approval.
                bus.Audit(commonParms.VouchId, U8Login, conn, commonParms.opinion);

                conn.CommitTrans();
                        

                r.Msg = "审批其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                // Same rollback-then-close sequence as Verify.
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }

                r.Msg = "审批其他入库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }


        /// <summary>
        /// 弃审批
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnAudit([FromBody] MP_U8CommonParms commonParms)
        {
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            var normalDal = new NormalDAL();
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");


                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conn.BeginTrans();

                var bus = new OtherInDAL();
                // Reverses the approval with the caller's opinion, inside the transaction opened
                // above.
                bus.UnAudit(commonParms.VouchId, U8Login, conn, commonParms.opinion);

                conn.CommitTrans();
                        

                r.Msg = "弃审其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                // A failure here rolls back, so the approval state is left as it was before the
                // call.
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }

                r.Msg = "弃审其他入库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }


        /// <summary>
        /// 弃审核
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            var normalDal = new NormalDAL();
            string sExc = string.Empty;
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");


                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conn.BeginTrans();

                //判断该单据是否启用审批流
                WorkFlowDAL wfDal = new WorkFlowDAL();
                // Same guard as Verify: with approval workflow enabled, unverifying through this
                // action is refused.
                bool isEnable = wfDal.IsFlowEnabled(conn, VouchCardNumber.OtherInVouch, ref sExc);
                if (isEnable)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!");
                }

                var bus = new OtherInDAL();
                // Undoes verification for the given voucher id within the same transaction.
                bus.UnVerify(commonParms.VouchId, U8Login, conn);
                conn.CommitTrans();
                        

                r.Msg = "弃审其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                r.Msg = "弃审其他入库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }


        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody] MP_U8CommonParms commonParms)
        {
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            var normalDal = new NormalDAL();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");

                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conn.BeginTrans();

                var bus = new OtherInDAL();
                // Deletion by voucher id runs inside the transaction; if it throws, the catch
                // below rolls back and no partial deletion is committed.
                bus.Delete(commonParms.VouchId, U8Login, conn);

                conn.CommitTrans();
                
                r.Msg = "删除其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                r.Msg = "删除其他入库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }

        /// <summary>
        /// Shared save engine taken from SystemController when the class is first used. Every
        /// request to this controller uses the same object, and Add also locks on it to serialise
        /// saves.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;

        /// <summary>
        /// Settings for the request text stored in dumps and logs: null members are left out, and
        /// dates are written as year-month-day, a space, then 24-hour time.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };
        

        /// <summary>
        /// 新增其他入库
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Add([FromBody] List<MP_SaveVouchDatas<EVVIVO.Api.Model.ST.OtherIn>> listVouchDatas)
        {
            // inum is both the Inum each list entry must carry to be saved and the business code
            // used in logs and in the dump tag.
            string inum = "OtherIn";
            string actinName = "Add";
            string busName = "其他入库单";
            string flag = "OK";
            string flagNG = "NG";
            MP_ApiResult r = new MP_ApiResult { Flag = flagNG, Msg = "" };
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            // The start time is taken before any work so the failure log can report the total
            // elapsed milliseconds.
            DateTime dateTime_start = DateTime.Now;
            DateTime dateTime_end;
            var normalDal = new NormalDAL();
            MP_U8CommonParms curLoginUser = null;
            // The whole request is serialised once so the same text can go to the save engine, the
            // text dump and the failure log.
            string strParms = JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            
            try
            {
                curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");
                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conn.BeginTrans();

                List<MP_SaveVouchResult> sRet = new List<MP_SaveVouchResult>();

                // The lock makes saves through the shared engine run one at a time across
                // concurrent requests; this transaction was already begun before the lock was
                // taken.
                lock (vouchSaveCore)
                {
                    foreach (MP_SaveVouchDatas<EVVIVO.Api.Model.ST.OtherIn> mpsv in listVouchDatas)
                    {
                        // Entries whose Inum is not "OtherIn" are skipped silently. Example: a
                        // list with one "OtherIn" entry and one entry of another type gives a Data
                        // list holding a single result.
                        if (mpsv.Inum.Equals(inum))
                        {
                            // Every save uses the same connection and transaction, so a failure on
                            // any entry rolls back the vouchers saved earlier in the loop too.
                            var result = vouchSaveCore.OtherInAdd(U8Login, conn, mpsv.Data, curLoginUser, inum, actinName, strParms);
                            sRet.Add(result);
                        }
                    }
                }

                r.Msg = "";
                r.Data = sRet;
                r.Flag = flag;
                // The request is dumped with an "OtherIn-OK" tag before the commit; if the dump or
                // the commit throws, the catch rolls back and reports failure.
                cHlps.SaveTxtData(strParms, inum + "-" + flag);
                conn.CommitTrans();
                // Returning from inside the try still runs finally, which closes the connection
                // and shuts down the login object.
                return r;
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }

                // Data is cleared so a failed request returns no partial results.
                r.Flag = flagNG;
                r.Data = null;
                r.Msg = "新增其他入库单失败:" + ex.Message;
                cHlps.SaveTxtData(strParms, inum + "-" + flagNG);
                
                dateTime_end = DateTime.Now;
                // The failure log records the raw request, the elapsed time and the error message.
                // Voucher code and id stay empty because no single voucher is identified at this
                // point.
                KL_BAR_WebApiLogs log = new KL_BAR_WebApiLogs
                {
                    Action = actinName,
                    ActionParms = strParms,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (dateTime_end - dateTime_start).TotalMilliseconds,
                    ExecStartTime = dateTime_start,
                    ExecEndTime = dateTime_end,
                    ExecFlag = false,
                    ExecResult = r.Msg,
                    UserID = curLoginUser?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存其他入库单错误",
                    DeviceMAC = string.IsNullOrEmpty(curLoginUser?.DeviceMAC) ? "" : curLoginUser.DeviceMAC
                };

                // The log is written through the same connection after the rollback, so the
                // rollback does not undo it.
                vouchSaveCore.SaveLogs(conn, log);
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            // Reached only from the catch path, with Flag "NG".
            return r;
        }
        /// <summary>
        /// 获取其他入库单详细信息
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetOtherInData([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult r = new MP_ApiResult() { Flag = "NG", Msg = "" };
            var cHlps = new ControllerHelper();
            //获取当前登录U8用户信息
            MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
            //根据当前登录U8用户信息获取连接字符串
            string sConn = curLoginUser.UfDbName + "password=" + cHlps.Decrypt(curLoginUser.UfDbPwd) + ";";
            // This read does not use a U8 login object: the connection string is the stored
            // database name with the decrypted password appended, and no transaction is opened.
            ADODB.Connection conn = new ConnectionClass();
            conn.ConnectionString = sConn;
            conn.ConnectionTimeout = 30;
            // The empty-code check comes before Open, so an invalid request never touches the
            // database.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                r.Msg = "单据号不能为空!";
                return r;
            }
            // Open sits outside the try and there is no catch. Open and query errors both reach
            // the caller as exceptions, and finally only closes a connection that did open.
            conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
            try
            {
                // Two result sets: the header rows matching the code, then the body rows joined to
                // those headers by id. The VouchCode value is bound to @VouchID.
                var sql = @"
            SELECT * FROM dbo.Proc_Procedure_StockVoucher WITH(NOLOCK) WHERE VouchID=@VouchID;
            SELECT pb.* FROM dbo.Proc_Procedure_StockVouchers pb WITH(NOLOCK) INNER JOIN dbo.Proc_Procedure_StockVoucher pa WITH(NOLOCK) ON pb.id=pa.id WHERE pa.VouchID=@VouchID;
            ";
                SqlParameter[] sqlParms = new SqlParameter[] {
                    new SqlParameter("@VouchID", commonParms.VouchCode)
                };

                var ds = DBhelper.ExecuteReturnDs(conn, sql, sqlParms);
                // Both tables must come back and at least one header row must exist, or the
                // voucher is reported missing. A header with no body rows still succeeds, with an
                // empty Body.
                if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1)
                {
                    r.Msg = "获取数据失败:当前单据不存在请检查!";
                }
                else
                {
                    // If several header rows match, only the first is returned.
                    var Header = DBhelper.ConvertDtToModel<Proc_Procedure_StockVoucher>(ds.Tables[0]).FirstOrDefault();

                    var Body = DBhelper.ConvertDtToModel<Proc_Procedure_StockVouchers>(ds.Tables[1]);

                    // The anonymous object gives the response a Header/Body shape when serialised.
                    var result = new
                    {
                        Header = Header,
                        Body = Body
                    };

                    r.Data = result;
                    r.Msg = "";
                    r.Flag = "OK";
                }
            }
            finally
            {
                conn.Close();
            }
            return r;
        }


        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="Parms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult VerifyByPDA([FromBody] List<MP_VerifyByPDA> Parms)
        {
            var r = new MP_ApiResult { Flag = "NG", Msg = "" };
            var normalDal = new NormalDAL();
            string sExc = string.Empty;
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            try
            {
                MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");
                string sConn = normalDal.InvokeProperty(U8Login, "UfDbName");

                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                // The connection timeout here is 300 seconds rather than the 30 used by the other
                // actions.
                conn.ConnectionTimeout = 300;
                conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                conn.BeginTrans();

                //判断该单据是否启用审批流
                WorkFlowDAL wfDal = new WorkFlowDAL();
                // Same workflow guard as Verify, checked before any scanned rows are processed.
                bool isEnable = wfDal.IsFlowEnabled(conn, VouchCardNumber.OtherInVouch, ref sExc);
                if (isEnable)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }

                #region 存储过程调用写法
                // The empty-input check runs after the transaction has begun; throwing here rolls
                // it back through the catch.
                if (Parms == null || Parms.Count < 1) { throw new Exception("传入数据不能为空!"); }

                #region 拼装XML
                XmlDocument docDoc;//xml文档
                XmlElement rootElement;//根节点
                XmlElement childElement = null;
                docDoc = new XmlDocument();
                // Builds one Voucher root with one Details element per scanned row. Example: two
                // rows produce two Details children, each carrying autoid, cposcode, VouchId,
                // cBarCode, iQuantity and iRowNo as attribute strings.
                rootElement = docDoc.CreateElement("Voucher");
                docDoc.AppendChild(rootElement);
                // Selects the root just appended, so every Details element is attached under
                // Voucher.
                XmlNode rootNode = docDoc.SelectSingleNode("Voucher");
                foreach (var item in Parms)
                {
                    childElement = docDoc.CreateElement("Details");
                    childElement.SetAttribute("autoid", item.autoid.ToString());
                    childElement.SetAttribute("cposcode", item.cposcode);
                    childElement.SetAttribute("VouchId", item.VouchId.ToString());
                    childElement.SetAttribute("cBarCode", item.cBarCode);
                    // Numbers are written with ToString, so their text form follows the current
                    // culture.
                    childElement.SetAttribute("iQuantity", item.iQuantity.ToString());
                    childElement.SetAttribute("iRowNo", item.iRowNo.ToString());

                    rootNode.AppendChild(childElement);
                }
                #endregion

                List<ADODB.Parameter> parms = new List<ADODB.Parameter>();
                // The XML goes in as a long text parameter with maximum size so large scan lists
                // are not cut off.
                ADODB.Parameter parm = new ADODB.ParameterClass()
                {
                    Name = "@VerifyDatas",
                    Type = ADODB.DataTypeEnum.adLongVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = int.MaxValue,
                    Value = docDoc.OuterXml
                };
                // The procedure receives the fixed name "OtherIn" alongside the XML.
                ADODB.Parameter parm2 = new ADODB.ParameterClass()
                {
                    Name = "@VouchName",
                    Type = ADODB.DataTypeEnum.adVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = 100,
                    Value = "OtherIn"
                };
                parms.Add(parm);
                parms.Add(parm2);
                // The stored procedure runs in the same transaction as the verification below, so
                // both are committed or rolled back together.
                var ds = DBhelper.ExecuteProc(conn, "dbo.s_g_VerifyRds08ByPDA", parms);

                #endregion

                var bus = new OtherInDAL();
                // Only the first entry's VouchId is passed to Verify; rows carrying other voucher
                // ids reach only the procedure.
                bus.Verify(Parms[0].VouchId, U8Login, conn);
                    
                conn.CommitTrans();
                        
                r.Msg = "审核其他入库单成功!";
                r.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                r.Msg = "审核其他入库单失败:" + ex.Message;
            }
            finally
            {

                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }


        /// <summary>
        /// 新增其他入库
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody] List<MP_SaveVouchDatas<EVVIVO.Api.Model.ST.OtherIn>> listVouchDatas)
        {
            string inum = "OtherIn";
            string actinName = "AddByPDA";
            string busName = "其他入库单";
            string flag = "OK";
            string flagNG = "NG";
            string cLogCode = string.Empty;
            MP_ApiResult r = new MP_ApiResult { Flag = flagNG, Msg = "" };
            Connection conn = null;
            object U8Login = null;
            var cHlps = new ControllerHelper();
            DateTime dateTime_start = DateTime.Now;
            DateTime dateTime_end;
            var normalDal = new NormalDAL();
            MP_U8CommonParms curLoginUser = null;
            string strParms = JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            // inTrans is true only between BeginTrans and CommitTrans, so the catch rolls back
            // only when a transaction is really open.
            bool inTrans = false;
            try
            {
                // The action allows anonymous calls, so the login comes from SystemController's
                // stored parameters instead of the request. The password is appended as stored,
                // without the Decrypt call the read actions use.
                curLoginUser = SystemController.GetU8CommonParms();
                string sConn = curLoginUser.UfDbName + "password=" + curLoginUser.UfDbPwd + ";";
                
                U8Login = cHlps.GetCurrentU8Object(curLoginUser, "ST");

                conn = new ConnectionClass();
                conn.ConnectionString = sConn;
                conn.ConnectionTimeout = 30;

                List<MP_SaveVouchResult> sRet = new List<MP_SaveVouchResult>();

                // Opening the connection, beginning the transaction, every save and the commit all
                // happen inside the lock, so concurrent PDA saves run strictly one after another.
                lock (SystemController.vouchSaveCore)
                {
                    conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
                    conn.BeginTrans();
                    inTrans = true;

                    foreach (MP_SaveVouchDatas<EVVIVO.Api.Model.ST.OtherIn> mpsv in listVouchDatas)
                    {
                        if (mpsv.Inum.Equals(inum))
                        {
                            EVVIVO.Api.Model.ST.OtherIn oo = mpsv.Data;
                            // The header's cCode is copied into cDefine3 before saving.
                            oo.iHead.cDefine3 = oo.iHead.cCode;
                            for (int i = 0; i < oo.iBody.Count; i++)
                            {
                                // Looks up the exchange rate of the item's stock unit. Because the
                                // joins are inner joins, no row comes back when the item has no
                                // matching group or stock unit.
                                string cComunitName = @"select c.iChangRate from inventory  a with(nolock)  inner join ComputationGroup b with(nolock) on a.cGroupCode = b.cGroupCode inner join ComputationUnit c with(nolock) on a.cSTComUnitCode = c.cComunitCode where cinvcode = @cInvCode";
                                SqlParameter[] invParms = new SqlParameter[] {
                                    new SqlParameter("@cInvCode", (object)oo.iBody[i].cInvCode ?? DBNull.Value)
                                };
                                DataSet ds = DBhelper.ExecuteReturnDs(conn, cComunitName, invParms);
                                // When a rate is found, the entered iNum is kept and also copied
                                // to iNNum, and the rate is stored. Example: iNum 5 with rate 12
                                // gives iNNum 5 and iinvexchrate 12.
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    oo.iBody[i].iNNum = oo.iBody[i].iNum;
                                    oo.iBody[i].iinvexchrate = Convert.ToDecimal(ds.Tables[0].Rows[0][0]);
                                }
                                else
                                {
                                    // Without a rate the line is saved as single-unit: the entered
                                    // iNum moves to iNQuantity, and the auxiliary number and unit
                                    // are cleared. Example: iNum 5 gives iNQuantity 5 and iNum
                                    // null.
                                    oo.iBody[i].iNQuantity = oo.iBody[i].iNum;
                                    oo.iBody[i].iNum = null;
                                    oo.iBody[i].cAssUnit = null;
                                }
                            }
                            // mpsv.Data is the same object as oo, so the adjustments above are
                            // what the engine saves.
                            var result = vouchSaveCore.OtherInAdd(U8Login, conn, mpsv.Data, curLoginUser, inum, actinName, strParms);
                            sRet.Add(result);
                        }
                    }
                    // The commit happens inside the lock, and inTrans is cleared right after so a
                    // later exception does not try to roll back.
                    conn.CommitTrans();
                    inTrans = false;
                }

                r.Msg = "";
                r.Data = sRet;
                r.Flag = flag;
                // The request is dumped with the OK tag after the commit.
                cHlps.SaveTxtData(strParms, inum + "-" + flag);
                return r;
            }
            catch (Exception ex)
            {
                // No rollback is tried when the failure happened before BeginTrans or after
                // CommitTrans.
                if (inTrans)
                {
                    conn.RollbackTrans();
                }

                r.Msg = "新增其他入库单失败:" + ex.Message;
                cHlps.SaveTxtData(strParms, inum + "-" + flagNG);

                dateTime_end = DateTime.Now;
                // Same failure log as Add, with AddByPDA as the action name and the user taken
                // from the stored parameters.
                KL_BAR_WebApiLogs log = new KL_BAR_WebApiLogs
                {
                    Action = actinName,
                    ActionParms = strParms,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (dateTime_end - dateTime_start).TotalMilliseconds,
                    ExecStartTime = dateTime_start,
                    ExecEndTime = dateTime_end,
                    ExecFlag = false,
                    ExecResult = r.Msg,
                    UserID = curLoginUser.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存其他入库单错误",
                    DeviceMAC = string.IsNullOrEmpty(curLoginUser.DeviceMAC) ? "" : curLoginUser.DeviceMAC
                };

                // Written through the same connection after any rollback, so the rollback does not
                // undo the log.
                vouchSaveCore.SaveLogs(conn, log);
            }
            finally
            {
                if (conn != null && conn.State == (int)ADODB.ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (U8Login != null)
                {
                    //关闭com
                    normalDal.InvokeMethod(U8Login, "ShutDown", null, null, null);
                }
            }
            return r;
        }

        /// <summary>
        /// 新增其他入库
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDATest([FromBody] List<MP_SaveVouchDatas<EVVIVO.Api.Model.ST.OtherIn>> listVouchDatas)
        {
            // Ignores its input and returns a fixed result whose Flag is "1" rather than "OK".
            MP_ApiResult r = new MP_ApiResult { Flag = "1", Msg = "" };
            return r;
        }


        /// <summary>
        /// 根据留样仓管员扫码的值，获取单据数据和填单人员信息
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetAssignMaterialData([FromBody] MP_U8CommonParms commonParms)
        {
            string flagOK = "OK";
            string flagNG = "NG";
            MP_ApiResult r = new MP_ApiResult() { Flag = flagNG, Msg = "" };
            var cHlps = new ControllerHelper();
            //获取当前登录U8用户信息
            MP_U8CommonParms curLoginUser = cHlps.GetCurrentUserData(Request);
            //根据当前登录U8用户信息获取连接字符串
            string sConn = curLoginUser.UfDbName + "password=" + cHlps.Decrypt(curLoginUser.UfDbPwd) + ";";

            // The connection is built the same way as in GetOtherInData; here CommandTimeout is
            // also limited to 30 seconds.
            ADODB.Connection conn = new ConnectionClass();
            conn.ConnectionString = sConn;
            conn.ConnectionTimeout = 30;
            conn.CommandTimeout = 30;
            // The empty-code check runs before Open, so no connection is opened for a blank scan.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                r.Msg = "单据号不能为空!";
                return r;
            }
            // Open sits outside the try and there is no catch, so errors reach the caller as
            // exceptions after finally closes the connection.
            conn.Open("", "", "", (int)ADODB.ConnectOptionEnum.adConnectUnspecified);
            try
            {
                // Reads one row that joins the assignment header and detail, the production order
                // line and order, and the inventory item. Warehouse and receive type are matched
                // by fixed codes in the query, and the unit rate is matched by the item's stock
                // unit code. Quantities are cast to DECIMAL(38,6), with nulls turned into zero.
                var sql = string.Format(@"
            SELECT TOP 1  iMassDate, K.cAMNo,K.cMaker,K.dDate,R.cRdCode,R.cRdName,W.cWhCode,W.cWhName,W.bWhPos,K.cHandler,K.cCloser,k.cBatchNo  AS cBatch,MD.MoDId,MO.MoCode,
            CAST(ISNULL(K.iInvQuantity,0) AS DECIMAL(38,6)) iInvQuantity,CAST(ISNULL(K.FinishWeight,0) AS DECIMAL(38,6)) FinishWeight,I.cInvCode,
            I.cInvAddCode,I.cInvName,I.cInvStd,I.cInvCCode,CAST(ISNULL(MD.Qty,0) AS DECIMAL(38,6)) Qty,MD.Free1 AS InvColorType,I.cInvDefine3 AS InvColor,
            I.cInvDefine4 AS InvColorValue, I.cSTComUnitCode AS cAssUnit,cu.iChangRate AS iinvexchrate,
            MD.Free1 AS cFree1,MD.Free2  AS cFree2,MD.Free3  AS cFree3,MD.Free4  AS cFree4,MD.Free5 AS cFree5,MD.Free6 AS cFree6,MD.Free7 AS cFree7,MD.Free8 AS cFree8,MD.Free9 AS cFree9,MD.Free10 AS cFree10
            FROM dbo.KL_BAR_AssignMaterialMain K WITH(NOLOCK) INNER JOIN  dbo.KL_BAR_AssignMaterialDetails KS  WITH(NOLOCK) ON KS.cAMNo = K.cAMNo
            INNER JOIN dbo.mom_orderdetail MD  WITH(NOLOCK) ON MD.MoDId = KS.MoDId INNER JOIN dbo.Inventory I WITH(NOLOCK)  ON MD.InvCode=I.cInvCode
            INNER JOIN dbo.mom_order MO  WITH(NOLOCK)  ON MO.MoId = MD.MoId
            LEFT JOIN dbo.Warehouse W  WITH(NOLOCK)  ON w.cWhCode='216'
            LEFT JOIN dbo.Rd_Style R ON R.cRdCode='112'
            LEFT JOIN dbo.ComputationUnit cu ON cu.cComunitCode=I.cSTComUnitCode
            WHERE K.cAMNo=@cAMNo;--写死仓库用216留样仓，入库类别用112", commonParms.VouchCode);
                //Params
                SqlParameter[] parms = new SqlParameter[] {
                    new SqlParameter("@cAMNo",commonParms.VouchCode)
                };
                // The scanned value is bound to @cAMNo as a parameter and the row is mapped onto
                // the assignment model.
                var data= DBhelper.ExecuteReturnT<KL_BAR_AssignMaterialMain>(conn, sql, parms);

                // The flag is set to "OK" whenever the query finishes without an exception,
                // whatever data holds.
                r.Flag = flagOK;
                r.Data = data;

            }
            finally
            {
                conn.Close();
            }
            return r;
        }
    }
}

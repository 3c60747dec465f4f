/*
 * Exposes HTTP POST actions that create, verify, unverify, delete and read transfer vouchers and
 * the other-in and other-out records tied to them. The write actions share one shape: they resolve
 * U8 parameters and a U8 object for "ST", open an ADODB connection, and begin a transaction. They
 * then call VouchSaveCore or a DAL class, commit or roll back, and in finally close the connection
 * and call ShutDown on the U8 object. The read actions build T-SQL with string.Format and
 * EscapeSql, map the rows to models and return them in MP_ApiResult. Saves are serialized across
 * requests by locking the shared static VouchSaveCore instance.
 */
using ADODB;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Util;
using KLBarCodeAPI.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using static EVVIVO.Api.CO.Tool.DBhelper;
using System.Data.SqlClient;
using System.Data;

namespace BriroRen.Controllers
{
    /// <summary>
    /// Every action starts its result with Flag "NG" and an empty Msg, and moves it to "OK" only on
    /// its success path. Callers read Msg for the reason when Flag is not "OK". In CheckDeleteData,
    /// "NG" also carries the negative answer "a record exists", not only errors.
    /// </summary>
    public class TransVouchController : ApiController
    {
        /// <summary>
        /// One instance shared by all requests, taken from SystemController when this type is first
        /// used. Add uses it as its lock object so that vouch saves never run concurrently.
        /// AddByPDA locks SystemController.vouchSaveCore, the value this field was initialized
        /// from.
        /// </summary>
        static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;
        /// <summary>
        /// Used for the request copies written to logs and text files. Null properties are left out
        /// of the JSON. The ':' characters are quoted in the date format so the current culture's
        /// time separator cannot replace them, which yields text such as yyyy-MM-dd HH:mm:ss.
        /// </summary>
        static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            //忽略空值的情况
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted T-SQL literal built by
        /// string.Format; for example, O'Neil becomes O''Neil. A null input returns null, and
        /// string.Format renders a null argument as an empty string, so the query then compares
        /// against ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 新增调拨其他出入库
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Add([FromBody] List<MP_SaveVouchDatas<WhTrans>> listVouchDatas)
        {
            // inum has two jobs. It filters the posted list, so only entries whose Inum equals
            // "TransVouch" are saved. It is also the controller and business code written into the
            // log record and the text-file name.
            string inum = "TransVouch";
            string actionName = "Add";
            string busName = "调拨单";
            string okFlag = "OK", ngFlag = "NG";
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = ngFlag,
                Msg = ""
            };
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            var log_starttime = DateTime.Now; //记录API执行的起始时间
            DateTime log_endtime;
            MP_U8CommonParms parms = null;
            var _normalDAL = new NormalDAL();
            // Serialized before the try block so the catch block can still log the request. The
            // same text is also passed into TransVouchAdd, and SaveTxtData writes it out with an
            // OK or NG suffix.
            var data = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            try
            {
                // GetCurrentUserData reads the caller from the request. If it throws, parms stays
                // null, which is why the log record below uses parms?. for its user and device
                // fields.
                parms = _controllerHelper.GetCurrentUserData(Request);
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                // The connection string comes from the U8 object's UfDbName property. The read
                // actions below instead build it themselves from parms with a decrypted password.
                string connection_str = _normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ConnectionClass
                {
                    ConnectionString = connection_str,
                    ConnectionTimeout = 30
                };
                // The transaction starts before the lock is taken and covers every entry in the
                // list. One failing entry therefore rolls back the entries saved before it in the
                // same request.
                conn.Open();
                conn.BeginTrans();
                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();

                // Holding the shared lock for the whole loop means that while one request saves a
                // list, other Add calls wait at this point. AddByPDA calls locked on the same
                // reference also wait.
                lock (vouchSaveCore)
                {
                    foreach (MP_SaveVouchDatas<WhTrans> vouch in listVouchDatas)
                    {
                        // Entries with another Inum are skipped without any message. An empty
                        // list, or a list with no matching entries, still returns OK with an empty
                        // Data list. An entry whose Inum is null throws here, and the whole
                        // request falls into the catch block.
                        if (vouch.Inum.Equals(inum))
                        {
                            // Each result is collected in input order, so Data lines up with the
                            // matching entries of the posted list.
                            MP_SaveVouchResult result = vouchSaveCore.TransVouchAdd(u8Obj, conn, vouch.Data, parms, inum, actionName, data);
                            resultList.Add(result);
                        }
                    }
                }
                apiResult.Msg = "";
                apiResult.Data = resultList;
                apiResult.Flag = okFlag;
                // The request copy is written with the OK suffix before CommitTrans runs. If the
                // commit itself throws, the catch block sets NG and writes a second copy with the
                // NG suffix.
                _controllerHelper.SaveTxtData(data, inum + "-" + okFlag);
                conn.CommitTrans();
            }
            catch (Exception e)
            {
                // State 1 is ADO's adStateOpen. Rollback is attempted only on a connection that
                // actually opened; a failure before conn.Open, for example while resolving the U8
                // object, skips it.
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Flag = ngFlag;
                apiResult.Data = null;
                apiResult.Msg = "新增调拨单失败:" + e.Message;
                _controllerHelper.SaveTxtData(data, inum + "-" + ngFlag);
                log_endtime = DateTime.Now;
                // The failure record uses the same start time that was taken before serialization.
                // ExecCostTime is therefore the whole elapsed time in milliseconds; for example, a
                // start at 10:00:00.000 and an end at 10:00:01.250 give 1250. VouchCode and
                // VouchID are left empty because no saved voucher is known at this point.
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = data,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = parms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存调拨单错误",
                    DeviceMAC = string.IsNullOrEmpty(parms?.DeviceMAC) ? "" : parms.DeviceMAC
                };
                // The log is written through the same connection after its transaction was rolled
                // back, so it does not depend on the failed transaction being committed.
                _controllerHelper.SaveLogs(conn, log);
            }
            finally
            {
                // Runs on success and failure alike. Closing only an open connection avoids
                // calling Close on one that never opened.
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    // The U8 object is released by calling its ShutDown method through NormalDAL.
                    // This runs whether or not the database work succeeded.
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 审核调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            var _normalDAL = new NormalDAL();
            try
            {
                var parms = _controllerHelper.GetCurrentUserData(Request);
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                string connection_str = _normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ConnectionClass
                {
                    ConnectionString = connection_str,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();

                // The id check runs after BeginTrans, so a zero id throws into the catch block.
                // There the transaction is rolled back and the message is prefixed with the
                // verify-failure text.
                if (commonParms.VouchId == 0)
                {
                    throw new Exception("调拨单ID不能为空!");
                }

                var _transDAL = new TransDAL();
                // Verification happens entirely inside TransDAL.Verify on the caller's connection.
                // The commit that follows makes its changes permanent, and a throw from it is
                // rolled back instead.
                _transDAL.Verify(commonParms.VouchId, u8Obj, conn);

                conn.CommitTrans();
                apiResult.Msg = "审核调拨单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核调拨单失败:" + e.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }
        /// <summary>
        /// 审核调拨单及总关联其他出入库单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult VerifyAll([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult { Flag = "NG", Msg = "" };
            Connection conn = null;
            object u8Obj = null;
            var controllerHelper = new ControllerHelper();
            var normalDAL = new NormalDAL();
            try
            {
                var parms = controllerHelper.GetCurrentUserData(Request);
                u8Obj = controllerHelper.GetCurrentU8Object(parms, "ST");
                string connection_str = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ConnectionClass { ConnectionString = connection_str, ConnectionTimeout = 30 };
                conn.Open();
                conn.BeginTrans();

                if (commonParms.VouchId == 0)
                {
                    throw new Exception("调拨单ID不能为空!");
                }
                var otherInDAL = new OtherInDAL();
                var otherOutDAL = new OtherOutDAL();
                var transDAL = new TransDAL();
                string sql = string.Empty;
                int vouchId = 0;

                // The transfer voucher is verified first, then the other-in record, then the
                // other-out record, all on one connection and transaction. A failure at any step
                // rolls back the steps before it in this request.
                transDAL.Verify(commonParms.VouchId, u8Obj, conn);


                // The assignment SELECT @VouchId= returns no result set, so a successful batch
                // yields exactly two tables. The first holds the RdRecord08 id and the second the
                // RdRecord09 id, each found by matching cBusCode to the voucher's cTVCode. VouchId
                // is an int, so it formats as digits only.
                sql = string.Format(@"
                DECLARE @VouchId INT;
                SELECT @VouchId={0}
                SELECT TOP 1 R.ID FROM dbo.RdRecord08  R WITH(NOLOCK) INNER JOIN dbo.TransVouch T ON T.cTVCode=R.cBusCode WHERE  T.ID=@VouchId;
                SELECT TOP 1 R.ID FROM dbo.RdRecord09  R WITH(NOLOCK) INNER JOIN dbo.TransVouch T ON T.cTVCode=R.cBusCode WHERE  T.ID=@VouchId;
                 ", commonParms.VouchId);
                DataSet ds = DBhelper.ExecuteReturnDs(conn, sql);
                // Checking the table count only confirms both queries ran. If either table has no
                // row, Rows[0] throws, and the catch block rolls back the transfer verify as well.
                if (ds != null && ds.Tables.Count == 2)
                {
                    // For example, if table 0 returns ID 57 and table 1 returns ID 58, record 57
                    // is verified as other-in and then 58 as other-out.
                    vouchId = Convert.ToInt32(ds.Tables[0].Rows[0]["ID"]);
                    otherInDAL.Verify(vouchId, u8Obj, conn);
                    vouchId = Convert.ToInt32(ds.Tables[1].Rows[0]["ID"]);
                    otherOutDAL.Verify(vouchId, u8Obj, conn);
                }
                else
                {
                    // Reached when the batch did not return two result sets. The message reports
                    // that no matching other-in or other-out records could be found for this
                    // transfer voucher.
                    throw new Exception("当前调拨单无法找到对应的其他出入库单据!");
                }

                // A single commit covers the transfer verify and both record verifies, so none of
                // them stays applied without the others.
                conn.CommitTrans();
                apiResult.Msg = "审核调拨单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核调拨单失败:" + e.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }
        /// <summary>
        /// 弃审调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            var _normalDAL = new NormalDAL();
            try
            {
                var parms = _controllerHelper.GetCurrentUserData(Request);
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                string connection_str = _normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ConnectionClass
                {
                    ConnectionString = connection_str,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();
                var _transDAL = new TransDAL();
                // Unlike Verify, no zero-id check comes before this call, so how an id of 0 is
                // handled depends on TransDAL.UnVerify.
                _transDAL.UnVerify(commonParms.VouchId, u8Obj, conn);

                // The success message is set only after CommitTrans returns. An exception from the
                // unverify call or from the commit leaves Flag at NG and puts the failure text in
                // Msg.
                conn.CommitTrans();
                apiResult.Msg = "弃审调拨单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "弃审调拨单失败:" + e.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 删除调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            var _normalDAL = new NormalDAL();
            try
            {
                var parms = _controllerHelper.GetCurrentUserData(Request);
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                string connection_str = _normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ConnectionClass
                {
                    ConnectionString = connection_str,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();
                var _transDAL = new TransDAL();
                // As in UnVerify, VouchId goes straight to TransDAL.Delete without a zero check.
                // The deletion becomes permanent only at the commit on the next line.
                _transDAL.Delete(commonParms.VouchId, u8Obj, conn);

                conn.CommitTrans();
                apiResult.Msg = "删除调拨单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "删除调拨单失败:" + e.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取调拨单据数据{{弃用}}
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetSdTransVouchData([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            var controllerHelper = new ControllerHelper();
            // The connection string is UfDbName followed by "password=" plus the decrypted UfDbPwd
            // and a closing semicolon. UfDbName must therefore already hold the rest of the string
            // and end where a new key can start.
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            // The voucher code is checked before Open, so an empty code returns NG without
            // touching the database.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }
            conn.Open();

            // The first statement reads the header row from TransM by ctvcode. The second reads
            // the TransD lines joined to that header on id. Both use the same escaped code.
            string sql = string.Format(@"
            SELECT * FROM dbo.TransM WITH(NOLOCK) WHERE ctvcode='{0}';
            SELECT pb.* FROM dbo.TransD pb WITH(NOLOCK) INNER JOIN dbo.TransM pa WITH(NOLOCK) ON pb.id=pa.id WHERE pa.ctvcode='{0}';
            ", EscapeSql(commonParms.VouchCode));

            DataSet ds = DBhelper.ExecuteReturnDs(conn, sql);

            // Two tables are expected. A missing header row means the voucher does not exist, but
            // an empty line table alone is still a success.
            if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1)
            {
                apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
                // Only the first header row is used. The lines come back as a list, which is empty
                // when the voucher has no lines.
                TransM transM = DBhelper.ConvertDtToModel<TransM>(ds.Tables[0]).FirstOrDefault();
                List<TransD> transDList = DBhelper.ConvertDtToModel<TransD>(ds.Tables[1]);
                // Data is an anonymous object, so the JSON client receives the properties TransM
                // and TransDList.
                apiResult.Data = new { TransM = transM, TransDList = transDList };
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }


            // The connection is closed here only on the normal path; this action has no finally
            // block.
            conn.Close();
            return apiResult;
        }

        /// <summary>
        /// Marked AllowAnonymous and resolves its parameters from SystemController rather than from
        /// the request user. It finds the first unverified other-in record generated from the given
        /// transfer voucher code and verifies it.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult VerifyOtherIn([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            string inum = "TransVouch";
            string actionName = "AddByPDA";
            string busName = "调拨单";
            string okFlag = "OK", ngFlag = "NG";
            var log_starttime = DateTime.Now; //记录API执行的起始时间
            DateTime log_endtime;
            // The incoming parameters are serialized up front so both log records below can store
            // them.
            var jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(commonParms, jSetting);
            var _normalDAL = new NormalDAL();
            string logParms = string.Empty;
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            try
            {
                // GetU8CommonParms supplies system-wide settings. UfDbPwd is appended as stored,
                // without the Decrypt call the request-based actions make.
                var parms = SystemController.GetU8CommonParms();
                var pwd = parms.UfDbPwd;
                string connStr = parms.UfDbName + "password=" + pwd + ";";
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                conn = new ConnectionClass
                {
                    ConnectionString = connStr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();

                // The transaction is rolled back before the early return. The finally block still
                // runs, writing a log record and closing the connection.
                if (string.IsNullOrEmpty(commonParms.VouchCode))
                {
                    conn.RollbackTrans();
                    apiResult.Msg = "单据号不能为空!";
                    return apiResult;
                }

                // A record counts as unverified when cHandler is null or empty. TOP 1 means that
                // if several unverified RdRecord08 rows match the code, only one of them is
                // verified per call.
                string sql = string.Format(@"
                SELECT TOP 1 R.ID FROM dbo.RdRecord08 R with(nolock) INNER JOIN dbo.TransVouch T  with(nolock) ON R.cBusCode=T.cTVCode
                WHERE T.cTVCode='{0}' AND ISNULL(R.cHandler,'')=''
                 ", EscapeSql(commonParms.VouchCode));
                DataTable dtOtherIn = DBhelper.ExecuteReturnDt(conn, sql);
                // An empty result covers both an already-verified record and a code with no
                // other-in record at all, and both get the same already-verified message.
                if (!CommonHelper.DtIsNullOrEmpty(dtOtherIn))
                {
                    // The found record id replaces whatever VouchId the caller posted, so the
                    // posted VouchId is ignored.
                    commonParms.VouchId = Convert.ToInt32(dtOtherIn.Rows[0]["ID"]);
                }
                else
                {
                    throw new Exception("此调拨申请单生成的其它入库单已审核");
                }

                var _otherInDAL = new OtherInDAL();
                _otherInDAL.Verify(commonParms.VouchId, u8Obj, conn);

                conn.CommitTrans();
                apiResult.Msg = "审核其他入库单成功!";
                apiResult.Flag = "OK";
                // Data holds one result entry with an empty VouchCode, so clients that read a
                // result list still get a list shape back.
                MP_SaveVouchResult result = new MP_SaveVouchResult();
                var resultList = new List<MP_SaveVouchResult>();
                result.VouchCode = "";
                resultList.Add(result);

                apiResult.Data = resultList;
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核其他入库单失败:" + e.Message;
                log_endtime = DateTime.Now;
                // Failure record. ExecResult carries the failure message, and the user and device
                // fields are empty because this action has no request user.
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = jsonData,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = string.Empty,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = string.Empty,
                    DeviceMAC = string.IsNullOrEmpty(string.Empty) ? "" : string.Empty
                };
                _controllerHelper.SaveLogs(conn, log);
            }
            finally
            {
                // Runs on every exit, including success and the early return for an empty code.
                // ExecFlag is false here too, and on failure this record follows the one written
                // in the catch block.
                log_endtime = DateTime.Now;
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = jsonData,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = string.Empty,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = string.Empty,
                    DeviceMAC = string.IsNullOrEmpty(string.Empty) ? "" : string.Empty
                };
                _controllerHelper.SaveLogs(conn, log);

                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }


        /// <summary>
        /// Marked AllowAnonymous. It answers whether a document may be deleted by checking whether
        /// any row in the named table has cDefine3 equal to the given code. Data is "True" when
        /// none exists and "False" otherwise; the TransVouch branch returns the found cTVCode
        /// instead of "False".
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult CheckDeleteData([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            string inum = "CheckDeleteData";
            string actionName = "CheckDeleteData";
            string busName = "判断单号";
            string okFlag = "OK", ngFlag = "NG";
            var log_starttime = DateTime.Now; //记录API执行的起始时间
            DateTime log_endtime;
            var jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(commonParms, jSetting);
            var _normalDAL = new NormalDAL();
            string logParms = string.Empty;
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            try
            {
                var parms = SystemController.GetU8CommonParms();
                var pwd = parms.UfDbPwd;
                string connStr = parms.UfDbName + "password=" + pwd + ";";
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");
                conn = new ConnectionClass
                {
                    ConnectionString = connStr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();

                // Both inputs are checked after BeginTrans. Each failed check rolls back before
                // returning, and the finally block then logs and closes.
                if (string.IsNullOrEmpty(commonParms.VouchCode))
                {
                    conn.RollbackTrans();
                    apiResult.Msg = "单据号不能为空!";
                    return apiResult;
                }

                if (string.IsNullOrEmpty(commonParms.TableName))
                {
                    conn.RollbackTrans();
                    apiResult.Msg = "表名不能为空!";
                    return apiResult;
                }
                string sql = string.Empty;
                // Table names are matched with case-sensitive ==. For example, "rdrecord11" must
                // be sent in lower case while the other record tables need a capital R, as in
                // "Rdrecord01". A name in any other casing falls through to the unknown-table
                // branch.
                if (commonParms.TableName == "rdrecord11")
                {
                    // Only row existence matters. TOP 1 with cDefine3 stops at the first match, so
                    // table size does not change the answer.
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord11 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "TransVouch")
                {
                    // This branch also selects cTVCode as column index 1, so a caller learns which
                    // transfer voucher holds the code.
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3,cTVCode  FROM dbo.TransVouch with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));
                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        // Rows[0][1] is cTVCode. Its ToString becomes Data, so Data holds a
                        // voucher code here instead of "False". A null cTVCode would yield an
                        // empty string.
                        var type = dtTransVouch.Rows[0][1];
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = type.ToString();
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }

                }
                else if (commonParms.TableName == "Rdrecord01")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord01 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "Rdrecord32")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord32 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "Rdrecord08")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord08 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "Rdrecord09")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord09 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "Rdrecord10")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.rdrecord10 with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else if (commonParms.TableName == "AssemVouch")
                {
                    sql = string.Format(@"
                    SELECT TOP 1 cDefine3 FROM dbo.AssemVouch with(nolock)
                    WHERE cDefine3='{0}' 
                    ", EscapeSql(commonParms.VouchCode));

                    DataTable dtTransVouch = DBhelper.ExecuteReturnDt(conn, sql);
                    if (!CommonHelper.DtIsNullOrEmpty(dtTransVouch))
                    {
                        apiResult.Flag = "NG";
                        apiResult.Msg = "存在单据,不可删!";
                        apiResult.Data = "False";
                    }
                    else
                    {
                        apiResult.Flag = "OK";
                        apiResult.Msg = "不存在单据,可删!";
                        apiResult.Data = "True";
                    }
                }
                else {
                    apiResult.Flag = "NG";
                    apiResult.Msg = "表名不存在,请检查!!";
                    apiResult.Data = "False" ;
                }
                // The transaction wraps only reads, so committing releases it without changing
                // data.
                conn.CommitTrans();
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核其他入库单失败:" + e.Message;
                log_endtime = DateTime.Now;
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = jsonData,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = string.Empty,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存调拨单错误",
                    DeviceMAC = string.IsNullOrEmpty(string.Empty) ? "" : string.Empty
                };
                _controllerHelper.SaveLogs(conn, log);
            }
            finally
            {
                // As in VerifyOtherIn, this record is written on every exit, success included,
                // with ExecFlag false.
                log_endtime = DateTime.Now;
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = jsonData,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = string.Empty,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存调拨单错误",
                    DeviceMAC = string.IsNullOrEmpty(string.Empty) ? "" : string.Empty
                };
                _controllerHelper.SaveLogs(conn, log);

                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }


        /// <summary>
        /// 获取调拨单左侧部分数据
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetTransVouchLeftData([FromBody] MP_U8CommonParms commonParms)
        {
            // Runs the stored procedure dbo.s_g_GetTransVouchLeftData for one voucher code. The
            // procedure reports its own verdict through the first row's cFlag and cResult fields.
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            Connection conn = null;
            var _controllerHelper = new ControllerHelper();
            var _normalDAL = new NormalDAL();
            try
            {
                var parms = _controllerHelper.GetCurrentUserData(Request);
                // This action builds the same UfDbName plus decrypted password string as the other
                // read actions.
                string connStr = parms.UfDbName + "password=" + _controllerHelper.Decrypt(parms.UfDbPwd) + ";";
                conn = new ConnectionClass
                {
                    ConnectionString = connStr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();

                // The code is validated after BeginTrans, so an empty code throws and the catch
                // block rolls back and prefixes the message.
                if (string.IsNullOrEmpty(commonParms.VouchCode))
                {
                    throw new Exception("单据号不能为空!");
                }
                List<ADODB.Parameter> parameterList = new List<ADODB.Parameter>();

                // The voucher code is passed as an ADO input parameter of type adVarChar with size
                // 350, not spliced into SQL text.
                ParameterClass p1 = new ParameterClass
                {
                    Name = "@cTVCode",
                    Type = DataTypeEnum.adVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = 350,
                    Value = commonParms.VouchCode
                };
                parameterList.Add(p1);
                // The rows are mapped to m_TransVouchLeftData. No rows at all is treated as an
                // unknown voucher.
                List<m_TransVouchLeftData> listData = DBhelper.ExecuteProc<m_TransVouchLeftData>(conn, "dbo.s_g_GetTransVouchLeftData", parameterList);
                if (listData.Count < 1)
                {
                    apiResult.Msg = "单据验证失败:无此单据信息,请检查单据是否存在和正确!";
                }
                else
                {
                    // The first row decides the outcome. If its cFlag is "NG", its cResult text
                    // becomes Msg and no data is returned. A null cFlag makes Equals throw, which
                    // the catch block reports as a failure.
                    if (listData[0].cFlag.Equals("NG"))
                    {
                        apiResult.Msg = listData[0].cResult;
                    }
                    else
                    {
                        apiResult.Data = listData;
                        apiResult.Msg = "";
                        apiResult.Flag = "OK";
                    }
                }
                // The commit ends the transaction opened for the procedure call whether the
                // procedure's verdict was OK or NG.
                conn.CommitTrans();
            }
            catch (Exception e)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + e.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// Lists the stock of one item in one warehouse with a positive available quantity, sorted
        /// by cBatch ascending. Callers can pick batches in that order.
        /// </summary>
        [HttpPost]
        public MP_ApiResult GetInvStockAscByBatch([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };

            var controllerHelper = new ControllerHelper();
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            // Both codes are required and are checked before Open, so a missing one returns NG
            // without a query.
            if (string.IsNullOrEmpty(commonParms.cInvCode) || string.IsNullOrEmpty(commonParms.cWhCode))
            {
                apiResult.Msg = "存货编码和仓库编码不能为空!";
                return apiResult;
            }
            conn.Open();

            // Available quantity is iQuantity minus foutQuantity, with nulls read as 0; for
            // example, 10 on hand and 3 out gives 7. Rows at 0 or below are dropped. iinvexchrate
            // is the stock unit's iChangRate, or 0 when the unit is missing.
            string sql = string.Format(@"
                SELECT 
	                c.cInvCode, 
	                (IsNull(c.iQuantity,0) - IsNull(c.foutQuantity,0)) as iQuantity,
	                c.cBatch,
	                c.dMdate,
	                c.dVDate,
	                ISNULL(c.iMassDate,0) AS  iMassDate,
	                ISNULL(c.cMassUnit,0) AS cMassUnit,
	                ISNULL(i.cSTComUnitCode,'') AS cAssUnit,
	                CAST(ISNULL(cu.iChangRate,0) AS DECIMAL(20,6)) AS iinvexchrate
                FROM dbo.CurrentStock c WITH(NOLOCK) 
                INNER JOIN dbo.Inventory i  WITH(NOLOCK) ON i.cInvCode = c.cInvCode
                LEFT JOIN dbo.ComputationUnit cu WITH(NOLOCK) ON cu.cComunitCode = i.cSTComUnitCode
                WHERE c.cInvCode='{0}' AND c.cWhCode='{1}'  and (IsNull(c.iQuantity,0) - IsNull(c.foutQuantity,0)) > 0  
                ORDER BY c.cBatch ASC", EscapeSql(commonParms.cInvCode), EscapeSql(commonParms.cWhCode));


            // Any result, including an empty list, is returned as OK, so "no stock" shows up as an
            // empty Data list and not as an error.
            var listData = DBhelper.ExecuteReturnT<m_GetInvStockAscByBatch>(conn, sql);


            apiResult.Data = listData;
            apiResult.Msg = "";
            apiResult.Flag = "OK";

            conn.Close();
            return apiResult;
        }

        /// <summary>
        /// Same item and warehouse lookup as GetInvStockAscByBatch, with two differences. It also
        /// requires cFree1 to match, and it subtracts fAvaQuantity as well as fOutQuantity.
        /// </summary>
        [HttpPost]
        public MP_ApiResult GetInvStockAscByBatch2([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };

            var controllerHelper = new ControllerHelper();
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            if (string.IsNullOrEmpty(commonParms.cInvCode) || string.IsNullOrEmpty(commonParms.cWhCode))
            {
                apiResult.Msg = "存货编码和仓库编码不能为空!";
                return apiResult;
            }
            conn.Open();

            // Here quantity is iQuantity minus fAvaQuantity minus fOutQuantity with no ISNULL; for
            // example, 10, 2 and 3 leave 5. If any of the three is null, the difference is null,
            // the > 0 test is not true, and the row is left out.
            string sql = string.Format(@"
           SELECT c.cInvCode,( c.iQuantity- c.fAvaQuantity-c.fOutQuantity) iQuantity  ,c.cBatch,c.cFree1,c.dMdate,c.dVDate,ISNULL(c.iMassDate,0) AS  iMassDate,ISNULL(c.cMassUnit,0) AS cMassUnit,ISNULL(i.cSTComUnitCode,'') AS cAssUnit,
             CAST(ISNULL(cu.iChangRate,0) AS DECIMAL(20,6)) AS iinvexchrate
            FROM dbo.CurrentStock c WITH(NOLOCK) INNER JOIN dbo.Inventory i ON i.cInvCode = c.cInvCode
            LEFT JOIN dbo.ComputationUnit cu ON cu.cComunitCode = i.cSTComUnitCode
            WHERE c.cInvCode='{0}' AND c.cWhCode='{1}' 
			 and ( c.iQuantity- c.fAvaQuantity-c.fOutQuantity) >0 
			 AND c.cFree1='{2}'   ORDER BY c.cBatch ASC
            ", EscapeSql(commonParms.cInvCode), EscapeSql(commonParms.cWhCode), EscapeSql(commonParms.cFree1));


            var listData = DBhelper.ExecuteReturnT<m_GetInvStockAscByBatch>(conn, sql);

            apiResult.Data = listData;
            apiResult.Msg = "";
            apiResult.Flag = "OK";

            conn.Close();
            return apiResult;
        }

        /// <summary>
        /// 获取调拨单据数据
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetAppTransVouchData([FromBody] MP_U8CommonParms commonParms)
        {
            // Reads an approved transfer application by code. It returns one row per line,
            // carrying header fields, warehouse and receive/dispatch type names, and the checked,
            // summed and remaining amounts.
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            var controllerHelper = new ControllerHelper();
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }
            conn.Open();

            // The remaining fields are checked minus summed; for example, iTVChkNum 10 and
            // iTVSumNum 4 give iTVLeftNum 6. ISNULL wraps the whole difference, so a null on
            // either side gives 0. The cVerifyPerson condition keeps unapproved applications out.
            string sql = string.Format(@"
            SELECT ST.cTVCode,ST.cOWhCode,W.cWhName AS cOWhName,ISNULL(W.bWhPos,0 )AS bOWhPos,ST.cIWhCode,W1.cWhName AS cIWhName,ISNULL(W1.bWhPos,0) AS bIWhPos,ST.cODepCode,ST.cIDepCode,ST.cIRdCode,R.cRdName AS cIRdName,ST.cORdCode,R1.cRdName AS cORdName,
            ST.cVerifyPerson,ST.capprovar,ISNULL(STS.iTVChkNum,0) AS iTVChkNum,ISNULL(STS.iTvChkQuantity,0) AS iTvChkQuantity,ISNULL(STS.iTVSumNum,0) AS iTVSumNum,ISNULL(STS.iTvSumQuantity,0) AS iTvSumQuantity,
            ISNULL((STS.iTVChkNum-STS.iTVSumNum),0) AS iTVLeftNum,ISNULL(STS.iTvChkQuantity-STS.iTvSumQuantity,0) AS iTVLeftQuantity,ISNULL(STS.iinvexchrate,0) AS iinvexchrate,STS.autoID,STS.cInvCode,I.cInvName,I.cInvStd,I.cInvAddCode,
            STS.cFree1,STS.cFree2,STS.cFree3,STS.cFree4,STS.cFree5,STS.cFree6,STS.cFree7,STS.cFree8,STS.cFree9,STS.cFree10,STS.cTVBatch AS cBatch
            FROM dbo.ST_AppTransVouch ST INNER JOIN dbo.ST_AppTransVouchs STS ON STS.ID = ST.ID
            LEFT JOIN dbo.Inventory I ON I.cInvCode = STS.cInvCode
            LEFT JOIN dbo.Warehouse W ON W.cWhCode=ST.cOWhCode
            LEFT JOIN dbo.Warehouse W1 ON W1.cWhCode=ST.cIWhCode
            LEFT JOIN dbo.Rd_Style R ON R.cRdCode=ST.cIRdCode
            LEFT JOIN dbo.Rd_Style R1 ON R1.cRdCode=ST.cORdCode
            WHERE ST.cTVCode='{0}' and cVerifyPerson  is not null 
            ", EscapeSql(commonParms.VouchCode));

            var listData = DBhelper.ExecuteReturnT<m_AppTransVouchs>(conn, sql);
            // An empty result covers both an unknown code and an unapproved application, so the
            // message names both causes.
            if (listData == null || listData.Count < 1)
            {
                apiResult.Msg = "单据验证失败:无此单据信息,或申请单未审核,请检查单据是否存在和正确!";
            }
            else
            {
                apiResult.Msg = "";
                apiResult.Flag = "OK";
                apiResult.Data = listData;
            }
            conn.Close();
            return apiResult;
        }
        /// <summary>
        /// 获取调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetTransVouchData([FromBody] MP_U8CommonParms commonParms)
        {
            // Reads a voucher from the KL_BAR_AppTransVouch header and line tables by code. It
            // returns lines ordered by irowno with derived package counts and transfer totals.
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            var controllerHelper = new ControllerHelper();
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }
            conn.Open();

            // iTVNum is iTVQuantity divided by the stock unit rate and rounded up; for example, 25
            // with a rate of 12 gives 2.083, which becomes 3. The count is 0 when the rate is 0 or
            // missing. LastTransSumQuantity is iTvSumQuantity minus LastTransQuantity; for
            // example, 40 minus 15 gives 25. iQuantity is always sent as 0.
            string sql = string.Format(@"
            SELECT  K.cTVCode,K.cIWhCode,ISNULL(W.cWhName ,'') cIWhName,K.cOWhCode,
            K.cODepCode,ISNULL(K.cIDepCode,'') cIDepCode,ISNULL(D.cDepName,'') cDepName,ISNULL(K.cVerifyPerson,'') cVerifyPerson,
            K.iverifystate,K.cAMNo,K.cMaker,
            KS.AutoID,KS.irowno,KS.cInvCode,I.cInvName,KS.iTVQuantity ,0 as iQuantity,ISNULL(KS.iTvSumQuantity,0) iTvSumQuantity,
            ISNULL(KS.cTVBatch,'') cBatch,
            ISNULL(KS.cFree1,'') cFree1,ISNULL(KS.cFree2,'') cFree2,ISNULL(KS.cFree3,'') cFree3,ISNULL(KS.cFree4,'') cFree4,
            ISNULL(KS.cFree5,'') cFree5,ISNULL(KS.cFree6,'') cFree6,ISNULL(KS.cFree7,'') cFree7,ISNULL(KS.cFree8,'') cFree8,
            ISNULL(KS.cFree9,'') cFree9,ISNULL(KS.cFree10,'') cFree10,ISNULL(I.cInvAddCode,'') AS cInvAddCode,
            I.cComUnitCode,CU.cComUnitName,CAST(ISNULL(C.iChangRate,0) AS FLOAT) iChangRate,
            CEILING((CASE WHEN ISNULL(C.iChangRate,0)=0 THEN 0 ELSE KS.iTVQuantity/C.iChangRate END)) AS iTVNum,
            ISNULL(KS.LastTransQuantity,0) AS LastTransQuantity,ISNULL(KS.iTvSumQuantity,0)- ISNULL(KS.LastTransQuantity,0) AS LastTransSumQuantity
            FROM dbo.KL_BAR_AppTransVouchs KS INNER JOIN dbo.KL_BAR_AppTransVouch K ON KS.ID=K.ID
            LEFT JOIN Warehouse W on W.cWhCode=K.cIWhCode 
            LEFT JOIN Inventory I ON I.cInvCode=KS.cInvCode
            LEFT JOIN dbo.ComputationUnit CU ON CU.cComunitCode = I.cComUnitCode
            LEFT JOIN dbo.ComputationUnit C ON C.cComunitCode = I.cSTComUnitCode
            LEFT JOIN Department D on D.cDepCode =K.cIDepCode
            WHERE K.cTVCode='{0}'  ORDER BY KS.irowno ASC
            ", EscapeSql(commonParms.VouchCode));

            var listData = DBhelper.ExecuteReturnT<m_TransVouchData>(conn, sql);
            // No rows means the code is unknown. Any rows make the result OK with the full line
            // list as Data.
            if (listData.Count < 1)
            {
                apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
                apiResult.Data = listData;
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            conn.Close();
            return apiResult;
        }


        /// <summary>
        /// 新增调拨其他出入库
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody] List<MP_SaveVouchDatas<WhTrans>> listVouchDatas)
        {

            // Marked AllowAnonymous and uses system-wide parameters. For each matching entry it
            // saves the transfer voucher unverified, verifies it, and then verifies the other-out
            // record generated for it, all in one transaction.
            string inum = "TransVouch";
            string actionName = "AddByPDA";
            string busName = "调拨单";
            string okFlag = "OK", ngFlag = "NG";
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = ngFlag,
                Msg = ""
            };
            Connection conn = null;
            object u8Obj = null;
            var _controllerHelper = new ControllerHelper();
            var log_starttime = DateTime.Now; //记录API执行的起始时间
            DateTime log_endtime;
            MP_U8CommonParms parms = null;
            var _normalDAL = new NormalDAL();
            // Serialized without indentation, unlike Add. The same text is passed into
            // TransVouchAdd and stored in the failure log.
            var data = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, jSetting);
            // This flag tracks whether a transaction is open, so the catch block rolls back only
            // between BeginTrans and CommitTrans. A failure before Open, or after commit, skips
            // the rollback.
            bool inTransaction = false;
            try
            {
                // UfDbPwd is appended as stored, without Decrypt. The connection string otherwise
                // follows the same UfDbName plus "password=" form.
                parms=SystemController.GetU8CommonParms();
                var pwd = parms.UfDbPwd;
                string connStr = parms.UfDbName + "password=" + pwd + ";";
                u8Obj = _controllerHelper.GetCurrentU8Object(parms, "ST");

                conn = new ConnectionClass
                {
                    ConnectionString = connStr,
                    ConnectionTimeout = 30
                };

                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();

                // Unlike Add, Open and BeginTrans happen inside the lock, so the connection's
                // whole transaction runs while other saves wait.
                lock (SystemController.vouchSaveCore)
                {
                    conn.Open();
                    conn.BeginTrans();
                    inTransaction = true;
                    foreach (MP_SaveVouchDatas<WhTrans> vouch in listVouchDatas)
                    {
                        if (vouch.Inum.Equals(inum))
                        {
                            WhTrans transVouch = vouch.Data;
                            // An entry without cFunctionType stops the whole request. Entries
                            // saved earlier in the same list are rolled back.
                            if (string.IsNullOrEmpty(transVouch.iHead.cFunctionType))
                            {
                                throw new Exception("传入数据错误,功能名称不能为空!");
                            }
                            // The save is forced to run unverified, and verification is done
                            // explicitly on the next steps. The other-out lookup below relies on
                            // that verify step having run.
                            transVouch.iHead.IsVerify = false;
                            MP_SaveVouchResult result = vouchSaveCore.TransVouchAdd(u8Obj, conn, transVouch, parms, inum, actionName, data);
                            resultList.Add(result);
                            var _transDAL = new TransDAL();
                            var _otherOutDAL = new OtherOutDAL();
                            // result.VouchId is converted to int for TransDAL.Verify. A null or
                            // non-numeric id throws here and rolls back the request.
                            _transDAL.Verify(Convert.ToInt32(result.VouchId), u8Obj, conn);

                            //审核其他出库单

                            string sql = string.Format(@" SELECT TOP 1 ID FROM dbo.RdRecord09 WITH(NOLOCK) WHERE cBusCode='{0}' and cBusType='调拨出库' ; ", EscapeSql(result.VouchCode));

                            // Finds the first RdRecord09 row whose cBusCode is the saved voucher's
                            // code and whose cBusType is the transfer-out business type. Only this
                            // other-out record is verified here; VerifyOtherIn is the action in
                            // this controller that verifies the matching RdRecord08 record.
                            DataTable dtRecord09 = DBhelper.ExecuteReturnDt(conn, sql);
                            // A missing other-out record throws. The catch block then rolls back
                            // the save and the transfer verify together.
                            if (dtRecord09 != null && dtRecord09.Rows.Count > 0)
                            {
                                int iAutoId = Convert.ToInt32(dtRecord09.Rows[0]["ID"]);
                                _otherOutDAL.Verify(iAutoId, u8Obj, conn);
                            }
                            else
                            {
                                throw new Exception("审核其他出库单失败:没有获取到其他出库单数据!");

                            }
                            

                        }
                    }
                    // One commit covers every save and verify in the list. inTransaction is
                    // cleared right after so that a later failure does not try to roll back a
                    // committed transaction.
                    conn.CommitTrans();
                    inTransaction = false;
                }
                apiResult.Msg = "";
                apiResult.Data = resultList;
                apiResult.Flag = okFlag;
            }
            catch (Exception e)
            {
                // The rollback depends on inTransaction, not on the connection state. The failure
                // is also written to a text file with the NG suffix and then logged.
                if (conn != null && inTransaction)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "新增调拨单失败:" + e.Message;
                _controllerHelper.SaveTxtData(data, inum + "-" + ngFlag);
                log_endtime = DateTime.Now;
                var log = new KL_BAR_WebApiLogs
                {
                    Action = actionName,
                    ActionParms = data,
                    BusCode = inum,
                    BusName = busName,
                    Controller = inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (log_endtime - log_starttime).TotalMilliseconds,
                    ExecStartTime = log_starttime,
                    ExecEndTime = log_endtime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = parms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存调拨单错误",
                    DeviceMAC = string.IsNullOrEmpty(parms?.DeviceMAC) ? "" : parms.DeviceMAC
                };
                _controllerHelper.SaveLogs(conn, log);
            }
            finally
            {
                // Closes the connection if still open and shuts down the U8 object. This runs
                // after success, after a rollback and after a failure before Open.
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                if (u8Obj != null)
                {
                    _normalDAL.InvokeMethod(u8Obj, "ShutDown");
                }
            }
            return apiResult;
        }



        /// <summary>
        /// 获取储位调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetStockVoucherData([FromBody] MP_U8CommonParms commonParms)
        {
            // Reads a stock voucher header and its lines by VouchID from
            // Proc_Procedure_StockVoucher and Proc_Procedure_StockVouchers. Inventory, warehouse
            // and position names are joined in, and the result is returned as two objects.
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = ""
            };
            var controllerHelper = new ControllerHelper();
            var parms = controllerHelper.GetCurrentUserData(Request);
            var pwd = controllerHelper.Decrypt(parms.UfDbPwd);
            string connStr = parms.UfDbName + "password=" + pwd + ";";
            Connection conn = new ConnectionClass
            {
                ConnectionString = connStr,
                ConnectionTimeout = 30
            };
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }
            conn.Open();
            // The escaped code is assigned once to an NVARCHAR(50) variable that both statements
            // filter on. Quantities are cast to DECIMAL(38,6), with null read as 0. The inner join
            // to Inventory drops lines whose InvCode has no inventory row.
            string sql = string.Format(@"
            DECLARE @sVouchID NVARCHAR(50);
            SELECT @sVouchID='{0}';
            SELECT  VouchID, VoucherDate, MoCode, MoDId, StartDate, EndDate, DocNO_Plan,
            cpspcode, cpspname, CAST(ISNULL(DQty,0) AS DECIMAL(38,6)) AS DQty, UWhCode, CreateTime, Maker, PrintCount,
            DispatchNo, StatusType 
            FROM dbo.Proc_Procedure_StockVoucher WITH(NOLOCK) WHERE VouchID=@sVouchID
            ;
            SELECT  pb.VouchID, pb.InvCode, pb.InvName, pb.cInvStd, pb.ProcedureCode, pb.ProcedureName,
             CAST(ISNULL(pb.SQty,0) AS DECIMAL(38,6)) AS SQty,CAST(ISNULL(pb.UQty,0) AS DECIMAL(38,6)) AS UQty, pb.Batch, pb.WhCode, pb.Position, pb.StateType,I.cInvCCode,i.cInvAddCode ,W.cWhName AS WhName,P.cPosName AS PositionName
            FROM dbo.Proc_Procedure_StockVouchers pb WITH(NOLOCK) INNER JOIN dbo.Proc_Procedure_StockVoucher pa WITH(NOLOCK) ON pb.VouchID=pa.VouchID 
            INNER JOIN dbo.Inventory I WITH(NOLOCK) ON I.cInvCode=pb.InvCode LEFT JOIN dbo.Warehouse W WITH(NOLOCK) ON W.cWhCode=pb.WhCode
            LEFT JOIN dbo.Position P WITH(NOLOCK) ON P.cPosCode=pb.Position
            WHERE pa.VouchID=@sVouchID;
            ", EscapeSql(commonParms.VouchCode));

            DataSet ds = DBhelper.ExecuteReturnDs(conn, sql);

            // The voucher is treated as missing only when the header query returns no row. A
            // header with no lines still succeeds with an empty line list.
            if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1)
            {
                apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
                var stockVoucher = DBhelper.ConvertDtToModel<Proc_Procedure_StockVoucher>(ds.Tables[0]).FirstOrDefault();
                var stockVouchers = DBhelper.ConvertDtToModel<Proc_Procedure_StockVouchers>(ds.Tables[1]);
                // The anonymous object gives the client the property names stockVoucher and
                // stockVouchers.
                apiResult.Data = new { stockVoucher = stockVoucher, stockVouchers = stockVouchers };
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            conn.Close();
            return apiResult;
        }
    }
}

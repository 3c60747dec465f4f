/*
 * Web API actions that create, approve, unapprove, delete and read transfer slips and shape-change
 * slips, and that look up inventory codes and barcode flow numbers, all through ADODB connections.
 * The write actions follow one sequence: obtain user parameters, get an object from
 * GetCurrentU8Object with "ST", open a connection, begin a transaction, call a DAL or the shared
 * VouchSaveCore, then commit or roll back, close the connection if open, and invoke ShutDown on
 * the object. Add and AddByPDA both lock the SystemController's vouchSaveCore instance, so their
 * batch saves run one at a time within the process. Each action returns an MP_ApiResult whose Flag
 * starts as "NG", becomes "OK" only on the success path, and carries the error text in Msg on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using BriroRen.Models;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.CO.Bus;
using BriroRen.ControllerTool;
using Newtonsoft.Json;
using ADODB;
using EVVIVO.Api.CO.Tool;
using System.Data;
using System.Data.SqlClient;
using EVVIVO.Api.Model.ST;

namespace BriroRen.Controllers
{
    /// <summary>
    /// 形态转换
    /// </summary>
    public class ShapeChangeController : ApiController
    {
        #region 静态成员
        /// <summary>
        /// 核心审核方法类(单例)
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = BriroRen.Controllers.AS.SystemController.vouchSaveCore;

        /// <summary>
        /// 序列化配置
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };
        #endregion

        #region 增删改

        /// <summary>
        /// 新增调拨单
        /// </summary>
        /// <param name="listVouchDatas"></param>
        [HttpPost]
        public MP_ApiResult Add([FromBody]List<MP_SaveVouchDatas<WhTrans>> listVouchDatas)
        {
            // Inum does two jobs: it filters which batch entries are saved, and it prefixes the
            // text-log tag, giving "TransVouch-OK" or "TransVouch-NG".
            string Inum = "TransVouch";
            string Action = "Add";
            string BusName = "调拨单";
            string okFlag = "OK";
            string ngFlag = "NG";
            // Flag starts as NG, so any path that skips the success assignments below still
            // reports failure.
            MP_ApiResult result = new MP_ApiResult() { Flag = ngFlag, Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelpler = new ControllerHelper();
            // The start time is taken before any connection work, so ExecCostTime in the failure
            // log includes connection setup.
            DateTime execStartTime = DateTime.Now;
            DateTime execEndTime;
            MP_U8CommonParms commonParms = null;

            NormalDAL normalDAL = new NormalDAL();
            // The batch is serialised before the try block so that the catch can still log it.
            // Nulls are omitted and dates use jSetting's format. The same whole-batch text is
            // passed to every TransVouchAdd call.
            string actionParms = JsonConvert.SerializeObject(listVouchDatas, Formatting.Indented, jSetting);
            try
            {
                //数据库连接提取
                commonParms = controllerHelpler.GetCurrentUserData(Request);
                // The object returned here supplies the connection string through its UfDbName
                // property. It is also passed to every save call and is shut down in the finally
                // block.
                u8Obj = controllerHelpler.GetCurrentU8Object(commonParms, "ST");
                string UfDBConnString = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                // ADODB measures ConnectionTimeout in seconds, so opening the connection gives up
                // after 30 seconds.
                conn.ConnectionTimeout = 30;
                conn.Open();
                // The transaction starts before the lock and covers every entry in the batch, so
                // one failing entry undoes the entries saved before it.
                conn.BeginTrans();
                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();

                // This is the same static instance that AddByPDA locks, so saves from concurrent
                // requests in this process are serialised.
                lock (vouchSaveCore)
                {
                    foreach (var vouchData in listVouchDatas)
                    {
                        // Entries with any other Inum are skipped without a result. A batch with
                        // no matching entry therefore commits nothing and still returns OK with an
                        // empty list. An entry with a null Inum throws here, which turns into an
                        // NG result.
                        if (vouchData.Inum.Equals(Inum))
                        {
                            MP_SaveVouchResult saveResult = vouchSaveCore.TransVouchAdd(u8Obj, conn, vouchData.Data, commonParms, Inum, Action, actionParms);
                            resultList.Add(saveResult);
                        }
                    }
                }
                result.Msg = "";
                result.Data = resultList;
                result.Flag = okFlag;
                // The OK tag is written before CommitTrans. If the commit throws, the catch writes
                // an NG tag as well, so one request can leave both tags.
                controllerHelpler.SaveTxtData(actionParms, Inum + "-" + okFlag);
                conn.CommitTrans();
            }
            catch (Exception ex)
            {
                // State 1 is ADODB's open state. Rollback is attempted only when the connection
                // opened, and BeginTrans runs immediately after Open.
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                // Data is cleared so that save results for entries which were just rolled back are
                // not returned.
                result.Flag = ngFlag;
                result.Data = null;
                result.Msg = "新增调拨单失败:" + ex.Message;
                controllerHelpler.SaveTxtData(actionParms, Inum + "-" + ngFlag);
                execEndTime = DateTime.Now;
                // This is a batch-level failure record, so VouchCode and VouchID stay blank.
                // UserID and DeviceMAC fall back when commonParms was never read, for example when
                // GetCurrentUserData threw.
                KL_BAR_WebApiLogs logs = new KL_BAR_WebApiLogs()
                {
                    Action = Action,
                    ActionParms = actionParms,
                    BusCode = Inum,
                    BusName = BusName,
                    Controller = Inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (execEndTime - execStartTime).TotalMilliseconds,
                    ExecStartTime = execStartTime,
                    ExecEndTime = execEndTime,
                    ExecFlag = false,
                    ExecResult = result.Msg,
                    UserID = commonParms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0L,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存调拨单错误",
                    DeviceMAC = string.IsNullOrEmpty(commonParms?.DeviceMAC) ? "" : commonParms.DeviceMAC
                };
                // The connection is handed over as it is. It may be null when the failure came
                // before its creation, or not open when Open failed.
                controllerHelpler.SaveLogs(conn, logs);
            }
            finally
            {
                // The state check means Close is called only on a connection that actually opened.
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }
                // ShutDown is invoked by name whenever the object was obtained, on success and on
                // failure alike.
                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }
        #endregion

        #region 审核和弃审复审

        /// <summary>
        /// 审核转移单
        /// </summary>
        /// <param name="commonParms"></param>
        [HttpPost]
        public MP_ApiResult Verify([FromBody]MP_U8CommonParms commonParms)
        {
            // Unlike Add, this action writes no text or database log on failure.
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                //数据库连接提取
                var currentUserData = controllerHelper.GetCurrentUserData(Request);
                // The user data comes from the request itself. The body contributes only VouchId.
                u8Obj = controllerHelper.GetCurrentU8Object(currentUserData, "ST");
                string UfDBConnString = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                conn.BeginTrans();
                // The id check runs after the transaction has begun. A zero id therefore throws
                // into the catch, which rolls back an empty transaction. A null body also fails
                // here, with a NullReferenceException.
                if (commonParms.VouchId == 0)
                {
                    throw new Exception("调拨单ID不能为空!");
                }
                TransDAL dal = new TransDAL();
                //审核
                dal.Verify(commonParms.VouchId, u8Obj, conn);
                // Commit happens only if TransDAL.Verify returns without throwing. Any exception
                // it raises rolls the approval back.
                conn.CommitTrans();
                result.Msg = "审核调拨单成功!";
                result.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                result.Msg = "审核调拨单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }

                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }

        /// <summary>
        /// 审核转移单(审核部门调拨单，并自动同时审核其他出入库)
        /// </summary>
        /// <param name="commonParms"></param>
        [HttpPost]
        public MP_ApiResult VerifyAll([FromBody]MP_U8CommonParms commonParms)
        {
            // Approves the transfer slip and then its two linked stock records, all inside one
            // transaction.
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                //数据库连接提取
                var currentUserData = controllerHelper.GetCurrentUserData(Request);
                u8Obj = controllerHelper.GetCurrentU8Object(currentUserData, "ST");
                string UfDBConnString = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                conn.BeginTrans();
                // Zero is rejected before anything is approved, as in Verify.
                if (commonParms.VouchId == 0)
                {
                    throw new Exception("调拨单ID不能为空!");
                }
                OtherInDAL inDal = new OtherInDAL();
                OtherOutDAL outDal = new OtherOutDAL();
                TransDAL dalTrans = new TransDAL();
                string sql = string.Empty;
                // vouchId is reused, first for the RdRecord08 record and then for the RdRecord09
                // record.
                int vouchId = 0;
                //审核调拨单
                dalTrans.Verify(commonParms.VouchId, u8Obj, conn);
                //查询对应的其他出库ID和入库ID
                sql = string.Format(@"
                DECLARE @VouchId INT;
                SELECT @VouchId={0}
                SELECT TOP 1 R.ID FROM dbo.RdRecord08  R WITH(NOLOCK) INNER JOIN dbo.TransVouch T ON T.cTVCode=R.cBusCode WHERE  T.ID=@VouchId;
                SELECT TOP 1 R.ID FROM dbo.RdRecord09  R WITH(NOLOCK) INNER JOIN dbo.TransVouch T ON T.cTVCode=R.cBusCode WHERE  T.ID=@VouchId;
                 ", commonParms.VouchId);
                // The SQL was built just above from the numeric VouchId, for example "SELECT
                // @VouchId=1001". It runs on the same connection and transaction after
                // TransDAL.Verify, so it sees any rows Verify has written but not yet committed.
                // It returns two result sets: first the TOP 1 RdRecord08 row whose cBusCode equals
                // the slip's cTVCode, then the RdRecord09 row.
                DataSet data = DBhelper.ExecuteReturnDs(conn, sql);
                // Only the table count is checked here. If either table has no rows, Rows[0]
                // throws, and the catch rolls back the whole approval, including the transfer slip
                // approved above.
                if (data != null && data.Tables.Count == 2)
                {
                    // Table order fixes the routing: the RdRecord08 id is approved through
                    // OtherInDAL and the RdRecord09 id through OtherOutDAL.
                    vouchId = Convert.ToInt32(data.Tables[0].Rows[0]["ID"]);
                    //审核其他入库
                    inDal.Verify(vouchId, u8Obj, conn);
                    vouchId = Convert.ToInt32(data.Tables[1].Rows[0]["ID"]);
                    //审核其他出库
                    outDal.Verify(vouchId, u8Obj, conn);
                }
                else
                {
                    throw new Exception("当前调拨单无法找到对应的其他出入库单据!");
                }

                // One commit covers all three approvals, so a failure at any step leaves none of
                // them applied.
                conn.CommitTrans();
                result.Msg = "审核调拨单成功!";
                result.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                result.Msg = "审核调拨单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }

                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }

        /// <summary>
        /// 弃审转移单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                //数据库连接提取
                var currentUserData = controllerHelper.GetCurrentUserData(Request);
                u8Obj = controllerHelper.GetCurrentU8Object(currentUserData, "ST");
                string UfDBConnString = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                conn.BeginTrans();
                // No VouchId check is made here. Whatever id the body carries, zero included, goes
                // straight to TransDAL.UnVerify.
                TransDAL dal = new TransDAL();
                //弃审
                dal.UnVerify(commonParms.VouchId, u8Obj, conn);
                conn.CommitTrans();
                result.Msg = "弃审调拨单成功!";
                result.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                result.Msg = "弃审调拨单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }

                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }

        /// <summary>
        /// 删除调拨单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                //数据库连接提取
                var currentUserData = controllerHelper.GetCurrentUserData(Request);
                u8Obj = controllerHelper.GetCurrentU8Object(currentUserData, "ST");
                string UfDBConnString = normalDAL.InvokeProperty(u8Obj, "UfDbName");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                conn.BeginTrans();
                TransDAL dal = new TransDAL();
                // As in UnVerify, the id is passed through unchecked, and success depends only on
                // Delete not throwing.
                dal.Delete(commonParms.VouchId, u8Obj, conn);
                conn.CommitTrans();
                result.Msg = "删除调拨单成功!";
                result.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                result.Msg = "删除调拨单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }

                if (u8Obj != null)
                {
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }
        #endregion

        #region 拉单操作
        /// <summary>
        /// Reads one transfer slip by its code and returns its header and its lines.
        /// </summary>
        [HttpPost]
        public MP_ApiResult GetSdTransVouchData([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            var controllerHelper = new ControllerHelper();
            var commons = controllerHelper.GetCurrentUserData(Request);

            // The password is decrypted and appended to UfDbName as a "password=...;" pair, so
            // UfDbName must already end with a separator for the string to parse.
            string UfDBConnString = commons.UfDbName + "password=" + controllerHelper.Decrypt(commons.UfDbPwd) + ";";
            ADODB.Connection conn = new ADODB.Connection();
            conn.ConnectionString = UfDBConnString;
            conn.ConnectionTimeout = 30;
            //参数检查
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                // An empty code returns before the connection is opened, so nothing needs closing
                // on this path.
                result.Msg = "单据号不能为空!";
                return result;
            }
            // No try block surrounds this action, so an exception from Open or from the query
            // leaves the method instead of becoming an NG result.
            conn.Open();
            DataSet data;

            // Two statements: header rows from TransM for the code, then TransD lines joined on
            // id. Quotes in the code are doubled, so A'1 is sent as 'A''1'.
            string sql = string.Format(@"
            SELECT * FROM dbo.TransM WITH(NOLOCK) WHERE ctvcode='{0}';
            SELECT pb.* FROM dbo.TransD pb WITH(NOLOCK) INNER JOIN dbo.TransM pa WITH(NOLOCK) ON pb.id=pa.id WHERE pa.ctvcode='{0}';
            ", commonParms.VouchCode.Replace("'", "''"));
            data = DBhelper.ExecuteReturnDs(conn, sql);
            // The action needs both tables and at least one header row. A header with zero lines
            // still succeeds, with an empty D list.
            if (data.Tables.Count != 2 || data.Tables[0].Rows.Count < 1)
            {
                result.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
                //主表
                TransM M = DBhelper.ConvertDtToModel<TransM>(data.Tables[0]).FirstOrDefault();
                //子表
                List<TransD> D = DBhelper.ConvertDtToModel<TransD>(data.Tables[1]);
                // The anonymous object serialises with the properties M and D: the first header
                // row and all lines.
                var m_Data = new { M, D };
                result.Data = m_Data;
                result.Msg = "";
                result.Flag = "OK";
            }

            // Close is reached only on the normal path.
            conn.Close();
            return result;
        }
        #endregion

        #region 单据保存外部追加方法

        #region 新增形态转换单

        /// <summary>
        /// 新增形态转换单
        /// </summary>
        /// <param name="listVouchDatas"></param>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody]List<MP_SaveVouchDatas<AssemVouch>> listVouchDatas)
        {
            // Only entries whose Inum equals "ShapeChange" are processed; all others are skipped
            // without a result.
            string Inum = "ShapeChange";
            string Action = "AddByPDA";
            string BusName = "形态转换单";

            string okFlag = "OK";
            string ngFlag = "NG";
            MP_ApiResult result = new MP_ApiResult { Flag = ngFlag, Msg = "" };
            ADODB.Connection conn = null;
            object u8Obj = null;
            ControllerHelper controllerHelpler = new ControllerHelper();
            DateTime execStartTime = DateTime.Now;
            DateTime execEndTime;
            MP_U8CommonParms commonParms = null;

            NormalDAL normalDAL = new NormalDAL();
            // The batch is serialised compactly here, unlike the indented form in Add. Nulls are
            // still omitted.
            string actionParms = JsonConvert.SerializeObject(listVouchDatas, jSetting);
            // inTransaction is true only between BeginTrans and CommitTrans, and it decides
            // whether the catch rolls back.
            bool inTransaction = false;
            try
            {
                //数据库连接提取
                commonParms = BriroRen.Controllers.AS.SystemController.GetU8CommonParms();
                // Parameters come from SystemController.GetU8CommonParms rather than from the
                // request, which suits the AllowAnonymous attribute. The stored password is
                // appended as it is, with no Decrypt call.
                string UfDBConnString = commonParms.UfDbName + "password=" + commonParms.UfDbPwd + ";";

                // The object is obtained and the connection built before the lock, but the
                // connection is opened only inside it.
                u8Obj = controllerHelpler.GetCurrentU8Object(commonParms, "ST");
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;

                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();
                // This class's vouchSaveCore is the SystemController instance, so this serialises
                // against Add and whatever else locks that object, and the connection opens only
                // once the lock is held.
                lock (BriroRen.Controllers.AS.SystemController.vouchSaveCore)
                {
                    conn.Open();
                    conn.BeginTrans();
                    // Set immediately after BeginTrans, so any exception from this point on
                    // triggers a rollback.
                    inTransaction = true;


                    foreach (var vouchData in listVouchDatas)
                    {
                        if (vouchData.Inum.Equals(Inum))
                        {
                            // vouchVer is the request's own object. The line edits below change it
                            // in place, and those edited values are what ShapeChangeAdd saves.
                            AssemVouch vouchVer = vouchData.Data;
                            //对象序列化后再反序列化重新生成出来一个实例对象
                            List<SourceData> test = null;

                            // The header is always saved unapproved, with cVouchType forced to
                            // "15". Approval happens afterwards through ShapeChangDAL.Verify.
                            vouchVer.iHead.IsVerify = false;
                            vouchVer.iHead.cVouchType = "15";
                            // For each line, the matching Inventory row is read by column
                            // position: 0 cstComUnitCode, 1 bInvBatch, 3 bfree1. Column 2 is
                            // selected but never read.
                            for (int i = 0; i < vouchVer.iBody.Count; i++)
                            {
                                // Quotes in cInvCode are doubled. A null code renders as
                                // cinvcode='' through the null-conditional.
                                string CsqlGroup = string.Format(
                                     @"select top 1  cstComUnitCode,bInvBatch,bInvQuality,bfree1   from Inventory where cinvcode='{0}'",
                                     vouchVer.iBody[i].cInvCode?.Replace("'", "''"));
                                DataSet CdataSetGroup = DBhelper.ExecuteReturnDs(conn, CsqlGroup);
                                // Rows[0] requires an Inventory row to exist. An unknown code
                                // throws, and the whole batch is rolled back.
                                string cstUnit = CdataSetGroup.Tables[0].Rows[0][0].ToString();
                                // The client's cAssUnit is always replaced with the inventory's
                                // cstComUnitCode. A DBNull value becomes "".
                                vouchVer.iBody[i].cAssUnit = cstUnit;

                                var bInvBatch = CdataSetGroup.Tables[0].Rows[0][1].ToString();
                                var bfree1 = CdataSetGroup.Tables[0].Rows[0][3].ToString();
                                // A bool column converts to "True" or "False". A false flag clears
                                // the line's batch field, while DBNull gives "", so the batch
                                // value is kept.
                                if (bInvBatch == "False")
                                {
                                    vouchVer.iBody[i].cAVBatch = "";
                                }
                                // Same rule for cFree1: it is blanked only when bfree1 reads
                                // exactly "False".
                                if (bfree1 == "False")
                                {
                                    vouchVer.iBody[i].cFree1 = "";
                                }
                            }
                            // All slips share one transaction, so a slip that fails rolls back
                            // the slips saved before it.
                            MP_SaveVouchResult saveResult = vouchSaveCore.ShapeChangeAdd(u8Obj, conn, vouchVer, commonParms, Inum, Action, actionParms);
                            // resultList reaches the response only after the commit. On failure,
                            // Data stays null.
                            resultList.Add(saveResult);
                            ShapeChangDAL dal = new ShapeChangDAL();
                            OtherOutDAL dalout = new OtherOutDAL();
                            OtherInDAL dalin = new OtherInDAL();
                            // The new slip is approved using the id returned by ShapeChangeAdd.
                            // Convert.ToInt32 throws if that id cannot be expressed as an int.
                            dal.Verify(Convert.ToInt32(saveResult.VouchId), u8Obj, conn);
                            // Finds the RdRecord09 record whose cBusCode is the new slip's code
                            // and whose cSource is the literal shown. The code is concatenated
                            // into the SQL as returned.
                            string ocusgroup = @" SELECT TOP 1 ID FROM dbo.RdRecord09 WITH(NOLOCK) WHERE cBusCode='" +
                                               saveResult.VouchCode + "' and cSource='形态转换';";
                            DataTable cCCGroup = DBhelper.ExecuteReturnDt(conn, ocusgroup);
                            // The same lookup against RdRecord08, yielding the record that
                            // OtherInDAL approves below.
                            string rdusgroup = @" SELECT TOP 1 ID FROM dbo.RdRecord08 WITH(NOLOCK) WHERE cBusCode='" +
                                               saveResult.VouchCode + "' and cSource='形态转换';";
                            DataTable ccrdGroup = DBhelper.ExecuteReturnDt(conn, rdusgroup);
                            var eecc = ccrdGroup.Rows[0]["ID"].ToString();
                            // The stock-out is approved before the stock-in. If either record is
                            // missing, the whole batch's transaction is rolled back.
                            if (cCCGroup != null && cCCGroup.Rows.Count > 0)
                            {
                                // The RdRecord09 id is approved through OtherOutDAL, on the same
                                // connection and transaction.
                                int VouchID = Convert.ToInt32(cCCGroup.Rows[0]["ID"]);
                                dalout.Verify(VouchID, u8Obj, conn);
                            }
                            else
                            {
                                throw new Exception("审核其他出库单失败:没有获取到其他出库单数据!");
                            }
                            if (ccrdGroup != null && ccrdGroup.Rows.Count > 0)
                            {
                                int VouchID1 = Convert.ToInt32(ccrdGroup.Rows[0]["ID"]);
                                // The RdRecord08 id is approved through OtherInDAL, after the
                                // RdRecord09 record.
                                dalin.Verify(VouchID1, u8Obj, conn);
                            }
                            else
                            {
                                throw new Exception("审核其他出库单失败:没有获取到其他入库单数据!");
                            }

                            // The edited lines round-trip through JSON into a new
                            // List<SourceData>. The result is an object graph separate from
                            // vouchVer, without null members and without any property that
                            // SourceData lacks.
                            string ssWs = JsonConvert.SerializeObject(vouchVer.iBody, jSetting);
                            //这就是生成的一个副本
                            test = JsonConvert.DeserializeObject<List<SourceData>>(ssWs);

                        }
                    }
                    // A single commit for every slip in the batch, still inside the lock, so no
                    // other locked save can start between the last approval and the commit.
                    conn.CommitTrans();
                    inTransaction = false;
                }
                result.Msg = "";
                result.Data = resultList;
                result.Flag = okFlag;
                // Unlike Add, the OK text log is written only after the commit has succeeded.
                controllerHelpler.SaveTxtData(actionParms, Inum + "-" + okFlag);
            }
            catch (Exception ex)
            {
                // The whole batch is rolled back. A failure before BeginTrans, such as a failed
                // Open, has nothing to roll back.
                if (conn != null && inTransaction)
                {
                    conn.RollbackTrans();
                }

                result.Msg = "新增形态转换单失败:" + ex.Message;
                // The NG tag uses the same "ShapeChange-" prefix as the success path, so both
                // outcomes log under the same key.
                controllerHelpler.SaveTxtData(actionParms, Inum + "-" + ngFlag);
                execEndTime = DateTime.Now;
                KL_BAR_WebApiLogs logs = new KL_BAR_WebApiLogs()
                {
                    Action = Action,
                    ActionParms = actionParms,
                    BusCode = Inum,
                    BusName = BusName,
                    Controller = Inum,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (execEndTime - execStartTime).TotalMilliseconds,
                    ExecStartTime = execStartTime,
                    ExecEndTime = execEndTime,
                    ExecFlag = false,
                    ExecResult = result.Msg,
                    UserID = commonParms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0L,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存形态转换单错误",
                    DeviceMAC = string.IsNullOrEmpty(commonParms?.DeviceMAC) ? "" : commonParms.DeviceMAC
                };
                // If the connection opened, it is still open here and the batch has already been
                // rolled back. Otherwise it is closed or null.
                controllerHelpler.SaveLogs(conn, logs);
            }
            finally
            {
                if (conn != null)
                {
                    if (conn.State == 1)
                    {
                        conn.Close();
                    }
                }
                if (u8Obj != null)
                {
                    // As in the other actions, the object is shut down whether or not the batch
                    // succeeded.
                    normalDAL.InvokeMethod(u8Obj, "ShutDown", null, null, null);
                }
            }

            return result;
        }



        #endregion

        /// <summary>
        /// 货品列表查询
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetInventory([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ControllerHelper helper = new ControllerHelper();
            ADODB.Connection conn = null;
            try
            {
                //数据库连接提取
                var currentUserData = helper.GetCurrentUserData(Request);
                // Same string building as GetSdTransVouchData: UfDbName plus the decrypted
                // password.
                string UfDBConnString = currentUserData.UfDbName + "password=" + helper.Decrypt(currentUserData.UfDbPwd) + ";";
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                // UNPIVOT turns the cidefine1 and cidefine2 columns of the requested items into
                // one value column and drops NULLs. The result is therefore the codes stored in
                // those columns, not the requested codes. Example: item A holding B and C returns
                // rows for B and C, each joined to Inventory for add code, name and quality. A
                // NULL quality becomes '0'.
                string sql = string.Format(
                                                @"  select a.cinvcode,b.cInvAddCode,cast(IsNull(b.bInvQuality,'0') as nvarchar(10)) as bInvQuality,b.cInvName from (
                                                SELECT distinct value cinvcode--,b.cInvName,b.cInvAddCode 
                                                FROM Inventory_extradefine
                                                UNPIVOT
                                                (
                                                value FOR attribute  IN([cidefine1],[cidefine2])
                                                )AS UPV where cInvCode in ({0}))a left join Inventory b on a.cInvCode=b.cInvCode ", BuildInList(Convert.ToString(commonParms.Data)));
                // Rows map onto cinv, whose four properties carry the four selected column names.
                // An empty code list produces "IN ()", which the database rejects, so the result
                // comes back NG.
                List<cinv> data = DBhelper.ExecuteReturnT<cinv>(conn, sql);
                result.Data = data;

                result.Flag = "OK";
                result.Msg = "";
            }
            catch (Exception ex)
            {
                result.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }


            return result;
        }
        /// <summary>
        /// 将编码列表(逗号分隔,可带单引号)重新组成 IN 子句的字面量列表
        /// </summary>
        private static string BuildInList(string values)
        {
            // A null input is treated as empty, which yields an empty list and so an empty IN
            // clause.
            string text = values ?? string.Empty;
            List<string> items = new List<string>();
            // i walks the text. Each outer pass consumes one item and then the comma after it.
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                // Whitespace at the end of the text ends the scan without adding an item.
                if (i >= text.Length) break;
                var sb = new System.Text.StringBuilder();
                // An N directly followed by a quote is skipped, so N'abc' is read as 'abc'. A bare
                // N that is not followed by a quote stays part of an unquoted value.
                if ((text[i] == 'N' || text[i] == 'n') && i + 1 < text.Length && text[i + 1] == '\'') i++;
                // Quoted form: a doubled quote inside stands for one quote character, and a single
                // quote ends the value.
                if (text[i] == '\'')
                {
                    i++;
                    while (true)
                    {
                        // A value that is never closed, such as 'abc, throws a FormatException.
                        if (i >= text.Length) throw new FormatException("货品编码格式错误!");
                        if (text[i] == '\'')
                        {
                            if (i + 1 < text.Length && text[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(text[i++]);
                    }
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    // After the closing quote, only whitespace and then a comma or the end of text
                    // may follow, so 'a'b throws.
                    if (i < text.Length && text[i] != ',') throw new FormatException("货品编码格式错误!");
                }
                else
                {
                    // Unquoted form: the value runs to the next comma and is trimmed. Any quotes
                    // inside it are kept and doubled at the output step below.
                    int end = text.IndexOf(',', i);
                    if (end < 0) end = text.Length;
                    sb.Append(text.Substring(i, end - i).Trim());
                    i = end;
                }
                // Every item is re-quoted as a Unicode literal with its quotes doubled. Example:
                // "A01, 'B''2' ,N'C3'" becomes N'A01',N'B''2',N'C3'.
                items.Add("N'" + sb.ToString().Replace("'", "''") + "'");
                // Steps past the comma. "a,,b" therefore yields an empty N'' item, while a
                // trailing comma in "a," adds nothing.
                i++;
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// 条码流水最大手工码查询
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetMaxBarcode([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult result = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ControllerHelper helper = new ControllerHelper();
            ADODB.Connection conn = null;
            try
            {
                //数据库连接提取
                var currentUserData = helper.GetCurrentUserData(Request);
                string UfDBConnString = currentUserData.UfDbName + "password=" + helper.Decrypt(currentUserData.UfDbPwd) + ";";
                conn = new ADODB.Connection();
                conn.ConnectionString = UfDBConnString;
                conn.ConnectionTimeout = 30;
                conn.Open();
                // A null Data yields null, which string.Format renders as cinStr=''. Quotes are
                // doubled.
                string cinStr = commonParms.Data?.ToString().Replace("'", "''");
                // The query does no ordering or aggregation. Every distinct flowNum stored for
                // that cinStr comes back, in no set order.
                string sql = string.Format(
                                                @"  SELECT distinct flowNum,cinStr
                                                             FROM ShapeChangeNewBarcode
                                                             where  cinStr='{0}'", cinStr);
                List<maxbar> data = DBhelper.ExecuteReturnT<maxbar>(conn, sql);
                result.Data = data;

                result.Flag = "OK";
                result.Msg = "";
            }
            catch (Exception ex)
            {
                result.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }


            return result;
        }


        #endregion
    }
    /// <summary>
    /// Row shape for GetInventory. bInvQuality is a string because the SQL casts it to nvarchar.
    /// </summary>
    public class cinv
    {
        public string cinvcode { get; set; }
        public string bInvQuality { get; set; }
        public string cInvAddCode { get; set; }
        public string cInvName { get; set; }
    }
    /// <summary>
    /// Row shape for GetMaxBarcode, whose two properties match the query's two selected columns.
    /// </summary>
    public class maxbar
    {
        public string flowNum { get; set; }
        public string cinStr { get; set; }
    }
}

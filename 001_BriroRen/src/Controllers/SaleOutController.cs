/*
 * Exposes HTTP POST endpoints that create, verify, unverify and delete sales outbound vouchers in
 * the U8 database, and that read dispatch-note and outbound-voucher data. The write endpoints
 * share one pattern. They get the caller's U8 object for "ST", open an ADODB connection, begin a
 * transaction and run the work. They then commit, or roll back in the catch, and in finally close
 * the connection and call ShutDown on the U8 object. Batch creation (Add, AddByPDA) runs under a
 * lock on the shared vouchSaveCore, passes every matching voucher to SaleOutAdd on the same
 * connection, and records the request JSON through SaveTxtData and failures through SaveLogs. The
 * read endpoints run two statements, one for the head and one for the body, and return them as
 * Head and Body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ADODB;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using Newtonsoft.Json;

namespace BriroRen.Controllers
{
    /// <summary>
    /// Each action builds its own ControllerHelper, NormalDAL and connection per call. The only
    /// state shared across requests is the static saver and the JSON settings.
    /// </summary>
    public class SaleOutController : ApiController
    {
        /// <summary>
        /// Serves as both the saver and the lock object for Add. Add saves its whole loop while
        /// holding this lock, so two Add calls never run SaleOutAdd at the same time.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;
        /// <summary>
        /// 创建销售出库单JOSN字符串格式统一调整
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };
        /// <summary>
        /// 创建销售出库单
        /// </summary>
        /// <param name="listVouchDatas">销售出库单</param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Add([FromBody] List<MP_SaveVouchDatas<SaleOut>> listVouchDatas)
        {
            // Saves every voucher of the batch in one transaction. If any voucher, the text log or
            // the commit fails, nothing in the batch stays saved. The answer is then NG with the
            // exception message, and a failure log row is written.
            string controllerName = "SaleOut";           
            string exeActionName = "Add";
            string busName = "销售出库单";
            string flag_success = "OK";
            string flag_fail = "NG";
            // Starts as NG with an empty message, so any path that skips the success assignments
            // reports failure.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = flag_fail, Msg = string.Empty };
            //出现异常的时候进行回滚
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            // Taken at entry. The failure log measures ExecCostTime from here, so it includes
            // identity lookup and connection time.
            DateTime ExecStartTime = DateTime.Now;
            DateTime ExecEndTime;
            MP_U8CommonParms commonParms = null;
            EVVIVO.Api.CO.Bus.NormalDAL normalDAL = new EVVIVO.Api.CO.Bus.NormalDAL();
            // jSetting leaves out null properties and writes dates as year-month-day, a space,
            // then hours:minutes:seconds. This one text serves as the SaveTxtData payload, as the
            // argument to every SaleOutAdd call and as the failure log's ActionParms. It is built
            // before the try so the catch can use it.
            string jsonParms = JsonConvert.SerializeObject(listVouchDatas,Newtonsoft.Json.Formatting.Indented,jSetting);
            try
            {
                // The identity comes from the request. If this throws, commonParms stays null,
                // which is why the log below reads it with ?.
                commonParms = conHelper.GetCurrentUserData(Request);
                // The U8 object is acquired before the connection exists, so finally still shuts
                // it down when opening the connection fails.
                oUFAppU8Obj = conHelper.GetCurrentU8Object(commonParms, "ST");
                // The connection string is whatever the U8 object reports in UfDbName, so the
                // vouchers are written to the database of that object.
                string UfDbName = normalDAL.InvokeProperty(oUFAppU8Obj, "UfDbName");
                objConnection = new ConnectionClass
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30// 连接超时时间30秒
                };
                // Empty user and password arguments leave the credentials to the connection
                // string.
                objConnection.Open("", "", "", -1);
                objConnection.BeginTrans();//开启事务,保证数据一致性                
                // Holds one entry per saved voucher, in input order. Items skipped by the Inum
                // test add nothing, so Data can be shorter than the request list.
                List<MP_SaveVouchResult> results = new List<MP_SaveVouchResult>();
                //加锁执行批量保存
                lock (vouchSaveCore)
                {
                    //逐个单据执行保存;
                    foreach (MP_SaveVouchDatas<SaleOut> item in listVouchDatas)
                    {
                        // Only items whose Inum is exactly "SaleOut" are saved; others are skipped
                        // without error. A null Inum throws NullReferenceException and fails the
                        // whole batch.
                        if (item.Inum.Equals(controllerName))
                        {
                            // The shared connection puts each voucher's save inside the single
                            // transaction opened above. Each call receives the whole batch JSON,
                            // not just this item's.
                            MP_SaveVouchResult result = vouchSaveCore.SaleOutAdd(oUFAppU8Obj, objConnection, item.Data, commonParms,
                                controllerName, exeActionName, jsonParms);
                            results.Add(result);
                        }
                    }
                }
                apiResult.Msg = "";
                apiResult.Data = results;
                apiResult.Flag = flag_success;
                // The success text is written before CommitTrans. A commit failure after it still
                // leads to the catch, which rolls back and answers NG.
                conHelper.SaveTxtData(jsonParms, controllerName + "-" + flag_success);
                objConnection.CommitTrans();//提交事务
            }
            catch (Exception ex)
            {
                // A connection that never opened has no transaction to roll back. The batch is
                // rolled back, so a failure after the saves (the text log or the commit) answers NG
                // without their results.
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen) objConnection.RollbackTrans();//异常时执行回滚
                // Clears Data so no result of a voucher saved before the failure is returned.
                apiResult.Flag = flag_fail;
                apiResult.Data = null;
                apiResult.Msg = "新增销售出库单失败:" + ex.Message;
                conHelper.SaveTxtData(jsonParms, controllerName + "-" + flag_fail);
                ExecEndTime = DateTime.Now;
                // ExecCostTime is in milliseconds. For example, a failure 1.5 seconds after entry
                // logs 1500. VouchCode and VouchID stay empty because the failing voucher is not
                // identified.
                KL_BAR_WebApiLogs LogMode = new KL_BAR_WebApiLogs()
                {
                    Action = exeActionName,
                    ActionParms = jsonParms,
                    BusCode = controllerName,
                    BusName = busName,
                    Controller = controllerName,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (ExecEndTime - ExecStartTime).TotalMilliseconds,
                    ExecStartTime = ExecStartTime,
                    ExecEndTime = ExecEndTime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = commonParms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存销售出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(commonParms?.DeviceMAC) ? "" : commonParms.DeviceMAC
                };
                // SaveLogs receives the connection after RollbackTrans, so anything it writes on
                // it is outside the rolled-back transaction. If the failure came before the
                // connection was created, it receives null.
                conHelper.SaveLogs(objConnection, LogMode);
            }
            finally
            {
                // The state check skips Close on a connection that never opened, since ADODB
                // raises an error when closing a closed object.
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    // The U8 object is shut down after the connection closes, on success and
                    // failure alike.
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 销售出库单审核
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            // Verifies one outbound voucher, identified by VouchId in the body, inside a
            // transaction. Flag becomes OK only after the commit succeeds.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                // The caller's identity is read from the request, not from the body parameter of
                // the same type. The body supplies only VouchId.
                MP_U8CommonParms userParms = conHelper.GetCurrentUserData(Request);
                oUFAppU8Obj = conHelper.GetCurrentU8Object(userParms, "ST");
                string UfDbName = normalDAL.InvokeProperty(oUFAppU8Obj, "UfDbName");
                objConnection = new ConnectionClass
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30// 连接超时时间30秒
                };
                objConnection.Open("", "", "", -1);
                objConnection.BeginTrans();//开启事务,保证数据一致性 

                SaleOutDAL saleOutDAL = new SaleOutDAL();
                // SaleOutDAL.Verify gets both the U8 object and the transaction's connection. An
                // exception from it, or a null body, goes to the rollback in the catch.
                saleOutDAL.Verify(commonParms.VouchId, oUFAppU8Obj,objConnection);
                // The success message is set after the commit, so a failing commit still answers
                // NG.
                objConnection.CommitTrans();//提交事务
                apiResult.Msg = "审核销售出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                // Rolls back only when the connection opened; the message carries the exception
                // text.
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen) objConnection.RollbackTrans();//异常时执行回滚
                apiResult.Msg = "审核销售出库单失败:" + ex.Message;
            }
            finally
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 销售出库单拣货
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetDispatchPickData([FromBody] MP_U8CommonParms commonParms)
        {
            // Checks that the body names a warehouse and a dispatch number. No statement runs on
            // the connection between BeginTrans and CommitTrans, so a passing request answers OK
            // without returning any data.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                MP_U8CommonParms userParms = conHelper.GetCurrentUserData(Request);
                oUFAppU8Obj = conHelper.GetCurrentU8Object(userParms, "ST");
                string UfDbName = normalDAL.InvokeProperty(oUFAppU8Obj, "UfDbName");               
                // This endpoint allows 300 seconds to connect, where the others allow 30.
                objConnection = new ConnectionClass
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 300// 连接超时时间300秒
                };
                objConnection.Open("", "", "", -1);
                objConnection.BeginTrans();//开启事务,保证数据一致性 
                // The checks run after BeginTrans, so a missing value goes through the rollback
                // path. A null body throws NullReferenceException here and also answers NG.
                if (string.IsNullOrEmpty(commonParms.cWhCode))
                {
                    throw new Exception("仓库编码不能为空!");
                }
                if (string.IsNullOrEmpty(commonParms.VouchCode))
                {
                    throw new Exception("发货单号不能为空!");
                }
                
                // Commits a transaction in which nothing was executed.
                objConnection.CommitTrans();//提交事务
                apiResult.Msg = "查找拣货路径成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen) objConnection.RollbackTrans();//异常时执行回滚
                apiResult.Msg = "查找拣货路径失败:" + ex.Message;
            }
            finally
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 销售出库单弃审
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            // Same pattern as Verify: SaleOutDAL.UnVerify runs on the voucher whose VouchId is in
            // the body, and Flag becomes OK only after the commit.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                MP_U8CommonParms userParms = conHelper.GetCurrentUserData(Request);
                oUFAppU8Obj = conHelper.GetCurrentU8Object(userParms, "ST");
                string UfDbName = normalDAL.InvokeProperty(oUFAppU8Obj, "UfDbName");
                objConnection = new ConnectionClass
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30// 连接超时时间30秒
                };
                objConnection.Open("", "", "", -1);
                objConnection.BeginTrans();//开启事务,保证数据一致性 

                SaleOutDAL saleOutDAL = new SaleOutDAL();
                // An exception from UnVerify, or a null body, makes the catch roll back and answer
                // NG with the exception message.
                saleOutDAL.UnVerify(commonParms.VouchId, oUFAppU8Obj, objConnection);
                objConnection.CommitTrans();//提交事务
                apiResult.Msg = "弃审销售出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen) objConnection.RollbackTrans();//异常时执行回滚
                apiResult.Msg = "弃审销售出库单失败:" + ex.Message;
            }
            finally
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 删除销售出库单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody] MP_U8CommonParms commonParms)
        {
            // Same pattern as Verify, calling SaleOutDAL.Delete for the body's VouchId. Its work
            // is kept only if the commit succeeds.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();

            try
            {
                MP_U8CommonParms userParms = conHelper.GetCurrentUserData(Request);
                oUFAppU8Obj = conHelper.GetCurrentU8Object(userParms, "ST");
                string UfDbName = normalDAL.InvokeProperty(oUFAppU8Obj, "UfDbName");
                objConnection = new ConnectionClass
                {
                    ConnectionString = UfDbName,
                    ConnectionTimeout = 30// 连接超时时间30秒
                };
                objConnection.Open("", "", "", -1);
                objConnection.BeginTrans();//开启事务,保证数据一致性 

                SaleOutDAL saleOutDAL = new SaleOutDAL();
                // A failed delete rolls back the transaction, and the message carries the
                // exception text.
                saleOutDAL.Delete(commonParms.VouchId, oUFAppU8Obj, objConnection);
                objConnection.CommitTrans();//提交事务
                apiResult.Msg = "删除销售出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen) objConnection.RollbackTrans();//异常时执行回滚
                apiResult.Msg = "删除销售出库单失败:" + ex.Message;
            }
            finally
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取发货单据数据
        /// </summary>
        /// <param name="commonParms">发货单号</param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetDispatchListData([FromBody] MP_U8CommonParms commonParms)
        {
            // Reads a dispatch note head and its lines by dispatch number. It uses the caller's
            // stored database settings and does not use the U8 object. This method has no try
            // block, so an exception from opening or querying escapes to the framework instead of
            // producing an NG result.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };                      
            ControllerHelper conHelper = new ControllerHelper();
            MP_U8CommonParms mParms = conHelper.GetCurrentUserData(Request);
            // The connection string is the stored UfDbName text with the decrypted UfDbPwd
            // appended as a password entry and a closing semicolon.
            String connTU8 = mParms.UfDbName + "password=" + conHelper.Decrypt(mParms.UfDbPwd) + ";";
            ADODB.Connection objConnection = new ConnectionClass
            {
                ConnectionString = connTU8,
                ConnectionTimeout = 30
            };
            // The check runs after the user lookup but before Open, so an empty number returns NG
            // without opening a connection.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }
            objConnection.Open("", "", "", -1);
            // Two statements run in one batch. The head row from Sales_FHD_T gets DefaultRdCode
            // from its sale type and DefaultRdName from Rd_Style, both '' when the sale type or
            // style is missing. The body is every Sales_FHD_W row whose dlid belongs to that
            // dispatch number. EscapeSql doubles any quote in the number before it is put into
            // both statements.
            string sql = string.Format(@"
            SELECT S.*,ISNULL(ST.cRdCode,'') DefaultRdCode,ISNULL(R.cRdName,'') DefaultRdName  FROM dbo.Sales_FHD_T S WITH(NOLOCK) LEFT JOIN dbo.SaleType ST WITH(NOLOCK) ON ST.cSTCode = S.cstcode  
	        LEFT JOIN dbo.Rd_Style R WITH(NOLOCK) ON R.cRdCode = ST.cRdCode WHERE S.cdlcode='{0}' ;
            SELECT W.* FROM dbo.Sales_FHD_W W WITH(NOLOCK) INNER JOIN Sales_FHD_T T WITH(NOLOCK) ON T.dlid = W.dlid WHERE T.cdlcode='{0}'  ;
            ", EscapeSql(commonParms.VouchCode));
            DataSet ds = DBhelper.ExecuteReturnDs(objConnection, sql, null);
            // Two tables are expected, one per statement. An empty head table means the number
            // matched no dispatch note.
            if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1)
            {
                apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
                // Only the first head row is kept. The body list can be empty when the note has no
                // lines.
                Sales_FHD_T saleOut = DBhelper.ConvertDtToModel<Sales_FHD_T>(ds.Tables[0]).FirstOrDefault();             
                List<Sales_FHD_W> saleOutBody = DBhelper.ConvertDtToModel<Sales_FHD_W>(ds.Tables[1]);
                apiResult.Data = new{
                    Head = saleOut,
                    Body = saleOutBody,
                };
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            // Reached on both the found and not-found paths, so the connection is closed in either
            // case.
            objConnection.Close();
            return apiResult;
        }
        /// <summary>
        /// PDA 新增销售出库单
        /// </summary>
        /// <param name="listVouchDatas">销售出库单</param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody] List<MP_SaveVouchDatas<SaleOut>> listVouchDatas)
        {
            // Works like Add, but first fills each voucher from U8 data before saving it. The head
            // takes its ship address, memo and address code from the dispatch note. Each line
            // takes its quantity fields from the unit-conversion lookup and its defines and memo
            // from the dispatch line. Its U8 parameters come from
            // SystemController.GetU8CommonParms instead of the request.
            string controllerName = "SaleOut";
            string exeActionName = "AddByPDA";
            string busName = "销售出库单";
            string flag_success = "OK";
            string flag_fail = "NG";
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = flag_fail, Msg = string.Empty };
            //出现异常的时候进行回滚
            Connection objConnection = null;
            object oUFAppU8Obj = null;
            ControllerHelper conHelper = new ControllerHelper();
            DateTime ExecStartTime = DateTime.Now;
            DateTime ExecEndTime;
            MP_U8CommonParms commonParms = null;
            EVVIVO.Api.CO.Bus.NormalDAL normalDAL = new EVVIVO.Api.CO.Bus.NormalDAL();
            string jsonParms = JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            // True only between BeginTrans and CommitTrans, so the catch rolls back exactly when a
            // transaction is open.
            bool inTransaction = false;
            try
            {
                commonParms = SystemController.GetU8CommonParms();
                // UfDbPwd is appended to the stored UfDbName as given, with no Decrypt call.
                String connTU8 = commonParms.UfDbName + "password=" + commonParms.UfDbPwd + ";";
                oUFAppU8Obj = conHelper.GetCurrentU8Object(commonParms, "ST");
                objConnection = new ConnectionClass
                {
                    ConnectionString = connTU8,
                    ConnectionTimeout = 30// 连接超时时间30秒
                };

                List<MP_SaveVouchResult> results = new List<MP_SaveVouchResult>();
                // This class's vouchSaveCore is SystemController.vouchSaveCore, so AddByPDA and Add
                // block each other.
                lock (SystemController.vouchSaveCore)
                {
                    // Opening and BeginTrans happen inside the lock, so the connection and its
                    // transaction exist only while this batch holds the saver.
                    objConnection.Open("", "", "", -1);
                    objConnection.BeginTrans();//开启事务,保证数据一致性
                    inTransaction = true;
                    //加锁执行批量保存
                    //逐个单据执行保存;
                    foreach (MP_SaveVouchDatas<SaleOut> item in listVouchDatas)
                    {
                        if (item.Inum.Equals(controllerName))
                        {
                            SaleOut SaleOutItem = item.Data;
                            // The head's cDefine3 takes a copy of its cCode before saving.
                            SaleOutItem.iHead.cDefine3 = SaleOutItem.iHead.cCode;
                            for (int i = 0; i < SaleOutItem.iBody.Count; i++)
                            {
                                // Reads the conversion rate of the item's stock unit. It returns a
                                // row only when the inventory has a stock unit and a computation
                                // group.
                                string strSql1 = "select c.iChangRate from inventory a with(nolock) inner join ComputationGroup b with(nolock) on a.cGroupCode = b.cGroupCode inner join ComputationUnit c with(nolock) on a.cSTComUnitCode = c.cComunitCode where cinvcode = '" + EscapeSql(SaleOutItem.iBody[i].cInvCode) + "'";
                                DataSet ds1 = DBhelper.ExecuteReturnDs(objConnection, strSql1, null);
                                // iNNum takes the requested count before the branch, so it keeps
                                // it in both cases.
                                SaleOutItem.iBody[i].iNNum = SaleOutItem.iBody[i].iNum;
                                // With a row, iNum stays and iinvexchrate takes the rate; for
                                // example, iNum 5 and rate 12 give iNNum 5 and iinvexchrate 12.
                                // Without a row, the 5 moves to iNQuantity, and iNum and cAssUnit
                                // become null.
                                if (ds1.Tables[0].Rows.Count > 0)
                                {
                                    SaleOutItem.iBody[i].iNNum = SaleOutItem.iBody[i].iNum;
                                    SaleOutItem.iBody[i].iinvexchrate = Convert.ToDecimal(ds1.Tables[0].Rows[0][0]);
                                }
                                else
                                {
                                    SaleOutItem.iBody[i].iNQuantity = SaleOutItem.iBody[i].iNum;
                                    SaleOutItem.iBody[i].iNum = null;
                                    SaleOutItem.iBody[i].cAssUnit = null;
                                }

                                // Reads the defines and memo of the dispatch line named by the
                                // body's iDLsID. If no row comes back, those fields keep their
                                // incoming values.
                                string strSql = "  SELECT ISNULL(cbdefine8,'')cbdefine8,ISNULL(cbdefine9,'')cbdefine9,ISNULL(cMemo,'')cMemo,ISNULL(cDefine26,'')cDefine26,ISNULL(cDefine27,'')cDefine27 FROM DispatchLists DL with(nolock) LEFT JOIN DispatchLists_extradefine DE with(nolock) ON dl.iDLsID=de.iDLsID WHERE dl.iDLsID='" + EscapeSql(SaleOutItem.iBody[i].iDLsID) + "'";
                                DataSet ds = DBhelper.ExecuteReturnDs(objConnection, strSql, null);
                                if (ds.Tables[0].Rows.Count > 0)
                                {
                                    string dl1 = ds.Tables[0].Rows[0][0].ToString();
                                    string dl2 = ds.Tables[0].Rows[0][1].ToString();
                                    string dl3 = ds.Tables[0].Rows[0][2].ToString();
                                    string dl4 = ds.Tables[0].Rows[0][3].ToString();
                                    string dl5 = ds.Tables[0].Rows[0][4].ToString();
                                    SaleOutItem.iBody[i].cBDefine8 = dl1;
                                    SaleOutItem.iBody[i].cBDefine9 = dl2;
                                    SaleOutItem.iBody[i].cbMemo = dl3;
                                    SaleOutItem.iBody[i].cDefine26 = Convert.ToDouble(dl4);
                                    // cDefine27 is cDefine26 times the line quantity. For example,
                                    // a cDefine26 of "2.5" and an iQuantity of 4 give 10.
                                    SaleOutItem.iBody[i].cDefine27 = SaleOutItem.iBody[i].cDefine26 * Convert.ToDouble(SaleOutItem.iBody[i].iQuantity);
                                }
                                // Looks up the head's dispatch note by DLID equal to cDLCode. It
                                // runs once per body line.
                                string strSql2 = "SELECT  ISNULL(cShipAddress,'')cShipAddress,ISNULL(cMemo,'')cMemo,ISNULL(caddcode,'') caddcode  FROM DispatchList with(nolock)  WHERE DLID='" + EscapeSql(SaleOutItem.iHead.cDLCode) + "'";
                                SaleOutItem.iBody[i].cDefine33 = "";
                                DataSet ds2 = DBhelper.ExecuteReturnDs(objConnection, strSql2, null);
                                // A voucher whose dispatch note is missing is refused before its
                                // transaction begins.
                                if (ds2.Tables[0].Rows.Count < 1)
                                {
                                    // This throw happens inside the open transaction. The catch
                                    // therefore rolls back every voucher this batch already saved,
                                    // and the request answers NG.
                                    throw new Exception("无法找到该发货单数据!");
                                }
                                string xiaoshouheTong = ds2.Tables[0].Rows[0][0].ToString();
                                string kehujiuhuo = ds2.Tables[0].Rows[0][1].ToString();
                                // The head fields are rewritten on every line with the same note's
                                // values. A voucher with an empty iBody skips all these lookups
                                // and the missing-note check.
                                SaleOutItem.iHead.cShipAddress = xiaoshouheTong;
                                SaleOutItem.iHead.cMemo = kehujiuhuo;
                                SaleOutItem.iHead.caddcode = ds2.Tables[0].Rows[0][2].ToString();
                            }

                            // As in Add, the whole batch shares one transaction, so a voucher
                            // that fails rolls back the vouchers saved before it.
                            MP_SaveVouchResult result = vouchSaveCore.SaleOutAdd(oUFAppU8Obj, objConnection, SaleOutItem, commonParms,
                                controllerName, exeActionName, jsonParms);
                            // As in Add, results holds only the items whose Inum is "SaleOut", in
                            // input order.
                            results.Add(result);
                        }
                    }
                    // The commit happens before the lock is released, so the next batch cannot
                    // start until this one is committed.
                    objConnection.CommitTrans();//提交事务
                    inTransaction = false;
                }
                apiResult.Msg = "";
                apiResult.Data = results;
                apiResult.Flag = flag_success;
                // This text log is written after the commit. If it throws, the catch answers NG
                // with no rollback, even though the batch is stored.
                conHelper.SaveTxtData(jsonParms, controllerName + "-" + flag_success);
            }
            catch (Exception ex)
            {
                // The whole batch is rolled back. A failure before BeginTrans or after the commit
                // has nothing to roll back.
                if (objConnection != null && inTransaction) objConnection.RollbackTrans();//异常时执行回滚
                // Data is assigned only on success, so it stays null here.
                apiResult.Msg = "新增销售出库单失败:" + ex.Message;
                conHelper.SaveTxtData(jsonParms, controllerName + "-" + flag_fail);
                ExecEndTime = DateTime.Now;
                KL_BAR_WebApiLogs LogMode = new KL_BAR_WebApiLogs()
                {
                    Action = exeActionName,
                    ActionParms = jsonParms,
                    BusCode = controllerName,
                    BusName = busName,
                    Controller = controllerName,
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (ExecEndTime - ExecStartTime).TotalMilliseconds,
                    ExecStartTime = ExecStartTime,
                    ExecEndTime = ExecEndTime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = commonParms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存销售出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(commonParms?.DeviceMAC) ? "" : commonParms.DeviceMAC
                };
                // By the time SaveLogs runs, the connection may be open outside any transaction,
                // still closed because opening failed, or null.
                conHelper.SaveLogs(objConnection, LogMode);
            }
            finally
            {
                if (objConnection != null && objConnection.State == (int)ObjectStateEnum.adStateOpen)
                {
                    objConnection.Close();
                }
                if (oUFAppU8Obj != null)
                {
                    normalDAL.InvokeMethod(oUFAppU8Obj, "ShutDown");
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取销售出库单据数据
        /// </summary>
        /// <param name="commonParms">出库单号</param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetSaleOutData([FromBody] MP_U8CommonParms commonParms)
        {
            // Reads an outbound voucher head from KCSaleOutH and its lines from KCSaleOutB by
            // voucher code. It has the same connection handling, empty-code check, no-try
            // behaviour and Head/Body answer as GetDispatchListData.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = string.Empty };
            ControllerHelper conHelper = new ControllerHelper();
            MP_U8CommonParms mParms = conHelper.GetCurrentUserData(Request);
            String connTU8 = mParms.UfDbName + "password=" + conHelper.Decrypt(mParms.UfDbPwd) + ";";
            ADODB.Connection objConnection = new ConnectionClass
            {
                ConnectionString = connTU8,
                ConnectionTimeout = 30
            };
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空！";
                return apiResult;
            }
            objConnection.Open("", "", "", -1);
            // The body rows are those whose ID matches the ID of the head with that cCode.
            // EscapeSql doubles quotes in the code in both statements.
            string sql = string.Format(@" 
            SELECT *  FROM KCSaleOutH  with(nolock) where cCode ='{0}' ;
            select  b.* from KCSaleOutB b  WITH(NOLOCK) inner join KCSaleOutH  a WITH(NOLOCK) on  b.ID =a.ID  
            where a.cCode='{0}'", EscapeSql(commonParms.VouchCode));
            DataSet ds = DBhelper.ExecuteReturnDs(objConnection, sql, null);
            // If the code matches no head row, the answer is NG and the body table is ignored.
            if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1)
            {
                apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
            }
            else
            {
               // Only the first head row is returned.
               KCSaleOutH saleOut = DBhelper.ConvertDtToModel<KCSaleOutH>(ds.Tables[0]).FirstOrDefault();
                List<KCSaleOutB> saleOutBody = DBhelper.ConvertDtToModel<KCSaleOutB>(ds.Tables[1]);
                apiResult.Data = new
                {
                    Head = saleOut,
                    Body = saleOutBody,
                };
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            objConnection.Close();
            return apiResult;
        }

        /// <summary>
        /// SQL 字符串值转义单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Converts the value to text and doubles each single quote, so a'b becomes a''b and
            // stays a single literal inside the quotes. A null value becomes an empty string
            // through Convert.ToString.
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}

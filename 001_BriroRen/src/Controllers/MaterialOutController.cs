/*
 * Exposes HTTP POST endpoints for material-out vouchers. They create vouchers, verify, unverify
 * and delete them, and turn scanned barcodes, order codes and department or equipment codes into
 * the data a client needs to fill a voucher. The write endpoints share one pattern: get the
 * caller's U8 parameters, obtain a U8 login object for the "ST" module, and open an ADODB
 * connection. They then run all work inside one transaction, commit or roll back, and in finally
 * close the connection and call ShutDown on the login. Lookup endpoints build a connection string
 * by appending a password to UfDbName and sort barcodes into one of three procedure types.
 * GetMaterialOutInvData and GetEquipByDepCode keep their results in Redis for 10 and 20 seconds.
 * Every endpoint reports its outcome through MP_ApiResult, with Flag "OK" or "NG" and a message.
 */
using ADODB;
using BriroRen.ControllerTool;
using BriroRen.DAL;
using BriroRen.Models;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Bus.MP;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web.Http;

namespace BriroRen.Controllers
{
    /// <summary>
    /// 材料出库单
    /// </summary>
    public class MaterialOutController : ApiController
    {
        public static object objLock = new object();
        /// <summary>
        /// Save engine taken from AS.SystemController. Add locks on this field while saving.
        /// AddByPDA locks on AS.SystemController.vouchSaveCore, the value this field was
        /// initialized from. Both use it to run MaterialOutAdd.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = AS.SystemController.vouchSaveCore;
        /// <summary>
        /// Used to serialize incoming requests for the text log, the error log and MaterialOutAdd.
        /// Null properties are dropped, and DateTime values are written as "yyyy-MM-dd HH:mm:ss"
        /// rather than the ISO form with a "T".
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"
        };
        /// <summary>
        /// 材料出库单接口
        /// 
        /// 新增
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Add([FromBody] List<MP_SaveVouchDatas<MaterialOut>> listVouchDatas)
        {
            // busCode is also the filter for the batch. Only entries whose Inum equals
            // "MaterialOut" are saved. Any other entry is skipped without an error and adds no
            // element to the returned Data list.
            string busCode = "MaterialOut";
            string action = "Add";
            string busName = "材料出库单";
            string flagOK = "OK";
            string flagNG = "NG";
            // The result starts as NG, so any path that leaves before the success assignments
            // reports failure.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = flagNG, Msg = "" };
            Connection conn = null;
            object u8Login = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            DateTime dtStart = DateTime.Now;
            DateTime dtEnd;
            MP_U8CommonParms parms = null;
            NormalDAL normalDal = new NormalDAL();
            // The whole batch is serialized once, before anything can throw. The same JSON then
            // goes to every MaterialOutAdd call, the text log and the error-log record, even when
            // processing fails early.
            string sRequestJSON = JsonConvert.SerializeObject(listVouchDatas, Formatting.Indented, jSetting);
            try
            {
                // parms is declared outside try so the catch can still read the user ID and device
                // MAC. It stays null if this call throws, which is why the log record uses parms?.
                parms = controllerHelper.GetCurrentUserData(Request);
                u8Login = controllerHelper.GetCurrentU8Object(parms, "ST");
                // The connection string is read from the login object's UfDbName property, not
                // built from the request. This ties the connection to the same database the U8
                // login is using.
                string ufDbName = normalDal.InvokeProperty(u8Login, "UfDbName");
                conn = new ADODB.ConnectionClass() { ConnectionString = ufDbName, ConnectionTimeout = 30 };
                // Empty user and password arguments with options -1 (unspecified) mean the
                // credentials must come from the connection string itself.
                conn.Open("", "", "", -1);
                // One transaction covers the whole batch. If the third voucher throws, the catch
                // rolls back the first two as well, so a request saves either all matching
                // vouchers or none.
                conn.BeginTrans();
                List<MP_SaveVouchResult> datas = new List<MP_SaveVouchResult>();
                // The lock serializes the save loop across concurrent requests in this process.
                // The connection and transaction are opened before the lock, so a waiting request
                // holds an open transaction while it waits.
                lock (vouchSaveCore)
                {
                    // A null list makes this foreach throw NullReferenceException, which the catch
                    // turns into an NG result with a rollback.
                    foreach (var item in listVouchDatas)
                    {
                        if (item.Inum.Equals(busCode))
                        {
                            // The header's custom field cDefine3 is overwritten with the header's
                            // own cCode before saving, so the submitted code is also kept in that
                            // field whatever cDefine3 held.
                            item.Data.iHead.cDefine3 = item.Data.iHead.cCode;

                            // Each call gets the full request JSON, not only this item's data,
                            // together with the shared connection that is inside the open
                            // transaction.
                            MP_SaveVouchResult saveResult = vouchSaveCore.MaterialOutAdd(u8Login, conn, item.Data, parms, busCode, action, sRequestJSON);
                            datas.Add(saveResult);
                        }
                    }
                }
                apiResult.Msg = "";
                apiResult.Data = datas;
                apiResult.Flag = flagOK;
                // The OK text record is written before CommitTrans. If the commit throws, the
                // catch also writes an NG record for the same request.
                controllerHelper.SaveTxtData(sRequestJSON, busCode + "-" + flagOK);

                conn.CommitTrans();
            }
            catch (Exception ex)
            {
                // Rollback is attempted only while the connection is open. If Open itself failed,
                // or the failure came before the connection existed, there is no transaction to
                // undo.
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }

                apiResult.Flag = flagNG;
                apiResult.Data = null;
                apiResult.Msg = "新增材料出库单失败:" + ex.Message;
                controllerHelper.SaveTxtData(sRequestJSON, busCode + "-" + flagNG);

                // The end time is taken only on failure. The log record below is built only in
                // this catch, so successful calls write the text record but no KL_BAR_WebApiLogs
                // row.
                dtEnd = DateTime.Now;
                // ExecCostTime is the elapsed time in milliseconds. For example, a start and end
                // 250 ms apart store 250. VouchCode and VouchID are fixed to empty and 0 because a
                // failed batch has no saved voucher to name.
                KL_BAR_WebApiLogs webApiLog = new KL_BAR_WebApiLogs()
                {
                    Action = action,
                    ActionParms = sRequestJSON,
                    BusCode = busCode,
                    BusName = busName,
                    Controller = busCode,
                    CreateDateTime = System.DateTime.Now,
                    ExecCostTime = (dtEnd - dtStart).TotalMilliseconds,
                    ExecStartTime = dtStart,
                    ExecEndTime = dtEnd,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = parms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,

                    cMemo = "保存材料出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(parms?.DeviceMAC) ? "" : parms.DeviceMAC
                };
                // The connection is still open here, because closing happens in finally, and its
                // transaction has already been rolled back. conn is null if the failure happened
                // before it was created.
                controllerHelper.SaveLogs(conn, webApiLog);
            }
            finally
            {
                // The connection is closed before ShutDown is called on the login. Both run on
                // success and on failure, so no request leaves the U8 login or ADODB connection
                // open.
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (u8Login != null)
                {
                    normalDal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 审核材料出库单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Verify([FromBody] MP_U8CommonParms commonParms)
        {
            // Verify uses the same setup as Add. The user data comes from the request via
            // ControllerHelper, while the voucher ID comes from the posted body.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            object u8Login = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDal = new NormalDAL();
            try
            {
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                u8Login = controllerHelper.GetCurrentU8Object(parms, "ST");
                string ufDbName = normalDal.InvokeProperty(u8Login, "UfDbName");
                conn = new ADODB.ConnectionClass() { ConnectionString = ufDbName, ConnectionTimeout = 30 };
                conn.Open("", "", "", -1);
                conn.BeginTrans();
                WorkFlowDAL workFlowDal = new WorkFlowDAL();
                string guid = string.Empty;
                // Checks whether an approval workflow is enabled for the material-out voucher
                // card. The guid filled by ref is not used here.
                bool isFlowEnabled = workFlowDal.IsFlowEnabled(conn, VouchCardNumber.MaterialOut, ref guid);
                if (isFlowEnabled)
                {
                    // When a workflow is enabled, direct verification is refused by throwing. The
                    // catch then rolls back the still-empty transaction and returns the message
                    // with Flag NG.
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }

                MaterialOutDAL materialOutDal = new MaterialOutDAL();
                // A null body makes commonParms.VouchId throw NullReferenceException. That is
                // caught like any other failure and reported as NG.
                materialOutDal.Verify(commonParms.VouchId, u8Login, conn);
                // The commit happens before the success flag is set, so a commit failure still
                // reaches the catch and the result stays NG.
                conn.CommitTrans();
                apiResult.Msg = "审核材料出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核材料出库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (u8Login != null)
                {
                    normalDal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return apiResult;
        }
        /// <summary>
        /// 弃审材料出库单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody] MP_U8CommonParms commonParms)
        {
            // Mirrors Verify step for step. The only differences are the MaterialOutDAL call and
            // the messages.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            object u8Login = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDal = new NormalDAL();
            try
            {
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                u8Login = controllerHelper.GetCurrentU8Object(parms, "ST");
                string ufDbName = normalDal.InvokeProperty(u8Login, "UfDbName");
                conn = new ADODB.ConnectionClass() { ConnectionString = ufDbName, ConnectionTimeout = 30 };
                conn.Open("", "", "", -1);
                conn.BeginTrans();
                WorkFlowDAL workFlowDal = new WorkFlowDAL();
                string guid = string.Empty;
                // The same workflow guard as Verify: when approval flow is on, unverify must not
                // bypass it, so the request fails before MaterialOutDAL is called.
                bool isFlowEnabled = workFlowDal.IsFlowEnabled(conn, VouchCardNumber.MaterialOut, ref guid);
                if (isFlowEnabled)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!");
                }
                MaterialOutDAL materialOutDal = new MaterialOutDAL();
                // The voucher ID again comes from the posted body, not from the user data taken
                // from the request.
                materialOutDal.UnVerify(commonParms.VouchId, u8Login, conn);
                conn.CommitTrans();
                apiResult.Msg = "弃审材料出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "弃审材料出库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (u8Login != null)
                {
                    normalDal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return apiResult;
        }
        /// <summary>
        /// 删除材料出库单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Delete([FromBody] MP_U8CommonParms commonParms)
        {
            // Delete follows the same connection and transaction pattern as Verify and UnVerify.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            object u8Login = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            NormalDAL normalDal = new NormalDAL();
            try
            {
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                u8Login = controllerHelper.GetCurrentU8Object(parms, "ST");
                string ufDbName = normalDal.InvokeProperty(u8Login, "UfDbName");
                conn = new ADODB.ConnectionClass() { ConnectionString = ufDbName, ConnectionTimeout = 30 };
                conn.Open("", "", "", -1);
                conn.BeginTrans();
                
                // Unlike Verify and UnVerify, there is no approval-workflow check before deleting.
                // The deletion goes straight to MaterialOutDAL inside the transaction.
                MaterialOutDAL materialOutDal = new MaterialOutDAL();
                materialOutDal.Delete(commonParms.VouchId, u8Login, conn);
                conn.CommitTrans();
                apiResult.Msg = "删除材料出库单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "删除材料出库单失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (u8Login != null)
                {
                    normalDal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 按条码查询 材料出库单 用到的数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetMaterialOutInvData([FromBody] MP_U8CommonParms commonParms)
        {
            // Resolves a scanned barcode into two lists: production-order allocation rows and the
            // procedure's material rows. Results are served from Redis when both cached lists are
            // present.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                // The connection string is UfDbName followed by "password=" and the decrypted
                // UfDbPwd with a closing ";". This only forms a valid string when UfDbName already
                // ends with a separator.
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";

                //先获取Redis数据
                RedisHelper rds = new RedisHelper(0);
                // The cache key prefix contains the U8 database name and the barcode. For database
                // name DB1 and barcode 123 the two keys are
                // "MaterialOut-GetMaterialOutInvData-DB1-123-MaterialOutInvData" and the same
                // prefix ending in "Procedure_Mat".
                string keyAssemblyAmartialInvData = "MaterialOut-GetMaterialOutInvData-" + parms.U8DbName + "-" + commonParms.cBarCode + "-";
                string redisMaterialOutInvDataKey = keyAssemblyAmartialInvData + "MaterialOutInvData";
                string redisProcedure_MatKey = keyAssemblyAmartialInvData + "Procedure_Mat";
                //Redis中没有数据则从数据库查询
                if (rds.KeyExists(redisMaterialOutInvDataKey) && rds.KeyExists(redisProcedure_MatKey))
                {
                    var listMaterialOutInvData = rds.StringGet<List<MaterialOutInvData>>(redisMaterialOutInvDataKey);
                    var listProcedure_Mat = rds.StringGet<List<Procedure_Mat>>(redisProcedure_MatKey);
                    apiResult.Flag = "OK";
                    apiResult.Data = new
                    {
                        MaterialOutInvData = listMaterialOutInvData,
                        Procedure_Mat = listProcedure_Mat
                    };
                    return apiResult;
                }
                //--从数据库查询数据
                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30 };
                // The connection is opened before the empty-barcode check. An empty barcode
                // therefore returns with an open connection, which the finally block closes.
                conn.Open("", "", "", -1);

                int barCode = 0;
                string sBarCodeType = string.Empty;
                string sSql = string.Empty;
                if (string.IsNullOrEmpty(commonParms.cBarCode))
                {
                    apiResult.Msg = "条码不能为空!";
                    return apiResult;
                }
                //设置不同扫描条码类型
                //1:工序计划    Proc_ProcedurePlanDtl.ID
                //2:班组派工    Proc_Procedure_TeamVoucher.idNo为条码
                //3:人员派工    Proc_Procedure_PersonVoucher.idNo为条码
                try
                {
                    // The barcode type is inferred from the text. A string that converts to an
                    // int, for example "1024", is taken as a procedure-plan detail ID ("工序计划"). A
                    // non-numeric one, or one outside int range such as "3000000000", throws and
                    // falls to the table lookup.
                    barCode = Convert.ToInt32(commonParms.cBarCode);
                    sBarCodeType = "工序计划";
                }
                catch
                {
                    // Single quotes are doubled so the barcode stays inside the SQL string
                    // literal. Only the team-voucher table is checked: a barcode not found there
                    // is classed as a person dispatch ("人员派工") without looking in that table.
                    sSql = $@"SELECT idNo FROM dbo.Proc_Procedure_TeamVoucher WHERE idNo='{commonParms.cBarCode.Replace("'", "''")}'";
                    DataTable dtl = DBhelper.ExecuteReturnDt(conn, sSql);
                    if (dtl != null && dtl.Rows.Count > 0)
                    {
                        sBarCodeType = "班组派工";
                    }
                    else
                    {
                        sBarCodeType = "人员派工";
                    }
                }
                //获取数据
                DataSet ds = null;
                //条码类型
                switch (sBarCodeType)
                {
                    case "工序计划":
                        #region
                        // Both statements share @cBarCode, which takes the parsed integer. The
                        // first returns the order's allocation rows in SortSeq order, joined
                        // through the plan header's ID_Order. The second returns the plan detail's
                        // procedure materials with inventory and warehouse data. Here State and
                        // VertifyPerson are fixed values, 2 and 'admin'.
                        sSql = $@"
                        --工序计划扫描
                        DECLARE @cBarCode DECIMAL(18,0);
                        SELECT @cBarCode={barCode};
                        SELECT m.AllocateId,m.SortSeq,m.BaseQtyN,m.BaseQtyD,m.Qty,ISNULL(IssQty,0) IssQty,m.InvCode AS cInvCode ,
                        mo.mocode,md.modid,md.MDeptCode AS cDepCode,dp.cDepName
                        FROM dbo.mom_moallocate m INNER JOIN dbo.mom_orderdetail md ON md.modid=m.modid
                        INNER JOIN dbo.mom_order mo ON  mo.moid=md.moid
                        INNER JOIN dbo.Proc_ProcedurePlanHdr d ON m.MoDId=d.ID_Order
                        INNER JOIN dbo.Proc_ProcedurePlanDtl dt ON dt.PID=d.ID
                        LEFT JOIN dbo.Department dp ON dp.cDepCode=md.MDeptCode
                        WHERE dt.ID=@cBarCode
                        ORDER BY m.SortSeq ASC;
                        SELECT DTL.ID, mat.ProcedureID, mat.ProductCode, mat.ProductTypeCode, mat.ProductType, ISNULL(mat.UseQty,0) AS UseQty, mat.Unit,
                        ISNULL(mat.BaseQtyN,0) BaseQtyN, ISNULL(mat.BaseQtyD,0) BaseQtyD, mat.cDepCode, mat.cWhCode,ISNULL(W.bWhPos,0) AS bWhPos,mat.cWorkCode,
                        I.cInvCode,I.cInvAddCode,I.cInvName,I.cInvStd,I.cInvCCode,CAST(2 AS INT) State,CAST('admin' AS NVARCHAR(50)) VertifyPerson
                        FROM dbo.Proc_ProcedurePlanDtl DTL  WITH(NOLOCK)
                        INNER JOIN dbo.Proc_ProductWay_Procedure Way_p  WITH(NOLOCK)
                        ON Way_p.ProductWayID=DTL.ProductWayID and dtl.ProcedureCode=Way_p.ProcedureCode
                        INNER Join dbo.Proc_ProductWay_Procedure_Mat mat  WITH(NOLOCK) ON mat.ProcedureID=Way_p.ID 
                        INNER JOIN dbo.Inventory I  WITH(NOLOCK) ON I.cInvCode=mat.ProductCode
                        LEFT JOIN dbo.Warehouse W  WITH(NOLOCK) ON W.cWhCode=mat.cWhCode
                        WHERE DTL.ID=@cBarCode;
                        ";
                        // The batch returns two tables. The check after the switch depends on
                        // exactly two.
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    case "班组派工":
                        #region
                        // Team-dispatch barcodes are matched as text. The order line is found
                        // through the voucher's MoCode and MoRowNo, which is compared against the
                        // order detail's SortSeq. This branch also returns the parent item as
                        // ProductInvCode and reads State and VertifyPerson from the voucher row.
                        sSql = $@"
                        --班组派工扫描
                        DECLARE @cBarCode NVARCHAR(350);
                        SELECT @cBarCode='{commonParms.cBarCode.Replace("'", "''")}';
                        --获取生产订单数据
                        SELECT m.AllocateId,md.InvCode AS ProductInvCode,m.SortSeq,m.BaseQtyN,m.BaseQtyD,m.Qty,ISNULL(IssQty,0) IssQty,m.InvCode AS cInvCode ,
                        mo.mocode,md.modid,md.MDeptCode AS cDepCode,dp.cDepName
                        FROM dbo.mom_moallocate m INNER JOIN dbo.mom_orderdetail md ON md.modid=m.modid
                        INNER JOIN dbo.mom_order mo ON  mo.moid=md.moid
                        INNER JOIN dbo.Proc_Procedure_TeamVoucher d ON  d.MoCode = mo.MoCode AND d.MoRowNo=md.SortSeq 
                        LEFT JOIN dbo.Department dp ON dp.cDepCode=md.MDeptCode
                        WHERE d.idNo=@cBarCode
                        ORDER BY m.SortSeq ASC;
                        SELECT DTL.ID, mat.ProcedureID, mat.ProductCode, mat.ProductTypeCode, mat.ProductType, ISNULL(mat.UseQty,0) AS UseQty, mat.Unit,
                        ISNULL(mat.BaseQtyN,0) BaseQtyN, ISNULL(mat.BaseQtyD,0) BaseQtyD, mat.cDepCode, mat.cWhCode,ISNULL(W.bWhPos,0) AS bWhPos,mat.cWorkCode,
                        I.cInvCode,I.cInvAddCode,I.cInvName,I.cInvStd,I.cInvCCode,ppt.State,ppt.VertifyPerson
                        FROM dbo.Proc_ProcedurePlanDtl DTL  WITH(NOLOCK)
                        INNER JOIN dbo.Proc_ProductWay_Procedure Way_p  WITH(NOLOCK)
                        ON Way_p.ProductWayID=DTL.ProductWayID and dtl.ProcedureCode=Way_p.ProcedureCode
                        INNER Join dbo.Proc_ProductWay_Procedure_Mat mat  WITH(NOLOCK) ON mat.ProcedureID=Way_p.ID 
                        INNER JOIN dbo.Inventory I  WITH(NOLOCK) ON I.cInvCode=mat.ProductCode
                        INNER JOIN dbo.Proc_Procedure_TeamVoucher ppt ON ppt.PlanDtlID=DTL.ID
                        LEFT JOIN dbo.Warehouse W  WITH(NOLOCK) ON W.cWhCode=mat.cWhCode
                        WHERE ppt.idNo=@cBarCode;
                        ";
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    case "人员派工":
                        #region
                        // Same shape as the team-dispatch query, but it joins
                        // Proc_Procedure_PersonVoucher for both the order rows and the materials,
                        // so person-dispatch barcodes resolve through their own voucher table.
                        sSql = $@"
                        --人员派工扫描
                        DECLARE @cBarCode NVARCHAR(350);
                        SELECT @cBarCode='{commonParms.cBarCode.Replace("'", "''")}';
                        --获取生产订单数据
                        SELECT m.AllocateId,md.InvCode AS ProductInvCode,m.SortSeq,m.BaseQtyN,m.BaseQtyD,m.Qty,ISNULL(IssQty,0) IssQty,m.InvCode AS cInvCode ,
                        mo.mocode,md.modid,md.MDeptCode AS cDepCode,dp.cDepName
                        FROM dbo.mom_moallocate m INNER JOIN dbo.mom_orderdetail md ON md.modid=m.modid
                        INNER JOIN dbo.mom_order mo ON  mo.moid=md.moid
                        INNER JOIN dbo.Proc_Procedure_PersonVoucher d ON  d.MoCode = mo.MoCode AND d.MoRowNo=md.SortSeq 
                        LEFT JOIN dbo.Department dp ON dp.cDepCode=md.MDeptCode
                        WHERE d.idNo=@cBarCode
                        ORDER BY m.SortSeq ASC;
                        --获取人员派工对应物料数据
                        SELECT DTL.ID, mat.ProcedureID, mat.ProductCode, mat.ProductTypeCode, mat.ProductType, ISNULL(mat.UseQty,0) AS UseQty, mat.Unit,
                        ISNULL(mat.BaseQtyN,0) BaseQtyN, ISNULL(mat.BaseQtyD,0) BaseQtyD, mat.cDepCode, mat.cWhCode,ISNULL(W.bWhPos,0) AS bWhPos,mat.cWorkCode,
                        I.cInvCode,I.cInvAddCode,I.cInvName,I.cInvStd,I.cInvCCode,ppt.State,ppt.VertifyPerson
                        FROM dbo.Proc_ProcedurePlanDtl DTL  WITH(NOLOCK)
                        INNER JOIN dbo.Proc_ProductWay_Procedure Way_p  WITH(NOLOCK)
                        ON Way_p.ProductWayID=DTL.ProductWayID and dtl.ProcedureCode=Way_p.ProcedureCode
                        INNER Join dbo.Proc_ProductWay_Procedure_Mat mat  WITH(NOLOCK) ON mat.ProcedureID=Way_p.ID 
                        INNER JOIN dbo.Inventory I  WITH(NOLOCK) ON I.cInvCode=mat.ProductCode
                        INNER JOIN dbo.Proc_Procedure_PersonVoucher ppt ON ppt.PlanDtlID=DTL.ID
                        LEFT JOIN dbo.Warehouse W  WITH(NOLOCK) ON W.cWhCode=mat.cWhCode
                        WHERE ppt.idNo=@cBarCode;
                        ";
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    // sBarCodeType is always one of the three cases by this point. If it were not,
                    // ds would stay null and the check below would report a bad barcode.
                    default:
                        break;
                }
                // Both result sets must be non-empty. A barcode whose order has allocations but no
                // procedure materials, or the reverse, is reported as a wrong barcode with Flag
                // NG.
                if (ds == null || ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1 || ds.Tables[1].Rows.Count < 1)
                {
                    apiResult.Msg = "获取数据失败,请检查条码是否正确!";
                }
                else
                {
                    List<MaterialOutInvData> listMaterialOutInvData = DBhelper.ConvertDtToModel<MaterialOutInvData>(ds.Tables[0]);
                    List<Procedure_Mat> listProcedure_Mat = DBhelper.ConvertDtToModel<Procedure_Mat>(ds.Tables[1]);

                    //存储Redis数据
                    rds.KeyDelete("redisMaterialOutInvDataKey");
                    rds.KeyDelete("Procedure_MatData");
                    // Both lists are stored under the keys checked at the top with a 10-second
                    // expiry. Repeating the same barcode on the same database within that window
                    // is answered from Redis.
                    rds.StringSet<List<MaterialOutInvData>>(redisMaterialOutInvDataKey, listMaterialOutInvData,
                        TimeSpan.FromSeconds(10));
                    rds.StringSet<List<Procedure_Mat>>(redisProcedure_MatKey, listProcedure_Mat,
                        TimeSpan.FromSeconds(10));

                    // The property names of the anonymous object become the JSON field names. The
                    // cache-hit path returns the same shape, so clients see identical output
                    // either way.
                    apiResult.Data = new
                    {
                        MaterialOutInvData = listMaterialOutInvData,
                        Procedure_Mat = listProcedure_Mat
                    };
                    apiResult.Flag = "OK";
                }
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 按单据号获取 生产订单子件 数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetOrderDetailData([FromBody] MP_U8CommonParms commonParms)
        {
            // Returns the allocation rows of the production order line tied to a
            // material-assignment number. This method has no catch, so failures from the user
            // lookup, Open or the query go up to Web API instead of becoming an NG result.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            //当前用户
            ControllerHelper controllerHelper = new ControllerHelper();
            MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
            string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";


            // The connection object is created before the empty-code check but opened only after
            // it. The early return therefore leaves no open connection.
            Connection conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30 };

            if(string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空！";
                return apiResult;
            }

            conn.Open("", "", "", -1);
            try
            {
                // The subquery takes the MoDId of one KL_BAR_AssignMaterialDetails row whose cAMNo
                // matches. Every mom_moallocate row of that order line is returned with the item's
                // name and additional code. If no row matches, the subquery gives NULL and no rows
                // come back.
                string sSql = $@" 
                                                        SELECT mom.*,inv.cInvName,inv.cInvAddCode  FROM  mom_moallocate mom
                                                        LEFT JOIN dbo.Inventory inv ON mom.InvCode=inv.cInvCode
                                                        WHERE MoDId=(SELECT top 1  MoDId FROM KL_BAR_AssignMaterialDetails WHERE cAMNo='{commonParms.VouchCode.Replace("'", "''")}')";

                DataSet ds = DBhelper.ExecuteReturnDs(conn, sSql);
                // An empty result is treated as a missing voucher, and the Flag stays NG.
                if (ds.Tables.Count != 1 || ds.Tables[0].Rows.Count < 1 )
                {
                    apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
                }
                else
                {
                    List<mom_moallocate> listmom_moallocate = DBhelper.ConvertDtToModel<mom_moallocate>(ds.Tables[0]);
                    // The list is returned under the name AssemblyAmartialInvData, which is the
                    // field clients read.
                    apiResult.Data = new
                    {
                        AssemblyAmartialInvData = listmom_moallocate
                    };
                    apiResult.Msg = "";
                    apiResult.Flag = "OK";
                }
            }
            finally
            {
                conn.Close();
            }
            return apiResult;
        }

        /// <summary>
        /// 按条码查询工序条码类型
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetProcedureType([FromBody] MP_U8CommonParms commonParms)
        {
            // Classifies a barcode without loading any data. The returned string is one of the
            // three values GetProcedureDataWithType accepts as sProcedureType.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";

                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30 };
                // The connection is opened before the barcode check because the team-voucher
                // lookup below may need it. The finally block closes it on every path.
                conn.Open("", "", "", -1);

                string sBarCodeType = string.Empty;
                int id = 0;
                string sSql = string.Empty;
                if (string.IsNullOrEmpty(commonParms.cBarCode))
                {
                    apiResult.Msg = "条码不能为空!";
                    return apiResult;
                }
                //设置不同扫描条码类型
                //1:工序计划    Proc_ProcedurePlanDtl.ID
                //2:班组派工    Proc_Procedure_TeamVoucher.idNo为条码
                //3:人员派工    Proc_Procedure_PersonVoucher.idNo为条码
                try
                {
                    // The same rule as GetMaterialOutInvData. Any string that converts to an int,
                    // for example "57", gives "工序计划". id is only used to run the conversion.
                    id = Convert.ToInt32(commonParms.cBarCode);
                    sBarCodeType = "工序计划";
                }
                catch
                {
                    // Not numeric: the barcode is found in the team-voucher table ("班组派工"), or
                    // otherwise defaults to person dispatch ("人员派工") without a check of the person
                    // table.
                    sSql = $@"SELECT idNo FROM dbo.Proc_Procedure_TeamVoucher WHERE idNo='{commonParms.cBarCode.Replace("'", "''")}'";
                    DataTable dtl = DBhelper.ExecuteReturnDt(conn, sSql);
                    if (dtl != null && dtl.Rows.Count > 0)
                    {
                        sBarCodeType = "班组派工";
                    }
                    else
                    {
                        sBarCodeType = "人员派工";
                    }
                }
                apiResult.Data = sBarCodeType;
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 按条码和工序条码类型查询工序数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetProcedureDataWithType([FromBody] MP_U8CommonParms commonParms)
        {
            // Loads the plan header and the scanned body row for a barcode whose type the caller
            // supplies, usually the type from GetProcedureType.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";

                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30 };
                conn.Open("", "", "", -1);

                int barCode = 0;
                string sSql = string.Empty;
                // Both values are required. Without a type the switch below could not choose a
                // query.
                if (string.IsNullOrEmpty(commonParms.cBarCode) || string.IsNullOrEmpty(commonParms.sProcedureType))
                {
                    apiResult.Msg = "条码和工序条码类型不能为空!";
                    return apiResult;
                }
                //设置不同扫描条码类型
                //1:工序计划    Proc_ProcedurePlanDtl.ID
                //2:班组派工    Proc_Procedure_TeamVoucher.idNo为条码
                //3:人员派工    Proc_Procedure_PersonVoucher.idNo为条码
                try
                {
                    // Only the "工序计划" type needs a numeric barcode. For the other types barCode
                    // stays 0 and the text barcode is used directly.
                    if(commonParms.sProcedureType.Equals("工序计划"))
                    {
                        barCode = Convert.ToInt32(commonParms.cBarCode);
                    }
                }
                catch
                {
                    // A non-numeric or out-of-range barcode sent with type "工序计划" is rejected here
                    // with its own message, before any query runs.
                    apiResult.Msg = "当前工序条码类型是：工序计划,但是条码类型不正确!";
                    return apiResult;
                }
                //获取数据
                DataSet ds = null;
                //条码类型
                switch (commonParms.sProcedureType)
                {
                    case "工序计划":
                        #region
                        // The first set is the plan header. The second is the detail row with its
                        // department name and UnOverQty, the received quantity minus the over
                        // quantity with nulls as 0. For example, received 100 and over 30 give 70.
                        sSql = $@"
                       --工序计划扫描
                        DECLARE @cBarCode DECIMAL(18,0);
                        SELECT @cBarCode={barCode};
                        SELECT HDR.*
                        FROM dbo.Proc_ProcedurePlanHdr HDR WITH(NOLOCK) INNER JOIN dbo.Proc_ProcedurePlanDtl DTL WITH(NOLOCK) ON DTL.PID = HDR.ID  
                        WHERE DTL.ID=@cBarCode;
                        SELECT   DTL.*,ISNULL(DTL.Qty_Receive,0)-ISNULL(DTL.OverQty,0) AS UnOverQty,D.cDepCode,D.cDepName
                        FROM dbo.Proc_ProcedurePlanDtl DTL WITH(NOLOCK)  INNER JOIN dbo.Proc_ProcedurePlanHdr HDR WITH(NOLOCK) ON DTL.PID = HDR.ID  
                        LEFT JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode=DTL.OrgCode
                        WHERE DTL.ID=@cBarCode;
                        ";
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    case "班组派工":
                        #region
                        // For team vouchers the header is reached through the voucher's PlanDtlID.
                        // The body row is the voucher itself plus the plan detail's procedure
                        // fields and the same UnOverQty calculation.
                        sSql = $@"
                        --班组派工扫描
                        DECLARE @cBarCode NVARCHAR(350);
                        SELECT @cBarCode='{commonParms.cBarCode.Replace("'", "''")}';
                        SELECT HDR.*
                        FROM dbo.Proc_ProcedurePlanDtl DTL  WITH(NOLOCK) INNER JOIN dbo.Proc_ProcedurePlanHdr HDR WITH(NOLOCK) ON HDR.ID = DTL.PID
                        INNER JOIN dbo.Proc_Procedure_TeamVoucher PPT ON PPT.PlanDtlID=DTL.ID
                        WHERE ppt.idNo=@cBarCode;
                        SELECT PPT.*, DTL.ProcedureID, DTL.ProcedureCode,  DTL.ProcedureName, DTL.ProcedureDesc,DTL.OrgCode,DTL.Qty_Receive,DTL.OverQty,
                        ISNULL(DTL.Qty_Receive,0)-ISNULL(DTL.OverQty,0) AS UnOverQty,D.cDepCode,D.cDepName
                        FROM dbo.Proc_Procedure_TeamVoucher PPT WITH(NOLOCK) INNER JOIN dbo.Proc_ProcedurePlanDtl DTL WITH(NOLOCK) ON PPT.PlanDtlID=DTL.ID
                        INNER JOIN dbo.Proc_ProcedurePlanHdr HDR WITH(NOLOCK) ON DTL.PID = HDR.ID  
                        LEFT JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode=DTL.OrgCode
                        WHERE PPT.idNo=@cBarCode;
                        ";
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    case "人员派工":
                        #region
                        // Same as the team case but against Proc_Procedure_PersonVoucher. The body
                        // query here does not join the plan header.
                        sSql = $@"
                        --人员派工扫描
                        DECLARE @cBarCode NVARCHAR(350);
                        SELECT @cBarCode='{commonParms.cBarCode.Replace("'", "''")}';
                        SELECT HDR.*
                        FROM dbo.Proc_ProcedurePlanDtl DTL  WITH(NOLOCK) INNER JOIN dbo.Proc_ProcedurePlanHdr HDR ON HDR.ID = DTL.PID
                        INNER JOIN dbo.Proc_Procedure_PersonVoucher ppt WITH(NOLOCK)  ON ppt.PlanDtlID=DTL.ID
                        WHERE ppt.idNo=@cBarCode;
                        SELECT PPP.*, DTL.ProcedureID, DTL.ProcedureCode,  DTL.ProcedureName, DTL.ProcedureDesc,DTL.OrgCode,DTL.Qty_Receive,DTL.OverQty,
                        ISNULL(DTL.Qty_Receive,0)-ISNULL(DTL.OverQty,0) AS UnOverQty,D.cDepCode,D.cDepName
                        FROM dbo.Proc_Procedure_PersonVoucher PPP WITH(NOLOCK) INNER JOIN dbo.Proc_ProcedurePlanDtl DTL WITH(NOLOCK) ON PPP.PlanDtlID=DTL.ID
                        LEFT JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode=DTL.OrgCode
                        WHERE PPP.idNo=@cBarCode;
                        ";
                        ds = DBhelper.ExecuteReturnDs(conn, sSql);
                        #endregion
                        break;
                    default:
                        break;
                }
                // Both header and body must return rows, otherwise the barcode is reported as
                // invalid.
                if (ds == null || ds.Tables.Count != 2 || ds.Tables[0].Rows.Count < 1 || ds.Tables[1].Rows.Count < 1)
                {
                    apiResult.Msg = "获取数据失败,请检查工序条码是否正确!";
                }
                else
                {
                    // The header table maps to Proc_ProcedurePlanHdr for every type. Only the
                    // body's model type changes with the barcode type.
                    List<Proc_ProcedurePlanHdr> listProc_ProcedurePlanHdr = DBhelper.ConvertDtToModel<Proc_ProcedurePlanHdr>(ds.Tables[0]);
                    // Every branch uses the same property names, sBarCodeType,
                    // Proc_ProcedurePlanHdr and Proc_ProcedurePlanBody, so a client reads one
                    // field whose row shape depends on the echoed type.
                    switch (commonParms.sProcedureType)
                    {
                        case "工序计划":
                            #region
                            {
                                List<Proc_ProcedurePlanDtl> listProc_ProcedurePlanDtl = DBhelper.ConvertDtToModel<Proc_ProcedurePlanDtl>(ds.Tables[1]);
                                apiResult.Data = new { sBarCodeType = commonParms.sProcedureType, Proc_ProcedurePlanHdr = listProc_ProcedurePlanHdr, Proc_ProcedurePlanBody = listProc_ProcedurePlanDtl };
                            }
                            #endregion
                            break;
                        case "班组派工":
                            #region
                            {
                                List<Proc_Procedure_TeamVoucher> listProc_ProcedurePlanBody = DBhelper.ConvertDtToModel<Proc_Procedure_TeamVoucher>(ds.Tables[1]);
                                apiResult.Data = new { sBarCodeType = commonParms.sProcedureType, Proc_ProcedurePlanHdr = listProc_ProcedurePlanHdr, Proc_ProcedurePlanBody = listProc_ProcedurePlanBody };
                            }
                            #endregion
                            break;
                        case "人员派工":
                            #region
                            {
                                List<Proc_Procedure_PersonVoucher> listProc_ProcedurePlanBody = DBhelper.ConvertDtToModel<Proc_Procedure_PersonVoucher>(ds.Tables[1]);
                                apiResult.Data = new { sBarCodeType = commonParms.sProcedureType, Proc_ProcedurePlanHdr = listProc_ProcedurePlanHdr, Proc_ProcedurePlanBody = listProc_ProcedurePlanBody };
                            }
                            #endregion
                            break;
                        default:
                            break;
                    }
                    apiResult.Flag = "OK";
                }
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 材料出库单接口
        /// 
        /// 新增
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody] List<MP_SaveVouchDatas<MaterialOut>> listVouchDatas)
        {
            // A variant of Add for handheld devices. It allows anonymous access, takes U8
            // parameters from AS.SystemController instead of the request, and fills unit fields on
            // each body line before saving.
            string busCode = "MaterialOut";
            string action = "AddByPDA";
            string busName = "材料出库单";
            string flagOK = "OK";
            string flagNG = "NG";
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = flagNG, Msg = "" };
            Connection conn = null;
            object u8Login = null;
            ControllerHelper controllerHelper = new ControllerHelper();
            DateTime dtStart = DateTime.Now;
            DateTime dtEnd;
            MP_U8CommonParms parms = null;
            NormalDAL normalDal = new NormalDAL();
            // Serialized without indentation, unlike Add. The JSON is still shared by the save
            // calls and both logs.
            string sRequestJSON = JsonConvert.SerializeObject(listVouchDatas, jSetting);
            // inTrans records whether a transaction is open, so the catch rolls back only after
            // BeginTrans succeeded. If CommitTrans throws, inTrans is still true and a rollback is
            // attempted.
            bool inTrans = false;
            try
            {
                parms = AS.SystemController.GetU8CommonParms();
                // The password from these parameters is appended as it is, with no Decrypt call,
                // and the connection string comes from parms instead of the login's UfDbName.
                string sDBConnStr = parms.UfDbName + "password=" + parms.UfDbPwd + ";";
                u8Login = controllerHelper.GetCurrentU8Object(parms, "ST");


                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30 };
                List<MP_SaveVouchResult> datas = new List<MP_SaveVouchResult>();

                // Open, BeginTrans, the saves and CommitTrans all run inside the lock. Unlike Add,
                // no transaction is held open while this request waits for the lock.
                lock (AS.SystemController.vouchSaveCore)
                {
                    conn.Open("", "", "", -1);
                    conn.BeginTrans();
                    inTrans = true;
                    foreach (var item in listVouchDatas)
                    {
                        // Unlike Add, cDefine3 is not overwritten here. The header is saved as
                        // posted apart from the unit changes below.
                        if (item.Inum.Equals(busCode))
                        {
                            MaterialOut dispatch = item.Data;
                            //处理无计量单位问题
                            for (int i = 0; i < dispatch.iBody.Count; i++)
                            {
                                // Looks up the conversion rate of the item's stock unit by joining
                                // the item to its computation group and the unit named by
                                // cSTComUnitCode. A null cInvCode turns into an empty literal,
                                // which matches no item.
                                string sSql = @"select c.iChangRate from inventory a with(nolock) inner join ComputationGroup b with(nolock) on a.cGroupCode = b.cGroupCode inner join ComputationUnit c with(nolock) on a.cSTComUnitCode" +
                                " = c.cComunitCode where cinvcode = '"+ dispatch.iBody[i].cInvCode?.Replace("'", "''") + "'";
                                DataSet dsl = EVVIVO.Api.CO.Tool.DBhelper.ExecuteReturnDs(conn, sSql);
                                // An item with a stock-unit rate keeps iNum as the auxiliary
                                // quantity, copied into iNNum, and gets that rate. For example,
                                // iNum 5 with rate 12 gives iNNum 5 and iinvexchrate 12.
                                if (dsl.Tables[0].Rows.Count > 0)
                                {
                                    dispatch.iBody[i].iNNum = dispatch.iBody[i].iNum;
                                    dispatch.iBody[i].iinvexchrate = Convert.ToDecimal(dsl.Tables[0].Rows[0][0]);
                                }
                                else
                                {
                                    // An item without a rate is saved in its main unit only. For
                                    // example, iNum 5 becomes iNQuantity 5, with iNum and cAssUnit
                                    // cleared.
                                    dispatch.iBody[i].iNQuantity = dispatch.iBody[i].iNum;
                                    dispatch.iBody[i].iNum = null;
                                    dispatch.iBody[i].cAssUnit = null;
                                }
                            }
                            // The adjusted voucher is saved on the same connection, so the unit
                            // lookups and every save share one transaction.
                            MP_SaveVouchResult saveResult = vouchSaveCore.MaterialOutAdd(u8Login, conn, dispatch, parms, busCode, action, sRequestJSON);
                            datas.Add(saveResult);
                        }
                    }
                    // The commit happens inside the lock, and inTrans is cleared right after, so a
                    // later failure in logging does not try to roll back a committed transaction.
                    conn.CommitTrans();
                    inTrans = false;
                }
                apiResult.Msg = "";
                apiResult.Data = datas;
                apiResult.Flag = flagOK;
                // The OK text record is written only after a successful commit, unlike Add.
                controllerHelper.SaveTxtData(sRequestJSON, busCode + "-" + flagOK);
            }
            catch (Exception ex)
            {
                if (inTrans)
                {
                    conn.RollbackTrans();
                }

                apiResult.Msg = "新增材料出库单失败:" + ex.Message;
                controllerHelper.SaveTxtData(sRequestJSON, busCode + "-" + flagNG);

                dtEnd = DateTime.Now;
                // Same log record as in Add, with action "AddByPDA", written after the rollback
                // and before finally closes the connection.
                KL_BAR_WebApiLogs webApiLog = new KL_BAR_WebApiLogs()
                {
                    Action = action,
                    ActionParms = sRequestJSON,
                    BusCode = busCode,
                    BusName = busName,
                    Controller = busCode,
                    CreateDateTime = System.DateTime.Now,
                    ExecCostTime = (dtEnd - dtStart).TotalMilliseconds,
                    ExecStartTime = dtStart,
                    ExecEndTime = dtEnd,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = parms.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,

                    cMemo = "保存材料出库单错误",
                    DeviceMAC = string.IsNullOrEmpty(parms.DeviceMAC) ? "" : parms.DeviceMAC
                };
                controllerHelper.SaveLogs(conn, webApiLog);
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
                if (u8Login != null)
                {
                    normalDal.InvokeMethod(u8Login, "ShutDown", null, null, null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 按车间查询设备
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetEquipByDepCode([FromBody] MP_U8CommonParms commonParms)
        {
            // Lists audited equipment for a department. The list is cached in Redis per database
            // and department code.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };

            Connection conn = null;
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";

                // This endpoint and GetEquipByEquipCode also set CommandTimeout to 30 seconds. The
                // other endpoints set only ConnectionTimeout.
                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30, CommandTimeout = 30 };

               

                string sSql = string.Empty;
                // The department check comes before the Redis lookup, so an empty code never
                // reaches the cache or the database.
                if (string.IsNullOrEmpty(commonParms.cDepCode))
                {
                    apiResult.Msg = "部门不能为空!";
                    return apiResult;
                }
               

                //先获取Redis数据
                RedisHelper rds = new RedisHelper(0);
                // For database DB1 and department 01 the key is
                // "MaterialOut-GetEquipByDepCode-DB1-01".
                string keyEquipByDepCode = "MaterialOut-GetEquipByDepCode-" + parms.U8DbName + "-" + commonParms.cDepCode;
                //Redis中没有数据则从数据库查询
                if (rds.KeyExists(keyEquipByDepCode))
                {
                    var listEquipArchive = rds.StringGet<List<EquipArchive>>(keyEquipByDepCode);
                    apiResult.Flag = "OK";
                    apiResult.Data = listEquipArchive;
                    return apiResult;
                }

                //--从数据库查询数据
                conn.Open("", "", "", -1);

                // Only equipment with a non-null cAuditor is returned, sorted by equipment code.
                sSql = $@"
                    SELECT e.EquipcCode,e.EquipName from dbo.EquipArchive e WITH(NOLOCK) WHERE e.cDepCode='{commonParms.cDepCode.Replace("'", "''")}' AND e.cAuditor IS NOT NULL
                    ORDER BY EquipcCode ASC;
                    ";
                var listEquipArchives = DBhelper.ExecuteReturnT<EquipArchive>(conn, sSql);

                // The result is cached for 20 seconds. Equipment changes in that department can
                // take that long to appear.
                rds.StringSet<List<EquipArchive>>(keyEquipByDepCode, listEquipArchives,
                        TimeSpan.FromSeconds(20));

                apiResult.Data = listEquipArchives;
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }
        /// <summary>
        /// 按设备编码查询设备
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetEquipByEquipCode([FromBody] MP_U8CommonParms commonParms)
        {
            // Looks up audited equipment by its code. There is no Redis cache and no empty-input
            // check.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            Connection conn = null;
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";

                conn = new ADODB.ConnectionClass() { ConnectionString = sDBConnStr, ConnectionTimeout = 30, CommandTimeout = 30 };

                string sSql = string.Empty;
                
                //--从数据库查询数据
                conn.Open("", "", "", -1);

                // A null EquipcCode becomes an empty literal through the null-conditional Replace,
                // so the query looks for equipment with an empty code rather than failing.
                sSql = $@"
                    SELECT e.EquipcCode,e.EquipName from dbo.EquipArchive e WITH(NOLOCK) WHERE e.EquipcCode='{commonParms.EquipcCode?.Replace("'", "''")}' AND e.cAuditor IS NOT NULL
                    ORDER BY EquipcCode ASC;
                    ";
                var listEquipArchives = DBhelper.ExecuteReturnT<EquipArchive>(conn, sSql);

                // The Flag is OK whenever the query runs, whatever the number of rows. A client
                // must check the list to know whether the code was found.
                apiResult.Data = listEquipArchives;
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }
        /// <summary>
        /// Stores a batch of scanned material-out records through DbContext instead of ADODB. It
        /// rejects the whole batch if any record lacks a barcode.
        /// </summary>
        [HttpPost]
        public MP_ApiResult SaveMaterilOutRecord([FromBody] List<Api_MaterilOutRecord> api_MaterilOut)
        {
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            try
            {
                //当前用户
                ControllerHelper controllerHelper = new ControllerHelper();
                MP_U8CommonParms parms = controllerHelper.GetCurrentUserData(Request);
                string sDBConnStr = parms.UfDbName + "password=" + controllerHelper.Decrypt(parms.UfDbPwd) + ";";
                // The OLE DB provider prefix is removed before the string is passed to DbContext.
                // The match is exact and case-sensitive, so any other spelling of it stays in the
                // string.
                sDBConnStr = sDBConnStr.Replace("PROVIDER=SQLOLEDB;", "");

                // One record with an empty or null barcode rejects the whole batch before anything
                // is inserted. A null list makes Where throw, which the catch reports as NG.
                var listApi_MaterilOut = api_MaterilOut.Where(m => string.IsNullOrEmpty(m.cBarCode)).ToList();

                if (listApi_MaterilOut.ToList().Count>0)
                {
                    apiResult.Msg = "条码不能为空!";
                    return apiResult;
                }
                DbContext<Api_MaterilOutRecord> db = new DbContext<Api_MaterilOutRecord>(sDBConnStr);

                api_MaterilOut.ForEach(m =>
                {
                    // Each record is stamped with the server's current time and the caller's user
                    // ID, overwriting any values the client sent.
                    m.CreateDateTime = DateTime.Now;

                    m.cUserId = parms.sUserId;
                });
                // All records are inserted with a single InsertRange call after stamping. The OK
                // flag is set only when that call returns without throwing.
                db.CurrentDb.InsertRange(api_MaterilOut);

                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
                apiResult.Flag = "NG";
            }
            return apiResult;
        }
    }
}

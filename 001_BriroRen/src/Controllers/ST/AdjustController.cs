/*
 * Exposes Web API actions for the position adjustment document (货位调整单): saving from a client or
 * from a PDA, verifying, unverifying and deleting. Each action resolves the caller from the
 * request and obtains a U8 "ST" API object. It then opens an ADODB connection on that object's
 * UfDbName and runs its work inside one transaction, committing on success and rolling back on an
 * exception. The two save actions order concurrent requests through a lock on VouchSaveCore,
 * record the request via SaveTxtData, and write a KL_BAR_WebApiLogs row on failure. Every action
 * closes the connection and invokes ShutDown on the API object in finally, and reports OK or NG in
 * MP_ApiResult.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.AS;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Model.XS;
using BriroRen.ControllerTool;
using BriroRen.Controllers.AS;
using BriroRen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace BriroRen.Controllers.ST
{
    public class AdjustController : ApiController
    {
        /// <summary>
        /// Taken from SystemController at type initialization. Add locks this field and AddByPDA
        /// locks SystemController.vouchSaveCore, which is the same object as long as that member
        /// keeps its value.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;
        /// <summary>
        /// Used to serialize the request for text and log records: nulls are dropped, and dates are
        /// written as year-month-day, then hour:minute:second after a space.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"//值为需要的转化格式；只有在NullValueHandling.Ignore,情况下才有效
        };

        /// <summary>
        /// 货位调整单保存
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Add([FromBody]List<MP_SaveVouchDatas<PosAdjust>> listVouchDatas)
        {
            // inum filters which items are saved and is also the business code in text and log
            // records. interID is passed to AdjustAdd and logged as the action name.
            string inum = "PosAdjust";
            string interID = "Add";
            string busName = "货位调整单";
            string successFlag = "OK", failFlag = "NG";
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = failFlag,
                Msg = ""
            };
            ADODB.Connection conn = null;
            object objAPI = null;
            
            ControllerHelper hp = new ControllerHelper();
            // Start time for ExecCostTime in the failure log; netEnd is set only in the catch.
            DateTime netStart = DateTime.Now; //exec starttime 
            DateTime netEnd;
            MP_U8CommonParms data = null; 
            NormalDAL bal = new NormalDAL();

            // Serialized before the try so the text exists for SaveTxtData and the log even when
            // everything after it fails. A null list serializes as "null".
            string completeParm = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas,
                Newtonsoft.Json.Formatting.Indented, jSetting);
            try
            {
                // If this call throws, data stays null, hence data?. in the log below. If a later
                // step throws, data is already set and its user id is logged.
                data = hp.GetCurrentUserData(Request);
                objAPI = hp.GetCurrentU8Object(data, "ST");
                // The connection string comes from the API object's UfDbName property, not from
                // data.
                string connstr = bal.InvokeProperty(objAPI, "UfDbName");

                conn = new ADODB.Connection()
                {
                    ConnectionString = connstr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                // Every AdjustAdd call runs on this connection inside this transaction. An
                // exception for any item rolls back everything written through conn for the whole
                // list.
                conn.BeginTrans();
                AdjustDAL dal = new AdjustDAL();

                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();
                // Only one thread at a time runs saves through vouchSaveCore. The lock is held for
                // the whole list, so a long batch delays other savers.
                lock (vouchSaveCore) { 
                    foreach (MP_SaveVouchDatas<PosAdjust> vouchItem in listVouchDatas)
                    {
                        // Items whose Inum is not "PosAdjust" are skipped and add no result entry.
                        // A null Inum throws and fails the whole request.
                        if (vouchItem.Inum.Equals(inum))
                        {
                            PosAdjust model = vouchItem.Data;
                            // Each save's MP_SaveVouchResult goes into the returned list in
                            // request order, and the full serialized request is passed along with
                            // each item.
                            MP_SaveVouchResult saveVouchResult = vouchSaveCore.AdjustAdd(objAPI, conn,
                                model, data, "Adjust", interID, completeParm);
                            resultList.Add(saveVouchResult);
                             
                        }
                    }
                }
                // The result is filled before commit. If SaveTxtData or CommitTrans throws, the
                // catch overwrites Flag, Data and Msg, so an uncommitted save is never reported as
                // OK.
                apiResult.Msg = "";
                apiResult.Data = resultList;
                apiResult.Flag = successFlag;
                hp.SaveTxtData(completeParm, inum + "-" + successFlag);
                conn.CommitTrans();
            }
            catch (Exception ex)
            {
                // State 1 is the ADO open state. If the failure happens before Open, conn is null
                // or closed and nothing is rolled back.
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Flag = failFlag;
                apiResult.Data = null;
                apiResult.Msg = "新增货位调整单失败:" + ex.Message;
                hp.SaveTxtData(completeParm, inum + "-" + failFlag);
                netEnd = DateTime.Now;
                // ExecCostTime is the span from netStart to netEnd in milliseconds: a start at
                // 10.000 s and an end at 10.250 s gives 250. VouchCode and VouchID stay empty and
                // 0.
                KL_BAR_WebApiLogs logmodel = new KL_BAR_WebApiLogs()
                {
                    Action = interID,
                    ActionParms = completeParm,
                    BusCode = inum,
                    BusName = busName,
                    Controller = "Adjust",
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (netEnd - netStart).TotalMilliseconds,
                    ExecStartTime = netStart,
                    ExecEndTime = netEnd,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = data?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = String.Empty,
                    cMemo = "保存货位调整单错误",
                    DeviceMAC = string.IsNullOrEmpty(data?.DeviceMAC) ? "" :
                        data.DeviceMAC
                };
                // Written after the rollback on the still-open connection, so the log row is not
                // undone with the failed save. conn is still null if the failure came before it
                // was created.
                hp.SaveLogs(conn, logmodel);
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
                // ShutDown is invoked on every path once the API object was obtained, after the
                // connection is closed.
                if (objAPI != null)
                {
                    bal.InvokeMethod(objAPI, "ShutDown", null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 审核货位调整单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult Verify([FromBody]MP_U8CommonParms commonParms)
        {
            // Flag starts as NG, so every exception path returns NG and only Msg is set.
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
                // Same setup as Add: user from the request, then the ST API object, then the
                // connection string from its UfDbName.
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
                AdjustDAL dal = new AdjustDAL();
                // The document id comes from the body's VouchId. A null body throws here, after
                // BeginTrans, so it is rolled back and reported as NG.
                dal.Verify(commonParms.VouchId, objAPI, conn);
                // Commit happens before OK is set, so a commit failure is reported with the
                // 审核货位调整单失败 message.
                conn.CommitTrans();
                apiResult.Msg = "审核货位调整单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "审核货位调整单失败:" + ex.Message;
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


        /// <summary>
        /// 弃审货位调整单
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody]MP_U8CommonParms commonParms)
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
                AdjustDAL dal = new AdjustDAL();
                // Mirrors Verify with AdjustDAL.UnVerify; only the DAL call and the messages
                // differ.
                dal.UnVerify(commonParms.VouchId, objAPI, conn);
                conn.CommitTrans();
                apiResult.Msg = "弃审货位调整单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "弃审货位调整单失败:" + ex.Message;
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



        /// <summary>
        /// 删除货位调整单接口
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
                AdjustDAL dal = new AdjustDAL();
                // Deletes by VouchId inside the transaction, with the same rollback, close and
                // ShutDown handling as Verify.
                dal.Delete(commonParms.VouchId, objAPI, conn);
                conn.CommitTrans();
                apiResult.Msg = "删除货位调整单成功!";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "删除货位调整单失败:" + ex.Message;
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


        /// <summary>
        /// PDA货位调整单保存
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult AddByPDA([FromBody]List<MP_SaveVouchDatas<PosAdjust>> listVouchDatas)
        {
            string inum = "PosAdjust";
            // Differs from Add by this interID, which is logged as Action and passed to AdjustAdd,
            // and by the barcode step after each save.
            string interID = "AddByPDA";
            string busName = "货位调整单";
            string successFlag = "OK", failFlag = "NG";
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = failFlag,
                Msg = ""
            };
            ADODB.Connection conn = null;
            object objAPI = null;

            ControllerHelper hp = new ControllerHelper();
            DateTime netStart = DateTime.Now; //exec starttime 
            DateTime netEnd;
            MP_U8CommonParms data = null;

            NormalDAL bal = new NormalDAL();

            string completeParm = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas,
                Newtonsoft.Json.Formatting.Indented, jSetting);
            try
            {
                data = hp.GetCurrentUserData(Request);
                objAPI = hp.GetCurrentU8Object(data, "ST");
                string connstr = bal.InvokeProperty(objAPI, "UfDbName");

                conn = new ADODB.Connection()
                {
                    ConnectionString = connstr,
                    ConnectionTimeout = 30
                };
                conn.Open();
                conn.BeginTrans();
                AdjustDAL dal = new AdjustDAL();

                List<MP_SaveVouchResult> resultList = new List<MP_SaveVouchResult>();
                // Locks SystemController.vouchSaveCore directly while saving through the
                // vouchSaveCore field. These are one object when the field was initialized from
                // it.
                lock (SystemController.vouchSaveCore)
                {
                    foreach (MP_SaveVouchDatas<PosAdjust> vouchItem in listVouchDatas)
                    {
                        if (vouchItem.Inum.Equals(inum))
                        {
                            PosAdjust model = vouchItem.Data;
                            MP_SaveVouchResult saveVouchResult = vouchSaveCore.AdjustAdd(objAPI, conn,
                                model, data, "Adjust", interID, completeParm);
                            resultList.Add(saveVouchResult);

                            //增加处理条码逻辑
                            if (model.iHead.ALLBarCodes != null && model.iHead.ALLBarCodes.Count > 0)
                            {
                                // Barcodes are handled on the same connection and transaction,
                                // keyed by the new document's VouchId as text. A barcode failure
                                // therefore rolls back the document saved just before it.
                                DataTable barcodeResult = hp.HandleBarCode(conn, model.iHead.ALLBarCodes,
                                    model.iHead.cFunctionType, saveVouchResult.VouchId.ToString(), null);
                                // An empty result table counts as failure. Otherwise only the
                                // first row is read, and a cFlag of "NG" turns its cResult into
                                // the exception message, so Msg becomes 新增货位调整单失败: followed by
                                // that cResult.
                                if (barcodeResult.Rows.Count < 1)
                                {
                                    throw new Exception("处理条码无返回结果!");
                                }
                                else
                                {
                                    if (barcodeResult.Rows[0]["cFlag"].ToString().Equals("NG"))
                                    {
                                        throw new Exception(barcodeResult.Rows[0]["cResult"].ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                apiResult.Msg = "";
                apiResult.Data = resultList;
                apiResult.Flag = successFlag;
                hp.SaveTxtData(completeParm, inum + "-" + successFlag);
                conn.CommitTrans();
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Flag = failFlag;
                apiResult.Data = null;
                apiResult.Msg = "新增货位调整单失败:" + ex.Message;
                hp.SaveTxtData(completeParm, inum + "-" + failFlag);
                netEnd = DateTime.Now;
                KL_BAR_WebApiLogs logmodel = new KL_BAR_WebApiLogs()
                {
                    Action = interID,
                    ActionParms = completeParm,
                    BusCode = inum,
                    BusName = busName,
                    Controller = "Adjust",
                    CreateDateTime = DateTime.Now,
                    ExecCostTime = (netEnd - netStart).TotalMilliseconds,
                    ExecStartTime = netStart,
                    ExecEndTime = netEnd,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = data?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = String.Empty,
                    cMemo = "保存货位调整单错误",
                    DeviceMAC = string.IsNullOrEmpty(data?.DeviceMAC) ? "" :
                        data.DeviceMAC
                };
                // Same failure log as in Add, told apart by Action "AddByPDA".
                hp.SaveLogs(conn, logmodel);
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

/*
 * Exposes purchase-receipt (采购入库单) operations: add, verify, unverify and delete with a session
 * token, plus AddByPDA without one. Add, Verify, UnVerify and Delete get the session parameters
 * and create a component with GetCurrentU8Object(..., "ST"). They read the connection string from
 * its UfDbName property by reflection and open an ADODB transaction, while AddByPDA builds its
 * connection string from fixed parameters instead. Each action then calls the shared VouchSaveCore
 * or PurchaseInDAL, commits or rolls back, and in finally closes the connection and calls the
 * component's ShutDown. The saving actions lock the shared VouchSaveCore so that only one save
 * runs at a time.
 */
using BriroRen.ControllerTool;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Http;
using BriroRen.Controllers.AS;
using System.Linq;
using System.Xml;
using BriroRen.Models;



namespace BriroRen.Controllers
{
    public class PurchaseInController : ApiController
    {
        #region " 0.1 静态变量 "
        /// <summary>
        /// Holds the object that SystemController.vouchSaveCore referred to when this class
        /// initialized. Add locks this field and AddByPDA locks SystemController's field, which is
        /// the same monitor while that field still points to the same object.
        /// </summary>
        private static readonly VouchSaveCore vouchSaveCore = SystemController.vouchSaveCore;
 
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            NullValueHandling =
                  NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' '" +
                               "HH':'mm':'ss"
        };
        #endregion

        #region " 1.1 方法名:Add "
        /// <summary>
        /// 采购入库单保存(传入内存类MP_PurchaseIn)
        /// </summary>
        /// <param name="listVouchDatas">串行化数据</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult Add([FromBody]List<MP_SaveVouchDatas<PurchaseIn>> listVouchDatas)
        {
            // These names form the saved-text key and fill the failure log entry.
            string _busCode = "PurchaseIn";
            string _servceName = "Add";
            string _busName = "采购入库单";
            string _OK = MP_Const.OK;
            string _NG = MP_Const.NG;

            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = _NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            // A late-bound component, reached only through NormalDAL reflection calls and released
            // with ShutDown in finally.
            object oU8PurchaseIn = null;
            ControllerHelper cHelper = new ControllerHelper();
            DateTime startTime = DateTime.Now;
            DateTime endTime;

            MP_U8CommonParms theCommonParms = null;

            NormalDAL normalDAL = new NormalDAL();
            // The request as received, kept for the saved text and the failure log.
            string sJsonData = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            try
            {
                theCommonParms = cHelper.GetCurrentUserData(Request);

        
                oU8PurchaseIn = cHelper.GetCurrentU8Object(theCommonParms, "ST");

                // The connection string comes from the component itself, so unlike the
                // session-built strings elsewhere no password is decrypted here.
                string connectionString = normalDAL.InvokeProperty(oU8PurchaseIn, "UfDbName");
                adoConn = new ADODB.Connection
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 30
                };
                adoConn.Open("", "", "", -1);
                // One transaction covers every document in the list, so a failure in any of them
                // rolls back all earlier saves in the same request.
                adoConn.BeginTrans();

                List<MP_SaveVouchResult> listResults = new List<MP_SaveVouchResult>();
                // Holding the lock across the whole loop stops concurrent requests from
                // interleaving calls on the shared core.
                lock (vouchSaveCore)
                {
                    foreach (MP_SaveVouchDatas<PurchaseIn> vouchData in listVouchDatas)
                    {
                        // Entries whose Inum is not "PurchaseIn" are skipped without an error. For
                        // example, a list of three with one other type gives two results, and an
                        // empty list returns OK with empty Data.
                        if (vouchData.Inum.Equals(_busCode))
                        {
                            MP_SaveVouchResult vouchResult = vouchSaveCore.PurchaseInAdd(oU8PurchaseIn, adoConn, vouchData.Data, theCommonParms, _busCode, _servceName, sJsonData);
                            listResults.Add(vouchResult);
                        }
                    }
                }
                apiResult.Msg = "";
                apiResult.Data = listResults;
                apiResult.Flag = _OK;

                // Saved before the commit; if the commit throws, catch saves the same text again
                // with the NG key.
                cHelper.SaveTxtData(sJsonData, _busCode + "-" + _OK);

                adoConn.CommitTrans();
            }
            catch (System.Exception ex)
            {
                if (adoConn != null && adoConn.State == 1)
                {
                    adoConn.RollbackTrans();
                }
                apiResult.Flag = _NG;
                // Cleared so that results of documents saved before the failure, now rolled back,
                // are not returned.
                apiResult.Data = null;
                apiResult.Msg = "新增采购入库单失败:" + ex.Message;
                cHelper.SaveTxtData(sJsonData, _busCode + "-" + _NG);
                endTime = DateTime.Now;

                KL_BAR_WebApiLogs apiLog = new KL_BAR_WebApiLogs
                {
                    // 行为表示
                    Action = _servceName,
                    ActionParms = sJsonData,
                    BusCode = _busCode,
                    BusName = _busName,
                    Controller = _busCode,
                    CreateDateTime = System.DateTime.Now,
                    ExecCostTime = (endTime - startTime).TotalMilliseconds,
                    ExecStartTime = startTime,
                    ExecEndTime = endTime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = theCommonParms?.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存采购入库单错误",
                    DeviceMAC = string.IsNullOrEmpty(theCommonParms?.DeviceMAC) ? "" : theCommonParms.DeviceMAC
                };
                // The log goes through ControllerHelper here, on the connection that was just
                // rolled back.
                cHelper.SaveLogs(adoConn, apiLog);
            }
            finally
            {
                if (adoConn!=null)
                {
                    if (adoConn.State==1)
                    {
                        adoConn.Close();
                    }
                }
                 // The null check covers failures before the component was created; otherwise
                 // ShutDown runs on both success and failure.
                 if (oU8PurchaseIn != null)
                {
                    normalDAL.InvokeMethod(oU8PurchaseIn, "ShutDown", null);
                }
            }
            return apiResult;
        }
        #endregion

        #region " 2.1 方法名:Verify "
        /// <summary>
        /// 采购入库单审核
        /// </summary>
        /// <param name="commonParms">通用参数类</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult Verify([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = MP_Const.NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            object oU8PurchaseIn = null;
            ControllerHelper cHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();
            try
            {
                // Session parameters choose the database; the body only supplies VouchId.
                MP_U8CommonParms theCommonParms = cHelper.GetCurrentUserData(Request);

                oU8PurchaseIn = cHelper.GetCurrentU8Object(theCommonParms, "ST");

                string connectionString = normalDAL.InvokeProperty(oU8PurchaseIn, "UfDbName");
                adoConn = new ADODB.Connection
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 30
                };
                adoConn.Open("", "", "", -1);
                adoConn.BeginTrans();

                PurchaseInDAL purchaseInDAL = new PurchaseInDAL();
                // The verify runs through the component on this connection inside the transaction;
                // any exception it throws rolls back in catch.
                purchaseInDAL.Verify(commonParms.VouchId, oU8PurchaseIn, adoConn);

                adoConn.CommitTrans();

                apiResult.Msg = "审核采购入库单成功!";
                apiResult.Flag = MP_Const.OK;
            }
            catch (System.Exception ex)
            {
                if (adoConn != null && adoConn.State == 1)
                {
                    adoConn.RollbackTrans();
                }
                // Unlike the saves, verify failures are only reported in Msg; no text or log entry
                // is written.
                apiResult.Msg = "审核采购入库单失败:" + ex.Message;
            }
            finally
            {
                if (adoConn != null)
                {
                    if (adoConn.State == 1)
                    {
                        adoConn.Close();
                    }
                }
                if (oU8PurchaseIn != null)
                {
                    normalDAL.InvokeMethod(oU8PurchaseIn, "ShutDown", null);
                }
            }
            return apiResult;
        }
        #endregion

        #region " 3.1 方法名:UnVerify "
        /// <summary>
        /// 采购入库单弃审
        /// </summary>
        /// <param name="commonParms">通用参数类</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult UnVerify([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = MP_Const.NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            object oU8PurchaseIn = null;
            ControllerHelper cHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();
            try
            {
                MP_U8CommonParms theCommonParms = cHelper.GetCurrentUserData(Request);

                oU8PurchaseIn = cHelper.GetCurrentU8Object(theCommonParms, "ST");

                string connectionString = normalDAL.InvokeProperty(oU8PurchaseIn, "UfDbName");
                adoConn = new ADODB.Connection
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 30
                };
                adoConn.Open("", "", "", -1);
                adoConn.BeginTrans();

                PurchaseInDAL purchaseInDAL = new PurchaseInDAL();
                // Same flow as Verify: one call inside the transaction, committed only if it
                // returns without throwing.
                purchaseInDAL.UnVerify(commonParms.VouchId, oU8PurchaseIn, adoConn);

                adoConn.CommitTrans();

                apiResult.Msg = "弃审采购入库单成功!";
                apiResult.Flag = MP_Const.OK;
            }
            catch (System.Exception ex)
            {
                if (adoConn != null && adoConn.State == 1)
                {
                    adoConn.RollbackTrans();
                }
                apiResult.Msg = "弃审采购入库单失败:" + ex.Message;
            }
            finally
            {
                if (adoConn != null)
                {
                    if (adoConn.State == 1)
                    {
                        adoConn.Close();
                    }
                }
                if (oU8PurchaseIn != null)
                {
                    normalDAL.InvokeMethod(oU8PurchaseIn, "ShutDown", null);
                }
            }
            return apiResult;
        }
        #endregion

        #region " 4.1 方法名:Delete "
        /// <summary>
        /// 采购入库单删除
        /// </summary>
        /// <param name="commonParms">通用参数类</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult Delete([FromBody]MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = MP_Const.NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            object oU8PurchaseIn = null;
            ControllerHelper cHelper = new ControllerHelper();
            NormalDAL normalDAL = new NormalDAL();
            try
            {
                MP_U8CommonParms theCommonParms = cHelper.GetCurrentUserData(Request);

                oU8PurchaseIn = cHelper.GetCurrentU8Object(theCommonParms, "ST");

                string connectionString = normalDAL.InvokeProperty(oU8PurchaseIn, "UfDbName");
                adoConn = new ADODB.Connection
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 30
                };
                adoConn.Open("", "", "", -1);
                adoConn.BeginTrans();

                PurchaseInDAL purchaseInDAL = new PurchaseInDAL();
                // Same flow as Verify, with a delete of the document named by VouchId.
                purchaseInDAL.Delete(commonParms.VouchId, oU8PurchaseIn, adoConn);

                adoConn.CommitTrans();

                apiResult.Msg = "删除采购入库单成功!";
                apiResult.Flag = MP_Const.OK;
            }
            catch (System.Exception ex)
            {
                if (adoConn != null && adoConn.State == 1)
                {
                    adoConn.RollbackTrans();
                }
                apiResult.Msg = "删除采购入库单失败:" + ex.Message;
            }
            finally
            {
                if (adoConn != null)
                {
                    if (adoConn.State == 1)
                    {
                        adoConn.Close();
                    }
                }
                if (oU8PurchaseIn != null)
                {
                    normalDAL.InvokeMethod(oU8PurchaseIn, "ShutDown", null);
                }
            }
            return apiResult;
        }
        #endregion

        #region " 5.0 方法名:AddByPDA "
        /// <summary>
        /// 采购入库单保存左右的方法(传入内存类MP_PurchaseIn)
        /// </summary>
        /// <param name="listVouchDatas">串行化数据</param>
        /// <returns>MP_ApiResult</returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult AddByPDA([FromBody]List<MP_SaveVouchDatas<PurchaseIn>> listVouchDatas)
        {
            // These names form the saved-text key and fill the failure log entry.
            string _busCode = "PurchaseIn";
            string _servceName = "AddByPDA";
            string _busName = "采购入库单";
            string _OK = MP_Const.OK;
            string _NG = MP_Const.NG;

            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = _NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            object oU8PurchaseIn = null;
            ControllerHelper cHelper = new ControllerHelper();
            DateTime startTime = DateTime.Now;
            DateTime endTime;

            MP_U8CommonParms theCommonParms = null;

            NormalDAL normalDAL = new NormalDAL();
            string sJsonData = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            // Tracks whether a transaction is open, so catch rolls back only between BeginTrans
            // and CommitTrans and never after a commit.
            bool inTrans = false;
            try
            {

                // The action allows anonymous calls, so fixed parameters replace the session. The
                // password is appended as stored, without Decrypt.
                theCommonParms = SystemController.GetU8CommonParms();
                string cConnectionString = theCommonParms.UfDbName + "password=" + theCommonParms.UfDbPwd + ";";
                // The component is created outside the lock; the connection is only opened inside
                // it.
                oU8PurchaseIn = cHelper.GetCurrentU8Object(theCommonParms, "ST");

                adoConn = new ADODB.Connection
                {
                    ConnectionString = cConnectionString,
                    ConnectionTimeout = 30
                };


                List<MP_SaveVouchResult> listResults = new List<MP_SaveVouchResult>();
                // Opening, beginning the transaction, every lookup, every save and the commit all
                // happen under the lock, so PDA saves run one at a time, database work included.
                lock (SystemController.vouchSaveCore)
                {
                    adoConn.Open("", "", "", -1);
                    adoConn.BeginTrans();
                    inTrans = true;

                    foreach (MP_SaveVouchDatas<PurchaseIn> vouchData in listVouchDatas)
                    {
                        if (vouchData.Inum.Equals(_busCode))
                        {


                            PurchaseIn p = vouchData.Data;

                            // Before the save, each body line is rewritten from three lookups: the
                            // fixed-exchange flag, the stock unit's conversion rate, and the sales
                            // order line.
                            for (int i = 0; i < p.iBody.Count; i++)
                            {
                                // SqlText doubles quotes in the item code before it is placed in
                                // the literal.
                                string sql = "select top 1 bFixExch   from inventory with (nolock) where cinvcode='" + SqlText(p.iBody[i].cInvCode) + "'";
                                DataSet dsStatus = DBhelper.ExecuteReturnDs(adoConn, sql, null);

                                //针对除的淘汰方式
                                string sql1 = "select c.iChangRate from inventory  a with(nolock) inner join ComputationGroup   b with(nolock) on a.cGroupCode = b.cGroupCode inner join ComputationUnit c with (nolock) on a.cSTComUnitCode = c.cComunitCode where cinvcode = '" + SqlText(p.iBody[i].cInvCode) + "'";
                                // A rate row is found only when the item's unit group and its
                                // stock unit both match.
                                DataSet dschangrate = DBhelper.ExecuteReturnDs(adoConn, sql1, null);

                                // With a rate, iNum becomes iNNum and the rate is copied, e.g.
                                // iNum 10 and rate 12 give iNNum 10 and iinvexchrate 12. Without
                                // one, 10 moves to iNQuantity and iNum and cAssUnit are cleared.
                                if (dschangrate.Tables[0].Rows.Count > 0)
                                {
                                    p.iBody[i].iNNum = p.iBody[i].iNum;
                                    p.iBody[i].iinvexchrate = Convert.ToDecimal(dschangrate.Tables[0].Rows[0][0]);
                                }
                                else
                                {
                                    p.iBody[i].iNQuantity = p.iBody[i].iNum;
                                    p.iBody[i].iNum = null;
                                    p.iBody[i].cAssUnit = null; //如果修改了入库的数量，但是没有根据库存设置取消辅助计量单位的话，这里需要设置cAssUnit为空，并且把iNum同样设置为空
                                }

                                //进行小改  订单周作为同步用  定义了就使用 没有就不管
                                string sodid = "select  iSOsID from SO_SODetails with(nolock) where cSOCode='"+ SqlText(p.iBody[i].csocode) + "' and iRowNo='"+SqlText(p.iBody[i].isoseq)+"'";
                                // Looks up the sales order line by order code and row number; when
                                // it is found, isodid and iorderseq are filled, otherwise the
                                // values from the client stay.
                                DataSet dssodid = DBhelper.ExecuteReturnDs(adoConn, sodid, null);
                                if (dssodid.Tables[0].Rows.Count > 0)
                                {
                                    p.iBody[i].isodid= Convert.ToString(dssodid.Tables[0].Rows[0][0]);
                                    p.iBody[i].iorderseq = p.iBody[i].isoseq;
                                }

                                // Rows[0] requires the item to exist in inventory; otherwise an
                                // IndexOutOfRangeException rolls back the whole batch.
                                string phfdh_nunber = dsStatus.Tables[0].Rows[0][0].ToString();
                                // The bit is compared as text. Any value other than "False", true
                                // or DBNull (which gives ""), clears cAssUnit and iNum, even after
                                // the rate branch above. For example, iNNum stays 10 while iNum
                                // becomes null.
                                if (phfdh_nunber != "False")
                                {
                                    p.iBody[i].cAssUnit = null;
                                    p.iBody[i].iNum = null;
                                }
                            }




                            // Each save uses the static field while the lock is held on
                            // SystemController's field.
                            MP_SaveVouchResult vouchResult = vouchSaveCore.PurchaseInAdd(oU8PurchaseIn, adoConn, p, theCommonParms, _busCode, _servceName, sJsonData);
                            listResults.Add(vouchResult);



                        }
                    }
                    // The commit happens inside the lock, and inTrans is reset so that a later
                    // failure does not roll back committed work.
                    adoConn.CommitTrans();
                    inTrans = false;
                }
                apiResult.Msg = "";
                apiResult.Data = listResults;
                apiResult.Flag = _OK;

                // Saved after the commit, unlike Add, so a failure here sends the request into
                // catch with data already committed.
                cHelper.SaveTxtData(sJsonData, _busCode + "-" + _OK);                
            }
            catch (System.Exception ex)
            {
                if (inTrans)
                {
                    adoConn.RollbackTrans();
                }
                apiResult.Msg = "新增采购入库单失败:" + ex.Message;

                cHelper.SaveTxtData(sJsonData, _busCode + "-" + _NG);
                endTime = DateTime.Now;

                KL_BAR_WebApiLogs apiLog = new KL_BAR_WebApiLogs
                {
                    // 行为表示
                    Action = _servceName,
                    ActionParms = sJsonData,
                    BusCode = _busCode,
                    BusName = _busName,
                    Controller = _busCode,
                    CreateDateTime = System.DateTime.Now,
                    ExecCostTime = (endTime - startTime).TotalMilliseconds,
                    ExecStartTime = startTime,
                    ExecEndTime = endTime,
                    ExecFlag = false,
                    ExecResult = apiResult.Msg,
                    UserID = theCommonParms.sUserId,
                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,
                    cMemo = "保存采购入库单错误"
                };
                // The log is written after the rollback on the same connection, with no DeviceMAC
                // set.
                cHelper.SaveLogs(adoConn, apiLog);
            }
            finally
            {
                if (adoConn != null)
                {
                    if (adoConn.State == 1)
                    {
                        adoConn.Close();
                    }
                }
                if (oU8PurchaseIn != null)
                {
                    normalDAL.InvokeMethod(oU8PurchaseIn, "ShutDown", null);
                }
            }
            return apiResult;
        }

        /// <summary>
        /// Turns null into "" and doubles single quotes, e.g. O'Neil becomes O''Neil, so the value
        /// fits inside a quoted SQL literal.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }
        #endregion

        #region " 0.2 加载当前单据条码 AllBarCodeXML "

        [AllowAnonymous]
        public string AllBarCodeXML(List<ALLBarCode> listBarCodes)
        {
            // An empty list gives an empty string rather than an empty BarCodes element.
            if (listBarCodes.Count<1)
            {
                return "";
            }
            XmlDocument xDoc = new XmlDocument();
            // 创建根节点 
            XmlElement xeRoot = xDoc.CreateElement("BarCodes");
            XmlElement xeSon = null;
            // 把创建的根节点添加到xml文档中去
            xDoc.AppendChild(xeRoot);
            // Finds the root element that was just appended, so each Details element is added
            // under it.
            XmlNode xnRoot = xDoc.SelectSingleNode("BarCodes");
            // 插入子节点

            foreach (ALLBarCode item in listBarCodes)
            {
                xeSon = xDoc.CreateElement("Details");
                // cBarCode
                xeSon.SetAttribute("cBarCode", item.cBarCode.Equals("") ? "" : item.cBarCode);
                // The number is written with ToString in the current culture.
                xeSon.SetAttribute("iQuantity", item.iQuantity.ToString());
                // iRowNo
                xeSon.SetAttribute("iRowNo", item.iRowNo.ToString());
                xnRoot.AppendChild(xeSon);
            }
            // No XML declaration was added, so the result starts at the root, e.g.
            // <BarCodes><Details cBarCode="A" iQuantity="1" iRowNo="1" /></BarCodes>.
            return xDoc.OuterXml;
        }
        #endregion
    }
}

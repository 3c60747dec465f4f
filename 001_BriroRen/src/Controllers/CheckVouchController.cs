/*
 * Reads a stock-count document (CheckVouch) for a handheld client and saves the client's finished
 * count back into the database. GetCheckVouchData builds its connection from the caller's session
 * data and runs one SQL batch. That batch returns either a single NG row with a reason or the
 * document's lines flagged OK, and the method maps the result onto MP_ApiResult. UpdatedByPDA
 * works inside one ADODB transaction. It takes the barcode list off the payload, passes the rest
 * as JSON to dbo.s_g_AllInterFaces, then hands the barcodes to HandleBarCode, using part of the
 * procedure's reply message. The transaction is committed only when both steps report OK.
 */
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using BriroRen.ControllerTool;
using BriroRen.Models;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace BriroRen.Controllers
{
    public class CheckVouchController : ApiController
    {
        public static object objLock = new object();

        /// <summary>
        /// Shared by every save: null members are left out and dates are written as "yyyy-MM-dd
        /// HH:mm:ss", so the saved text and the JSON sent to the procedure carry no null
        /// properties.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            NullValueHandling =
                  NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' '" +
                               "HH':'mm':'ss"
        };

        #region " 1.0 方法名:GetCheckVouchData "
        /// <summary>
        /// 根据盘点单号：返回APP前端需要的数据和格式
        /// </summary>
        /// <param name="commonParms">通用参数类包括U8用户,获取条码时用的条码</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult GetCheckVouchData([FromBody]MP_U8CommonParms commonParms)
        {
            // Starts as NG and is set to OK only on the success branch, so every early return
            // reports failure.
            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = MP_Const.NG,
                Msg = ""
            };
            ControllerHelper cHelper = new ControllerHelper();

            // Database settings come from the session behind the Authorization header, not from
            // the body; the body only supplies VouchCode.
            MP_U8CommonParms theCommonParms = cHelper.GetCurrentUserData(Request);

            // The password is stored encrypted and decrypted here, then appended straight after
            // UfDbName, so UfDbName must end with a semicolon, e.g. "...;password=secret;".
            string connectionString = theCommonParms.UfDbName + "password=" + cHelper.Decrypt(theCommonParms.UfDbPwd) + ";";
            ADODB.Connection adoConn = new ADODB.Connection
            {
                ConnectionString = connectionString,
                ConnectionTimeout = 30
            };

            string cSQL = string.Empty;

            // Checked before Open, so an empty code returns without ever touching the database.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空";
                return apiResult;
            }

            // The batch returns one NG row if no CheckVouch has the code, and another NG row if
            // dveridate is set (already verified). Otherwise it returns the lines from #T with
            // cFlag 'OK', ordered by autoID. The Inventory inner join drops lines whose item is
            // missing, while department, warehouse and unit fall back to ''. Single quotes in the
            // code are doubled, e.g. A'1 becomes A''1, so the value stays one literal.
            cSQL = string.Format(@"
                    DECLARE @cCode NVARCHAR(30)
                    SET @cCode='{0}';
                    IF NOT EXISTS(SELECT 1 FROM dbo.CheckVouch WHERE cCVCode=@cCode)
                    BEGIN
                        SELECT 'NG' AS cFlag,'盘点单不存在请检查!' AS cResult;
                    END    
                    ELSE IF EXISTS(SELECT 1 FROM dbo.CheckVouch WHERE cCVCode=@cCode AND dveridate IS NOT NULL)
                    BEGIN
                        SELECT 'NG' AS cFlag,'盘点单已审核请检查!' AS cResult;
                    END              
                    ELSE
                    BEGIN
                    SELECT 
		                    B.autoID,B.irowno AS iRowNo,
	                        ISNULL(B.cInvCode,'') AS cInvCode,
	                        ISNULL(C.cInvName,'') AS cInvName,
	                        ISNULL(cu.cComunitCode,'') AS cComunitCode,
	                        ISNULL(cu.cComUnitName,'') AS cComUnitName,
	                        ISNULL(C.cInvAddCode,'') AS cInvAddCode,
	                        ISNULL(C.cInvStd,'')  AS cInvStd,
	                        ISNULL(B.cCVBatch,'') AS cBatch,
                            ISNULL(A.cDepCode,'') AS cDepCode,
	                        ISNULL(D.cDepName,'') AS cDepName,
		                     CAST(ISNULL(B.iCVQuantity,0) AS DECIMAL(20,4)) AS iQuantity,
		                    ISNULL(A.cWhCode,'') AS cWhCode,
		                    ISNULL(E.cWhName,'') AS cWhName,
		                    CAST(ISNULL(B.iCVCNum,0) AS DECIMAL(38,10)) AS iNum,
		                    ISNULL(B.cFree1,'') AS cFree1,ISNULL(B.cFree2,'') AS cFree2,
	                        ISNULL(B.cFree3,'') AS cFree3,ISNULL(B.cFree4,'') AS cFree4,
	                        ISNULL(B.cFree5,'') AS cFree5,ISNULL(B.cFree6,'') AS cFree6,
	                        ISNULL(B.cFree7,'') AS cFree7,ISNULL(B.cFree8,'') AS cFree8,
	                        ISNULL(B.cFree9,'') AS cFree9,ISNULL(B.cFree10,'') AS cFree10
	                        INTO #T
	                        from CheckVouch A with(nolock)
		                    inner join CheckVouchs B on A.ID=B.ID
	                        inner join Inventory C with(nolock) on B.cInvCode = C.cInvCode
	                        left  join dbo.Department as D on D.cDepCode=A.cDepCode
		                    left join Warehouse E ON A.cWhCode=e.cWhCode
		                    left join ComputationUnit cu on cu.cComunitCode=C.cComUnitCode
	                        where ISNULL(a.cCVCode,'') =@cCode ;
		                    SELECT 'OK' AS cFlag,* FROM #T ORDER BY autoID ASC;
			                    DROP TABLE #T;
                    END               
            ", commonParms.VouchCode.Replace("'", "''"));

            // There is a finally but no catch, so a query error leaves the method as an exception
            // rather than as an NG result; the connection is still closed.
            adoConn.Open("", "", "", -1);
            try
            {
                // One row class covers both reply shapes: cFlag and cResult for the NG rows, and
                // the line columns for the OK rows.
                List<m_objectCheckVouch> listResult = DBhelper.ExecuteReturnT<m_objectCheckVouch>(adoConn, cSQL);
                // No rows happens when the document exists and is not verified but none of its
                // lines survive the Inventory inner join, which leaves #T empty.
                if (listResult.Count < 1)
                {
                    apiResult.Msg = "未查询盘点单信息";
                }
                else if (listResult[0].cFlag.Equals(MP_Const.NG))
                {
                    apiResult.Msg = listResult[0].cResult;
                }
                else
                {
                    // Each returned line still carries cFlag "OK" from the SELECT.
                    apiResult.Data = listResult;
                    apiResult.Msg = "";
                    apiResult.Flag = MP_Const.OK;
                }
            }
            finally
            {
                adoConn.Close();
            }

            return apiResult;
        }
        #endregion

        #region " 2.0 方法名:UpdatedByPDA "
        /// <summary>
        /// 盘点单保存(修改 PDA采集最后发来的完整单据进行保存)
        /// </summary>
        /// <param name="listVouchDatas">串行化数据</param>
        /// <returns>MP_ApiResult</returns>
        /// <remarks>需要做身份验证</remarks>
        [HttpPost]
        public MP_ApiResult UpdatedByPDA([FromBody]List<MP_SaveVouchDatas<CheckVouchData>> listVouchDatas)
        {
            // These names form the saved-text key, e.g. "CheckVouch-OK", and fill the failure log
            // entry.
            string _busCode = "CheckVouch";
            string _servceName = "UpdatedByPDA";
            string _busName = "盘点单";
            string _OK = MP_Const.OK;
            string _NG = MP_Const.NG;

            MP_ApiResult apiResult = new MP_ApiResult
            {
                Flag = _NG,
                Msg = ""
            };
            ADODB.Connection adoConn = null;
            ControllerHelper cHelper = new ControllerHelper();
            // Used only by the failure log to compute ExecCostTime in milliseconds.
            DateTime startTime = DateTime.Now;
            DateTime endTime;

            MP_U8CommonParms theCommonParms = null;

            VouchSaveCore vCore = new VouchSaveCore();
            // Serialized before ALLBarCodes is cleared below, so the saved text and the log keep
            // the full payload, barcodes included.
            string sJsonData = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);
            try
            {
                theCommonParms = cHelper.GetCurrentUserData(Request);

                string connectionString = theCommonParms.UfDbName + "password=" + cHelper.Decrypt(theCommonParms.UfDbPwd) + ";";
                // The 300-second timeout gives the save more room than the 30 seconds used for
                // reading.
                adoConn = new ADODB.Connection
                {
                    ConnectionString = connectionString,
                    ConnectionTimeout = 300
                };
                adoConn.Open("", "", "", -1);
                // The transaction opens before the input check, so bad input also passes through
                // the rollback in catch.
                adoConn.BeginTrans();

                // Only the first element is checked; a null Data or iHead throws here and is
                // handled like any other failure.
                if (listVouchDatas.Count < 1 || listVouchDatas[0].Data.iHead.ALLBarCodes.Count < 1)
                {
                    throw new Exception("数据传入错误!");
                }

                // The barcodes are kept as JSON and then set to null, so with
                // NullValueHandling.Ignore the JSON for the procedure leaves ALLBarCodes out
                // entirely.
                string strBar = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas[0].Data.iHead.ALLBarCodes);

                listVouchDatas[0].Data.iHead.ALLBarCodes = null;

                string str = Newtonsoft.Json.JsonConvert.SerializeObject(listVouchDatas, Newtonsoft.Json.Formatting.Indented, jSetting);

                List<ADODB.Parameter> listParams = new List<ADODB.Parameter>();
                // A varchar of int.MaxValue size lets the whole JSON document travel as one input
                // parameter.
                ADODB.Parameter adoParam = new ADODB.Parameter
                {
                    Name = "@JsonData",
                    Type = ADODB.DataTypeEnum.adVarChar,
                    Direction = ADODB.ParameterDirectionEnum.adParamInput,
                    Size = int.MaxValue,
                    Value = str
                };

                listParams.Add(adoParam);

                // Only the first row the procedure returns is read; no rows gives null.
                m_ProcCommonResult cResult = DBhelper.ExecuteProc<m_ProcCommonResult>(adoConn, "dbo.s_g_AllInterFaces", listParams).FirstOrDefault();

                if (cResult == null)
                {
                    throw new Exception("保存无返回结果!");
                }

                // A procedure NG is not thrown. It falls through to SaveTxtData and the rollback
                // below and skips the catch, so no log entry is written for it.
                if (!cResult.cFlag.Equals(_OK))
                {
                    apiResult.Flag = _NG;
                    apiResult.Msg = cResult.cResult;
                }
                else
                {
                    // The procedure's message is split on ':' and its third part is
                    // HandleBarCode's last argument, e.g. "OK:x:123" gives "123". With fewer than
                    // three parts, an IndexOutOfRangeException lands in catch.
                    DataTable dt = cHelper.HandleBarCode(adoConn, JsonConvert.DeserializeObject<List<ALLBarCode>>(strBar), "盘点单", cResult.cResult.Split(':')[2]);

                    if (dt.Rows.Count < 1)
                    {
                        throw new Exception("处理条码无返回结果!");
                    }

                    // A barcode NG is thrown, unlike a procedure NG, so it is rolled back and
                    // logged in catch.
                    if (dt.Rows[0]["cFlag"].ToString().Equals(_NG))
                    {
                        throw new Exception(dt.Rows[0]["cResult"].ToString());
                    }
                    apiResult.Flag = _OK;
                }

                // The text is saved before the commit or rollback, keyed by the final flag.
                cHelper.SaveTxtData(sJsonData, _busCode + "-" + apiResult.Flag);

                if (apiResult.Flag == _OK) adoConn.CommitTrans(); else adoConn.RollbackTrans();
            }
            catch (System.Exception ex)
            {
                // State 1 is adStateOpen, so a rollback is tried only when the connection actually
                // opened.
                if (adoConn != null && adoConn.State == 1)
                {
                    adoConn.RollbackTrans();
                }
                apiResult.Msg = "保存盘点单失败:" + ex.Message;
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
                    cMemo = "保存盘点单错误",
                    DeviceMAC = string.IsNullOrEmpty(theCommonParms?.DeviceMAC) ? "" : theCommonParms.DeviceMAC
                };
                // The same connection is passed after the rollback, so anything SaveLogs writes on
                // it is outside the undone transaction. theCommonParms may be null if the failure
                // came before the session lookup, hence the ?. above.
                vCore.SaveLogs(adoConn, apiLog);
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
            }
            return apiResult;
        }
        #endregion

    }
}

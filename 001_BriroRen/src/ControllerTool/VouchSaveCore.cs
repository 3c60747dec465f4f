/*
 * Saves U8 inventory vouchers (other outbound and inbound, position adjustment, transfer, material
 * outbound, finished-goods inbound, purchase inbound, sales outbound and form conversion) over one
 * ADODB connection, then writes a row to the API log table. Every save method follows the same
 * order: reject null data, refuse workflow-controlled vouchers when the card has workflow on,
 * force iswfcontrolled to 0, default and truncate the voucher date, set fixed head flags,
 * optionally fill head and body fields from the source document with SQL, call the matching DAL
 * Add, and optionally Verify. Add returns a string array whose element 0 is the new voucher ID and
 * element 1 its code, so Verify and the result always come after Add. The log row is written only
 * when every step before it succeeded, because any exception leaves the method before SaveLogs.
 * The only shared state is the static serializer settings; each call creates its own DAL objects.
 */
using System;
using System.Linq;
using System.Web;
using ADODB;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.Base;
using EVVIVO.Api.Model.MP_Models;
using Newtonsoft.Json;
using System.Data;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http.Results;
using BriroRen.Models;

namespace BriroRen.ControllerTool
{
    /// <summary>
    /// 处理业务单据保存的公共核心类
    /// </summary>
    public class VouchSaveCore
    {
        //序列化时过滤空值字段
        static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss"//设置时间序列化格式,避免811自动转换时区时间格式后保存出错
        };


        /// <summary>
        /// 保存其他出库单
        /// </summary>
        /// <param name="U8login">U8系统登录实例</param>
        /// <param name="OtherOutData">其他出库单数据</param>
        /// <param name="U8CommonParms">U8系统公共参数</param>
        /// <param name="ControllerName">调用的控制器名</param>
        /// <param name="ActionName">调用的接口名</param>
        /// <param name="AllVouchDatas">所有明细数据</param>
        /// <returns></returns>
        public MP_SaveVouchResult OtherOutAdd(object U8login, ADODB.Connection con, OtherOut OtherOutData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // The DAL instance is created per call and is used for both Add and Verify on the
            // connection passed in.
            OtherOutDAL BLL = new OtherOutDAL();
            // execStartTime and EndTime bound the interval recorded as ExecCostTime in the log.
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // The voucher is serialized before the null check; Json.NET writes a null object as
            // "null" without throwing, so it is the check below that rejects missing data.
            string strVouchDatas = JsonConvert.SerializeObject(OtherOutData, Formatting.Indented, jSetting);

            // WorkFlowDAL is asked only whether approval workflow is switched on for this voucher
            // card.
            WorkFlowDAL WF = new WorkFlowDAL();
            // result stays null until Add has returned; nothing reads it before then.
            MP_SaveVouchResult result = null;
            string TableName = string.Empty;
            //审批流过滤
            if (OtherOutData == null)
            {
                // The save stops here, before any database call, when the request body gave no
                // voucher.
                throw new Exception("保存其他出库单失败:请输入正确的单据数据!");
            }
            // IsFlowEnabled is keyed by the card number for other outbound vouchers; TableName is
            // passed by ref for the call to fill.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.OtherOutVouch, ref TableName);
            if (IsEnabled)
            {
                // The save is refused only when both conditions hold: workflow is on for the card
                // and the caller marked the voucher as workflow-controlled. Workflow on with
                // iswfcontrolled 0, or workflow off with any value, passes through.
                if (OtherOutData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Whatever the caller sent, the DAL always receives iswfcontrolled 0; a voucher sent
            // with 1 while workflow is off is saved as 0.
            OtherOutData.iHead.iswfcontrolled = 0;

            // Timing for the log starts after validation, so ExecCostTime covers date handling,
            // Add and the optional Verify, but not the workflow lookup.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (OtherOutData.iHead.dDate.Year == 1)
            {
                // An omitted dDate deserializes to default(DateTime), 0001-01-01, so Year 1 means
                // "not sent"; the login date from the common parameters is used instead.
                OtherOutData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // Formatting as yyyy-MM-dd and parsing back drops the time of day: a value at 14:35:10
            // becomes midnight of the same day. A supplied date and a defaulted login date both
            // pass through this step.
            OtherOutData.iHead.dDate = Convert.ToDateTime(OtherOutData.iHead.dDate.ToString("yyyy-MM-dd"));

            // Any cBusType the caller sent is overwritten with the fixed other-outbound type.
            OtherOutData.iHead.cBusType = "其他出库";//记得必须有此业务类型,否则会报错
            OtherOutData.iHead.bRdFlag = 0;//收发类别（0发   1收）
            // bWireless is set to "1" on every voucher this class saves.
            OtherOutData.iHead.bWireless = "1";
            //有货位的行设置货位标识
            foreach (OtherOut.Body body in OtherOutData.iBody)
            {
                // Rows with a non-empty position get iposflag 1; rows without one keep whatever
                // iposflag the caller sent.
                if (!string.IsNullOrEmpty(body.cPosition))
                {
                    body.iposflag = 1;
                }
            }
            // Other outbound is the only save here that also passes a separate position list,
            // iPos, to Add.
            string[] results = BLL.Add(OtherOutData.iHead, OtherOutData.iBody, OtherOutData.iPos, U8login, con);
            if (OtherOutData.iHead.IsVerify)
            {
                // Verify needs the voucher ID, so it can only run after Add; if it throws, the
                // voucher has already been added and no log row is written.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // The result carries the Chinese type name, the ID parsed from results[0] and the code
            // from results[1]; a non-numeric results[0] would make the conversion throw.
            result = new MP_SaveVouchResult() { VouchType = "其他出库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            EndTime = System.DateTime.Now;

            // The figure is elapsed milliseconds, taken from TotalMilliseconds.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间

            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "OtherOut",
                BusName = "其他出库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存其他出库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // The return value of SaveLogs, the inserted row count, is not used here; with a
            // closed connection SaveLogs writes nothing.
            SaveLogs(con, apiLogs);
            // The caller receives the same object that was serialized into ExecResult.
            return result;
        }

        /// <summary>
        /// 保存其他入库单
        /// </summary>
        /// <param name="U8login">U8系统登录实例</param>
        /// <param name="OtherInData">其他入库单数据</param>
        /// <param name="U8CommonParms">U8系统公共参数</param>
        /// <param name="ControllerName">调用的控制器名</param>
        /// <param name="ActionName">调用的接口名</param>
        /// <param name="AllVouchDatas">所有明细数据</param>
        /// <returns></returns>
        public MP_SaveVouchResult OtherInAdd(object U8login, ADODB.Connection con, OtherIn OtherInData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Same save sequence as the other outbound method, with inbound flags.
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间
            // The serialized copy is made before the null check and is not passed to the log,
            // which records AllVouchDatas.
            string strVouchDatas = JsonConvert.SerializeObject(OtherInData, Formatting.Indented, jSetting);
            string TableName = string.Empty;

            // A null voucher is refused before the workflow lookup touches the database.
            if (OtherInData == null)
            {
                throw new Exception("保存其他入库单失败:请输入正确的其他入库单数据!");
            }
            // Assigned only once Add has returned.
            MP_SaveVouchResult result;//返回结果
            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            // The workflow check uses the other-inbound card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.OtherInVouch, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1 from the caller.
                if (OtherInData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Normalised to 0 for every voucher that gets past the check.
            OtherInData.iHead.iswfcontrolled = 0;

            // The logged interval starts here, after validation.
            execStartTime = System.DateTime.Now;


            //如果单据时间未传默认当前登录时间
            if (OtherInData.iHead.dDate.Year == 1)
            {
                // Year 1 is the default DateTime, so a missing date falls back to the login date.
                OtherInData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // Truncates to the day: any time part, sent or from the login date, becomes 00:00:00.
            OtherInData.iHead.dDate = Convert.ToDateTime(OtherInData.iHead.dDate.ToString("yyyy-MM-dd"));
            // Overwrites any business type the caller sent.
            OtherInData.iHead.cBusType = "其他入库";//记得必须有此业务类型,否则会报错
            // 1 marks this voucher as inbound, the opposite of the other outbound save.
            OtherInData.iHead.bRdFlag = 1;//收发类别（0发   1入）
            // The same wireless flag every save in this class sets.
            OtherInData.iHead.bWireless = "1";
            //有货位的行设置货位标识
            foreach (OtherIn.Body body in OtherInData.iBody)
            {
                // Only rows naming a position are flagged; empty or null cPosition leaves iposflag
                // as sent.
                if (!string.IsNullOrEmpty(body.cPosition))
                {
                    // iposflag 1 marks the row as carrying a position.
                    body.iposflag = 1;
                }
            }
            // Unlike the outbound save, the DAL here is created just before use.
            OtherInDAL BLL = new OtherInDAL();
            // No position list is passed here; positions travel only in the body rows.
            string[] results = BLL.Add(OtherInData.iHead, OtherInData.iBody, U8login, con);
            if (OtherInData.iHead.IsVerify)
            {
                // Verify runs on the ID just created; an exception here leaves the voucher saved
                // and unlogged.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // results[0] becomes the Int64 VouchId and results[1] the VouchCode.
            result = new MP_SaveVouchResult() { VouchType = "其他入库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };
            //返回单据结果
            EndTime = System.DateTime.Now;
            // Elapsed time in milliseconds from the post-validation start.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间
            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "OtherIn",
                BusName = "其他入库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存其他入库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Reached only when Add and any Verify completed without throwing.
            SaveLogs(con, apiLogs);
            // Returned after the log attempt, whatever SaveLogs returned.
            return result;
        }


        /// <summary>
        /// 保存货位调整单
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="PosAdjustData"></param>
        /// <param name="U8CommonParms"></param>
        /// <param name="ControllerName"></param>
        /// <param name="ActionName"></param>
        /// <param name="AllVouchDatas"></param>
        /// <returns></returns>
        public MP_SaveVouchResult AdjustAdd(object U8login, ADODB.Connection con, PosAdjust PosAdjustData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Position adjustment uses AdjustDAL for both Add and Verify.
            AdjustDAL BLL = new AdjustDAL();
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间
            // The serialized copy is not used by this method's log.
            string strVouchDatas = JsonConvert.SerializeObject(PosAdjustData, Formatting.Indented, jSetting);
            // BusName feeds both the result's VouchType and the log's BusName so the two stay
            // identical.
            string BusName = "货位调整单";
            if (PosAdjustData == null)
            {
                // Null data is refused before the workflow lookup.
                throw new Exception("保存货位调整单失败:请输入正确的单据数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            string TableName = string.Empty;
            // Workflow is looked up under the position-adjustment card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.PosAdjustVouch, ref TableName);
            if (IsEnabled)
            {
                // Both workflow on and iswfcontrolled 1 are needed to refuse the save.
                if (PosAdjustData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Every voucher reaching Add has iswfcontrolled 0.
            PosAdjustData.iHead.iswfcontrolled = 0;
            // Log timing begins after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (PosAdjustData.iHead.dDate.Year == 1)
            {
                // A missing date (Year 1) becomes the login date.
                PosAdjustData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // Only the date part is kept.
            PosAdjustData.iHead.dDate = Convert.ToDateTime(PosAdjustData.iHead.dDate.ToString("yyyy-MM-dd"));
            // No business type or receive/dispatch flag is set for adjustments; the caller's
            // values go to Add unchanged.
            PosAdjustData.iHead.bWireless = "1";

            // Add receives head and body only.
            string[] results = BLL.Add(PosAdjustData.iHead, PosAdjustData.iBody, U8login, con);
            // The result is built before Verify, so if Verify throws the result is discarded along
            // with the log row.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = BusName, VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };
            if (PosAdjustData.iHead.IsVerify)
            {
                // Verify uses the ID parsed from results[0].
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }

            // End of the timed interval.
            EndTime = System.DateTime.Now;

            // Milliseconds between execStartTime and EndTime.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间

            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "PosAdjust",
                BusName = BusName,
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存货位调整单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Written only when Add and any Verify succeeded.
            SaveLogs(con, apiLogs);
            // Same object that was serialized into ExecResult.
            return result;
        }

        /// <summary>
        /// 调拨单保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="WhTransData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult TransVouchAdd(object U8login, ADODB.Connection con, WhTrans WhTransData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // TransDAL saves and verifies the transfer itself; the inbound and outbound records
            // found later are verified through the other-inbound and other-outbound DALs.
            TransDAL BLL = new TransDAL();
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间
            // Not used by this method's log, which records AllVouchDatas.
            string strVouchDatas = JsonConvert.SerializeObject(WhTransData, Formatting.Indented, jSetting);
            // Used only to read the U8 version below.
            ControllerHelper controllerHelper = new ControllerHelper();
            if (WhTransData == null)
            {
                // Null data stops the save before any database work.
                throw new Exception("保存调拨单失败:请输入正确的单据数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            string TableName = string.Empty;
            // Workflow is looked up under the transfer card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.TransVouch, ref TableName);
            if (IsEnabled)
            {
                // Both workflow on and iswfcontrolled 1 are needed for the refusal.
                if (WhTransData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Forced to 0 for every transfer passed to Add.
            WhTransData.iHead.iswfcontrolled = 0;
            // Timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (WhTransData.iHead.dTVDate.Year == 1)
            {
                // The transfer date field is dTVDate; Year 1 means it was not sent and the login
                // date is used instead.
                WhTransData.iHead.dTVDate = U8CommonParms.LoginDateTime;
            }
            // Truncated to the day like the other voucher dates.
            WhTransData.iHead.dTVDate = Convert.ToDateTime(WhTransData.iHead.dTVDate.ToString("yyyy-MM-dd"));
            WhTransData.iHead.csource = "1";//调拨入库类型为直调入库，做调入人库存（即只做调入业务）
            // Same wireless flag as every save here.
            WhTransData.iHead.bWireless = "1";

            //v12.5之前没有调拨申请批号字段
            var U8Version = Convert.ToString(controllerHelper.GetU8Version(U8login));
            // Below 12.5 the transfer-request timestamp is read here and copied to the body rows;
            // for example 12.1 runs the lookup and 13.0 skips it, leaving corufts as the caller
            // sent it.
            if (Convert.ToDouble(U8Version) < 12.5)
            {
                // The lookup runs only when the caller named a transfer request; without one,
                // nothing is read.
                if (!string.IsNullOrEmpty(WhTransData.iHead.cTranRequestCode))
                {
                    // Reads the request head's ufts timestamp by its code, with NOLOCK so the read
                    // takes no shared locks.
                    string Sql = @"select ufts,ctvcode from dbo.transrequestm WITH(NOLOCK) WHERE ctvcode=@ctvcode";
                    // The request code is bound as a parameter, not concatenated into the SQL.
                    DataTable dts = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@ctvcode", WhTransData.iHead.cTranRequestCode) });
                    if (dts == null || dts.Rows.Count < 1)
                    {
                        // A named request that does not exist stops the save before Add.
                        throw new Exception("调拨申请单不存在请检查!");
                    }
                    // The first matching row's ufts is used.
                    var ufts = Convert.ToString(dts.Rows[0]["ufts"]);
                    foreach (var body in WhTransData.iBody)
                    {
                        // Every body row gets the same timestamp, whichever request line it
                        // belongs to.
                        body.corufts = ufts;
                    }
                }
            }


            // results[0] is the transfer ID and results[1] its code, used below for verifying and
            // for finding related records.
            string[] results = BLL.Add(WhTransData.iHead, WhTransData.iBody, U8login, con);
            // The result is built before the verify steps, so a later failure discards it.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "调拨单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };
            if (WhTransData.iHead.IsVerify)
            {
                //对单据进行审核操作
                OtherInDAL InBLL = new OtherInDAL();
                // Both DALs are needed because the transfer's inbound and outbound records are
                // verified separately.
                OtherOutDAL OutBLL = new OtherOutDAL();
                // The query text is assigned below, after the transfer's own Verify.
                string sql = string.Empty;
                // Holds first the inbound record ID, then the outbound one.
                int ID = 0;
                // The transfer is verified before its related records are looked up; the lookup
                // below depends on records that carry the transfer code as cBusCode.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
                //根据调拨单号找到调拨入单据进行审核
                sql = @"
                            SELECT TOP 1 ID FROM dbo.RdRecord08 WITH(NOLOCK) WHERE cBusCode=@cBusCode;
                            SELECT TOP 1 ID FROM dbo.RdRecord09 WITH(NOLOCK) WHERE cBusCode=@cBusCode;
                            ";


                // One batch returns two result sets, both filtered by cBusCode equal to the new
                // transfer code; a null code is sent as an empty string.
                DataSet ds = DBhelper.ExecuteReturnDs(con, sql, new[] { new SqlParameter("@cBusCode", results[1] ?? string.Empty) });
                // The first table (RdRecord08) is read before the second (RdRecord09).
                if (ds != null && ds.Tables.Count > 0)
                {
                    // The first row of RdRecord08 is verified through the other-inbound DAL.
                    ID = Convert.ToInt32(ds.Tables[0].Rows[0]["ID"]);
                    InBLL.Verify(ID, U8login, con);
                    // The first row of RdRecord09 is then verified through the other-outbound DAL,
                    // after the inbound one.
                    ID = Convert.ToInt32(ds.Tables[1].Rows[0]["ID"]);
                    OutBLL.Verify(ID, U8login, con);
                }
            }


            // End of the timed interval, after all verify steps.
            EndTime = System.DateTime.Now;

            // Milliseconds covering Add and every Verify.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间

            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "TransVouch",
                BusName = "调拨单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存调拨单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Logged only when the transfer and any related verifies all succeeded.
            SaveLogs(con, apiLogs);
            // The result still holds the transfer's own ID and code, not those of the verified
            // records.
            return result;

        }


        /// <summary>
        /// 材料出库保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="MaterialOutData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult MaterialOutAdd(object U8login, ADODB.Connection con, MaterialOut MaterialOutData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Material outbound fills body rows from production-order allocations or outsourcing
            // materials before Add, depending on cSource.
            MaterialOutDAL BLL = new MaterialOutDAL();
            // Reused for each of the lookup queries below.
            string Sql = string.Empty;
            // The allocation ID of the current row in the production-order loop.
            int AllocateId = 0;
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // Unlike the other saves, this serialized copy is what the log records as ActionParms;
            // it reflects the voucher as received, with null fields omitted and dates in the
            // jSetting format.
            string strVouchDatas = JsonConvert.SerializeObject(MaterialOutData, Formatting.Indented, jSetting);

            string TableName = string.Empty;
            //审批流过滤
            if (MaterialOutData == null)
            {
                // Null data stops the save before any database call.
                throw new Exception("保存材料出库单失败:请输入正确的单据数据!");
            }
            WorkFlowDAL WF = new WorkFlowDAL();
            // Workflow is looked up under the material-outbound card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.MaterialOut, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1.
                if (MaterialOutData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Every voucher passed on has iswfcontrolled 0.
            MaterialOutData.iHead.iswfcontrolled = 0;
            // Log timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (MaterialOutData.iHead.dDate.Year == 1)
            {
                // A missing date (Year 1) becomes the login date.
                MaterialOutData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // Keeps only the date part.
            MaterialOutData.iHead.dDate = Convert.ToDateTime(MaterialOutData.iHead.dDate.ToString("yyyy-MM-dd"));
            MaterialOutData.iHead.bRdFlag = 0;//收发类别（0发   1入）
            // Same wireless flag as every save in this class.
            MaterialOutData.iHead.bWireless = "1";
            // cSource must be non-null, since Equals is called on it; a source other than the two
            // handled below sends the body to Add unchanged.
            if (MaterialOutData.iHead.cSource.Equals("生产订单"))
            {
                // The production-order path needs the order code to find its allocations.
                if (string.IsNullOrEmpty(MaterialOutData.iHead.cMPoCode))
                {
                    throw new Exception("生产订单号不能为空!");
                }
                string InvCode = string.Empty;
                // Returns one row per material allocation of the order, with the order line's
                // product, sequence and quantity and the material's cSRPolicy (empty when no
                // inventory row matches).
                Sql = @"
                            SELECT M.AllocateId,M.OpSeq,MO.MoCode,M.MoDId,MD.MOID,MD.InvCode,MD.SortSeq ,MD.Qty,ISNULL(I.cSRPolicy,'') AS cSRPolicy
                            FROM dbo.mom_moallocate M with(nolock) INNER JOIN dbo.mom_orderdetail MD with(nolock) ON M.MoDId=MD.MoDId
                            INNER JOIN dbo.mom_order MO with(nolock) ON MO.MoId = MD.MoId LEFT JOIN dbo.Inventory I with(nolock) ON I.cInvCode=M.InvCode
                            WHERE MO.MoCode=@MoCode";
                // The order code is bound as @MoCode.
                DataTable dt = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@MoCode", MaterialOutData.iHead.cMPoCode) });
                if (dt == null || dt.Rows.Count < 1)
                {
                    // An unknown order code stops the save before Add.
                    throw new Exception("无法找到该生产订单数据!");
                }
                // Header fields the caller left empty are filled from the first allocation row
                // only; iproorderid takes its order detail id (MoDId).
                DataRow dr = dt.Rows[0];
                if (!MaterialOutData.iHead.iMQuantity.HasValue)
                {
                    MaterialOutData.iHead.iMQuantity = Convert.ToDouble(dr["Qty"]);
                }
                if (string.IsNullOrEmpty(MaterialOutData.iHead.cPsPcode))
                {
                    MaterialOutData.iHead.cPsPcode = Convert.ToString(dr["InvCode"]);
                }
                if (!MaterialOutData.iHead.iproorderid.HasValue)
                {
                    MaterialOutData.iHead.iproorderid = Convert.ToInt32(dr["MoDId"]);
                }
                // For each allocation, only the first body row whose iMPoIds equals its AllocateId
                // is filled. With allocations 101 and 102 and body rows 101, 101, 103, only the
                // first 101 row changes; the second 101 row and the 103 row go to Add as sent.
                foreach (DataRow dr2 in dt.Rows)
                {
                    // Captured in the field used by the lambda below.
                    AllocateId = Convert.ToInt32(dr2["AllocateId"]);
                    // FirstOrDefault yields null when no body row references this allocation, and
                    // the allocation is skipped.
                    var BodyData = MaterialOutData.iBody.Where(d => d.iMPoIds == AllocateId).FirstOrDefault();
                    if (BodyData != null)
                    {
                        // Order code, product code, order line sequence and operation sequence
                        // always overwrite what the caller sent.
                        BodyData.cmocode = Convert.ToString(dr2["MoCode"]);
                        BodyData.invcode = Convert.ToString(dr2["InvCode"]);
                        BodyData.imoseq = Convert.ToInt32(dr2["SortSeq"]);
                        BodyData.iopseq = Convert.ToString(dr2["OpSeq"]);

                        // Pegging fields are set only for non-red vouchers whose material has
                        // cSRPolicy "PE".
                        if (!MaterialOutData.iHead.bIsRedVouch && Convert.ToString(dr2["cSRPolicy"]).Equals("PE"))
                        {
                            //如果是红字单据不设定预计可用量 2020年7月26日10:24:49
                            BodyData.cpesocode = Convert.ToString(dr2["MoCode"]);
                            // The pegging line ID is the allocation ID kept as a string.
                            BodyData.ipesodid = Convert.ToString(dr2["AllocateId"]);
                            // The pegging sequence is the order line's SortSeq.
                            BodyData.ipesoseq = Convert.ToInt32(dr2["SortSeq"]);
                            // Type 7 is used on this production-order path.
                            BodyData.ipesotype = 7;//7=计划  8=委外  1=销售
                        }
                        // In this branch only matched rows get the position flag; unmatched rows
                        // with a position keep their own iposflag.
                        if (!string.IsNullOrEmpty(BodyData.cPosition))
                        {
                            // iposflag 1 marks the row as carrying a position.
                            BodyData.iposflag = 1;//货位
                        }
                    }
                }
            }
            else if (MaterialOutData.iHead.cSource.Equals("领料申请单"))
            {
                // Reassigned by each lookup below; each body row is handled on its own.
                DataTable dts = new DataTable();
                // Each body row chooses its path: iMPoIds > 0 uses a production allocation, else
                // iOMoMID > 0 uses an outsourcing material line, else it is a plain issue row.
                foreach (var body in MaterialOutData.iBody)
                {
                    //如果领料申请单转生产订单领料
                    if (body.iMPoIds > 0)
                    {
                        // Same allocation columns as the production-order query, filtered by one
                        // AllocateId instead of a whole order.
                        Sql = @"
                            SELECT M.AllocateId,M.OpSeq,MO.MoCode,M.MoDId,MD.InvCode,MD.SortSeq ,MD.Qty,ISNULL(I.cSRPolicy,'') AS cSRPolicy
                            FROM dbo.mom_moallocate M with(nolock) INNER JOIN dbo.mom_orderdetail MD with(nolock) ON M.MoDId=MD.MoDId
                            INNER JOIN dbo.mom_order MO with(nolock) ON MO.MoId = MD.MoId LEFT JOIN dbo.Inventory I with(nolock) ON I.cInvCode=M.InvCode
                            WHERE M.AllocateId=@AllocateId";
                        // The allocation ID is boxed to object so it is taken as the parameter
                        // value.
                        dts = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@AllocateId", (object)body.iMPoIds) });

                        if (dts == null || dts.Rows.Count < 1)
                        {
                            if (body.iMPoIds > 0)
                            {
                                // A production-order reference with no allocation row stops the
                                // save.
                                throw new Exception("无法找到该生产订单数据!");
                            }
                        }
                        if (dts == null || dts.Rows.Count <= 0)
                        {
                            continue;
                        }

                        // Only the first row of the result is used.
                        DataRow dr = dts.Rows[0];
                        // Head fields are filled only while still empty, so the first body row
                        // that reaches here sets them; if rows reference two orders, the head
                        // carries the first one's quantity, product and code.
                        if (!MaterialOutData.iHead.iMQuantity.HasValue)
                        {
                            // Planned quantity comes from the order line's Qty.
                            MaterialOutData.iHead.iMQuantity = Convert.ToDouble(dr["Qty"]);
                        }
                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cPsPcode))
                        {
                            // The head product is the order line's InvCode.
                            MaterialOutData.iHead.cPsPcode = Convert.ToString(dr["InvCode"]);
                        }
                        if (!MaterialOutData.iHead.iproorderid.HasValue)
                        {
                            // The header's iproorderid takes the order detail id (MoDId), as in the
                            // production-order branch.
                            MaterialOutData.iHead.iproorderid = Convert.ToInt32(dr["MoDId"]);
                        }
                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cMPoCode))
                        {
                            // Filled only when the caller sent no order code.
                            MaterialOutData.iHead.cMPoCode = Convert.ToString(dr["MoCode"]);
                        }
                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cBusType))
                        {
                            // Set only when still empty; a later plain row may still overwrite it,
                            // see below.
                            MaterialOutData.iHead.cBusType = "领料";
                        }

                        // Body order fields are always overwritten from the allocation.
                        body.cmocode = Convert.ToString(dr["MoCode"]);
                        body.invcode = Convert.ToString(dr["InvCode"]);
                        body.imoseq = Convert.ToInt32(dr["SortSeq"]);
                        body.iopseq = Convert.ToString(dr["OpSeq"]);

                        // Same pegging rule as the production-order branch: non-red and cSRPolicy
                        // "PE".
                        if (!MaterialOutData.iHead.bIsRedVouch && Convert.ToString(dr["cSRPolicy"]).Equals("PE"))
                        {
                            //如果是红字单据不设定预计可用量 2020年7月26日10:24:49
                            body.cpesocode = Convert.ToString(dr["MoCode"]);
                            // The pegging line ID is the allocation ID as a string.
                            body.ipesodid = Convert.ToString(dr["AllocateId"]);
                            body.ipesoseq = Convert.ToInt32(dr["SortSeq"]);
                            // Type 7 again, matching the production path.
                            body.ipesotype = 7;//7=计划  8=委外  1=销售
                        }

                        if (string.IsNullOrEmpty(body.cPosition))
                        {
                            // Without a position the row is done and skips the later paths.
                            continue;
                        }
                        body.iposflag = 1;//货位
                        // The continue keeps a production row from also being handled as an
                        // outsourcing or plain row.
                        continue;

                    }
                    //如果领料单转委外发料
                    if (body.iOMoMID > 0)
                    {
                        // Returns the outsourcing order's vendor, the product line and its ID, the
                        // material line ID and the material's cSRPolicy for one material line.
                        Sql = @"
                            SELECT om.cVenCode,os.cInvCode,os.iVouchRowNo,os.iQuantity,ISNULL(I.cSRPolicy,'') AS cSRPolicy ,om.cCode,os.MODetailsID,oms.MOMaterialsID
                            FROM dbo.OM_MOMaterials oms  with(nolock)
                            INNER JOIN dbo.OM_MODetails os with(nolock) ON os.MODetailsID = oms.MoDetailsID
                            INNER JOIN dbo.OM_MOMain om with(nolock) ON om.MOID = os.MOID
                            LEFT JOIN dbo.Inventory I with(nolock) ON I.cInvCode=oms.cInvCode
                            WHERE oms.MOMaterialsID=@MOMaterialsID";
                        // The material line ID is bound as @MOMaterialsID.
                        dts = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@MOMaterialsID", (object)body.iOMoMID) });

                        if (dts == null || dts.Rows.Count < 1)
                        {
                            if (body.iOMoMID > 0)
                            {
                                // An outsourcing reference with no matching material line stops
                                // the save.
                                throw new Exception("无法找到该委外订单数据!");
                            }
                        }
                        if (dts == null || dts.Rows.Count <= 0)
                        {
                            continue;
                        }

                        // The first row gives the head and body values below.
                        DataRow dr = dts.Rows[0];

                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cPsPcode))
                        {
                            // The head product is the outsourcing product line's inventory code.
                            MaterialOutData.iHead.cPsPcode = Convert.ToString(dr["cInvCode"]);
                        }

                        if (!MaterialOutData.iHead.iproorderid.HasValue)
                        {
                            // For outsourcing, iproorderid takes the product line ID, MODetailsID.
                            MaterialOutData.iHead.iproorderid = Convert.ToInt32(dr["MODetailsID"]);
                        }
                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cMPoCode))
                        {
                            // The head order code is the outsourcing order code.
                            MaterialOutData.iHead.cMPoCode = Convert.ToString(dr["cCode"]);
                        }
                        if (MaterialOutData.iHead.cVenCode == null)
                        {
                            // Only null triggers the fill; an empty string vendor from the caller
                            // is kept.
                            MaterialOutData.iHead.cVenCode = Convert.ToString(dr["cVenCode"]);
                        }
                        if (string.IsNullOrEmpty(MaterialOutData.iHead.cBusType))
                        {

                            // Set only when still empty, so an earlier production row that set 领料
                            // keeps it.
                            MaterialOutData.iHead.cBusType = "委外发料";
                        }



                        // comcode takes the outsourcing order code; no sequence fields are set on
                        // this path.
                        body.comcode = Convert.ToString(dr["cCode"]);
                        body.invcode = Convert.ToString(dr["cInvCode"]);

                        // Pegging is set for non-red vouchers with cSRPolicy "PE", as on the
                        // production path.
                        if (!MaterialOutData.iHead.bIsRedVouch && Convert.ToString(dr["cSRPolicy"]).Equals("PE"))
                        {
                            //如果是红字单据不设定预计可用量 2020年7月26日10:24:49
                            body.cpesocode = Convert.ToString(dr["cCode"]);
                            // The pegging line ID is the material line ID as a string.
                            body.ipesodid = Convert.ToString(dr["MOMaterialsID"]);
                            // The pegging sequence is the product line's row number.
                            body.ipesoseq = Convert.ToInt32(dr["iVouchRowNo"]);
                            // Type 8 is used on this outsourcing path.
                            body.ipesotype = 8;//7=计划  8=委外  1=销售
                        }

                        if (string.IsNullOrEmpty(body.cPosition))
                        {
                            continue;
                        }
                        // iposflag 1 is set only when a position was given.
                        body.iposflag = 1;//货位
                        continue;

                    }

                    //既有生产订单又有委外订单表示单据转自领料申请单否则标识正常领料单
                    MaterialOutData.iHead.cBusType = "领料";//记得必须有此业务类型,否则会报错}
                    // Plain rows are flagged here just like the other paths.
                    if (!string.IsNullOrEmpty(body.cPosition))
                    {
                        body.iposflag = 1;//货位
                    }
                    if (string.IsNullOrEmpty(MaterialOutData.iHead.cBusType))
                    {
                        MaterialOutData.iHead.cBusType = "领料";//记得必须有此业务类型,否则会报错}
                    }
                }
            }

            // Add receives the body with all enrichment applied; Add's results give the ID and
            // code used below.
            string[] results = BLL.Add(MaterialOutData.iHead, MaterialOutData.iBody, U8login, con);
            if (MaterialOutData.iHead.IsVerify)
            {
                // Verify follows Add on the same connection; if it fails, no log row is written.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // ID as Int64 and code from the Add results.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "材料出库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            // End of the timed interval.
            EndTime = System.DateTime.Now;

            // Milliseconds since the post-validation start.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间

            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = strVouchDatas,
                BusCode = "MaterialOut",
                BusName = "材料出库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存材料出库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // The log row above records strVouchDatas, the voucher as received, where the other
            // saves record AllVouchDatas.
            SaveLogs(con, apiLogs);
            // Returned after the log attempt.
            return result;

        }


        /// <summary>
        /// 产成品入库保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="ProductInData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult ProductInAdd(object U8login, ADODB.Connection con, ProductIn ProductInData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // The finished-goods inbound save reads the production order line to fill order fields
            // on the body.
            ProductInDAL BLL = new ProductInDAL();
            // Holds the order-line query below.
            string Sql = string.Empty;
            int MoDId = 0;
            DateTime execStartTime, EndTime;
            // Recorded before validation; the log uses execStartTime instead.
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // Serialized before the null check; the log records AllVouchDatas instead.
            string strVouchDatas = JsonConvert.SerializeObject(ProductInData, Formatting.Indented, jSetting);
            if (ProductInData == null)
            {
                // Null data stops the save before the workflow lookup.
                throw new Exception("保存产成品单失败:请输入正确的其他入库单数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            string TableName = string.Empty;
            // Workflow is looked up under the finished-goods inbound card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.ProductIn, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1.
                if (ProductInData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Normalised to 0 for every voucher passed on.
            ProductInData.iHead.iswfcontrolled = 0;

            // Timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (ProductInData.iHead.dDate.Year == 1)
            {
                // A missing date (Year 1) becomes the login date.
                ProductInData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // The time of day is dropped.
            ProductInData.iHead.dDate = Convert.ToDateTime(ProductInData.iHead.dDate.ToString("yyyy-MM-dd"));
            // 1 marks the voucher as inbound.
            ProductInData.iHead.bRdFlag = 1;//收发类别（0发   1入）
            ProductInData.iHead.bWireless = "1";
            // cSource must be non-null; only the production-order source demands an order code
            // here.
            if (ProductInData.iHead.cSource.Equals("生产订单") && string.IsNullOrEmpty(ProductInData.iHead.cMPoCode))
            {
                throw new Exception("生产订单号不能为空!");
            }
            string GoodsCode = string.Empty;
            // The order lookup runs for every source; it returns the order's lines with
            // sales-order linkage, planning codes and cSRPolicy, using ISNULL to give empty
            // strings for several columns.
            Sql = @"
                              SELECT  ISNULL(LPlanCode,'')LPlanCode, MO.MoCode,MD.MoDId,MD.InvCode,MD.SortSeq ,MD.Qty,ISNULL(I.cSRPolicy,'') AS cSRPolicy,
                            convert(nchar,convert(money,MO.ufts),2) as ufts  ,ISNULL(OrderCode,'')OrderCode,OrderDId,ISNULL(OrderSeq,'')OrderSeq,OrderType,SourceQCVouchType,ISNULL(PlanCode,'')PlanCode
                            FROM  dbo.mom_orderdetail MD with(nolock) INNER JOIN dbo.mom_order MO with(nolock) ON MO.MoId = MD.MoId LEFT JOIN dbo.Inventory I with(nolock)
                            ON I.cInvCode=MD.InvCode WHERE MO.MoCode=@MoCode";
            // A null order code is sent as an empty string, and no order with that code makes the
            // save throw below.
            DataTable dt = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@MoCode", ProductInData.iHead.cMPoCode ?? string.Empty) });
            if (dt == null || dt.Rows.Count < 1)
            {
                // No matching order stops the save before Add.
                throw new Exception("无法找到该生产订单数据!");
            }
            // Only the first order line feeds the fields below.
            DataRow dr = dt.Rows[0];
            // The body order fields are filled only when the caller left iproorderid empty; a
            // caller that sends iproorderid keeps its own body values.
            if (!ProductInData.iHead.iproorderid.HasValue)
            {
                ProductInData.iHead.iproorderid = Convert.ToInt32(dr["MoDId"]);
                // Every body row gets the same values from the first order line, whatever order
                // line it belongs to.
                for (int i = 0; i < ProductInData.iBody.Count; i++)
                {
                    ProductInData.iBody[i].iordercode = Convert.ToString(dr["OrderCode"]);
                    // An order made without a sales order has no order line id.
                    ProductInData.iBody[i].iorderdid = dr["OrderDId"] == DBNull.Value ? (int?)null : Convert.ToInt32(dr["OrderDId"]);
                    // OrderSeq is converted to Int32 for every row.
                    ProductInData.iBody[i].iorderseq = Convert.ToInt32(dr["OrderSeq"]);
                    // Order type and source type are narrowed to bytes.
                    ProductInData.iBody[i].iordertype = Convert.ToByte(dr["OrderType"]);
                    ProductInData.iBody[i].isotype = Convert.ToByte(dr["SourceQCVouchType"]);
                    // The planning lot code is taken from LPlanCode, empty when the column is
                    // null.
                    ProductInData.iBody[i].cplanlotcode = Convert.ToString(dr["LPlanCode"]);
                }
            }

            foreach (DataRow dr2 in dt.Rows)
            {
                MoDId = Convert.ToInt32(dr2["MoDId"]);
                var BodyData = ProductInData.iBody.Where(d => d.iMPoIds == MoDId).FirstOrDefault();
            }

            // Add receives the body with the order fields applied.
            string[] results = BLL.Add(ProductInData.iHead, ProductInData.iBody, U8login, con);
            if (ProductInData.iHead.IsVerify)
            {
                // Verify runs on the ID from results[0]; a failure leaves the voucher saved and no
                // log row.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // The result holds the Chinese type name, ID and code.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "产成品入库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            // End of the timed interval.
            EndTime = System.DateTime.Now;

            // Elapsed milliseconds.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间
            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "ProductIn",
                BusName = "产成品入库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存产成品入库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Logged only after every earlier step succeeded.
            SaveLogs(con, apiLogs);
            return result;


        }

        /// <summary>
        /// 采购入库保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="PurchaseInData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult PurchaseInAdd(object U8login, ADODB.Connection con, PurchaseIn PurchaseInData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Purchase inbound fills head and body from the arrival voucher named in cARVCode.
            PurchaseInDAL BLL = new PurchaseInDAL();
            string Sql = string.Empty;
            // The arrival line ID of the current row, captured by the lambda below.
            int iArrsId = 0;
            DateTime execStartTime, EndTime;
            // Recorded before validation; the log uses execStartTime.
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // Not used by this method's log.
            string strVouchDatas = JsonConvert.SerializeObject(PurchaseInData, Formatting.Indented, jSetting);
            if (PurchaseInData == null)
            {
                // Null data stops the save before any database work.
                throw new Exception("保存采购入库单失败:请输入正确的其他入库单数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            string TableName = string.Empty;
            // Workflow is looked up under the purchase-inbound card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.PurchaseIn, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1.
                if (PurchaseInData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Every voucher passed on has iswfcontrolled 0.
            PurchaseInData.iHead.iswfcontrolled = 0;

            // Timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (PurchaseInData.iHead.dDate.Year == 1)
            {
                // A missing date (Year 1) becomes the login date.
                PurchaseInData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // Keeps only the date part.
            PurchaseInData.iHead.dDate = Convert.ToDateTime(PurchaseInData.iHead.dDate.ToString("yyyy-MM-dd"));
            // The voucher type is always set to purchase inbound here.
            PurchaseInData.iHead.cVouchType = VouchType.PurchaseIn;
            PurchaseInData.iHead.bRdFlag = 1;//收发类别（0发   1入）
            PurchaseInData.iHead.bWireless = "1";
            // cSource must be non-null; for purchase or outsourcing arrival sources an arrival
            // code is required.
            if (PurchaseInData.iHead.cSource.Equals("采购到货单") || PurchaseInData.iHead.cSource.Equals("委外到货单"))
            {
                if (string.IsNullOrEmpty(PurchaseInData.iHead.cARVCode))
                {
                    throw new Exception($"采购入库单来源是{PurchaseInData.iHead.cSource},到货单号不能为空!");
                }
            }

            // Returns one row per arrival line with head currency, rates, people, vendor and the
            // line's order, cost, tax and gift values; the arrival date is formatted as yyyy-MM-dd
            // by style 23.
            Sql = @"
                            SELECT CONVERT(NVARCHAR(20),P.dDate,23) AS  dbarvdate,PS.Autoid,P.ID,P.cCode,P.cexch_name,P.iTaxRate,P.iExchRate,PS.cordercode AS cpocode,P.cPTCode,P.cPersonCode,
                            P.cVenCode,ISNULL(PS.iTaxRate,0) AS iTaxRate,ISNULL(PS.iCost,0) AS iCost,PS.bTaxCost,ISNULL(PS.iinvexchrate,0) iinvexchrate,PS.cordercode,ISNULL(PS.bgift,0) AS bgift,ISNULL(PS.iPOsID,0) iPOsID,
                            ISNULL(PS.iNum,0) AS iNum,ISNULL(PS.iQuantity,0) AS iQuantity
                            FROM dbo.PU_ArrivalVouch P with(nolock) INNER JOIN dbo.PU_ArrivalVouchs
                            PS with(nolock) ON PS.ID = P.ID WHERE cCode=@cCode";
            // The arrival lookup runs for every source; a null code is sent as an empty string.
            DataTable dt = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@cCode", PurchaseInData.iHead.cARVCode ?? string.Empty) });
            if (dt == null || dt.Rows.Count < 1)
            {
                // No arrival rows stops the save before Add.
                throw new Exception("采购入库单来源是到货单,无法找到该到货单数据!");
            }
            // Head defaults all come from the first arrival line's row.
            DataRow dr = dt.Rows[0];
            // Each head field below is filled only when the caller left it empty or null.
            if (string.IsNullOrEmpty(PurchaseInData.iHead.cVenCode))
            {
                PurchaseInData.iHead.cVenCode = Convert.ToString(dr["cVenCode"]);
            }
            if (!PurchaseInData.iHead.ipurarriveid.HasValue)
            {
                // ipurarriveid takes the arrival head ID.
                PurchaseInData.iHead.ipurarriveid = Convert.ToInt64(dr["ID"]);
            }
            if (!PurchaseInData.iHead.iExchRate.HasValue)
            {
                PurchaseInData.iHead.iExchRate = Convert.ToDouble(dr["iExchRate"]);
            }
            if (string.IsNullOrEmpty(PurchaseInData.iHead.cOrderCode))
            {
                // The order code comes from the first line's cordercode.
                PurchaseInData.iHead.cOrderCode = Convert.ToString(dr["cpocode"]);
            }
            if (!PurchaseInData.iHead.iTaxRate.HasValue)
            {
                PurchaseInData.iHead.iTaxRate = Convert.ToDecimal(dr["iTaxRate"]);
            }
            if (string.IsNullOrEmpty(PurchaseInData.iHead.cExch_Name))
            {
                PurchaseInData.iHead.cExch_Name = Convert.ToString(dr["cexch_name"]);
            }
            if (string.IsNullOrEmpty(PurchaseInData.iHead.cPersonCode))
            {
                PurchaseInData.iHead.cPersonCode = Convert.ToString(dr["cPersonCode"]);
            }
            if (string.IsNullOrEmpty(PurchaseInData.iHead.cPTCode))
            {
                PurchaseInData.iHead.cPTCode = Convert.ToString(dr["cPTCode"]);
            }
            if (!PurchaseInData.iHead.dARVDate.HasValue)
            {
                // The arrival date string is parsed back to a DateTime for the head.
                PurchaseInData.iHead.dARVDate = Convert.ToDateTime(dr["dbarvdate"]);
            }
            // For each arrival line, every body row whose iArrsId matches is filled, so two body
            // rows split from one arrival line both receive its values.
            foreach (DataRow dr2 in dt.Rows)
            {
                iArrsId = Convert.ToInt32(dr2["Autoid"]);
                // Count is evaluated on the lazy query, and the loop below runs it again over the
                // same body list.
                var BodyData = PurchaseInData.iBody.Where(d => d.iArrsId == iArrsId);
                if (BodyData.Count() != 0)
                {
                    foreach (var body in BodyData)
                    {
                        body.cbarvcode = Convert.ToString(dr2["cCode"]);
                        body.cPOID = Convert.ToString(dr2["cordercode"]);
                        // cBusType must be non-null; "普通采购" puts the arrival line's iPOsID into
                        // the body's iPOsID.
                        if (PurchaseInData.iHead.cBusType.Equals("普通采购"))
                        {
                            body.iPOsID = Convert.ToInt64(dr2["iPOsID"]);
                        }
                        // For "委外加工" the same arrival column fills iOMoDID instead, narrowed to
                        // Int32.
                        if (PurchaseInData.iHead.cBusType.Equals("委外加工"))
                        {
                            body.iOMoDID = Convert.ToInt32(dr2["iPOsID"]);
                        }
                        // For ordinary purchases a missing or zero unit cost is taken from the
                        // arrival line's iCost.
                        if (body.iUnitCost == 0 || !body.iUnitCost.HasValue)
                        {
                            if (PurchaseInData.iHead.cBusType.Equals("普通采购"))
                            {
                                body.iUnitCost = Convert.ToDecimal(dr2["iCost"]);
                            }
                        }
                        // For outsourcing, any unit cost the caller sent, zero included, becomes
                        // the processing cost: a cost of 2.5 with quantity 4 gives iProcessCost
                        // 2.5 and iProcessFee 10, and iUnitCost is cleared.
                        if (body.iUnitCost != null && PurchaseInData.iHead.cBusType.Equals("委外加工"))
                        {
                            body.iProcessCost = body.iUnitCost;//加工费
                            body.iProcessFee = body.iProcessCost * body.iQuantity;//加工费金额
                            body.iUnitCost = null;
                        }
                        else if (body.iUnitCost == 0 || !body.iUnitCost.HasValue)
                        {
                            // With no unit cost sent, an outsourcing row takes the arrival line's
                            // iCost as processing cost and computes the fee the same way.
                            if (PurchaseInData.iHead.cBusType.Equals("委外加工"))
                            {
                                body.iProcessCost = Convert.ToDecimal(dr2["iCost"]);//加工费
                                body.iProcessFee = body.iProcessCost * body.iQuantity;//加工费金额
                                body.iUnitCost = null;
                            }
                        }
                        // Tax flag, tax rate, arrival date and gift flag always overwrite the
                        // caller's values.
                        body.bTaxCost = Convert.ToBoolean(dr2["bTaxCost"]);
                        body.iTaxRate = Convert.ToDecimal(dr2["iTaxRate"]);
                        body.dbarvdate = Convert.ToString(dr2["dbarvdate"]);
                        body.bgift = Convert.ToInt16(dr2["bgift"]);
                        if (!string.IsNullOrEmpty(body.cPosition))
                        {
                            // iposflag 1 is set only on rows naming a position.
                            body.iposflag = 1;
                        }
                    }
                }
            }
            // Add receives the enriched body; results give ID and code.
            string[] results = BLL.Add(PurchaseInData.iHead, PurchaseInData.iBody, U8login, con);
            if (PurchaseInData.iHead.IsVerify)
            {
                // Verify runs on the new ID; a failure leaves the voucher saved and unlogged.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // Result as returned to the caller and serialized into ExecResult.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "采购入库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            // End of the timed interval.
            EndTime = System.DateTime.Now;

            // Elapsed milliseconds.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间
            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "PurchaseIn",
                BusName = "采购入库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存采购入库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Logged only on the success path.
            SaveLogs(con, apiLogs);

            return result;
        }

        /// <summary>
        /// 销售出库保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="SaleOutData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult SaleOutAdd(object U8login, ADODB.Connection con, SaleOut SaleOutData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Sales outbound fills body rows from the dispatch voucher when the source is a
            // dispatch note.
            SaleOutDAL BLL = new SaleOutDAL();

            int iDLsID = 0;//发货单项号
            // Holds the dispatch query below.
            string Sql = string.Empty;
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // Not used by this method's log.
            string strVouchDatas = JsonConvert.SerializeObject(SaleOutData, Formatting.Indented, jSetting);
            string TableName = string.Empty;
            if (SaleOutData == null)
            {
                // Null data stops the save before the workflow lookup.
                throw new Exception("保存销售出库单失败:请输入正确的单据数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();
            // Workflow is looked up under the sales-outbound card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.SaleOut, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1.
                if (SaleOutData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Forced to 0 for every voucher passed on.
            SaleOutData.iHead.iswfcontrolled = 0;

            // Timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (SaleOutData.iHead.dDate.Year == 1)
            {
                // A missing date (Year 1) becomes the login date.
                SaleOutData.iHead.dDate = U8CommonParms.LoginDateTime;
            }
            // The time of day is dropped.
            SaleOutData.iHead.dDate = Convert.ToDateTime(SaleOutData.iHead.dDate.ToString("yyyy-MM-dd"));
            // 0 marks the voucher as outbound.
            SaleOutData.iHead.bRdFlag = 0;//收发类别（0发   1入）
            SaleOutData.iHead.bWireless = "1";
            // cSource must be non-null; a dispatch-note source with a null cDLCode is refused,
            // while an empty string passes to the lookup.
            if (SaleOutData.iHead.cSource.Equals("发货单") && SaleOutData.iHead.cDLCode == null)
            {
                throw new Exception("发货单ID不能为空!");
            }
            // Other sources skip the dispatch lookup and go to Add as sent.
            if (SaleOutData.iHead.cSource.Equals("发货单") && SaleOutData.iHead.cDLCode != null)
            {
                string InvCode = string.Empty;
                // Returns one row per dispatch line with its sales-order link, billing flags and
                // cSRPolicy; the inner join to Inventory drops lines whose inventory code has no
                // inventory row.
                Sql = @"
                             SELECT  ISNULL(I.cSRPolicy,'') AS cSRPolicy,MD.iDLsID,M.cDLCode,cBusType,MD.iSOsID,MD.cordercode,MD.iorderrowno,M.bneedbill,
                             M.cinvoicecompany,MD.bIAcreatebill
                            FROM dbo.DispatchList M with(nolock) INNER JOIN dbo.DispatchLists MD with(nolock) ON M.DLID=MD.DLID
                            INNER JOIN dbo.Inventory I with(nolock) ON I.cInvCode=MD.cInvCode
                            LEFT JOIN dbo.SO_SODetails SD with(nolock) ON SD.iSOsID=MD.iSOsID
                            WHERE M.DLID=@DLID ";
                // The cDLCode value is bound to @DLID, so it is matched against DispatchList.DLID.
                DataTable dt = DBhelper.ExecuteReturnDt(con, Sql, new[] { new SqlParameter("@DLID", (object)SaleOutData.iHead.cDLCode) });
                if (dt == null || dt.Rows.Count < 1)
                {
                    // No dispatch lines stops the save before Add.
                    throw new Exception("无法找到该发货单数据!");
                }
                DataRow dr = dt.Rows[0];
                // cBusCode and cBusType are both taken from the dispatch head only when the caller
                // sent no cBusCode; a caller-sent cBusCode keeps the caller's cBusType too.
                if (string.IsNullOrEmpty(SaleOutData.iHead.cBusCode))
                {
                    SaleOutData.iHead.cBusCode = Convert.ToString(dr["cDLCode"]);
                    SaleOutData.iHead.cBusType = Convert.ToString(dr["cBusType"]);
                }
                // The invoicing company is filled only when empty.
                if (string.IsNullOrEmpty(SaleOutData.iHead.cinvoicecompany))
                {
                    SaleOutData.iHead.cinvoicecompany = Convert.ToString(dr["cinvoicecompany"]);
                }

                // For each dispatch line, every body row whose iDLsID matches is filled.
                foreach (DataRow dr2 in dt.Rows)
                {
                    iDLsID = Convert.ToInt32(dr2["iDLsID"]);
                    // Lazy query over the body list, evaluated by Count and again by the loop.
                    var BodyData = SaleOutData.iBody.Where(d => d.iDLsID == iDLsID);
                    if (BodyData.Count() != 0)
                    {
                        foreach (var body in BodyData)
                        {
                            // A DBNull column turns into "" with ToString, so sales-order fields
                            // are set only when the dispatch line has a sales-order link.
                            if (dr2["iSOsID"].ToString() != "")
                                body.iorderdid = Convert.ToInt32(dr2["iSOsID"]);
                            // The dispatch code always overwrites the body's cbdlcode.
                            body.cbdlcode = Convert.ToString(dr2["cDLCode"]);
                            if (dr2["cordercode"].ToString() != "")
                                body.iordercode = Convert.ToString(dr2["cordercode"]);
                            if (dr2["iorderrowno"].ToString() != "")
                                body.iorderseq = Convert.ToInt32(dr2["iorderrowno"]);
                            // Billing flags always come from the dispatch voucher.
                            body.bneedbill = Convert.ToBoolean(dr2["bneedbill"]);
                            body.bIAcreatebill = Convert.ToBoolean(dr2["bIAcreatebill"]);
                            body.bsaleoutcreatebill = false;//是否销售生成
                            // Every matched row is marked as coming from a sales order, type 1.
                            body.iordertype = 1;//订单类型 0为非订单 1为销售
                            // Pegging is set for non-red vouchers with cSRPolicy "PE", using the
                            // sales-order code and line ID.
                            if (!SaleOutData.iHead.bIsRedVouch && Convert.ToString(dr2["cSRPolicy"]).Equals("PE"))
                            {
                                //如果是红字单据不设定预计可用量 2020年7月26日10:24:49
                                body.cpesocode = Convert.ToString(dr2["cordercode"]);
                                // Holds the sales-order line ID as a string, empty when the line
                                // has no sales-order link.
                                body.ipesodid = Convert.ToString(dr2["iSOsID"]);
                                if (dr2["iorderrowno"].ToString() != "")
                                    body.iorderseq = Convert.ToInt32(dr2["iorderrowno"]);
                                body.ipesotype = 1;//7=计划  8=委外  1=销售
                            }
                            if (!string.IsNullOrEmpty(body.cPosition))
                            {
                                // iposflag 1 is set only on rows naming a position.
                                body.iposflag = 1;//货位
                            }
                        }
                    }
                }
            }

            // Add receives the enriched body; results give ID and code.
            string[] results = BLL.Add(SaleOutData.iHead, SaleOutData.iBody, U8login, con);
            if (SaleOutData.iHead.IsVerify)
            {
                // Verify follows Add on the same connection; a failure skips the log.
                BLL.Verify(Convert.ToInt32(results[0]), U8login, con);
            }
            // Result as returned and logged.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "销售出库单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            EndTime = System.DateTime.Now;

            // Elapsed milliseconds.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间

            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "SaleOut",
                BusName = "销售出库单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存销售出库单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Logged only after Add and any Verify succeeded.
            SaveLogs(con, apiLogs);

            return result;
        }


        /// <summary>
        /// 形态转换保存
        /// </summary>
        /// <param name="U8login"></param>
        /// <param name="con"></param>
        /// <param name="AssemData"></param>
        /// <param name="U8CommonParms"></param>
        /// <returns></returns>
        public MP_SaveVouchResult ShapeChangeAdd(object U8login, ADODB.Connection con, AssemVouch AssemData, MP_U8CommonParms U8CommonParms,
            string ControllerName, string ActionName, string AllVouchDatas)
        {
            // Form conversion passes its head and body to ShapeChangDAL after the common checks.
            ShapeChangDAL BLL = new ShapeChangDAL();
            DateTime execStartTime, EndTime;
            DateTime ExecStartTime = System.DateTime.Now;//记录执行开始时间

            // Not used by this method's log.
            string strVouchDatas = JsonConvert.SerializeObject(AssemData, Formatting.Indented, jSetting);
            string TableName = string.Empty;
            if (AssemData == null)
            {
                // Null data stops the save before the workflow lookup.
                throw new Exception("保存形态转换单失败:请输入正确的单据数据!");
            }

            //审批流过滤
            WorkFlowDAL WF = new WorkFlowDAL();

            // Workflow is looked up under the form-conversion card number.
            bool IsEnabled = WF.IsFlowEnabled(con, VouchCardNumber.ShapeChangVouch, ref TableName);
            if (IsEnabled)
            {
                // Refusal needs both workflow on and iswfcontrolled 1.
                if (AssemData.iHead.iswfcontrolled == 1)
                {
                    //暂时接口不支持启用了审批流的情况。
                    throw new Exception("单据已启用审批流,当前接口不支持审批流保存单据!");
                }
            }
            // Every voucher passed on has iswfcontrolled 0.
            AssemData.iHead.iswfcontrolled = 0;

            // Timing starts after validation.
            execStartTime = System.DateTime.Now;

            //如果单据时间未传默认当前登录时间
            if (AssemData.iHead.dAVDate.Year == 1)
            {
                // The date field is dAVDate; Year 1 means it was not sent and the login date is
                // used.
                AssemData.iHead.dAVDate = U8CommonParms.LoginDateTime;
            }
            // Only the date part is kept.
            AssemData.iHead.dAVDate = Convert.ToDateTime(AssemData.iHead.dAVDate.ToString("yyyy-MM-dd"));
            AssemData.iHead.bWireless = "1";

            // This method has no Verify step; IsVerify is not read, and Add's result goes straight
            // to the log.
            string[] results = BLL.Add(AssemData.iHead, AssemData.iBody, U8login, con);
            // ID and code from the Add results.
            MP_SaveVouchResult result = new MP_SaveVouchResult() { VouchType = "形态转换单", VouchId = Convert.ToInt64(results[0]), VouchCode = results[1] };

            EndTime = System.DateTime.Now;

            // Elapsed milliseconds for Add alone.
            double TotalMinutes = (EndTime - execStartTime).TotalMilliseconds;//执行消耗的时间
            //记录日志
            var apiLogs = new KL_BAR_WebApiLogs()
            {
                Controller = ControllerName,
                Action = ActionName,
                ActionParms = AllVouchDatas,
                BusCode = "ShapeChange",
                BusName = "形态转换单",
                ExecCostTime = TotalMinutes,
                ExecStartTime = execStartTime,
                ExecEndTime = EndTime,
                ExecFlag = true,
                ExecResult = JsonConvert.SerializeObject(result),
                UserID = U8CommonParms.sUserId,
                VouchCode = result.VouchCode,
                VouchID = result.VouchId,
                ExceptionType = string.Empty,
                ExceptionMessage = string.Empty,
                cMemo = "保存形态转换单",
                DeviceMAC = string.IsNullOrEmpty(U8CommonParms.DeviceMAC) ? "" : U8CommonParms.DeviceMAC
            };
            // Logged only when Add succeeded.
            SaveLogs(con, apiLogs);
            return result;

        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="apiLogs"></param>
        /// <returns></returns>
        public int SaveLogs(ADODB.Connection con, KL_BAR_WebApiLogs apiLogs)
        {
            // Stays 0 when nothing is inserted, which is what callers get for an unopened
            // connection.
            int items = 0;
            // A connection that never opened has no database to hold the row.
            if (con == null || con.State != (int)ADODB.ObjectStateEnum.adStateOpen)
                return items;
            // CreateDateTime comes from the server's GETDATE(), while the start and end times come
            // from this process's clock; the trailing SELECT returns the inserted row count as
            // rowcounts.
            var sql = String.Format(@"
            INSERT INTO dbo.KL_BAR_WebApiLogs
            ( Controller, Action, ActionParms, CreateDateTime, ExecStartTime,ExecEndTime, ExecCostTime, UserID, BusCode, BusName, ExecFlag,
            ExecResult, ExceptionMessage, ExceptionType, cMemo,VouchCode,VouchID ,DeviceMAC)
            VALUES(@Controller, @Action, @ActionParms,GETDATE(), @ExecStartTime,@ExecEndTime, @ExecCostTime, @UserID, @BusCode, @BusName, @ExecFlag,
            @ExecResult, @ExceptionMessage, @ExceptionType, @cMemo,@VouchCode,@VouchID,@DeviceMAC);
            SELECT @@ROWCOUNT AS rowcounts;
            ");
            // Every column is bound as a parameter, so request payloads and exception text never
            // become part of the SQL text.
            var parameters = new[] {
                new SqlParameter("@Controller",apiLogs.Controller),
                new SqlParameter("@Action",apiLogs.Action),
                new SqlParameter("@ActionParms",apiLogs.ActionParms),
                new SqlParameter("@VouchID",apiLogs.VouchID),
                new SqlParameter("@ExecStartTime",apiLogs.ExecStartTime),
                new SqlParameter("@ExecEndTime",apiLogs.ExecEndTime),
                new SqlParameter("@ExecCostTime",apiLogs.ExecCostTime),
                new SqlParameter("@UserID",apiLogs.UserID),
                new SqlParameter("@BusCode",apiLogs.BusCode),
                new SqlParameter("@BusName",apiLogs.BusName),
                new SqlParameter("@ExecFlag",apiLogs.ExecFlag),
                new SqlParameter("@ExecResult",apiLogs.ExecResult),
                new SqlParameter("@ExceptionMessage",apiLogs.ExceptionMessage),
                new SqlParameter("@ExceptionType",apiLogs.ExceptionType),
                new SqlParameter("@cMemo",apiLogs.cMemo),
                new SqlParameter("@VouchCode",apiLogs.VouchCode),
                new SqlParameter("@DeviceMAC",apiLogs.DeviceMAC)
            };

            // DBhelper runs the batch on the ADODB connection and returns the SELECT's result as a
            // DataTable.
            DataTable dt = DBhelper.ExecuteReturnDt(con, sql, parameters);
            // A successful single-row insert yields 1.
            items = Convert.ToInt32(dt.Rows[0]["rowcounts"]);

            // Callers in this class ignore this count.
            return items;

        }
        /// <summary>
        /// 保存条码日志
        /// </summary>
        /// <param name="cbatchLogs"></param>
        /// <returns></returns>
        public int SaveCbatchLogs(ADODB.Connection con, KL_BAR_CbatchLogs cbatchLogs)
        {
            // Stays 0 only if the insert does not run; this method does not check the connection
            // state first, unlike SaveLogs.
            int items = 0;
            // Inserts one barcode scan row with its voucher type, source, warehouse, inventory,
            // quantity, batch, maker and time, then returns the inserted row count.
            var sql = String.Format(@" insert into KL_BAR_HY_BarCodeScanDetails(barcode,cvouchtype,csource,cwhcode,cinvcode,iquantity,cbatch,cmaker,dmaketime) 
                                                            values(@barcode,@cvouchtype,@csource,@cwhcode,@cinvcode,@iquantity,@cbatch,@cmaker,@dmaketime);
                                                            SELECT @@ROWCOUNT AS rowcounts;");
            // All values are bound as parameters taken straight from the log object.
            var parameters = new[] {
                new SqlParameter("@barcode",cbatchLogs.barcode),
                new SqlParameter("@cvouchtype",cbatchLogs.cvouchtype),
                new SqlParameter("@csource",cbatchLogs.csource),
                new SqlParameter("@cwhcode",cbatchLogs.cwhcode),
                new SqlParameter("@cinvcode",cbatchLogs.cinvcode),
                new SqlParameter("@iquantity",cbatchLogs.iquantity),
                new SqlParameter("@cbatch",cbatchLogs.cbatch),
                new SqlParameter("@cmaker",cbatchLogs.cmaker),
                new SqlParameter("@dmaketime",cbatchLogs.dmaketime)
           };
            // Executed through the same DBhelper path as SaveLogs.
            DataTable dt = DBhelper.ExecuteReturnDt(con, sql, parameters);
            // 1 after a successful insert.
            items = Convert.ToInt32(dt.Rows[0]["rowcounts"]);
            return items;
        }
    }
}

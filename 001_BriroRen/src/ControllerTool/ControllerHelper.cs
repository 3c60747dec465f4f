/*
 * Helper methods shared by the API controllers for working with a U8 session. A token from the
 * request is looked up in Redis to get the cached session parameters. Those parameters are turned
 * into a live U8 login object through NormalDAL, and that object is queried by name for its
 * version or account database name. The other methods write request data to timestamped text files
 * and insert an API log row over an open ADODB connection. They also build one XML document of
 * barcodes and source rows and pass it to the dbo.s_g_HandleBarCode stored procedure. The class
 * holds no state, and each call creates its own NormalDAL, RedisHelper or AuthorizeHelper.
 */
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Util;
using BriroRen.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Xml;
using System.Data.SqlClient;

namespace BriroRen.ControllerTool
{
    public class ControllerHelper
    {
        /// <summary>
        /// 获取U8版本信息
        /// </summary>
        /// <param name="U8login"></param>
        /// <returns></returns>
        public string GetU8Version(object U8login)
        {
            // The initial "0" is overwritten by the call below, and a null result from
            // InvokeMethod surfaces as a NullReferenceException from ToString.
            string sVersion = "0";
            NormalDAL normal = new NormalDAL();
            sVersion = normal.InvokeMethod(U8login, "GetVersionInfo", null).ToString();
            return sVersion;
        }
        /// <summary>
        /// 数据存储至文件src[_][年_月_日_时_分_秒_毫秒]
        /// </summary>
        /// <param name="strVouchData"></param>
        /// <param name="strVouchName"></param>
        public void SaveTxtData(String strVouchData, String strVouchName)
        {
            // Files go under the application base directory in UpLoad\VoucherDatas\, which is
            // created on first use; for example, the name "Sale" gives "Sale-[yyyy-MM-dd
            // HH.mm.ss.fff].txt" with the current local time filled in.
            string httppath = AppDomain.CurrentDomain.BaseDirectory;
            string httpStr = "UpLoad\\VoucherDatas\\";
            // With the hyphen appended here the name is never empty by the time the path is
            // chosen, so a null or empty input yields a file name that starts with "-".
            strVouchName = strVouchName + "-";
            try
            {
                string path = Path.Combine(httppath, httpStr);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Dots replace colons in the time because colons are not allowed in Windows file
                // names; millisecond precision keeps saves within one second apart, while a repeat
                // in the same millisecond is overwritten by WriteAllText.
                string pTime = "[" + DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss.fff") + "]";
                string pPath = string.IsNullOrEmpty(strVouchName) ? path + pTime + ".txt" : path + strVouchName + pTime + ".txt";
                File.WriteAllText(pPath, strVouchData);
            }
            catch (Exception ex)
            {
                // Any directory or write failure, such as missing permissions, is passed on to the
                // caller.
                throw ex;
            }
        }
        /// <summary>
        /// 获取请求的token明文的相关数据
        /// </summary>
        /// <returns></returns>
        public MP_U8CommonParms GetCurrentUserData(HttpRequestMessage request)
        {
            // The whole token is read from the Authorization header's Scheme, so it is expected as
            // a single value with no parameter; a request with no Authorization header fails here
            // with a NullReferenceException.
            string token = request.Headers.Authorization.Scheme;
            return GetCurrentUserData(token);
        }

        public MP_U8CommonParms GetCurrentUserData(string sToken)
        {
            // Sessions are read from Redis database 0, keyed by the raw token string; a missing or
            // expired key comes back null and is reported as a login timeout.
            RedisHelper redis = new RedisHelper(0);
            MP_U8CommonParms cCurrentUserData = redis.StringGet<MP_U8CommonParms>(sToken);
            if (cCurrentUserData == null)
            {
                throw new Exception("当前登录用户已超时!");
            }
            return cCurrentUserData;
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        public string Encrypt(string sText)
        {
            // GetCurrentU8Object decrypts the stored session password through the matching Decrypt
            // below, and each direction uses a new AuthorizeHelper per call.
            return new AuthorizeHelper().Encrypt(sText);
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        public string Decrypt(string sText)
        {
            return new AuthorizeHelper().Decrypt(sText);
        }
        /// <summary>
        /// 获取当前U8实例对象
        /// </summary>
        /// <param name="cCurrentUserData"></param>
        /// <returns></returns>
        public object GetCurrentU8Object(MP_U8CommonParms cCurrentUserData, string sSubId)
        {
            // U8DbName must have at least three underscore-separated parts, because parts 1 and 2
            // (zero-based) go to GetU8Login; "A_B_C" gives "B" and "C", and a name with fewer
            // parts throws IndexOutOfRangeException.
            string[] str_temp = cCurrentUserData.U8DbName.Split('_');
            // Only the date part of the session's login time is passed on, formatted yyyy-MM-dd.
            string sU8LoginDate = cCurrentUserData.LoginDateTime.ToString("yyyy-MM-dd");
            // The session (and DefaultLoginInfo) keep the password DES-encrypted.
            string sPassword = Decrypt(cCurrentUserData.sPassword);
            NormalDAL normal = new NormalDAL();
            // Each call logs in anew with the session's user, decrypted password, login date and
            // server URL, and passes sSubId through unchanged.
            object U8login = normal.GetU8Login(sSubId, str_temp[1], str_temp[2], cCurrentUserData.sUserId, sPassword, sU8LoginDate, cCurrentUserData.U8ServerUrl);
            return U8login;
        }
        /// <summary>
        /// 获取当前账套名称
        /// </summary>
        /// <param name="cCurrentUserData"></param>
        /// <returns></returns>
        public string GetUfDbName(MP_U8CommonParms cCurrentUserData, string sSubId)
        {
            NormalDAL normal = new NormalDAL();
            // This overload builds a fresh login object from the session on every call before it
            // reads UfDbName; the overload below reads the property from a login the caller
            // already holds.
            string UfDbName = normal.InvokeProperty(GetCurrentU8Object(cCurrentUserData, sSubId), "UfDbName");
            return UfDbName;
        }
        /// <summary>
        /// 获取当前账套名称
        /// </summary>
        /// <param name="U8login"></param>
        /// <returns></returns>
        public string GetUfDbName(object U8login, string sSubId)
        {
            NormalDAL normal = new NormalDAL();
            string UfDbName = normal.InvokeProperty(U8login, "UfDbName");
            return UfDbName;
        }
        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="apiLogs"></param>
        /// <returns></returns>
        public int SaveLogs(ADODB.Connection con, KL_BAR_WebApiLogs apiLogs)
        {
            // Holds the row count read back from the batch, and stays 0 when nothing is written.
            int iRetNum = 0;//返回写得条数
            // A connection that never opened has no database to hold the row.
            if (con == null || con.State != (int)ADODB.ObjectStateEnum.adStateOpen)
                return iRetNum;
            // CreateDateTime comes from the server's GETDATE(), not from apiLogs. The trailing
            // SELECT @@ROWCOUNT runs in the same batch, so the insert's row count (1 on success)
            // comes back as a one-row result.
            String strSql = $@"
            INSERT INTO dbo.KL_BAR_WebApiLogs
            ( Controller, Action, ActionParms, CreateDateTime, ExecStartTime,ExecEndTime, ExecCostTime, UserID, BusCode, BusName, ExecFlag,
            ExecResult, ExceptionMessage, ExceptionType, cMemo,VouchCode,VouchID )
            VALUES(@Controller, @Action, @ActionParms,GETDATE(), @ExecStartTime,@ExecEndTime, @ExecCostTime, @UserID, @BusCode, @BusName, @ExecFlag,
            @ExecResult, @ExceptionMessage, @ExceptionType, @cMemo,@VouchCode,@VouchID);
            SELECT @@ROWCOUNT AS rowcounts;
            ";
            // Each log field is bound as a named parameter, so values such as ExceptionMessage do
            // not appear in the SQL text itself.
            SqlParameter[] spLogs =
                {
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
                    new SqlParameter("@VouchCode",apiLogs.VouchCode)
                };
            DataTable dt = DBhelper.ExecuteReturnDt(con, strSql, spLogs);
            // Rows[0] is the single row produced by the SELECT @@ROWCOUNT, and its rowcounts
            // column is converted to int for the caller.
            iRetNum = Convert.ToInt32(dt.Rows[0]["rowcounts"]);
            return iRetNum;
        }

        public string AllBarCodeXML(List<ALLBarCode> listBarCodes)
        {
            #region 构造条码XML
            // An empty list yields an empty string, which HandleBarCode treats as having no
            // barcode section.
            if(listBarCodes.Count<1)
            {
                return "";
            }
            XmlDocument xmldoc = new XmlDocument();
            XmlElement xmlelem = xmldoc.CreateElement("BarCodes");
            XmlElement xmldet = null;
            xmldoc.AppendChild(xmlelem);
            // root is the BarCodes element just appended, so each Details child is placed under
            // it.
            XmlNode root = xmldoc.SelectSingleNode("BarCodes");
            foreach (ALLBarCode s in listBarCodes)
            {
                // Each barcode becomes one element such as <Details cBarCode="X1" iQuantity="2"
                // iRowNo="1" LineKey="" />. A null or empty LineKey is written as an empty
                // attribute, and SetAttribute escapes special characters in the values.
                xmldet = xmldoc.CreateElement("Details");
                xmldet.SetAttribute("cBarCode", s.cBarCode.Equals("") ? "" : s.cBarCode);
                xmldet.SetAttribute("iQuantity", s.iQuantity.ToString());
                xmldet.SetAttribute("iRowNo", s.iRowNo.ToString());
                xmldet.SetAttribute("LineKey", string.IsNullOrEmpty(s.LineKey)? "" : s.LineKey);
                root.AppendChild(xmldet);
            }
            // OuterXml holds only the element with no XML declaration, so HandleBarCode can embed
            // the string inside its own root.
            return xmldoc.OuterXml;
            #endregion
        }

        public string AllSourceDatasXML(List<SourceData> listSourceDatas)
        {
            #region 构造条码XML
            // Unlike the barcode builder, this one accepts a null list, which matches
            // HandleBarCode's default of null for source data.
            if(listSourceDatas==null|| listSourceDatas.Count < 1)
            {
                return "";
            }
            XmlDocument xmldoc = new XmlDocument();
            XmlElement xmlelem = xmldoc.CreateElement("SourceDatas");
            XmlElement xmldet = null;
            xmldoc.AppendChild(xmlelem);
            XmlNode root = xmldoc.SelectSingleNode("SourceDatas");
            foreach (SourceData s in listSourceDatas)
            {
                // Each source row becomes <Details SourceDID=".." iQuantity=".." LineKey=".." />
                // under SourceDatas, and an empty LineKey is written as an empty attribute.
                xmldet = xmldoc.CreateElement("Details");
                xmldet.SetAttribute("SourceDID", s.SourceDID.ToString());
                xmldet.SetAttribute("iQuantity", s.iQuantity.ToString());
                xmldet.SetAttribute("LineKey", string.IsNullOrEmpty(s.LineKey) ? "" : s.LineKey);
                root.AppendChild(xmldet);
            }
            return xmldoc.OuterXml;
            #endregion
        }
        /// <summary>
        /// 调用处理条码档案带的存储过程
        /// </summary>
        /// <param name="con"></param>
        /// <param name="listBarCodes">标签条码集合</param>
        /// <param name="sVouchName">单据名称</param>
        /// <param name="sVouchId">单据ID</param>
        /// <param name="listSourceDatas">源单据关联信息</param>
        /// <returns>存储过程处理结果</returns>
        public DataTable HandleBarCode(ADODB.Connection con, List<ALLBarCode> listBarCodes, string sVouchName, string sVouchId,List<SourceData> listSourceDatas=null)
        {
            String sTmpBarCodesXml = AllBarCodeXML(listBarCodes);
            String sTmpSourceDatasXml = AllSourceDatasXML(listSourceDatas);
            // At least one section must be present; when both lists produce nothing, the procedure
            // is not called.
            if(sTmpBarCodesXml.Equals("")&&sTmpSourceDatasXml.Equals(""))
            {
                throw new Exception("传入数据不正确,条码和上游单据数据为空。");
            }
            // The two fragments are wrapped in one <Xml> root, so the procedure receives, for
            // example, <Xml><BarCodes>…</BarCodes><SourceDatas>…</SourceDatas></Xml>, with either
            // section left out when its list was empty.
            StringBuilder allDatas = new StringBuilder();
            allDatas.Append("<Xml>");
            allDatas.Append(sTmpBarCodesXml);
            allDatas.Append(sTmpSourceDatasXml);
            allDatas.Append("</Xml>");

            #region 创建存储过程
            List<ADODB.Parameter> listParms = new List<ADODB.Parameter>();
            // Sent as a long varchar whose declared size holds XML of any length.
            ADODB.Parameter pa = new ADODB.ParameterClass
            {
                Name = "@AllXML",
                Type = ADODB.DataTypeEnum.adLongVarChar,
                Direction = ADODB.ParameterDirectionEnum.adParamInput,
                Size = int.MaxValue,
                Value = allDatas.ToString()
            };

            // The voucher name and voucher id are each declared as input varchar with size 100.
            ADODB.Parameter pVouchName = new ADODB.ParameterClass
            {
                Name = "@VouchName",
                Type = ADODB.DataTypeEnum.adVarChar,
                Direction = ADODB.ParameterDirectionEnum.adParamInput,
                Size = 100,
                Value = sVouchName
            };

            ADODB.Parameter pVouchId = new ADODB.ParameterClass
            {
                Name = "@VouchId",
                Type = ADODB.DataTypeEnum.adVarChar,
                Direction = ADODB.ParameterDirectionEnum.adParamInput,
                Size = 100,
                Value = sVouchId
            };

            // The parameters reach DBhelper.ExecuteProc in this order: the XML, then the voucher
            // name, then the voucher id.
            listParms.Add(pa);
            listParms.Add(pVouchName);
            listParms.Add(pVouchId);
            // The procedure's result table is returned unchanged, and the caller reads and
            // interprets it.
            DataTable dtBarResult = DBhelper.ExecuteProc(con, "dbo.s_g_HandleBarCode", listParms);
            return dtBarResult;
            #endregion
        }
    }
}

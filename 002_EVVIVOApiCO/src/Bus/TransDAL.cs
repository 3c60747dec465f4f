/*
 * Creates, approves, un-approves and deletes transfer vouchers by driving a late-bound COM voucher
 * component. Each method checks its inputs, creates the component from a ProgID string and calls
 * IniLogin with the caller's login object. It then invokes one component method by name with named
 * arguments, using a ParameterModifier to mark by-ref slots so that error text, the new ID and
 * message XML can be read back from the argument array. Add builds header and body XML from empty
 * queries on the voucher tables and assigns a code. Verify, UnVerify and Delete first read the
 * voucher's ufts value by ID. Failures surface as exceptions carrying the component's error text
 * or a list of stock shortage rows.
 */
using ADODB;
using EVVIVO.Api.Model.ST;
using MSXML2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Data.SqlClient;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.CO.Tool;
using System.Text;


namespace EVVIVO.Api.CO.Bus
{

    /// <summary>
    /// 调拨单数据处理类
    /// </summary>
    public class TransDAL
    {

        #region 调拨单

        /// <summary>
        /// 新增调拨单
        /// </summary>
        public string[] Add(WhTrans.Head head, List<WhTrans.Body> body, object u8login, Connection cnnFrom)
        {

            // Holds either the caller's code or a generated one; it is written into the header XML
            // before the save.
            string cTVCode = "";                //调拨单号
            string errMsg = "";                 //错误消息
            string position = "";               //货位信息
            // result[0] receives the new voucher ID and result[1] the code read back from
            // TransVouch; result[1] stays empty if that lookup finds no row.
            string[] result = { "", "" };       //返回值 用于新单接口集成
            try
            {
                #region 1.基础校验

                //基础校验:数据库对象 XML对象
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }

                //基础校验:表头表体不能为空
                if (head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }
                // An empty list is rejected here because the row-numbering step below reads the
                // first line.
                if (body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }

                // These three DOM objects are replaced or filled later: DomHead and DomBody by the
                // schema queries, OutDomXml by the component's message output.
                DOMDocument DomHead = new DOMDocumentClass();   //调拨单XML母版 表头
                DOMDocument DomBody = new DOMDocumentClass();   //调拨单XML母版 表体
                DOMDocument OutDomXml = new DOMDocumentClass(); //保存单据返回的错误XML

                //2.初始化保存单据组件
                Type objType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                // The component is created late-bound from a ProgID, so every call below goes
                // through InvokeMember and is only checked at run time.
                object COObj = Activator.CreateInstance(objType);

                //初始化
                object[] IniLoginParams = new object[] { u8login, errMsg };
                // Slot 1 (errMsg) is marked by-ref so the component can write its error text back
                // into IniLoginParams[1].
                ParameterModifier IniLoginMod = new ParameterModifier(2);
                IniLoginMod[1] = true;
                ParameterModifier[] IniLoginModifiers = { IniLoginMod };
                // Arguments bind by the names oLogin and errMsg, so the order of these names must
                // match IniLoginParams.
                bool iobjRet = (bool)objType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, COObj, IniLoginParams, IniLoginModifiers, null, new string[] { "oLogin", "errMsg" });
                if (!iobjRet)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }
                //获取登录用户ID
                object UserID = objType.InvokeMember("Login", BindingFlags.GetProperty, null, COObj, null);

                #endregion

                #region 2.处理表头数据
                //1.更新表头固定值
                head.VT_ID = VouchVTID.TransVouch;

                //转换为U8表头XML
                string headSql = "select 'A' as editprop,m.* from dbo.transm m with(nolock) where 1=2";
                // The condition 1=2 returns no rows, so the XML carries only the column schema of
                // transm, plus a constant editprop column of 'A'.
                DomHead = DBhelper.ExecuteAdodbXML(cnnFrom, headSql);
                // The header model is written into DomHead's row data by the helper, shaped by the
                // schema just loaded.
                U8APIHelper.ConvertU8HeadXML<WhTrans.Head>(DomHead, head);

                //设置单据号
                if (!string.IsNullOrEmpty(head.cTVCode))
                {
                    cTVCode = head.cTVCode;
                }
                else
                {
                    // When no code is given, the next free number after the newest existing code by date is
                    // taken; the component's save with this value decides the final number, which is
                    // read back after Insert.
                    string sql = "SELECT TOP 1 cTVCode FROM dbo.TransVouch WITH(NOLOCK) ORDER BY  dTVDate DESC ";
                    var dt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The newest code found is handed to NextVouchCode together with the table
                        // and column names to get the following number.
                        cTVCode = NormalDAL.NextVouchCode(cnnFrom, "TransVouch", "cTVCode", Convert.ToString(dt.Rows[0]["cTVCode"]));
                    }
                    else
                    {
                        // On an empty table the code is TR, the eight yyyyMMdd digits of the
                        // voucher date, then 000001, which makes 16 characters.
                        cTVCode = "TR" + head.dTVDate.ToString("yyyyMMdd") + "000001";
                    }
                }
                // Takes the first data row, which is the one filled from head; the code and
                // barcode are set on it directly as attributes.
                IXMLDOMElement headElement = (IXMLDOMElement)DomHead.selectSingleNode("//rs:data/z:row");
                headElement.setAttribute("cTVCode", cTVCode);
                // The barcode is "||st|" followed by the transfer card number and the voucher
                // code.
                headElement.setAttribute("csysbarcode", "||st|" + VouchCardNumber.TransVouch + cTVCode);

                #endregion

                #region 3.构建表体XML

                //变换的表体行
                if (!body.FirstOrDefault().irowno.HasValue)
                {
                    // Lines are numbered only when the first line has no irowno, and then every
                    // line is renumbered by list order. For example, three lines get 1, 2 and 3
                    // even if later lines had values. If the first line has a value, no line is
                    // renumbered.
                    for (int i = 1; i <= body.Count; i++)
                    {
                        body[i - 1].irowno = i;
                    }
                }
                // Same empty-schema technique as the header, this time against TransD, so the body
                // XML has that table's columns and an editprop of 'A'.
                string bodySql = "select 'A' as editprop,d.* from dbo.TransD d with(nolock) where 1=2";
                DomBody = DBhelper.ExecuteAdodbXML(cnnFrom, bodySql);
                U8APIHelper.ConvertU8BodyXML<WhTrans.Body>(DomBody, body);
                #endregion

                #region 4.保存单据
                OutDomXml = new DOMDocumentClass();
                // These names bind each InsertParams entry to the component's parameter of that
                // name; the two arrays must stay in the same order.
                string[] InsertT = { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };

                bool bBeforCheckStock = true;
                bool bIsRedVouch = false;
                bool bCheck = true;
                bool bReMote = false;
                string VouchId = "";
                string sAddedState = "";

                // The domPosition slot receives the empty position string, and the errMsg slot
                // starts empty so a non-empty value after the call means the component reported an
                // error.
                object[] InsertParams = new object[] { VouchType.TransVouch, DomHead, DomBody, position, "", cnnFrom, VouchId, OutDomXml, bCheck, bBeforCheckStock, bIsRedVouch, sAddedState, bReMote };
                ParameterModifier InsertMod = new ParameterModifier(13);
                // Slots 4 to 9 are by-ref: errMsg, cnnFrom, VouchId, domMsg, bCheck and
                // bBeforCheckStock. After the call, InsertParams[4] holds the error text, [6] the
                // new ID and [7] the message DOM.
                for (int i = 4; i < 10; i++)
                {
                    InsertMod[i] = true;
                }
                ParameterModifier[] InsertModifiers = { InsertMod };
                iobjRet = (bool)objType.InvokeMember("Insert", BindingFlags.InvokeMethod, null, COObj, InsertParams, InsertModifiers, null, InsertT);

                //处理返回值
                if (!iobjRet)
                {
                    // Error text takes priority; only when it is blank is the message DOM read for
                    // stock shortage rows.
                    if (!InsertParams[4].ToString().Trim().Equals(""))
                    {
                        throw new Exception(InsertParams[4].ToString());
                    }
                    else
                    {
                        OutDomXml = (DOMDocument)InsertParams[7];
                        StringBuilder sb = new StringBuilder();
                        string strxml= OutDomXml.xml;
                        // Each zeroout row adds one bracketed segment with ten quantity fields.
                        // With no such rows, the exception text is only the failure prefix.
                        IXMLDOMNodeList nodes = OutDomXml.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode node in nodes)
                        {
                            IXMLDOMElement element = node as IXMLDOMElement;
                            sb.Append("【存货编码[" + element.getAttribute("cinvcode").ToString() + "]");
                            sb.Append(",存货名称[" + element.getAttribute("cinvname").ToString() + "]");
                            sb.Append(",单据数量[" + element.getAttribute("iquantity").ToString() + "]");
                            sb.Append(",单据件数[" + element.getAttribute("inum").ToString() + "]");
                            sb.Append(",现存数量[" + element.getAttribute("icurquantity").ToString() + "]");
                            sb.Append(",现存件数[" + element.getAttribute("icurnum").ToString() + "]");
                            sb.Append(",可用数量[" + element.getAttribute("iavaquantity").ToString() + "]");
                            sb.Append(",可用件数[" + element.getAttribute("iavanum").ToString() + "]");
                            sb.Append(",预计可用数量[" + element.getAttribute("iforquantity").ToString() + "]");
                            sb.Append(",预计可用件数[" + element.getAttribute("ifornum").ToString() + "]】");
                        }
                        throw new Exception("单据生成失败:" + sb.ToString());
                    }
                }
                #endregion

                //获得单据ID
                VouchId = InsertParams[6].ToString();
                // The ID comes from by-ref slot 6, written by Insert.
                result[0] = VouchId;

                // The stored code is read back by ID because the saved code may differ from the
                // one placed in the header.
                string getSql = "SELECT TOP 1 cTVCode FROM dbo.TransVouch WITH(NOLOCK) WHERE ID=" + VouchId;
                var dt1 = DBhelper.ExecuteReturnDt(cnnFrom, getSql, null);
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    result[1] = Convert.ToString(dt1.Rows[0]["cTVCode"]);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// 审核调拨单
        /// </summary>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = ""; //错误消息
            bool iobjRet = false;
            try
            {
                #region  1.基础校验
                //基础校验:VouchId不能为空
                if (VouchId == 0)
                {
                    // Only 0 is rejected here, before any component or query runs.
                    throw new Exception("货位调整单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                // A closed connection is reopened with empty arguments and -1 options, which makes
                // ADO use the connection's existing ConnectionString.
                if (cnnFrom.State == Convert.ToInt32(ObjectStateEnum.adStateClosed))
                {
                    cnnFrom.Open("", "", "", -1);
                }
                //2.初始化保存单据组件
                Type objType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object COObj = Activator.CreateInstance(objType);

                //初始化
                object[] iniLoginParams = new object[] { u8login, errMsg };
                // IniLogin is called here without a ParameterModifier, so only its boolean result
                // is checked.
                iobjRet = (bool)objType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, COObj, iniLoginParams);
                if (!iobjRet)
                {
                    throw new Exception("初始化组件失败!");
                }

                #endregion

                #region 2.处理单据
                //校验参数
                string[] iParmNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // The ufts value of the voucher header is fetched by ID and passed to the
                // component as its TimeStamp argument.
                string getTimsSql = string.Format("SELECT TOP 1 ufts FROM dbo.TransM WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, getTimsSql, null);
                // A missing header row stops the call before the component is invoked.
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                object UfTs = dt.Rows[0]["ufts"].ToString();
                object[] iParams = new object[] { VouchType.TransVouch, VouchId, errMsg, cnnFrom, UfTs };
                ParameterModifier mod = new ParameterModifier(5);
                // Slots 2 to 4 (errMsg, cnnFrom, TimeStamp) are by-ref, so after the call
                // iParams[2] holds the component's error text.
                for (int i = 2; i < 5; i++)
                {
                    mod[i] = true;
                }
                ParameterModifier[] modifiers = { mod };
                iobjRet = (bool)objType.InvokeMember("Verify", BindingFlags.InvokeMethod, null, COObj, iParams, modifiers, null, iParmNames);

                //处理返回值
                if (!iobjRet)
                {
                    throw new Exception("审核单据失败:" + iParams[2].ToString());
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Only true reaches this return, because a false result from the component throws
            // above.
            return iobjRet;
        }

        /// <summary>
        /// 弃审调拨单
        /// </summary>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = ""; //错误消息
            bool iobjRet = false;
            try
            {
                #region  1.基础校验
                //基础校验:VouchId不能为空
                if (VouchId == 0)
                {
                    throw new Exception("货位调整单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == Convert.ToInt32(ObjectStateEnum.adStateClosed))
                {
                    cnnFrom.Open("", "", "", -1);
                }
                //2.初始化保存单据组件
                Type objType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object COObj = Activator.CreateInstance(objType);

                //初始化
                object[] iniLoginParams = new object[] { u8login, errMsg };
                ParameterModifier iniLoginMod = new ParameterModifier(2);
                iniLoginMod[1] = true;
                ParameterModifier[] iniLoginModifiers = { iniLoginMod };
                // Unlike Verify, this call marks errMsg as by-ref, as Add does.
                iobjRet = (bool)objType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, COObj, iniLoginParams, iniLoginModifiers, null, new string[] { "oLogin", "errMsg" });
                if (!iobjRet)
                {
                    throw new Exception("初始化组件失败!");
                }
                #endregion

                #region 2.处理单据
                //校验参数
                string[] iParmNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                // Passed as domMsg; this method never reads it after the call.
                IXMLDOMDocument2 OutDomXml = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                string getTimsSql = string.Format("SELECT TOP 1 ufts FROM dbo.TransM  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, getTimsSql, null);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                object UfTs = dt.Rows[0]["ufts"].ToString();

                // Argument order must match iParmNames: voucher type, ID, error text, connection,
                // timestamp, message DOM, then three flags.
                object[] iParams = new object[] { VouchType.TransVouch, VouchId, errMsg, cnnFrom, UfTs, OutDomXml, bCheck, bBeforCheckStock, bList };
                ParameterModifier mod = new ParameterModifier(9);
                // Slots 2 to 8 are by-ref, covering the error text, connection, timestamp, message
                // DOM and the three flags.
                for (int i = 2; i < 9; i++)
                {
                    mod[i] = true;
                }
                ParameterModifier[] modifiers = { mod };
                iobjRet = (bool)objType.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, COObj, iParams, modifiers, null, iParmNames);

                //处理返回值
                if (!iobjRet)
                {
                    // The exception carries only the error text slot, even when it is blank.
                    throw new Exception(iParams[2].ToString());
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return iobjRet;
        }

        /// <summary>
        /// 删除调拨单
        /// </summary>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = ""; //错误消息
            bool iobjRet = false;
            try
            {
                #region  1.基础校验
                //基础校验:VouchId不能为空
                if (VouchId == 0)
                {
                    throw new Exception("货位调整单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == Convert.ToInt32(ObjectStateEnum.adStateClosed))
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //构建U8的登录对象
                Type UFDBtype = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");

                //2.初始化保存单据组件
                Type objType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                // Creation, IniLogin and the timestamp lookup follow the same order as in Verify;
                // the component needs IniLogin before Delete.
                object COObj = Activator.CreateInstance(objType);

                //初始化
                object[] iniLoginParams = new object[] { u8login, errMsg };
                iobjRet = (bool)objType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, COObj, iniLoginParams);
                if (!iobjRet)
                {
                    throw new Exception("初始化组件失败!");
                }

                #endregion

                #region 2.处理单据
                //校验参数
                string[] iParmNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                IXMLDOMDocument2 OutDomXml = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                string getTimsSql = string.Format("SELECT TOP 1 ufts FROM dbo.TransM  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, getTimsSql, null);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                object UfTs = dt.Rows[0]["ufts"].ToString();
                // Same nine-argument layout as UnVerify, so iParams[2] is the error text and
                // iParams[5] the message DOM after the call.
                object[] iParams = new object[] { VouchType.TransVouch, VouchId, errMsg, cnnFrom, UfTs, OutDomXml, bCheck, bBeforCheckStock, bList };
                ParameterModifier mod = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    mod[i] = true;
                }
                ParameterModifier[] modifiers = { mod };
                iobjRet = (bool)objType.InvokeMember("Delete", BindingFlags.InvokeMethod, null, COObj, iParams, modifiers, null, iParmNames);

                //处理返回值
                if (!iobjRet)
                {
                    // Non-blank error text is thrown as is; otherwise the message DOM in slot 5 is
                    // read for zeroout shortage rows.
                    if (!iParams[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(iParams[2].ToString());
                    }
                    else
                    {
                        OutDomXml = (IXMLDOMDocument2)iParams[5];
                        StringBuilder sb = new StringBuilder();
                        string strxml = OutDomXml.xml;
                        IXMLDOMNodeList nodes = OutDomXml.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode node in nodes)
                        {
                            IXMLDOMElement element = node as IXMLDOMElement;
                            sb.Append("【存货编码[" + element.getAttribute("cinvcode").ToString() + "]");
                            sb.Append(",存货名称[" + element.getAttribute("cinvname").ToString() + "]");
                            sb.Append(",单据数量[" + element.getAttribute("iquantity").ToString() + "]");
                            sb.Append(",单据件数[" + element.getAttribute("inum").ToString() + "]");
                            sb.Append(",现存数量[" + element.getAttribute("icurquantity").ToString() + "]");
                            sb.Append(",现存件数[" + element.getAttribute("icurnum").ToString() + "]");
                            sb.Append(",可用数量[" + element.getAttribute("iavaquantity").ToString() + "]");
                            sb.Append(",可用件数[" + element.getAttribute("iavanum").ToString() + "]");
                            sb.Append(",预计可用数量[" + element.getAttribute("iforquantity").ToString() + "]");
                            sb.Append(",预计可用件数[" + element.getAttribute("ifornum").ToString() + "]】");
                        }
                        // The shortage list is thrown without the prefix that Add puts on its
                        // message.
                        throw new Exception(sb.ToString());
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns true on success; every failure path throws before this return.
            return iobjRet;
        }




        #endregion

    }
}

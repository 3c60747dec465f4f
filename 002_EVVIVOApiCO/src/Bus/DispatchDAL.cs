/*
 * Creates, audits, unaudits and deletes U8 documents by loading COM components by name through
 * NormalDAL and calling them late-bound through reflection, over an ADODB connection and a login
 * object the caller passes in. Each method checks its inputs, builds a component, initialises it
 * with the login (IniLogin, or Init for the sales components), then calls one action with an
 * argument array whose by-reference slots are flagged with a ParameterModifier. Error text, new
 * IDs and message documents are read back from those same array slots after the call. Add builds
 * header and body XML from empty-result queries over kcsaleouth and kcsaleoutb before calling
 * Insert. Failures surface as exceptions, except in the six-argument Verify, which reports through
 * its ref string, and in Delete, which can return false without throwing.
 */
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.Common;
using static EVVIVO.Api.Model.ST.SaleOut;
using MSXML2;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EVVIVO.Api.CO.Bus

{
    /// <summary>
    /// Has no fields; every method builds its own component instances, so calls share only the
    /// connection and login object passed to them.
    /// </summary>
    public class DispatchDAL
    {
        //新增发货单
        public string[] Add(Head Head, List<Body> Body, object u8login, ADODB.Connection cnnFrom)
        {
            // The returned array has two slots: index 0 gets the new document ID and index 1 its
            // code as read back from RdRecord32; both stay empty strings until Insert succeeds.
            string strCode = "";
            string strError = "";
            string strNewId = "";
            string[] strReturn = new string[] { "", "" };
            try
            {
                if (u8login == null)
                {
                    throw new Exception("登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (Head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }
                // Only an empty list is rejected here; the row numbering and sign checks below
                // rely on at least one row being present.
                if (Body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }

                // These documents are replaced further down: header and body by query results, and
                // domMsg by a new instance just before Insert.
                MSXML2.DOMDocument DomHead = new MSXML2.DOMDocumentClass();
                MSXML2.DOMDocument domBody = new MSXML2.DOMDocumentClass();
                MSXML2.DOMDocument domMsg = new MSXML2.DOMDocumentClass();
                MSXML2.IXMLDOMElement oRowHead;

                //动态加载dll
                Type typeObject = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object objSaleOut = Activator.CreateInstance(typeObject);

                string[] paramsName = new string[] { "oLogin", "errMsg" };
                object[] paramsRegion = new object[] { u8login, strError };
                // Flagging slot 1 makes errMsg by-reference, so the component can write its
                // message back into paramsRegion; arguments bind by the names in paramsName, whose
                // order must match the array.
                ParameterModifier pm = new ParameterModifier(2);
                pm[1] = true;
                ParameterModifier[] pms = new ParameterModifier[] { pm };
                bool m_Return = (bool)typeObject.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objSaleOut, paramsRegion, pms, null, paramsName);
                if (!m_Return)
                {
                    throw new Exception("初始化保存单据组件失败");
                }
                object login = typeObject.InvokeMember("Login", BindingFlags.GetProperty, null, objSaleOut, null);

                Head.VT_ID = VouchVTID.SaleOut;
                //预处理表体数据
                if (Head.bIsRedVouch)
                {
                    // A red document may have no row with a positive quantity and a blue one no
                    // row with a negative quantity; zero passes either way, so a red document with
                    // rows -2 and 3 is refused because of the 3.
                    Body body = (from b in Body
                                 where b.iQuantity > 0
                                 select b).FirstOrDefault();
                    if (body != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    Body body = (from b in Body
                                 where b.iQuantity < 0
                                 select b).FirstOrDefault();
                    if (body != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }

                //行号
                if (!Body.FirstOrDefault().irowno.HasValue)//无行号
                {
                    // Only the first row decides: if it has no irowno, every row is renumbered
                    // from 1 in list order, so three rows become 1, 2 and 3; if it has one, all
                    // rows keep the numbers they carry.
                    for (int i = 1; i <= Body.Count; i++)
                    {
                        Body[i - 1].irowno = i;
                    }
                }

                //构建xml语句
                string strSql = "select '' as editprop,m.* from kcsaleouth m with(nolock) where 1=2";
                // The 1=2 filter returns no rows, so the XML carries only the kcsaleouth column
                // layout plus a leading editprop column, and the header values are then put into
                // it from Head.
                DomHead = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);
                U8APIHelper.ConvertU8HeadXML<Head>(DomHead, Head);


                //是否有单据号
                if (!string.IsNullOrEmpty(Head.cCode))
                {
                    //使用传递进来的单号
                    strCode = Head.cCode;
                }
                else//让系统自动生成
                {
                    // When no code is passed in, the next free number after the code of the most recently made
                    // RdRecord32 document is taken. The date-based pattern is used only when that
                    // table has no rows.
                    strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord32 WITH(NOLOCK) ORDER BY dnmaketime  DESC";
                    // An empty or null result falls through to the fallback pattern.
                    DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        strCode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord32", "cCode", Convert.ToString(dt.Rows[0]["cCode"]));
                    }
                    else
                    {
                        // The fallback is XSCK, then the header date as eight yyyyMMdd digits,
                        // then 0001.
                        strCode = "XSCK" + Head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }

                // Relies on the header conversion having left a row in the document; if none is
                // found, oRowHead is null and setAttribute throws.
                oRowHead = (MSXML2.IXMLDOMElement)DomHead.selectSingleNode("//rs:data/z:row");
                oRowHead.setAttribute("ccode", strCode);//单据号
                // The barcode is ||st|, then the sale-out voucher type, a bar, and the code chosen
                // above.
                oRowHead.setAttribute("csysbarcode", "||st|" + VouchType.SaleOutVouch + "|" + strCode);//发货号

                //构造表体xml内容
                string sTempTableName, sTempOnCond = "";

                // The table text and join condition returned for key 0303 and part B are spliced
                // into the body query, so any extra columns appear in the body XML as well.
                NormalDAL.GetExtraTableInfo("0303", "B", cnnFrom, out sTempTableName, out sTempOnCond);
                strSql = string.Format("select '' as editprop,kcsaleoutb.* {0} from kcsaleoutb  with(nolock) {1} where 1=2", sTempTableName, sTempOnCond);
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);
                U8APIHelper.ConvertU8BodyXML<Body>(domBody, Body);
                domMsg = new MSXML2.DOMDocumentClass();

                //调用保存方法
                paramsName = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                // These flags go to Insert unchanged, except that bIsRedVouch mirrors the header's
                // red flag.
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bIsRedVouch = Head.bIsRedVouch;
                bool bReMote = false;
                string sAddedState = "";
                string strNewKeys = "";
                strError = "";

                // Slot 3 (domPosition) receives the empty strError value, and slot 6 starts as an
                // empty string; that slot is where Insert writes the new ID.
                object[] param = new object[] { VouchType.SaleOutVouch, DomHead, domBody, strError, strError, cnnFrom, strNewKeys, domMsg, bCheck, bBeforCheckStock, bIsRedVouch, sAddedState, bReMote };
                pm = new ParameterModifier(13);
                // Slots 4 to 9, errMsg through bBeforCheckStock, are by-reference, so the error
                // text, new ID and message document come back in param[4], param[6] and param[7].
                for (int i = 4; i < 10; i++)
                {
                    pm[i] = true;
                }
                pms = new ParameterModifier[] { pm };
                m_Return = (bool)typeObject.InvokeMember("Insert", BindingFlags.InvokeMethod, null, objSaleOut, param, pms, null, paramsName);

                if (!m_Return)
                {
                    // A non-blank errMsg wins; only when it is blank is the message document
                    // searched for stock-availability rows.
                    if (!param[4].ToString().Trim().Equals(""))
                    {
                        throw new Exception(param[4].ToString());
                    }
                    else//返回是否可用量检查报错
                    {
                        domMsg = (MSXML2.DOMDocument)param[7];
                        StringBuilder sb = new StringBuilder();
                        string strMsg = domMsg.xml;
                        // Each row under zeroout becomes one bracketed segment giving inventory
                        // code and name, document quantity and pieces, and the current, available
                        // and expected quantity and pieces.
                        IXMLDOMNodeList nodes = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode node in nodes)
                        {
                            IXMLDOMElement el = node as IXMLDOMElement;
                            sb.Append("【存货编码[" + el.getAttribute("cinvcode").ToString() + "]");
                            sb.Append(",存货名称[" + el.getAttribute("cinvname").ToString() + "]");
                            sb.Append(",单据数量[" + el.getAttribute("iquantity").ToString() + "]");
                            sb.Append(",单据件数[" + el.getAttribute("inum").ToString() + "]");
                            sb.Append(",现存数量[" + el.getAttribute("icurquantity").ToString() + "]");
                            sb.Append(",现存件数[" + el.getAttribute("icurnum").ToString() + "]");
                            sb.Append(",可用数量[" + el.getAttribute("iavaquantity").ToString() + "]");
                            sb.Append(",可用件数[" + el.getAttribute("iavanum").ToString() + "]");
                            sb.Append(",预计可用数量[" + el.getAttribute("iforquantity").ToString() + "]");
                            sb.Append(",预计可用件数[" + el.getAttribute("ifornum").ToString() + "]】");

                        }
                        // Thrown even when no zeroout rows exist, in which case the message ends
                        // right after the colon.
                        throw new Exception("单据生成失败:" + sb.ToString());
                    }
                }

                // param[6] now holds the ID written back by Insert; it is appended as-is to the
                // lookup query.
                strNewId = param[6].ToString();//单据ID
                strReturn[0] = strNewId;
                strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord32 WITH(NOLOCK) WHERE ID=" + strNewId;
                DataTable dtre = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                // The code comes from the saved row rather than from strCode; if no row matches
                // the ID, Rows[0] throws.
                strReturn[1] = Convert.ToString(dtre.Rows[0]["cCode"]);





            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strReturn;
        }

        //审核单据
        public bool Verify(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            // Audits a dispatch document by ID through USERPCO.VoucherCO, returning true or
            // throwing with the component's message.
            string strError = "";
            bool m_Return = false;


            try
            {
                // Zero is the only ID rejected here; other values go on to the timestamp lookup.
                if (VouchId == 0)
                {
                    throw new Exception("单据ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                // State 0 is ADODB's closed state; the connection is opened here so both the
                // timestamp query and the component can use it.
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open();
                }

                Type typeObject = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object pcoObj = Activator.CreateInstance(typeObject);
                object[] paramsRegion = new object[] { u8login, strError };
                // Called without modifiers or names, so arguments bind by position and errMsg is
                // not read back.
                m_Return = (bool)typeObject.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion);
                if (!m_Return)
                {
                    throw new Exception("初始化组件失败!");
                }

                //临时xml数据,传递产生参数时会被清空
                string[] paramsName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                MSXML2.IXMLDOMDocument2 domTemp = new MSXML2.DOMDocumentClass();

                // The ufts of the Sales_FHD_T row is passed as TimeStamp; a missing row stops the
                // audit before the component is called.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.Sales_FHD_T WITH(NOLOCK) WHERE dlid = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var UfTs = dt.Rows[0]["ufts"].ToString();

                paramsRegion = new object[] { VouchType.DispatchList, VouchId, strError, cnnFrom, UfTs };
                ParameterModifier pm = new ParameterModifier(5);
                // Slots 2 to 4 (errMsg, cnnFrom, TimeStamp) are by-reference; after a failed
                // Verify, slot 2 holds the text used in the exception.
                for (int i = 2; i < 5; i++)
                {
                    pm[i] = true;
                }
                ParameterModifier[] pms = new ParameterModifier[] { pm };
                m_Return = (bool)typeObject.InvokeMember("Verify", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion, pms, null, paramsName);
                if (!m_Return)
                {
                    throw new Exception("审核单据失败:" + paramsRegion[2].ToString());
                }




            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Return;
        }

        /// <summary>
        ///发货单 审核
        /// </summary>
        /// <param name="dlid">发货单ID</param>
        /// <param name="conn">U8数据库连接</param>
        /// <param name="u8login">U8Login对象</param>
        /// <param name="bVerify">审批还是弃审</param>
        /// <param name="bRedVouch">是否红单</param>
        /// <param name="strError">返回错误消息</param>
        /// <returns></returns>
        public bool Verify(int dlid, ADODB.Connection conn, object u8login, bool bVerify, bool bRedVouch, ref string strError)
        {
            // Audits or unaudits according to bVerify through the sales components; exceptions
            // raised in the body are caught, giving false with the message in strError.
            bool bRet = false;
            Type objInterFace = null;
            object objInterFaceObj = null;

            try
            {
                DOMDocument xmlhead = new DOMDocument();
                DOMDocument xmlbody = new DOMDocument();
                // Both values follow bRedVouch: 10 and 03 for red, 9 and 01 for blue; the first
                // goes to the component's Init and the second to the extra-table lookup.
                int voucherType = bRedVouch ? 10 : 9;
                string cardnumber = bRedVouch ? "03" : "01";

                #region 明细账及计价方式
                if (u8login == null)
                {
                    throw new Exception("用户登录失败");
                }

                Type objTypeLogin = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                // LogState is read through the clsLogin type on the passed object, and any value
                // other than 0 counts as a failed login.
                string resultStr = objTypeLogin.InvokeMember("LogState", BindingFlags.GetProperty, null, u8login, null).ToString();
                if (!resultStr.Equals("0"))
                {
                    throw new Exception("用户登录失败");
                }

                objInterFace = NormalDAL.CreateComTypeFromString("USSAServer.clsSystem");
                objInterFaceObj = Activator.CreateInstance(objInterFace);
                // The system object is initialised with the login and then INIMySAInfor before it
                // is handed to the verification component's Init.
                objInterFace.InvokeMember("Init", BindingFlags.InvokeMethod, null, objInterFaceObj, new object[] { u8login });
                objInterFace.InvokeMember("INIMySAInfor", BindingFlags.InvokeMethod, null, objInterFaceObj, null);
                #endregion

                #region 审核
                Type objInterFace_A = NormalDAL.CreateComTypeFromString("VoucherCO_Sa.ClsVoucherCO_SA");
                object objInterFaceObj_A = Activator.CreateInstance(objInterFace_A);

                string strErrA = "";
                objInterFace_A.InvokeMember("Init", BindingFlags.InvokeMethod, null, objInterFaceObj_A, new object[] { voucherType, u8login, conn, "CS", objInterFaceObj });
                // bManualTrans is set on the system object only after the verification component
                // has received it.
                objInterFace.InvokeMember("bManualTrans", BindingFlags.SetProperty, null, objInterFaceObj, new object[] { true });

                string sTempTableName, sTempOnCond;
                NormalDAL.GetExtraTableInfo(cardnumber, "T", conn, out sTempTableName, out sTempOnCond);
                // The header XML is the Sales_FHD_T row for dlid, joined with the extra table
                // found above.
                string strSql = string.Format(@"select '' as editprop,sales_fhd_t.* {0} from Sales_FHD_T with(nolock) {1} where sales_fhd_t.dlid={2}", sTempTableName, sTempOnCond, dlid);
                xmlhead = DBhelper.ExecuteAdodbXML(conn, strSql);
                // VerifyVouch returns an error string, and an empty or null result means success.
                strErrA = (string)objInterFace_A.InvokeMember("VerifyVouch", BindingFlags.InvokeMethod, null, objInterFaceObj_A, new object[] { xmlhead, bVerify });
                if (!string.IsNullOrEmpty(strErrA))
                {
                    throw new Exception(strErrA);
                }
                #endregion
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                // Only the message is kept; the caller sees false and strError, not the exception.
                strError = ex.Message;
            }
            finally
            {
                // The sales-system object is closed on every path once it was made.
                if (objInterFaceObj != null)
                    objInterFace.InvokeMember("CloseSys", BindingFlags.InvokeMethod, null, objInterFaceObj, null);
            }


            return bRet;
        }

        //弃审单据
        public bool UnVerify(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            // Unaudits a dispatch document by ID through USERPCO.VoucherCO, and refuses when an
            // approval flow is enabled.
            string strError = "";
            bool m_Return = false;


            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open();
                }

                NormalDAL dal = new NormalDAL();
                // The userToken property is read from the login through NormalDAL and passed to
                // the audit service.
                string UserToken = dal.InvokeProperty(u8login, "userToken");
                string stGroup = VouchCardNumber.SaleOut;
                string actCode = stGroup + ".Submit";
                Type objAudService = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                object audServiceObj = Activator.CreateInstance(objAudService);
                object[] paramsData = new object[] { stGroup, actCode, UserToken, strError };
                // Asks about group VouchCardNumber.SaleOut and action group plus .Submit; a true
                // result aborts, so this path only serves documents with no enabled flow.
                m_Return = (bool)objAudService.InvokeMember("IsFlowEnabled2", BindingFlags.InvokeMethod, null, audServiceObj, paramsData);
                if (m_Return)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!");
                }

                Type typeObject = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object pcoObj = Activator.CreateInstance(typeObject);
                string[] paramsName = new string[] { "oLogin", "errMsg" };
                object[] paramsRegion = new object[] { u8login, strError };
                ParameterModifier pm = new ParameterModifier(2);
                pm[1] = true;
                ParameterModifier[] pms = new ParameterModifier[] { pm };
                // Same by-reference errMsg setup as Add, binding by name.
                m_Return = (bool)typeObject.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion, pms, null, paramsName);
                if (!m_Return)
                {
                    throw new Exception("初始化组件失败!");
                }

                paramsName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                MSXML2.IXMLDOMDocument2 domTemp = new MSXML2.DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                // As in Verify, a missing Sales_FHD_T row stops the call before the component
                // runs.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.Sales_FHD_T WITH(NOLOCK) WHERE dlid = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var UfTs = dt.Rows[0]["ufts"].ToString();

                paramsRegion = new object[] { VouchType.DispatchList, VouchId, strError, cnnFrom, UfTs, domTemp, bCheck, bBeforCheckStock, bList };
                pm = new ParameterModifier(9);
                // Slots 2 to 8, errMsg through bList, are by-reference; domTemp is a fresh empty
                // document in the domMsg slot.
                for (int i = 2; i < 9; i++)
                {
                    pm[i] = true;
                }
                pms = new ParameterModifier[] { pm };
                m_Return = (bool)typeObject.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion, pms, null, paramsName);
                if (!m_Return)
                {
                    // The message is slot 2 as written back by UnVerify, which may be empty text.
                    throw new Exception(paramsRegion[2].ToString());
                }





            }
            catch (Exception ex)
            {
                throw ex;
            }
            return m_Return;
        }
        //删除单据
        public bool Delete(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            // Deletes a sale-out document by kcsaleouth id through USERPCO.VoucherCO.
            string strError = "";
            bool m_Return = false;


            try
            {
                //检查参数
                if (VouchId == 0)
                {
                    throw new Exception("单据ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open();
                }

                //销售管理.Delete
                Type objTypeLogin = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                Type typeObject = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");

                object pcoObj = Activator.CreateInstance(typeObject);


                object[] paramsRegion = new object[] { u8login, strError };
                // Bound by position without modifiers, so errMsg from IniLogin is not read back.
                m_Return = (bool)typeObject.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion);
                if (!m_Return)
                {
                    throw new Exception("初始化组件失败!");
                }

                //临时xml数据,传递产生参数时会被清空
                string[] paramsName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                MSXML2.IXMLDOMDocument2 domTemp = new MSXML2.DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                // The timestamp comes from kcsaleouth by id, unlike the audit methods, which read
                // Sales_FHD_T by dlid.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcsaleouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var UfTs = dt.Rows[0]["ufts"].ToString();

                paramsRegion = new object[] { VouchType.SaleOutVouch, VouchId, strError, cnnFrom, UfTs, domTemp, bCheck, bBeforCheckStock, bList };
                ParameterModifier pm = new ParameterModifier(9);
                // Slots 2 to 8 are by-reference, matching the UnVerify call layout.
                for (int i = 2; i < 9; i++)
                {
                    pm[i] = true;
                }
                ParameterModifier[] pms = new ParameterModifier[] { pm };
                m_Return = (bool)typeObject.InvokeMember("Delete", BindingFlags.InvokeMethod, null, pcoObj, paramsRegion, pms, null, paramsName);
                if (!m_Return)
                {
                    // A failed Delete throws only when slot 2 holds non-blank text; otherwise the
                    // false result is returned to the caller.
                    if (!paramsRegion[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(paramsRegion[2].ToString());
                    }
                }




            }
            catch (Exception ex)
            {
                throw ex;
            }


            return m_Return;
        }
    }
}

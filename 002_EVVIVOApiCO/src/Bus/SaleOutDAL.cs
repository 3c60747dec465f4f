/*
 * Creates, audits, un-audits and deletes sales-out documents by calling a COM voucher component
 * late-bound through reflection InvokeMember. Each method first initialises the component with the
 * caller's login object through IniLogin, then makes one call. Add builds head and body ADO XML
 * documents from empty-schema queries and fills them from the models. Verify, UnVerify and Delete
 * read the row's ufts value and pass it with the id. Arguments marked by-reference with
 * ParameterModifier are written back into the argument array, which is how error text, the new id
 * and the message document are read after each call.
 */
using ADODB;
using EVVIVO.Api.CO.Tool;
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
    public class SaleOutDAL
    {
/// <summary>
/// 保存销售出库单
/// </summary>
/// <param name="cnnFrom">数据库连接</param>
/// <returns>返回新增之后的单据Id和单据号</returns>
        public string[] Add(Model.ST.SaleOut.Head Head, List<Body> Body, object u8login, Connection cnnFrom)
        {
            // Returns { new id, stored code }. It only returns after a successful Insert, because
            // every failure throws.
            string voucherCode = "";
            // This variable is never updated itself; the component writes its text into the
            // by-reference slot of the argument arrays.
            string errMsg = "";
            string errContent = "";
            string[] resultMsg = new string[] { "", "" };
            try
            {
                //检测或者初始化数据
                if (u8login == null) { throw new Exception("登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                if (Head == null) { throw new Exception("单据表头数据不能为空!"); }
                // Also guarantees at least one row for the FirstOrDefault call used for row
                // numbering below.
                if (Body.Count == 0) { throw new Exception("单据表体数据不能为空!"); }
                DOMDocument domHead = new DOMDocumentClass();
                DOMDocument domBody = new DOMDocumentClass();


                DOMDocument domMsg = new DOMDocumentClass();
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object voucherCo = Activator.CreateInstance(type);
                string[] sParamNames = new String[] { "oLogin", "errMsg" };
                object[] sParamValues = { u8login, errMsg };
                // Index 1 (errMsg) is marked by-reference so IniLogin can write into
                // sParamValues[1], and the names make binding go by parameter name.
                ParameterModifier paramArr = new ParameterModifier(2);
                paramArr[1] = true;
                ParameterModifier[] paramModifierArr = { paramArr };
                bool result = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr, null, sParamNames);
                if (!result)
                {
                    throw new Exception("初始化保存单据组件失败");
                }
                object LoginProperty = type.InvokeMember("Login", BindingFlags.GetProperty, null, voucherCo, null);
                // Set before the head model is converted, so the value goes into the head XML.
                Head.VT_ID = Model.Common.VouchVTID.SaleOut;
                // Zero quantities pass both checks. A red document rejects any positive row and a
                // blue one rejects any negative row, so rows of 5 and -2 fail either way.
                if (Head.bIsRedVouch)//检测出库数据正确性
                {
                    //红单验证
                    if (Body.Where(b => b.iQuantity > 0).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    if (Body.Where(b => b.iQuantity < 0).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }
                // Numbering runs only when the first row has no irowno. Every row is then numbered
                // 1..Count in list order, so three rows become 1, 2, 3 and any values on later
                // rows are overwritten. If the first row already has a number, later rows are left
                // as they are.
                if (Body.FirstOrDefault().irowno == null)
                {
                    //自动设定行号
                    for (int r = 1; r <= Body.Count; r++)
                    {
                        Body[r - 1].irowno = r;
                    }
                }
                //拼接单据XML;
                string query = "select '' as editprop,m.* from kcsaleouth m with(nolock) where 1=2";
                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, query);
                //将模型数据附加到xml
                U8APIHelper.ConvertU8HeadXML<Head>(domHead, Head);

                if (!string.IsNullOrEmpty(Head.cCode))//如果单据号写了则使用
                {
                    voucherCode = Head.cCode;
                }
                else
                {
                    // Takes the next free number after the code of the most recently made document when
                    // the caller gave none; the insert call below may assign the final code, which
                    // is why it is read back afterwards.
                    query = "SELECT TOP 1 cCode FROM dbo.RdRecord32 WITH(NOLOCK) ORDER BY dnmaketime  DESC";
                    DataTable dtId = DBhelper.ExecuteReturnDt(cnnFrom, query);
                    if (dtId != null && dtId.Rows.Count > 0)
                    {
                        voucherCode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord32", "cCode", Convert.ToString(dtId.Rows[0]["cCode"]));
                    }
                    else
                    {
                        // Used when RdRecord32 has no rows: the prefix XSCK, the head date as
                        // yyyyMMdd, then 0001.
                        voucherCode = "XSCK" + Head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }
                // The chosen code is written into the head row's ccode, replacing whatever the
                // conversion put there. The same code is embedded in csysbarcode as ||st|<voucher
                // type>|<code>.
                IXMLDOMElement domHeadEle = domHead.selectSingleNode("//rs:data/z:row") as IXMLDOMElement;
                domHeadEle.setAttribute("ccode", voucherCode);
                domHeadEle.setAttribute("csysbarcode", "||st|" + Model.Common.VouchType.SaleOutVouch + "|" + voucherCode);
                string strFieldsB = "";
                string strJoinB = "";
                // The extra fields and join are spliced around kcsaleoutb, so the body schema
                // includes any extra columns the body conversion can fill.
                NormalDAL.GetExtraTableInfo("0303", "B", cnnFrom, out strFieldsB, out strJoinB);
                query = string.Format("select '' as editprop,kcsaleoutb.* {0} from kcsaleoutb  with(nolock) {1} where 1=2", strFieldsB, strJoinB);
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, query);
                U8APIHelper.ConvertU8BodyXML<Body>(domBody, Body);
                DOMDocument VouchDoc = new DOMDocumentClass();
                // These names must stay in step with the values array below, because later code
                // reads fixed indices: errMsg at 4, VouchId at 6 and the message document at 7.
                sParamNames = new String[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bIsRedVouch = Head.bIsRedVouch;
                bool bReMote = false;
                string AddedState = "";
                string VouchId = "";
                string domPosition = "";//门店信息设置
                sParamValues = new object[] { Model.Common.VouchType.SaleOutVouch, domHead, domBody, domPosition, errMsg, cnnFrom, VouchId, VouchDoc, bCheck, bBeforCheckStock, bIsRedVouch, AddedState, bReMote };
                // Indices 4 to 9 (errMsg through bBeforCheckStock) are by-reference. The first
                // four arguments and bIsRedVouch, sAddedState and bReMote go by value.
                paramArr = new ParameterModifier(13);
                for (int i = 4; i < 10; i++)
                {
                    paramArr[i] = true;
                }
                paramModifierArr = new ParameterModifier[] { paramArr };
                result = (bool)type.InvokeMember("Insert", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr, null, sParamNames);
                if (!result)
                {
                    // Non-blank error text in slot 4 wins. The message document from slot 7 is
                    // inspected only when that text is blank.
                    if (!sParamValues[4].ToString().Trim().Equals(""))
                    {
                        throw new Exception(sParamValues[4].ToString());
                    }
                    else
                    {
                        VouchDoc = (DOMDocument)sParamValues[7];
                        StringBuilder alertMsg = new StringBuilder();
                        errContent = VouchDoc.xml;
                        // Each zeroout row is reported with its item code and name, plus the
                        // document, on-hand, available and expected-available quantities and piece
                        // counts. All rows are joined into one exception message, and with no such
                        // rows only the prefix remains.
                        IXMLDOMNodeList nodes = VouchDoc.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode item in nodes)
                        {
                            IXMLDOMElement ele = item as IXMLDOMElement;
                            alertMsg.Append("【存货编码[" + ele.getAttribute("cinvcode").ToString() + "]");
                            alertMsg.Append(",存货名称[" + ele.getAttribute("cinvname").ToString() + "]");
                            alertMsg.Append(",单据数量[" + ele.getAttribute("iquantity").ToString() + "]");
                            alertMsg.Append(",单据件数[" + ele.getAttribute("inum").ToString() + "]");
                            alertMsg.Append(",现存数量[" + ele.getAttribute("icurquantity").ToString() + "]");
                            alertMsg.Append(",现存件数[" + ele.getAttribute("icurnum").ToString() + "]");
                            alertMsg.Append(",可用数量[" + ele.getAttribute("iavaquantity").ToString() + "]");
                            alertMsg.Append(",可用件数[" + ele.getAttribute("iavanum").ToString() + "]");
                            alertMsg.Append(",预计可用数量[" + ele.getAttribute("iforquantity").ToString() + "]");
                            alertMsg.Append(",预计可用件数[" + ele.getAttribute("ifornum").ToString() + "]】");
                        }
                        throw new Exception("单据生成失败:" + alertMsg.ToString());
                    }
                }
                // The new id comes back through by-reference slot 6.
                VouchId = sParamValues[6].ToString();
                resultMsg[0] = VouchId;
                query = "SELECT TOP 1 cCode FROM dbo.RdRecord32 WITH(NOLOCK) WHERE ID=" + VouchId;
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, query);
                // Convert.ToString turns a DBNull cCode into an empty string rather than throwing.
                resultMsg[1] = Convert.ToString(dt.Rows[0]["cCode"]);
            }
            catch (Exception ex)
            {
                // Validation and component failures all leave the method as exceptions, so callers
                // never get a partial result.
                throw ex;
            }
            return resultMsg;
        }

        /// <summary>
        /// Returns true only when no approval flow is enabled and the component's Verify succeeds;
        /// every other path throws.
        /// </summary>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool result = false;
            try
            {
                // Only 0 is rejected here. Any other id that matches no row fails at the ufts
                // lookup below.
                if (VouchId == 0) { throw new Exception("单据ID不能为空!"); }
                if (u8login == null) { throw new Exception("U8登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                // A closed connection is opened because it is queried for ufts and passed to the
                // component; an open one is used as it is.
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }
                NormalDAL normalDal = new NormalDAL();
                // The login's userToken is read through NormalDAL.InvokeProperty and passed to the
                // approval check.
                string szID = normalDal.InvokeProperty(u8login, "userToken");
                string szCardNumber = Model.Common.VouchCardNumber.SaleOut;
                string szRelationID = szCardNumber + ".Submit";
                Type clientType = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                object clientObj = Activator.CreateInstance(clientType);
                // These arguments are passed by position without modifiers, so only the boolean
                // result of IsFlowEnabled2 is used.
                object[] args = new object[] { szCardNumber, szRelationID, szID, errMsg };
                result = (bool)clientType.InvokeMember("IsFlowEnabled2",
                    System.Reflection.BindingFlags.InvokeMethod, null, clientObj, args);
                // True means an approval flow is enabled for the card's Submit relation, and the
                // direct audit is refused.
                if (result) { throw new Exception("单据已启用审批流,不能使用当前接口审核单据!"); }
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object voucherCo = Activator.CreateInstance(type);
                object[] sParamValues = { u8login, errMsg };
                // Unlike in Add, IniLogin is called by position with no by-reference marker here,
                // and only its boolean result decides whether to continue.
                result = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, voucherCo, sParamValues);
                if (!result) { throw new Exception("初始化组件失败!"); }
                String[] sParamNames1 = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                IXMLDOMDocument2 doc = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;
                // Reading ufts first confirms the document exists and supplies the TimeStamp
                // argument as text.
                string sql2 = string.Format("SELECT TOP 1 ufts FROM dbo.KCSaleOutH WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable ad = DBhelper.ExecuteReturnDt(cnnFrom, sql2);
                if (ad.Rows.Count == 0) { throw new Exception("单据不存在请检查!"); }
                Object timeStamp = ad.Rows[0]["ufts"].ToString();
                sParamValues = new object[] { Model.Common.VouchType.SaleOutVouch, VouchId, errMsg, cnnFrom, timeStamp, doc, bCheck, bBeforCheckStock, bList };

                // Indices 2 to 8 (errMsg through bList) are by-reference, while sVouchType and
                // VouchId go by value. Error text is read back from index 2 and the message
                // document from index 5.
                ParameterModifier paramArr1 = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    paramArr1[i] = true;
                }
                ParameterModifier[] paramModifierArr1 = { paramArr1 };
                result = (bool)type.InvokeMember("Verify", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr1, null, sParamNames1);
                if (!result)
                {
                    // As in Add, error text takes precedence over the message document.
                    if (!sParamValues[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(sParamValues[2].ToString());
                    }
                    doc = (IXMLDOMDocument2)sParamValues[5];
                    StringBuilder alertMsg = new StringBuilder();
                    errMsg = doc.xml;
                    // The same zeroout rows are listed as in Add, but this message has no prefix.
                    IXMLDOMNodeList nodes = doc.selectNodes("//rs:data/zeroout/z:row");
                    foreach (IXMLDOMNode item in nodes)
                    {
                        IXMLDOMElement ele = item as IXMLDOMElement;
                        alertMsg.Append("【存货编码[" + ele.getAttribute("cinvcode").ToString() + "]");
                        alertMsg.Append(",存货名称[" + ele.getAttribute("cinvname").ToString() + "]");
                        alertMsg.Append(",单据数量[" + ele.getAttribute("iquantity").ToString() + "]");
                        alertMsg.Append(",单据件数[" + ele.getAttribute("inum").ToString() + "]");
                        alertMsg.Append(",现存数量[" + ele.getAttribute("icurquantity").ToString() + "]");
                        alertMsg.Append(",现存件数[" + ele.getAttribute("icurnum").ToString() + "]");
                        alertMsg.Append(",可用数量[" + ele.getAttribute("iavaquantity").ToString() + "]");
                        alertMsg.Append(",可用件数[" + ele.getAttribute("iavanum").ToString() + "]");
                        alertMsg.Append(",预计可用数量[" + ele.getAttribute("iforquantity").ToString() + "]");
                        alertMsg.Append(",预计可用件数[" + ele.getAttribute("ifornum").ToString() + "]】");
                    }
                    throw new Exception(alertMsg.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        
        /// <summary>
        /// Follows the Verify sequence but calls UnVerify. Here IniLogin uses named arguments with
        /// errMsg by reference, as in Add.
        /// </summary>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool result = false;
            try
            {
                if (VouchId == 0) { throw new Exception("其他入库单ID不能为空!"); }
                if (u8login == null) { throw new Exception("U8登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }
                NormalDAL normalDal = new NormalDAL();
                string szID = normalDal.InvokeProperty(u8login, "userToken");
                string szCardNumber = Model.Common.VouchCardNumber.SaleOut;
                string szRelationID = szCardNumber + ".Submit";
                Type clientType = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                object clientObj = Activator.CreateInstance(clientType);
                object[] args = new object[] { szCardNumber, szRelationID, szID, errMsg };
                result = (bool)clientType.InvokeMember("IsFlowEnabled2",
                    System.Reflection.BindingFlags.InvokeMethod, null, clientObj, args);
                // The same approval check as Verify, with its own refusal message.
                if (result) { throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!"); }
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object voucherCo = Activator.CreateInstance(type);
                string[] sParamNames = new String[] { "oLogin", "errMsg" };
                object[] sParamValues = { u8login, errMsg };
                ParameterModifier paramArr = new ParameterModifier(2);
                paramArr[1] = true;
                ParameterModifier[] paramModifierArr = { paramArr };
                result = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr, null, sParamNames);
                if (!result)
                {
                    throw new Exception("初始化组件失败!");
                }
                sParamNames = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                IXMLDOMDocument2 doc = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;
                // Confirms the row exists and supplies its ufts as the TimeStamp argument.
                string sql2 = string.Format("SELECT TOP 1 ufts FROM dbo.kcsaleouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable ad = DBhelper.ExecuteReturnDt(cnnFrom, sql2);
                if (ad.Rows.Count == 0) { throw new Exception("单据不存在请检查!"); }
                Object timeStamp = ad.Rows[0]["ufts"].ToString();
                sParamValues = new object[] { Model.Common.VouchType.SaleOutVouch, VouchId, errMsg, cnnFrom, timeStamp, doc, bCheck, bBeforCheckStock, bList };

                // The by-reference layout matches Verify, so index 2 holds any error text after
                // the call.
                ParameterModifier paramArr1 = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    paramArr1[i] = true;
                }
                ParameterModifier[] paramModifierArr1 = { paramArr1 };
                result = (bool)type.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr1, null, sParamNames);
                if (!result)
                {
                    // On failure only slot 2 is used, with no fallback to the message document;
                    // blank text yields an exception with a blank message.
                    throw new Exception(sParamValues[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        
        /// <summary>
        /// Runs the same login, ufts and by-reference steps as Verify, but without the
        /// approval-flow check.
        /// </summary>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool result = false;
            try
            {
                if (VouchId == 0) { throw new Exception("单据ID不能为空!"); }
                if (u8login == null) { throw new Exception("U8登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }
                Type loginType = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object voucherCo = Activator.CreateInstance(type);
                object[] sParamValues = { u8login, errMsg };
                result = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, voucherCo, sParamValues);
                if (!result) { throw new Exception("初始化组件失败!"); }
                String[] sParamNames1 = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                IXMLDOMDocument2 doc = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;
                // Confirms the row exists and supplies its ufts as the TimeStamp argument.
                string sql2 = string.Format("SELECT TOP 1 ufts FROM dbo.kcsaleouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable ad = DBhelper.ExecuteReturnDt(cnnFrom, sql2);
                if (ad.Rows.Count == 0) { throw new Exception("单据不存在请检查!"); }
                Object timeStamp = ad.Rows[0]["ufts"].ToString();
                sParamValues = new object[] { Model.Common.VouchType.SaleOutVouch, VouchId, errMsg, cnnFrom, timeStamp, doc, bCheck, bBeforCheckStock, bList };

                ParameterModifier paramArr1 = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    paramArr1[i] = true;
                }
                ParameterModifier[] paramModifierArr1 = { paramArr1 };
                // The argument order and by-reference layout match Verify's.
                result = (bool)type.InvokeMember("Delete", BindingFlags.InvokeMethod, null, voucherCo, sParamValues, paramModifierArr1, null, sParamNames1);
                if (!result)
                {
                    // If the component returns false with blank error text, nothing is thrown and
                    // false reaches the caller. This is the only method in the class that can
                    // return false.
                    if (!sParamValues[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(sParamValues[2].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
    }
}

/*
 * Adds, verifies, unverifies and deletes vouchers of type VouchType.OtherOutVouch by driving a COM
 * voucher component, created from its ProgID string, over an ADO connection the caller supplies.
 * Each method makes a fresh component instance and calls IniLogin with the caller's login object.
 * It then calls one operation through reflection, using named arguments and ParameterModifier
 * flags so that by-ref outputs such as errMsg, VouchId and domMsg are written back into the
 * argument array. Add builds the head and body as ADO-persisted XML from empty schema queries,
 * fills them from the models, picks a voucher code, and returns the new ID and the stored code.
 * Verify, UnVerify and Delete first read the voucher's ufts value, which also confirms the ID
 * exists, and pass it on as TimeStamp. Every failure reaches the caller as an exception; where the
 * component returns stock-shortage rows, they become the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ADODB;
using System.Reflection;
using MSXML2;
using System.Data;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.Common;
using static EVVIVO.Api.Model.ST.OtherOut;
using EVVIVO.Api.Model.ST;
using System.Diagnostics;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// 其他出库
    /// </summary>
    public class OtherOutDAL
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="r09Head"></param>
        /// <param name="r09Body"></param>
        /// <param name="r09Pos"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns>ID/单据号</returns>
        public string[] Add(Head r09Head, List<Body> r09Body, InvPosition r09Pos, object u8login, Connection cnnFrom)
        {
            // cCode holds the voucher code chosen further down. IDCode is the two-element result:
            // slot 0 gets the new voucher ID and slot 1 its code as stored.
            string cCode = "";
            string errMsg = "";
            string Position = "";
            string[] IDCode = { "", "" };
            // These checks run before any COM object is created, so a missing login, a missing
            // connection, a missing head or an empty body list each fails at once with its own
            // message.
            if (u8login == null)
            {
                throw new Exception("U8登陆对象尚未构建!");
            }
            if (cnnFrom == null)
            {
                throw new Exception("数据库尚未初始化!");
            }
            if (r09Head == null)
            {
                throw new Exception("单据表头数据不能为空!");
            }
            if (r09Body.Count == 0)
            {
                throw new Exception("单据表体数据不能为空!");
            }

            DOMDocument domHead;
            DOMDocument domBody;
            DOMDocument domPosition;

            // domHead and domBody are replaced later by the XML from the schema queries. For the
            // domPosition argument of Insert, the empty string Position is passed.
            domHead = new DOMDocumentClass();
            domBody = new DOMDocumentClass();
            domPosition = new DOMDocumentClass();
            try
            {
                Type ObjectType;
                object ObjectValue;
                string[] ArgName;
                object[] ArgValue;
                ParameterModifier ArgModifier;
                ParameterModifier[] ArgModifiers;
                Boolean blnRet;
                object oLogin;
                string strSql;

                // A new component instance is made on every call, so no component state is shared
                // between calls or between the methods of this class.
                ObjectType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                ObjectValue = Activator.CreateInstance(ObjectType);
                // IniLogin is bound by parameter name. The modifier marks position 1 (errMsg) as
                // by-ref so the component can write a message back into ArgValue[1]. A false
                // result stops the method before any voucher data is built.
                ArgName = new string[] { "oLogin", "errMsg" };
                ArgValue = new object[] { u8login, errMsg };
                ArgModifier = new ParameterModifier(2);
                ArgModifier[1] = true;
                ArgModifiers = new ParameterModifier[] { ArgModifier };
                blnRet = (bool)ObjectType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, ArgModifiers, null, ArgName);
                if (!blnRet)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }
                oLogin = ObjectType.InvokeMember("Login", BindingFlags.GetProperty, null, ObjectValue, null);
                // The voucher type id is set on the head whatever the caller passed, so the head
                // XML always carries this voucher type.
                r09Head.VT_ID = VouchVTID.OtherOutVouch;

                // Sign rule: a red voucher may only have quantities of zero or less, and a blue
                // one only zero or more. For example, a blue voucher with body quantities 5 and -2
                // is rejected because of the -2 row. A quantity of 0 passes either check.
                if (r09Head.bIsRedVouch == true)
                {
                    var r = r09Body.Where(b => b.iQuantity > 0).FirstOrDefault();

                    if (r != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    var r = r09Body.Where(b => b.iQuantity < 0).FirstOrDefault();

                    if (r != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }
                // Rows are numbered only when the first body row has no irowno. In that case every
                // row is numbered from 1 in list order, overwriting any value on later rows. Three
                // rows with a null first irowno become 1, 2 and 3. If the first row already has a
                // number, no row is changed.
                if (!r09Body.FirstOrDefault().irowno.HasValue)
                {
                    for (int i = 1; i <= r09Body.Count; i++)
                    {
                        r09Body[i - 1].irowno = i;
                    }
                }

                // The 1=2 condition returns no rows, so the query yields only the head table's
                // column layout as ADO-persisted XML, with an empty editprop column in front.
                // ConvertU8HeadXML then writes r09Head into that document.
                strSql = "select '' as editprop,m.* from KCOtherOutH m with(nolock) where 1=2";
                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);
                U8APIHelper.ConvertU8HeadXML<Head>(domHead, r09Head);

                // When the caller supplies a code, it is used as given. Otherwise the code is the
                // next free number after the most recently made record's, or a date-based default when the table
                // is empty.
                if (!String.IsNullOrEmpty(r09Head.cCode))  //单号存在则用传入的
                {
                    cCode = r09Head.cCode;
                }
                else
                {
                    // The most recent code is found by make time, not by code order, and
                    // NextVouchCode derives the next code from it.
                    strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord09 WITH(NOLOCK) ORDER BY dnmaketime  DESC";
                    DataTable temp = DBhelper.ExecuteReturnDt(cnnFrom, strSql);

                    if (temp != null && temp.Rows.Count > 0)
                    {
                        cCode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord09", "cCode", Convert.ToString(temp.Rows[0]["cCode"]));
                    }
                    else
                    {
                        // When the table is empty, the code is the literal OO, then the head date
                        // as yyyyMMdd, then the sequence 0001, giving a 14-character code.
                        cCode = "OO" + r09Head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }

                IXMLDOMElement rowHead;
                // The first data row of the head document gets the chosen code in ccode. Its
                // csysbarcode is built as ||st|, then the voucher type, a pipe and the code, so
                // code X ends in |X.
                rowHead = (IXMLDOMElement)domHead.selectSingleNode("//rs:data/z:row");
                rowHead.setAttribute("ccode", (object)cCode); ;
                rowHead.setAttribute("csysbarcode", (object)("||st|" + VouchType.OtherOutVouch + "|" + cCode + ""));

                //返回表体空白数据
                strSql = "select '' as editprop,d.* from KCOtherOutB d with(nolock) where 1=2";
                // The body uses the same empty-schema method as the head. ConvertU8BodyXML then
                // writes each Body of r09Body into the body document.
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);
                U8APIHelper.ConvertU8BodyXML<Body>(domBody, r09Body);

                //保存
                DOMDocument domMsg = new DOMDocumentClass();
                // Insert is bound by these thirteen names. ArgValue_Save below must keep the same
                // order, because the by-ref flags and the later reads depend on positions 4, 6 and
                // 7.
                string[] ArgName_Save = { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                // bIsRedVouch is taken from the head, so the component gets the same red or blue
                // setting that the sign check above enforced.
                bool bCheck = true, bBeforCheckStock = true, bIsRedVouch = r09Head.bIsRedVouch, bReMote = false;
                string sAddedState = "", VouchId = "";
                Position = "";

                object[] ArgValue_Save = { VouchType.OtherOutVouch, domHead, domBody, Position, errMsg, cnnFrom, VouchId, domMsg, bCheck, bBeforCheckStock, bIsRedVouch, sAddedState, bReMote };
                // Positions 4 to 9 (errMsg, cnnFrom, VouchId, domMsg, bCheck, bBeforCheckStock)
                // are marked by-ref. After the call, the outputs are read from ArgValue_Save and
                // not from the local variables, which keep their first values.
                ArgModifier = new ParameterModifier(ArgValue_Save.Length);
                for (int i = 4; i < 10; i++)
                {
                    ArgModifier[i] = true;
                }
                ArgModifiers = new ParameterModifier[] { ArgModifier };
                // The stopwatch times only the Insert call, and the elapsed milliseconds are
                // stored in timeUsed.
                var watch = new Stopwatch();
                watch.Start();
                blnRet = (bool)ObjectType.InvokeMember("Insert", BindingFlags.InvokeMethod, null, ObjectValue, ArgValue_Save, ArgModifiers, null, ArgName_Save);
                watch.Stop();//停止监视
                long timeUsed = watch.ElapsedMilliseconds; //总毫秒数
                if (!blnRet)
                {
                    // On failure, a non-blank errMsg is thrown as it is. Only when errMsg is blank
                    // is domMsg searched for stock-shortage rows.
                    if (!ArgValue_Save[4].ToString().Trim().Equals(""))
                    {
                        throw new Exception(ArgValue_Save[4].ToString());
                    }
                    else
                    {
                        domMsg = (DOMDocument)ArgValue_Save[7];//存货数量不足时返回的错误XML
                        StringBuilder strMessage = new StringBuilder();
                        String sReturnString = domMsg.xml;

                        // Each z:row under zeroout becomes one bracketed segment listing ten
                        // attributes: item code and name, then quantity and pieces for the
                        // voucher, current stock, available stock and expected available stock.
                        // Two short items give two segments joined end to end.
                        IXMLDOMNodeList Nodelist = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode Curnode in Nodelist)
                        {
                            IXMLDOMElement  Element;
                            Element = (IXMLDOMElement)Curnode;
                            strMessage.Append("【存货编码[" + Element.getAttribute("cinvcode").ToString() + "]");
                            strMessage.Append(",存货名称[" + Element.getAttribute("cinvname").ToString() + "]");
                            strMessage.Append(",单据数量[" + Element.getAttribute("iquantity").ToString() + "]");
                            strMessage.Append(",单据件数[" + Element.getAttribute("inum").ToString() + "]");
                            strMessage.Append(",现存数量[" + Element.getAttribute("icurquantity").ToString() + "]");
                            strMessage.Append(",现存件数[" + Element.getAttribute("icurnum").ToString() + "]");
                            strMessage.Append(",可用数量[" + Element.getAttribute("iavaquantity").ToString() + "]");
                            strMessage.Append(",可用件数[" + Element.getAttribute("iavanum").ToString() + "]");
                            strMessage.Append(",预计可用数量[" + Element.getAttribute("iforquantity").ToString() + "]");
                            strMessage.Append(",预计可用件数[" + Element.getAttribute("ifornum").ToString() + "]】");
                        }

                        // If domMsg has no such rows, the message is just the prefix with nothing
                        // after the colon.
                        throw new Exception("单据生成失败:" + strMessage.ToString());
                    }
                }
                // The new ID comes back through by-ref slot 6. It is then used to read the code as
                // saved in RdRecord09, so IDCode[1] shows the stored row and not the local cCode.
                VouchId = ArgValue_Save[6].ToString();
                IDCode[0] = VouchId;
                strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord09 WITH(NOLOCK) WHERE ID=" + VouchId;
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                IDCode[1] = Convert.ToString(dt.Rows[0]["cCode"]);
            }
            catch (Exception ex)
            {
                // Every exception, including those thrown above, goes on to the caller, so the
                // array is returned only after a successful insert.
                throw ex;
            }

            return IDCode;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            // errMsg starts empty and is passed by-ref to Verify. rsl is always true when the
            // method returns, because every false outcome becomes an exception.
            string errMsg = "";
            bool rsl = false;

            try
            {
                // An ID of 0 is rejected here. Any other value is checked later by the ufts
                // lookup.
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
                // State 0 is a closed ADO connection. Open is called with empty strings and
                // unspecified options, so it reuses the connection string already set on cnnFrom.
                if (((_Connection)cnnFrom).State == 0)
                {
                    (((_Connection)cnnFrom)).Open("", "", "", -1);
                }
                DOMDocument domMsg;
                Type ObjectType;
                object ObjectValue;
                string[] ArgName;
                object[] ArgValue;
                ParameterModifier ArgModifier;
                ParameterModifier[] ArgModifiers;


                ObjectType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                ObjectValue = Activator.CreateInstance(ObjectType);
                ArgValue = new object[] { u8login, errMsg };
                // Here IniLogin is called by position with no modifiers, so errMsg is not by-ref
                // and only the boolean result is checked.
                rsl = (bool)ObjectType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, null, null, null);
                if (rsl == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                // Positions 2 to 8 are marked by-ref below, so errMsg comes back in ArgValue[2]
                // and domMsg in ArgValue[5]. sVouchType and VouchId are passed by value.
                ArgName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                domMsg = new DOMDocumentClass();
                bool bCheck = true, bBeforCheckStock = true, bList = false;

                string strSql;
                // The voucher's current ufts value is read from kcotherouth and passed as
                // TimeStamp. If no row is found, the ID does not exist and the method stops before
                // the component is called.
                strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable hd = DBhelper.ExecuteReturnDt(cnnFrom, strSql);

                if (hd.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var TimeStamp = hd.Rows[0]["ufts"].ToString();

                ArgValue = new object[] { VouchType.OtherOutVouch, VouchId, errMsg, cnnFrom, TimeStamp, domMsg, bCheck, bBeforCheckStock, bList };
                ArgModifier = new ParameterModifier(ArgValue.Length);
                for (int i = 2; i < 9; i++)
                {
                    ArgModifier[i] = true;
                }
                ArgModifiers = new ParameterModifier[] { ArgModifier };
                rsl = (bool)ObjectType.InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, ArgModifiers, null, ArgName);

                if (rsl == false)
                {
                    // Failures are handled as in Add: a non-blank errMsg is thrown as it is,
                    // otherwise shortage rows from domMsg are formatted. There is no prefix here,
                    // so an empty shortage list gives an empty message.
                    if (!ArgValue[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(ArgValue[2].ToString());
                    }
                    else
                    {
                        domMsg = (DOMDocument)ArgValue[5];//存货数量不足时返回的错误XML
                        StringBuilder strMessage = new StringBuilder();
                        String sReturnString = domMsg.xml;

                        IXMLDOMNodeList Nodelist = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode Curnode in Nodelist)
                        {
                            IXMLDOMElement  Element;
                            Element = (IXMLDOMElement)Curnode;
                            strMessage.Append("【存货编码[" + Element.getAttribute("cinvcode").ToString() + "]");
                            strMessage.Append(",存货名称[" + Element.getAttribute("cinvname").ToString() + "]");
                            strMessage.Append(",单据数量[" + Element.getAttribute("iquantity").ToString() + "]");
                            strMessage.Append(",单据件数[" + Element.getAttribute("inum").ToString() + "]");
                            strMessage.Append(",现存数量[" + Element.getAttribute("icurquantity").ToString() + "]");
                            strMessage.Append(",现存件数[" + Element.getAttribute("icurnum").ToString() + "]");
                            strMessage.Append(",可用数量[" + Element.getAttribute("iavaquantity").ToString() + "]");
                            strMessage.Append(",可用件数[" + Element.getAttribute("iavanum").ToString() + "]");
                            strMessage.Append(",预计可用数量[" + Element.getAttribute("iforquantity").ToString() + "]");
                            strMessage.Append(",预计可用件数[" + Element.getAttribute("ifornum").ToString() + "]】");
                        }

                        throw new Exception(strMessage.ToString());
                    }
                }


            }
            catch (Exception ex)
            {
                // Exceptions go on to the caller, so true is returned only after Verify succeeds.
                throw ex;
            }

            return rsl;
        }

        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <returns></returns>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            // Follows the same steps as Verify but calls the component's UnVerify method. IniLogin
            // is bound by name with errMsg by-ref, as in Add.
            string errMsg = "";
            bool rsl = false;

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
                // Reopens a closed connection from its existing connection string, as in Verify.
                if (((_Connection)cnnFrom).State == 0)
                {
                    (((_Connection)cnnFrom)).Open("", "", "", -1);
                }

                Type ObjectType;
                object ObjectValue;
                string[] ArgName;
                object[] ArgValue;
                ParameterModifier ArgModifier;
                ParameterModifier[] ArgModifiers;


                ObjectType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                ObjectValue = Activator.CreateInstance(ObjectType);
                ArgName = new string[] { "oLogin", "errMsg" };
                ArgValue = new object[] { u8login, errMsg };
                ArgModifier = new ParameterModifier(2);
                ArgModifier[1] = true;
                ArgModifiers = new ParameterModifier[] { ArgModifier };
                rsl = (bool)ObjectType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, ArgModifiers, null, ArgName);
                if (rsl == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                // Same nine-argument list as Verify, with positions 2 to 8 marked by-ref below.
                ArgName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                DOMDocument domMsg = new DOMDocumentClass();
                bool bCheck = true, bBeforCheckStock = true, bList = false;


                string strSql;
                // The ufts lookup is also the existence check for the ID, and its value is passed
                // on as TimeStamp.
                strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable hd = DBhelper.ExecuteReturnDt(cnnFrom, strSql);

                if (hd.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var TimeStamp = hd.Rows[0]["ufts"].ToString();

                ArgValue = new object[] { VouchType.OtherOutVouch, VouchId, errMsg, cnnFrom, TimeStamp, domMsg, bCheck, bBeforCheckStock, bList };
                ArgModifier = new ParameterModifier(ArgValue.Length);
                for (int i = 2; i < 9; i++)
                {
                    ArgModifier[i] = true;
                }
                ArgModifiers = new ParameterModifier[] { ArgModifier };
                rsl = (bool)ObjectType.InvokeMember("UnVerify", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, ArgModifiers, null, ArgName);

                // Unlike Verify and Delete, a failure here reports only errMsg from ArgValue[2]
                // and never reads domMsg. A blank errMsg gives an exception with an empty message.
                if (rsl == false)
                {
                    throw new Exception(ArgValue[2].ToString());
                }
            }
            catch (Exception ex)
            {
                // Exceptions go on to the caller, so true is returned only after UnVerify
                // succeeds.
                throw ex;
            }

            return rsl;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            // Follows the same steps as Verify and ends in the component's Delete method, with the
            // same argument layout and failure handling.
            string errMsg = "";
            bool rsl = false;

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
                // Reopens a closed connection from its existing connection string before the ufts
                // lookup.
                if (((_Connection)cnnFrom).State == 0)
                {
                    (((_Connection)cnnFrom)).Open("", "", "", -1);
                }

                Type ObjectTypeLogin;
                ObjectTypeLogin = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                Type ObjectType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object ObjectValue = Activator.CreateInstance(ObjectType);

                //初始化登陆对象
                object[] ArgValue = new object[] { u8login, errMsg };
                // This overload passes the login object and errMsg by position, with no names or
                // modifiers.
                rsl = (bool)ObjectType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue);
                if (rsl == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                string[] ArgName = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                DOMDocument domMsg = new DOMDocumentClass();
                bool bCheck = true, bBeforCheckStock = true, bList = false;


                string strSql;
                // Existence check and source of TimeStamp, as in Verify.
                strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherouth WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable hd = DBhelper.ExecuteReturnDt(cnnFrom, strSql);

                if (hd.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                var TimeStamp = hd.Rows[0]["ufts"].ToString();

                ArgValue = new object[] { VouchType.OtherOutVouch, VouchId, errMsg, cnnFrom, TimeStamp, domMsg, bCheck, bBeforCheckStock, bList };
                ParameterModifier ArgModifier = new ParameterModifier(ArgValue.Length);
                for (int i = 2; i < 9; i++)
                {
                    ArgModifier[i] = true;
                }
                ParameterModifier[] ArgModifiers = new ParameterModifier[] { ArgModifier };
                rsl = (bool)ObjectType.InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, ObjectValue, ArgValue, ArgModifiers, null, ArgName);

                if (rsl == false)
                {
                    // Failures are reported as in Verify: errMsg first, otherwise shortage rows
                    // from domMsg, with no prefix.
                    if (!ArgValue[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(ArgValue[2].ToString());
                    }
                    else
                    {
                        domMsg = (DOMDocument)ArgValue[5];//存货数量不足时返回的错误XML
                        StringBuilder strMessage = new StringBuilder();
                        String sReturnString = domMsg.xml;

                        IXMLDOMNodeList Nodelist = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (IXMLDOMNode Curnode in Nodelist)
                        {
                            IXMLDOMElement  Element;
                            Element = (IXMLDOMElement)Curnode;
                            strMessage.Append("【存货编码[" + Element.getAttribute("cinvcode").ToString() + "]");
                            strMessage.Append(",存货名称[" + Element.getAttribute("cinvname").ToString() + "]");
                            strMessage.Append(",单据数量[" + Element.getAttribute("iquantity").ToString() + "]");
                            strMessage.Append(",单据件数[" + Element.getAttribute("inum").ToString() + "]");
                            strMessage.Append(",现存数量[" + Element.getAttribute("icurquantity").ToString() + "]");
                            strMessage.Append(",现存件数[" + Element.getAttribute("icurnum").ToString() + "]");
                            strMessage.Append(",可用数量[" + Element.getAttribute("iavaquantity").ToString() + "]");
                            strMessage.Append(",可用件数[" + Element.getAttribute("iavanum").ToString() + "]");
                            strMessage.Append(",预计可用数量[" + Element.getAttribute("iforquantity").ToString() + "]");
                            strMessage.Append(",预计可用件数[" + Element.getAttribute("ifornum").ToString() + "]】");
                        }

                        throw new Exception(strMessage.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions go on to the caller, so true is returned only after Delete succeeds.
                throw ex;
            }

            return rsl;
        }

    }
}

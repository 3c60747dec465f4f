/*
 * Creates, edits, approves, unapproves and deletes finished-goods receipt vouchers through
 * late-bound calls into the USERPCO.VoucherCO COM component over an ADODB connection. Every method
 * creates a fresh component instance and runs IniLogin with the caller's login object before any
 * other component call. Arguments are mostly passed by name, with a ParameterModifier marking the
 * by-reference slots whose values the component writes back into the argument array. Add and
 * Update first turn the Head and Body models into empty-schema recordset XML taken from RecordInQ
 * and RecordInSQ. Verify, UnVerify and Delete instead read the row's ufts timestamp from RecordInQ
 * and pass it along. Every failure, whether local or reported by the component, surfaces as an
 * exception carrying a message.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ADODB;
using MSXML2;
using BriroRen.Models;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.Common;
using System.Reflection;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// Holds no fields, so calls share no state; each one builds its own component instance and
    /// works only on the connection it is given.
    /// </summary>
    public class ProductInDAL
    {
        /// <summary>
        /// Returns a two-element array: [0] the new voucher ID written back by Insert, [1] the code
        /// stored in RdRecord10 for that ID. Head and the Body rows are changed in place (forced
        /// header fields, generated row numbers), so the caller sees those values afterward.
        /// </summary>
        public string[] Add(EVVIVO.Api.Model.ST.ProductIn.Head Head, List<EVVIVO.Api.Model.ST.ProductIn.Body> Body, object u8login, Connection cnnFrom)
        {
            string cCode = "";
            string strMsg = "";
            string strOuterMsg = "";
            string[] strRetValue = new string[2] { "", "" };
            try
            {
                // All checks run before any COM object is created, so bad input fails without
                // touching the component or the database.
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

                if (Body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }
                DOMDocument domHead = new DOMDocumentClass();
                DOMDocument DomBody = new DOMDocumentClass();
                var domMsg = new DOMDocumentClass();

                // The component type is resolved from its string name and instantiated, so its
                // members are reached only through InvokeMember and are not checked at compile
                // time.
                Type LoginType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object TempObject;
                TempObject = Activator.CreateInstance(LoginType);

                string[] strParaNames = new string[2] { "oLogin", "errMsg" };
                #region
                object[] Paras = new object[2] { u8login, strMsg };

                // pm[1] = true marks errMsg (index 1) as by-reference so the component can write a
                // message back into Paras[1]; oLogin at index 0 stays by value.
                ParameterModifier pm = new ParameterModifier(2);
                pm[1] = true;
                ParameterModifier[] pms = new ParameterModifier[1] { pm };
                // Named binding pairs strParaNames with Paras by position, so both arrays must
                // keep the same order; a false result stops the save before any recordset is
                // built.
                bool bResult = Convert.ToBoolean(LoginType.InvokeMember(
                    "IniLogin",
                    BindingFlags.InvokeMethod,
                    null,
                    TempObject,
                    Paras,
                    pms,
                    null,
                    strParaNames));

                if (bResult == false)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }
                else
                {
                    var oLoginValue = LoginType.InvokeMember("Login", BindingFlags.GetProperty, null, TempObject, null);
                }
                #endregion

                // Voucher type, receipt direction and business type are forced here, so callers
                // cannot save another kind of voucher through this method; the red flag follows bIsRedVouch.
                Head.VT_ID = VouchVTID.ProductIn;
                Head.bredvouch = Head.bIsRedVouch ? 1 : 0;
                Head.bRdFlag = 1;
                Head.cBusType = "成品入库";

                #region 红蓝单据验证
                // Zero quantities pass in both branches: a red voucher rejects only rows above
                // zero and a blue one only rows below zero. For example, red with quantities -5
                // and 0 passes, while red with -5 and 3 throws on the 3.
                if (Head.bIsRedVouch == true)
                {
                    //当前保存的单据是红单
                    var item = Body.Where(b => b.iQuantity > 0).FirstOrDefault();
                    if (item != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }


                }
                else
                {
                    //当前保存的单据是蓝单
                    var item = Body.Where(b => b.iQuantity < 0).FirstOrDefault();
                    if (item != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }
                #endregion

                // Row numbers are filled only when the first body row lacks one; every row then
                // gets 1..N in list order, so three rows get 1, 2 and 3, replacing any numbers
                // later rows had. If the first row already has a number, no row is touched. body1
                // cannot be null here because an empty Body has already thrown.
                var body1 = Body.FirstOrDefault();
                if (!body1.irowno.HasValue)
                {
                    for (int i = 1; i <= Body.Count; i++)
                    {
                        Body[i - 1].irowno = i;
                    }
                }

                #region 构建表头记录集
                string auxiliaryTableSql = "", othersql = "";
                // GetExtraTableInfo returns a column fragment and a join fragment, which are
                // spliced into the header query at {0} and {1}.
                EVVIVO.Api.CO.Bus.NormalDAL.GetExtraTableInfo("0411", "T", cnnFrom, out auxiliaryTableSql, out othersql);
                // where 1=2 returns no rows, so the query yields only the column layout of
                // RecordInQ, plus the extra columns and an empty editprop column, as recordset XML
                // ready to be filled from Head.
                string sql = string.Format("select '' as editprop,RecordInQ.* {0}  from RecordInQ  with(nolock) {1} where 1=2",
                                   auxiliaryTableSql, othersql);
                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                // ConvertU8HeadXML writes Head's property values into domHead, which must already
                // hold the schema from the query above.
                U8APIHelper.ConvertU8HeadXML<Model.ST.ProductIn.Head>(domHead, Head);
                // A code supplied by the caller wins; only an empty or null code leads to
                // generation.
                if (!string.IsNullOrEmpty(Head.cCode))
                {
                    cCode = Head.cCode;
                }
                else
                {
                    // With no code given, the next free number after the most recently made voucher's code is taken; if the
                    // table is empty, the code is "CPRK" + date + "0001", e.g. "CPRK202401050001"
                    // for 5 Jan 2024.
                    sql = "SELECT TOP 1 cCode FROM dbo.RdRecord10 WITH(NOLOCK) ORDER BY dnmaketime  DESC";
                    var CodeDt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                    // A null table and an empty table both fall through to the date-based first
                    // code.
                    if (CodeDt != null && CodeDt.Rows.Count > 0)
                    {
                        cCode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord10", "cCode", Convert.ToString(CodeDt.Rows[0]["cCode"]));
                    }
                    else
                    {
                        cCode = "CPRK" + Head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }

                // The chosen code is set on the first z:row under rs:data, replacing any ccode
                // that came from Head. csysbarcode is "||st|", then the voucher-type value, then
                // "|" and the code, so a code C001 gives "||st|" + type + "|C001".
                IXMLDOMElement xmlEle_Head = (IXMLDOMElement)domHead.selectSingleNode("//rs:data/z:row");
                xmlEle_Head.setAttribute("ccode", cCode);
                xmlEle_Head.setAttribute("csysbarcode", "||st|" + VouchType.ProductIn + "|" + cCode);
                #endregion

                #region 表体记录集
                // Same empty-schema approach as the header, here for the body columns of
                // RecordInSQ.
                sql = "select '' as editprop,d.* from RecordInSQ d with(nolock) where 1=2";
                DomBody = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                // Each Body item becomes one row in DomBody, carrying the row numbers assigned
                // above.
                U8APIHelper.ConvertU8BodyXML<Model.ST.ProductIn.Body>(DomBody, Body);
                #endregion

                #region 调用成品入库接口
                DOMDocument domErr = new DOMDocumentClass();
                // Paraname and Num are paired by position for named binding, so an argument added
                // to one array must go at the same index in the other.
                string[] Paraname = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                bool bcheck = true;
                bool bbeforecheck = true;
                bool bisredvouch = Head.bIsRedVouch;
                string sAddedState = "";
                bool bremote = false;
                string VouchId = "";
                string domposition = "";

                // VouchId and strOuterMsg start empty and domErr starts as a blank document; the
                // component fills them through the by-reference slots set below.
                object[] Num = new object[13] { VouchType.ProductIn, domHead, DomBody, domposition, strOuterMsg, cnnFrom, VouchId, domErr, bcheck, bbeforecheck, bisredvouch, sAddedState, bremote };
                ParameterModifier pm1 = new ParameterModifier(13);
                // j runs from 4 to 9, marking errMsg, cnnFrom, VouchId, domMsg, bCheck and
                // bBeforCheckStock as by-reference. After the call, Num[4] holds the error text,
                // Num[6] the new ID and Num[7] the message document.
                for (int j = 4; j < 10; j++)
                {
                    pm1[j] = true;
                }

                ParameterModifier[] pms1 = new ParameterModifier[1] { pm1 };
                bResult = (Boolean)LoginType.InvokeMember(
                    "Insert",
                    BindingFlags.InvokeMethod,
                    null,
                    TempObject,
                    Num, pms1,
                    null,
                    Paraname);


                if (bResult == false)
                {
                    // A non-empty error text takes precedence; the message document is read only
                    // when the text is blank.
                    if (!Num[4].ToString().Trim().Equals(""))
                    {
                        throw new Exception(Num[4].ToString());
                    }

                    domErr = (DOMDocument)Num[7];

                    var sb = new StringBuilder();
                    string retstr = domErr.xml;
                    // Each row under zeroout in the returned message document adds one bracketed
                    // entry with the warehouse, inventory code and name, voucher quantity and
                    // current quantity. With no such rows, the exception carries only the prefix.
                    var nodelist = domErr.selectNodes("//rs:data/zeroout/z:row");
                    foreach (IXMLDOMNode node in nodelist)
                    {
                        var xele = node as IXMLDOMElement;
                        
                        sb.Append("【仓库[" + xele.getAttribute("cwhcode").ToString() + "]");

                        sb.Append("，存货编码[" + xele.getAttribute("cinvcode").ToString() + "]");
                        sb.Append(",存货名称[" + xele.getAttribute("cinvname").ToString() + "]");
                        sb.Append(",单据数量[" + xele.getAttribute("iquantity").ToString() + "]");
                        sb.Append(",现存数量[" + xele.getAttribute("icurquantity").ToString() + "]】");
                    }
                    throw new Exception("单据生成失败:" + sb.ToString());
                }

                // On success, the ID written back into Num[6] is the key of the saved voucher.
                VouchId = Num[6].ToString();
                strRetValue[0] = VouchId;
                // The code is read back by ID instead of reusing cCode, so the second return value
                // is whatever RdRecord10 holds for the new row.
                sql = "SELECT TOP 1 cCode FROM dbo.RdRecord10 WITH(NOLOCK) WHERE ID="+VouchId;
                var codeDt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                strRetValue[1] = Convert.ToString(codeDt.Rows[0]["cCode"]);

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRetValue;
        }

        /// <summary>
        /// Runs the component's CheckBody and then its Update on rd's header and body. strRetValue
        /// is never assigned, so both entries come back empty; success shows only as the absence of
        /// an exception.
        /// </summary>
        public string[] Update(Model.ST.ProductIn rd, object u8login, Connection cnnFrom)
        {
            string VouchId = "";
            string cCode = "";
            string strMsg = "";
            string[] strRetValue = new string[2] { "", "" };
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
                if (rd.iHead == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }

                if (rd.iBody.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }
                DOMDocument domHead = new DOMDocumentClass();
                DOMDocument domBody = new DOMDocumentClass();
                var domMo_Mom = new DOMDocumentClass();
                var domMsg = new DOMDocumentClass();
                // These two flags go to Update as bCheck and bBeforCheckStock.
                var checkStock = true;
                var beforeCheckStock = true;
                {
                    // A closed connection makes this method throw, whereas Verify, UnVerify and
                    // Delete reopen it.
                    if (cnnFrom == null || cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                        throw new Exception("数据库连接关闭，操作失败");

                    // Unlike Add, the header schema here has no extra-table columns, and no code,
                    // flags or row numbers are filled in; rd is sent as given.
                    string strsql = "select '' as editprop,m.* from RecordInQ m with(nolock) where 1=2"; 
                    domHead = DBhelper.ExecuteAdodbXML(cnnFrom, strsql);
                    U8APIHelper.ConvertU8HeadXML<Model.ST.ProductIn.Head>(domHead, rd.iHead);

                    strsql = "select '' as editprop,d.* from RecordInSQ d with(nolock) where 1=2";
                    domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strsql);
                    U8APIHelper.ConvertU8BodyXML<Model.ST.ProductIn.Body>(domBody, rd.iBody);

                    Type LoginType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                    var TempObject = Activator.CreateInstance(LoginType);

                    var strOuterMsg = "";
                    // IniLogin is called positionally with no modifiers, so no argument is passed
                    // by reference.
                    var bResult = (Boolean)LoginType.InvokeMember("IniLogin",
                        BindingFlags.InvokeMethod, null, TempObject, new object[] { u8login, strOuterMsg });
                    if (bResult == false)
                    {
                        throw new Exception(string.Format("库存组件初始化失败:{0}", strOuterMsg));
                    }
                    else
                    {
                        var oLoginValue = LoginType.InvokeMember("Login", BindingFlags.GetProperty, null, TempObject, null);
                    }

                    var domposition = "iunitcost";
                    // CheckBody receives the voucher type, sState 1, nRow 0, the key "iunitcost",
                    // the body, an empty error text and the header, in the order of paraname.
                    var oPara = new object[] { VouchType.ProductIn, 1, 0, domposition, domBody, strOuterMsg, domHead };
                    var paraname = new string[] { "sVouchType", "sState", "nRow", "sKey", "domBody", "errMsg", "DomHead" };
                    // Indices 2, 4 and 5 make nRow, domBody and errMsg by-reference, so the
                    // component can return a changed body and a message.
                    var pm = new ParameterModifier(7);
                    pm[2] = true;
                    pm[4] = true;
                    pm[5] = true;
                    var pms = new ParameterModifier[] { pm };
                    bResult = (Boolean)LoginType.InvokeMember("CheckBody",
                        BindingFlags.InvokeMethod, null, TempObject, oPara, pms, null, paraname);
                    // Any message counts as failure even when CheckBody returns true, so a
                    // warning-only result also stops the update.
                    strOuterMsg = oPara[5].ToString();
                    if (bResult == false || !String.IsNullOrEmpty(strOuterMsg))
                    {
                        throw new Exception(strOuterMsg);
                    }
                    // The body returned by CheckBody replaces the one built here, so Update
                    // receives the checked version.
                    domBody = (DOMDocument)oPara[4];

                    var voucherType = VouchType.ProductIn;
                    var domposition_2 = "";
                    // paraName and oPara2 are paired by position, so their orders must match.
                    var paraName = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "domMsg", "bCheck", "bBeforCheckStock"};
                    ParameterModifier pm2 = new ParameterModifier(13);
                    // i runs from 1 to 8, marking every argument except sVouchType as
                    // by-reference.
                    for (int i = 1; i < 9; i++)
                    {
                        pm2[i] = true;
                    }
                    ParameterModifier[] pms2= new ParameterModifier[] { pm2 };
                    object[] oPara2 = new object[] { voucherType, domHead, domBody, domposition_2, strOuterMsg, cnnFrom, domMsg, checkStock, beforeCheckStock };
                    // Update runs only when CheckBody left no message (a message has thrown above).
                    if (String.IsNullOrEmpty(strOuterMsg))
                    {
                        bResult = (Boolean)LoginType.InvokeMember("Update",
                            BindingFlags.InvokeMethod, null, TempObject, oPara2, pms2, null, paraName);
                    }

                    // oPara2[4] is errMsg as written back by Update; it supplies the text of the
                    // failure exception below.
                    strOuterMsg = oPara2[4].ToString();
                    if (bResult == false)
                    {
                        throw new Exception(string.Format("调用成品入库单服务失败:{0}", strOuterMsg));
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strRetValue;
        }

        /// <summary>
        /// Approves voucher VouchId. It returns true whenever it returns at all, because a false
        /// result from the component is turned into an exception.
        /// </summary>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            var strOuterMsg = "";
            var bResult = false;
            try
            {
                // Only 0 is rejected here; a negative or unknown ID instead fails at the timestamp
                // lookup below.
                if (VouchId==0)
                {
                    throw new Exception("单据ID不能为空!");
                }

                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }

                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }

                // With empty connection-string, user and password arguments, Open reuses the
                // settings already held by the Connection object.
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                Type LoginType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object TempObject = Activator.CreateInstance(LoginType);

                // IniLogin is called positionally, so an error text from it is not written back
                // into oPara.
                object[] oPara = new object[] { u8login, strOuterMsg };
                bResult = (Boolean)LoginType.InvokeMember("IniLogin",
                    BindingFlags.InvokeMethod, null, TempObject, oPara);
                if (bResult == false)
                {
                    throw new Exception("初始化组件失败!");
                }
                //临时表记录集保存单据在服务器端的最新时间戳,在回写时传入,用于判断单据是否已经被修改  
                string[] paraNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // VouchId is an int, so formatting it into the SQL yields a plain number.
                var sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordInQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                var timeDt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                // No row means the voucher does not exist, so the component is not called.
                if (timeDt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                // The timestamp is passed to the component as its string form.
                object TimeStamp = timeDt.Rows[0]["ufts"].ToString();
                oPara = new object[] { VouchType.ProductIn, VouchId, strOuterMsg, cnnFrom, TimeStamp };
                ParameterModifier pm = new ParameterModifier(5);
                // j runs from 2 to 4, marking errMsg, cnnFrom and TimeStamp as by-reference, so
                // oPara[2] carries the component's error text afterward.
                for (int j = 2; j < 5; j++)
                {
                    pm[j] = true;
                }

                ParameterModifier[] pms = new ParameterModifier[] { pm };
                bResult = (Boolean)LoginType.InvokeMember("Verify",
                    BindingFlags.InvokeMethod, null, TempObject, oPara, pms, null, paraNames);
                if (bResult == false)
                {
                    throw new Exception("审核单据失败:" + oPara[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            // Unapproves voucher VouchId with the same validation, reopen and timestamp steps as
            // Verify, but with the longer argument list that Delete also uses.
            string strOuterMsg = "";
            bool bResult = false;
            try
            {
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
                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }
                Type LoginType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");

                object TempObject = Activator.CreateInstance(LoginType);

                string[] strParaNames = new string[2] { "oLogin", "errMsg" };
                object[] oPara = new object[2] { u8login, strOuterMsg };

                // As in Add, errMsg is the only by-reference argument of IniLogin, and arguments
                // are bound by name.
                ParameterModifier pm = new ParameterModifier(2);
                pm[1] = true;
                ParameterModifier[] pms = new ParameterModifier[1] { pm };
                bResult = (Boolean)LoginType.InvokeMember("IniLogin",
                    BindingFlags.InvokeMethod, null, TempObject, oPara, pms, null, strParaNames);
                if (bResult == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                //临时表记录集保存单据在服务器端的最新时间戳,在回写时传入,用于判断单据是否已经被修改
                string[] paraNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                // iDomMsg is passed as domMsg, and bList is false; bCheck and bBeforCheckStock are
                // both true.
                IXMLDOMDocument2 iDomMsg = new DOMDocumentClass();
                bool bcheck = true;
                bool bbeforecheck = true;
                bool blist = false;
                var sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordInQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                var tDt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                if (tDt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                object timestamp = tDt.Rows[0]["ufts"].ToString();
                oPara = new object[] { VouchType.ProductIn, VouchId, strOuterMsg, cnnFrom, timestamp, iDomMsg, bcheck, bbeforecheck, blist };

                pm = new ParameterModifier(9);
                // j runs from 2 to 8, marking every argument from errMsg onward as by-reference.
                for (int j = 2; j < 9; j++)
                {
                    pm[j] = true;
                }

                pms = new ParameterModifier[1] { pm };
                bResult = (Boolean)LoginType.InvokeMember("UnVerify",
                    BindingFlags.InvokeMethod, null, TempObject, oPara, pms, null, paraNames);
                if (bResult == false)
                {
                    // Only the error text is reported; unlike Delete, no message-document rows are
                    // read.
                    throw new Exception(oPara[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }

        /// <summary>
        /// 删除成品入库单
        /// </summary>
        /// <param name="VouchId"></param>
        /// <returns></returns>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            // Deletes voucher VouchId through the component's Delete call, using the same
            // nine-argument list and timestamp lookup as UnVerify. It returns true whenever it
            // returns.
            string strOuterMsg = "";
            bool bResult = false;
            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("单据ID不能为空!");
                }

                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }

                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }

                if (cnnFrom.State == (int)ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open("", "", "", -1);
                }
                //登录组件
                Type oU8Login = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                // Only the USERPCO.VoucherCO instance takes part in the calls below.
                Type LoginType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object TempObject = Activator.CreateInstance(LoginType);

                // IniLogin is again called positionally, so its errMsg is not returned.
                object[] oPara = new object[2] { u8login, strOuterMsg };

                //U8库存账簿调用接口初始化
                bResult = (Boolean)LoginType.InvokeMember("IniLogin",
                    BindingFlags.InvokeMethod, null, TempObject, oPara);
                if (bResult == false)
                {
                    throw new Exception("初始化组件失败!");
                }
                //临时表记录集保存单据在服务器端的最新时间戳,在回写时传入,用于判断单据是否已经被修改
                string[] paraNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                IXMLDOMDocument2 iDomMsg = new DOMDocumentClass();
                bool bcheck = true;
                bool bbeforecheck = true;
                bool blist = false;
                // The current ufts of the voucher is read just before Delete and handed to the
                // component with it.
                var sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordInQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                var tDt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                if (tDt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }
                object timestamp = tDt.Rows[0]["ufts"].ToString();
                oPara = new object[] { VouchType.ProductIn, VouchId, strOuterMsg, cnnFrom, timestamp, iDomMsg, bcheck, bbeforecheck, blist };
                // j runs from 2 to 8, making errMsg, cnnFrom, TimeStamp, domMsg and the three
                // flags by-reference.
                ParameterModifier pm = new ParameterModifier(9);
                for (int j = 2; j < 9; j++)
                {
                    pm[j] = true;
                }

                ParameterModifier[] pms = new ParameterModifier[1] { pm };
                //调用删除服务
                bResult = (Boolean)LoginType.InvokeMember("Delete",
                    BindingFlags.InvokeMethod, null, TempObject, oPara, pms, null, paraNames);
                if (bResult == false)
                {
                    // A non-empty error text is thrown as is; the message document is parsed only
                    // when that text is blank.
                    if (!oPara[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(oPara[2].ToString());
                    }
                    // oPara[5] is the domMsg document as written back by the component.
                    iDomMsg = (IXMLDOMDocument2)oPara[5];
                    var sb = new StringBuilder();
                    string retstr = iDomMsg.xml;
                    // Each row under zeroout adds one bracketed entry with the inventory code and
                    // name and the voucher, current, available and expected quantities and piece
                    // counts; with no rows, the exception message is empty.
                    var nodelist = iDomMsg.selectNodes("//rs:data/zeroout/z:row");
                    foreach (IXMLDOMNode node in nodelist)
                    {
                        var xele = node as IXMLDOMElement;
                        sb.Append("【存货编码[" + xele.getAttribute("cinvcode").ToString() + "]");
                        sb.Append(",存货名称[" + xele.getAttribute("cinvname").ToString() + "]");
                        sb.Append(",单据数量[" + xele.getAttribute("iquantity").ToString() + "]");
                        sb.Append(",单据件数[" + xele.getAttribute("inum").ToString() + "]");
                        sb.Append(",现存数量[" + xele.getAttribute("icurquantity").ToString() + "]");
                        sb.Append(",现存件数[" + xele.getAttribute("icurnum").ToString() + "]");
                        sb.Append(",可用数量[" + xele.getAttribute("iavaquantity").ToString() + "]");
                        sb.Append(",可用件数[" + xele.getAttribute("iavanum").ToString() + "]");
                        sb.Append(",预计可用数量[" + xele.getAttribute("iforquantity").ToString() + "]");
                        sb.Append(",预计可用件数[" + xele.getAttribute("ifornum").ToString() + "]】");
                    }
                    throw new Exception(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }
    }
}

/*
 * Creates, audits, unaudits and deletes material-out vouchers by driving the USERPCO.VoucherCO COM
 * component through late-bound reflection. Each public method first binds a fresh VoucherCO
 * instance to the caller's login object through IniLogin. It then calls one component method and
 * reads results and error text back out of the argument array, because those slots are passed by
 * reference. Add builds the header and body XML from empty-schema queries on RecordOutQ and
 * RecordOutSQ, fills them from the model, picks a voucher code and calls Insert. Verify, UnVerify
 * and Delete look up the voucher's ufts timestamp by ID and pass it to the component; they also
 * open a closed connection, while Add does not open it.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using static EVVIVO.Api.Model.ST.MaterialOut;
using ADODB;
using EVVIVO.Api.CO.Tool;
using System.Data;
using EVVIVO.Api.Model.Common;
using System.Reflection;
using MSXML2;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// Declares no fields: each method creates its own VoucherCO instance, and all state lives in
    /// locals for the length of one call.
    /// </summary>
    public class MaterialOutDAL
    {
        /// <summary>
        /// 创建并返回XML单据对象
        /// </summary>
        /// <param name="Head"></param>
        /// <param name="Body"></param>
        /// <returns></returns>
        public string[] Add(Model.ST.MaterialOut.Head Head, List<Body> Body, object u8login, ADODB.Connection cnnFrom)
        {
            // First holds the code written into the header XML, then is cleared and reused to
            // receive the new record ID from Insert.
            string vouchID = "";
            string errorString = "";
            string cInvPosition = "";
            // On success, [0] holds the ID returned by Insert and [1] holds the cCode read back
            // from RdRecord11 for that ID.
            string[] rtnString = { "", "" };
            MSXML2.DOMDocument domHead = new MSXML2.DOMDocumentClass(); //单据主表xml
            MSXML2.DOMDocument domBody = new MSXML2.DOMDocumentClass();//单据字表xml
            MSXML2.DOMDocument domMsg = new MSXML2.DOMDocumentClass(); //消息

            try
            {
                if (u8login == null)
                {
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }

                if (Head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }

                // The Body list itself is not null-checked, so a null list fails here with a
                // NullReferenceException before any COM work starts.
                if (Body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }

                Type clsType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object clsObj = Activator.CreateInstance(clsType);
                // The named arguments, together with a modifier that marks index 1, pass errMsg by
                // reference, so the component can write its text back into objArr[1].
                string[] stringArr = new string[] { "oLogin", "errMsg" };
                object[] objArr = new object[] { u8login, errorString };
                System.Reflection.ParameterModifier pm = new System.Reflection.ParameterModifier(2);
                pm[1] = true;
                System.Reflection.ParameterModifier[] pms = { pm };
                // IniLogin binds the caller's login to this component instance, and every later
                // call on clsObj depends on it having returned true.
                bool bret = (bool)clsType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, pms, null, stringArr);

                if (!bret)
                {
                    errorString = "初始化保存单据组件失败!";
                    throw new Exception(errorString);
                }

                //获取登陆类API的 login类对象
                object sLogin = clsType.InvokeMember("Login", System.Reflection.BindingFlags.GetProperty, null, clsObj, null);


                // Overwrites whatever type ID the caller set, and does so before the head is
                // converted to XML so that the forced value is the one written.
                Head.VT_ID = VouchVTID.MaterialOut;

                //红单负数则正数,蓝单正数则负数校验
                if (Head.bIsRedVouch)
                {
                    // Zero quantities pass both checks, and only the sign opposite to the
                    // voucher's colour is rejected. For example, a red voucher with rows -5, 0 and
                    // 3 fails because of the 3.
                    Body firstBody = Body.Where(b => b.iQuantity > 0).FirstOrDefault();
                    if (firstBody != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    Body firstBody = Body.Where(b => b.iQuantity < 0).FirstOrDefault();
                    if (firstBody != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }

                }

                // Only the first row decides. If it has no row number, every row is renumbered
                // 1..Count in list order, overwriting numbers that later rows carried; otherwise
                // all rows are kept as given.
                if (!Body.FirstOrDefault().irowno.HasValue)
                {
                    for (int i = 1; i <= Body.Count; i++)
                    {
                        Body[i - 1].irowno = i;
                    }
                }

                //单据头
                string cExtendField = "";
                string cExtendJoin = "";
                // Card number 0412 with extend type T yields the header's extension field list and
                // join text. Both come back empty when nothing is configured, which leaves a plain
                // RecordOutQ query.
                NormalDAL.GetExtraTableInfo("0412", "T", cnnFrom, out cExtendField, out cExtendJoin);
                
                // The extension text is spliced in verbatim. Because where 1=2 returns no rows,
                // the query only supplies the column layout, plus an empty editprop column, that
                // the following conversion works on.
                string strSql = string.Format("select '' as editprop,RecordOutQ.* {0}  from RecordOutQ  with(nolock) {1} where 1=2", cExtendField, cExtendJoin);

                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);

                //给单据Xml里的属性赋值
                U8APIHelper.ConvertU8HeadXML<EVVIVO.Api.Model.ST.MaterialOut.Head>(domHead, Head);

                // When the caller gives no code, the next free number after the latest code by make time is taken. If the
                // table is empty, a code is built from the date, e.g. 2024-03-05 gives
                // "CLCK202403050001".
                if (!string.IsNullOrEmpty(Head.cCode))
                {
                    // A caller-supplied code is used exactly as given, with no check against
                    // existing codes.
                    vouchID = Head.cCode;
                }
                else
                {
                    strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord11 WITH(NOLOCK) ORDER BY dnmaketime  DESC";
                    var dataRes = EVVIVO.Api.CO.Tool.DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                    if (dataRes != null && dataRes.Rows.Count > 0)
                    {
                        // For example, a latest code of CLCK0099 yields CLCK0100, or CLCK0101 when
                        // CLCK0100 is already taken.
                        vouchID = NormalDAL.NextVouchCode(cnnFrom, "RdRecord11", "cCode", Convert.ToString(dataRes.Rows[0]["cCode"]));
                    }
                    else
                    {
                        vouchID = "CLCK" + Head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }

                // The converted header is expected to hold a z:row under rs:data. If there is
                // none, selectSingleNode returns null and the next line throws.
                MSXML2.IXMLDOMElement domSeg = (MSXML2.IXMLDOMElement)domHead.selectSingleNode("//rs:data/z:row");
                // The chosen code replaces any ccode that the conversion wrote from Head.
                domSeg.setAttribute("ccode", vouchID);
                //其它属性赋值
                domSeg.setAttribute("csysbarcode", "||st|" + VouchType.MaterialOut + "|" + vouchID + "");

                //单据体
                strSql = "select '' as editprop,d.* from RecordOutSQ d with(nolock) where 1=2";

                // Applies the same empty-schema query to the body table, giving a column layout
                // that ConvertU8BodyXML then fills from the Body list.
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strSql);
                //给单据Xml里的属性赋值
                U8APIHelper.ConvertU8BodyXML<EVVIVO.Api.Model.ST.MaterialOut.Body>(domBody, Body);

                #region 保存单据
                domMsg = new MSXML2.DOMDocumentClass();
                // Named parameters pair names[i] with objArr[i], so this list and the argument
                // array below must keep the same order and the same count of thirteen.
                stringArr = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                bool bCheck = true, bBeforCheckStock = true, bIsRedVouch = Head.bIsRedVouch, bReMote = false;
                string sAddState = "", 
                domPosition = "";
                // Cleared so that the by-reference VouchId slot returns only what Insert writes;
                // the code itself already sits in the header's ccode attribute.
                vouchID = "";
                cInvPosition = "";
                objArr = new object[] {
                    VouchType.MaterialOut,
                    domHead,
                    domBody,
                    domPosition,
                    errorString,
                    cnnFrom,
                    vouchID, 
                    domMsg, 
                    bCheck,
                    bBeforCheckStock,
                    bIsRedVouch,
                    sAddState,
                    bReMote,
                };

                // Indexes 4 to 9 (errMsg, cnnFrom, VouchId, domMsg, bCheck, bBeforCheckStock) go
                // by reference. Afterwards the code reads objArr[4], objArr[6] and objArr[7].
                System.Reflection.ParameterModifier pm_save = new System.Reflection.ParameterModifier(13);
                for (int i = 4; i < 10; i++)
                {
                    pm_save[i] = true;
                }
                System.Reflection.ParameterModifier[] pms_save = { pm_save };
                bret = (bool)clsType.InvokeMember("Insert", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, pms_save, null, stringArr);
                if (!bret)
                {
                    // A non-blank errMsg takes precedence. Only when it is blank is the returned
                    // message document searched for detail rows.
                    if (!objArr[4].ToString().Trim().Equals(""))
                        throw new Exception(objArr[4].ToString());
                    // The component can replace the document passed in, so the by-reference slot
                    // is read rather than the local variable.
                    domMsg = (MSXML2.DOMDocument)objArr[7];
                    StringBuilder sb = new StringBuilder();

                    string aa = domMsg.xml;

                    // Each row under rs:data/zeroout adds one bracketed entry. The entry gives the
                    // item code and name, the voucher quantity and count, and the current,
                    // available and forecast quantities and counts.
                    foreach (MSXML2.IXMLDOMNode node in domMsg.selectNodes("//rs:data/zeroout/z:row"))
                    {
                        var rowData = node as MSXML2.IXMLDOMElement;

                        sb.Append("【存货编码[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("cinvcode") + "]");
                        sb.Append(",存货名称[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("cinvname") + "]");
                        sb.Append(",单据数量[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("iquantity") + "]");
                        sb.Append(",单据件数[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("inum") + "]");
                        sb.Append(",现存数量[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("icurquantity") + "]");
                        sb.Append(",现存件数[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("icurnum") + "]");
                        sb.Append(",可用数量[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("iavaquantity") + "]");
                        sb.Append(",可用件数[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("iavanum") + "]");
                        sb.Append(",预计可用数量[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("iforquantity") + "]");
                        sb.Append(",预计可用件数[" + ((MSXML2.IXMLDOMElement)rowData).getAttribute("ifornum") + "]】");

                    }

                    // When no such rows exist, the message ends right after its prefix and carries
                    // no detail.
                    throw new Exception("单据生成失败:" + sb.ToString());

                }
                else
                {
                    // On success objArr[6] holds the new record ID. The value must be numeric,
                    // because Convert.ToInt64 throws on anything else.
                    vouchID = objArr[6].ToString();
                    rtnString[0] = vouchID;
                    strSql = "SELECT TOP 1 cCode FROM dbo.RdRecord11 WITH(NOLOCK) WHERE ID=" + Convert.ToInt64(vouchID);
                    var Res = EVVIVO.Api.CO.Tool.DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                    // The stored code is read back rather than taken from the header. Rows[0]
                    // throws if no RdRecord11 row has that ID.
                    rtnString[1] = Convert.ToString(Res.Rows[0]["cCode"]);
                }

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return rtnString;

        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Verify(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            string errorString = "";
            bool bret = false;
            try
            {
                // Only 0 is rejected here. Any other ID goes on to the timestamp lookup, which
                // reports the voucher as missing if no row matches.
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

                // Unlike Add, the three ID-based methods open a closed connection themselves
                // before they run any query.
                if (cnnFrom.State == (int)ADODB.ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }

                Type clsType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object clsObj = Activator.CreateInstance(clsType);
                object[] objArr = new object[] { u8login, errorString };
                // This call is positional and has no modifiers, so errMsg is not read back, and a
                // failure is reported with a fixed message.
                bret = (bool)clsType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr);
                if (!bret)
                {
                    errorString = "初始化组件失败!";
                    throw new Exception(errorString);
                }

                string[] stringArr = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };

                // Reads the header row's ufts value, which is later sent as the TimeStamp
                // argument; a missing ID stops the method before the component is called.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordOutQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");

                }

                // Passed as a string, and a database null becomes an empty string through
                // ToString.
                object ufts = dt.Rows[0]["ufts"].ToString();
                objArr = new object[] { VouchType.MaterialOut, VouchId, errorString, cnnFrom, ufts };
                System.Reflection.ParameterModifier mf = new System.Reflection.ParameterModifier(5);
                // Indexes 2 to 4 (errMsg, cnnFrom, TimeStamp) go by reference, and after the call
                // objArr[2] carries the component's failure reason.
                for (int i = 2; i < 5; i++)
                {
                    mf[i] = true;
                }
                System.Reflection.ParameterModifier[] mifs = { mf };
                bret = (bool)clsType.InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, mifs, null, stringArr);

                if (!bret)
                {
                    throw new Exception("审核单据失败:" + objArr[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bret;
        }

        /// <summary>
        /// 取消单据
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool UnVerify(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            string errorString = "";
            bool bret = false;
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

                if (cnnFrom.State == (int)ADODB.ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }

                Type clsType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object clsObj = Activator.CreateInstance(clsType);
                string[] stringArr = new string[] { "oLogin", "errMsg" };
                object[] objArr = new object[] { u8login, errorString };
                System.Reflection.ParameterModifier pm = new System.Reflection.ParameterModifier(2);
                pm[1] = true;
                System.Reflection.ParameterModifier[] pms = { pm };
                // Uses the same IniLogin binding as Add, with errMsg by reference through the
                // named arguments and modifier.
                bret = (bool)clsType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, pms, null, stringArr);
                if (!bret)
                {
                    errorString = "初始化组件失败!";
                    throw new Exception(errorString);
                }

                // Nine named arguments: compared with Verify, this adds the message document and
                // three flags, with bCheck and bBeforCheckStock true and bList false.
                stringArr = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                MSXML2.IXMLDOMDocument2 domMsg = new MSXML2.DOMDocumentClass();
                bool bCheck = true, bBeforCheckStock = true, bList = false;
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordOutQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");

                }

                object ufts = dt.Rows[0]["ufts"].ToString();
                objArr = new object[] { VouchType.MaterialOut, VouchId, errorString, cnnFrom, ufts, domMsg, bCheck, bBeforCheckStock, bList };
                System.Reflection.ParameterModifier mf = new System.Reflection.ParameterModifier(9);
                // Indexes 2 to 8 go by reference, but only objArr[2] is read back, and its text
                // alone becomes the exception message.
                for (int i = 2; i < 9; i++)
                {
                    mf[i] = true;
                }
                System.Reflection.ParameterModifier[] mifs = { mf };
                bret = (bool)clsType.InvokeMember("UnVerify", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, mifs, null, stringArr);

                if (!bret)
                {
                    throw new Exception(objArr[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bret;
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Delete(int VouchId, object u8login, ADODB.Connection cnnFrom)
        {
            string errorString = "";
            bool bret = false;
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

                if (cnnFrom.State == (int)ADODB.ObjectStateEnum.adStateClosed)
                {
                    cnnFrom.Open();
                }

                Type clsType1 = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                Type clsType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object clsObj = Activator.CreateInstance(clsType);
                object[] objArr = new object[] { u8login, errorString };
                // Positional IniLogin with no modifiers, as in Verify, so a failure here gives
                // only the fixed message.
                bret = (bool)clsType.InvokeMember("IniLogin", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr);
                if (!bret)
                {
                    errorString = "初始化组件失败!";
                    throw new Exception(errorString);
                }

                // Uses the same argument list and by-reference layout as UnVerify; only the
                // invoked method name differs.
                string[] stringArr = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                MSXML2.IXMLDOMDocument2 domMsg = new MSXML2.DOMDocumentClass();
                bool bCheck = true, bBeforCheckStock = true, bList = false;
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.RecordOutQ  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                if (dt.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");

                }

                object ufts = dt.Rows[0]["ufts"].ToString();
                objArr = new object[] { VouchType.MaterialOut, VouchId, errorString, cnnFrom, ufts, domMsg, bCheck, bBeforCheckStock, bList };
                System.Reflection.ParameterModifier mf = new System.Reflection.ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    mf[i] = true;
                }
                System.Reflection.ParameterModifier[] mifs = { mf };
                bret = (bool)clsType.InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, objArr, mifs, null, stringArr);

                if (!bret)
                {
                    // The exception carries only the component's errMsg text, which can be empty.
                    throw new Exception(objArr[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bret;
        }
    }
}

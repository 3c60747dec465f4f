/*
 * Adds, verifies, unverifies and deletes position adjustment vouchers by late binding to a COM
 * component created from the "USERPCO.VoucherCO" type string. Each method creates a fresh
 * component instance, calls IniLogin with the caller's login object, and then calls one operation
 * through InvokeMember. Named arguments and ParameterModifier flags mark which arguments are
 * passed by reference, so the component can write error text, the new ID or message documents back
 * into the argument array. Verify, UnVerify and Delete first read the head row's ufts value from
 * adjustpm and pass it as TimeStamp. Every failure surfaces as an exception, and the caller's
 * ADODB connection is reused throughout.
 */
using ADODB;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.Common;
using PosAdjust = EVVIVO.Api.Model.ST.PosAdjust;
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
    /// 货位调整单
    /// </summary>
    public class AdjustDAL
    {
        /// <summary>
        /// 添加货位调整单
        /// </summary>
        /// <param name="head">表头</param>
        /// <param name="body">表体</param>
        /// <param name="u8login">登录对象</param>
        /// <param name="cnnFrom">数据库链接</param>
        /// <returns>货位调整单ID</returns>
        public string[] Add(PosAdjust.Head head, List<PosAdjust.Body> body, object u8login, Connection cnnFrom)
        {
            // Holds either the code supplied in head or a generated one; it is written into the
            // head XML before Insert.
            string cVouchCode = "";
            string msg = "";

            // Passed as the domPosition argument of Insert and stays an empty string here.
            string sNo = "";
            // result[0] receives the new voucher ID from Insert, and result[1] the code read back
            // from AdjustPVouch for that ID.
            string[] result = new string[] { "", "" };
            try
            {


                // These guards run before any COM object is created, so bad input never reaches
                // the component; an empty body list is rejected.
                if (u8login == null) { throw new Exception("U8登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                if (head == null) { throw new Exception("单据表头数据不能为空!"); }
                if (body.Count == 0) { throw new Exception("单据表体数据不能为空!"); }

                // docHead and docBody are replaced by the ExecuteAdodbXML results below; domMsg is
                // only passed to Insert.
                DOMDocument docHead = new DOMDocumentClass();
                DOMDocument docBody = new DOMDocumentClass();
                DOMDocument domMsg = new DOMDocumentClass();

                Type oType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object oCOM = Activator.CreateInstance(oType);


                //初始化登陆对象
                string[] oPArray = new string[] { "oLogin", "errMsg" };
                // Index 1 (errMsg) is marked by-ref below, so the component can write text back
                // into oArg[1].
                object[] oArg = new object[] { u8login, msg };

                // One modifier covers the whole argument list, with one flag per argument; only
                // the second argument is by-ref.
                ParameterModifier pModifier = new ParameterModifier(2);
                pModifier[1] = true;
                ParameterModifier[] pArray = new ParameterModifier[] { pModifier };

                // oPArray supplies the argument names, so the component binds oArg by name rather
                // than by position.
                Boolean succeed = (Boolean)oType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, oCOM, oArg, pArray, null, oPArray);

                if (!succeed) { throw new Exception("初始化保存单据组件失败!"); }

                object oLogin = oType.InvokeMember("Login", BindingFlags.GetProperty, null, oCOM, null);

                //保存
                //VT_ID 表头对象
                head.VT_ID = Convert.ToInt32(VouchVTID.PosAdjustVouch);


                // Row numbers are filled only when the first row has none; with three rows they
                // become 1, 2 and 3. If the first row already has a number, no row is renumbered,
                // and the earlier Count check means FirstOrDefault returns a row here.
                if (body.FirstOrDefault().irowno == null)
                {
                    for (int k = 1; k <= body.Count; k++) { body[k - 1].irowno = k; }
                }


                //表头
                string sql = "select 'A' as editprop,m.* from dbo.adjustpm m with(nolock) where 1=2";
                // The "where 1=2" filter returns no rows, only the adjustpm column layout plus
                // editprop 'A', which gives an empty XML template that ConvertU8HeadXML fills from
                // head.
                docHead = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                U8APIHelper.ConvertU8HeadXML<PosAdjust.Head>(docHead, head);

                //单据号处理
                if (!string.IsNullOrEmpty(head.cVouchCode))
                {
                    cVouchCode = head.cVouchCode;
                }
                else
                {
                    // The most recent code by dnmaketime is the seed that NextVouchCode uses to
                    // derive the next code.
                    sql = "SELECT TOP 1 cVouchCode FROM dbo.AdjustPVouch WITH(NOLOCK) ORDER BY dnmaketime  DESC ";
                    DataTable dtt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                    if (dtt != null && dtt.Rows.Count > 0)
                    {
                        cVouchCode = NormalDAL.NextVouchCode(cnnFrom, "AdjustPVouch", "cVouchCode", Convert.ToString(dtt.Rows[0]["cVouchCode"]));
                    }
                    else
                    {
                        // Used only when AdjustPVouch has no rows: the code is "AD", then the head
                        // date as yyyyMMdd, then "0001".
                        cVouchCode = "AD" + head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }
                // These attributes are set after ConvertU8HeadXML, so they override any cVouchCode
                // it wrote into the single z:row.
                IXMLDOMElement ele_head = (IXMLDOMElement)docHead.selectSingleNode("//rs:data/z:row");
                ele_head.setAttribute("cVouchCode", cVouchCode);
                // The barcode is built as "||st|", the voucher type, "|" and the code.
                ele_head.setAttribute("csysbarcode", "||st|" + VouchType.PosAdjustVouch + "|" + cVouchCode);

                //表体
                sql = "select 'A' as editprop,d.* from dbo.adjustpd d with(nolock) where 1=2";
                // Same empty-template technique as the head, using the adjustpd layout so each
                // body row becomes a z:row.
                docBody = DBhelper.ExecuteAdodbXML(cnnFrom, sql);
                U8APIHelper.ConvertU8BodyXML<PosAdjust.Body>(docBody, body);

                // Thirteen names for Insert, matched by position to the thirteen values in oArg1.
                oPArray = new string[] {"sVouchType","DomHead","domBody","domPosition",
                "errMsg","cnnFrom","VouchId","domMsg","bCheck","bBeforCheckStock",
                "bIsRedVouch","sAddedState","bReMote"};
                Boolean bCheck = true;
                Boolean bBeforCheckStock = true;
                Boolean bIsRedVouch = false;
                Boolean bReMote = false;
                string sAddedState = "";
                string VouchId = "";
                object[] oArg1 = new object[13] { VouchType.PosAdjustVouch, docHead, docBody, sNo, msg, cnnFrom, VouchId, domMsg, 
                    bCheck, bBeforCheckStock, bIsRedVouch, sAddedState,bReMote };

                // Indices 4 to 9 are by-ref: errMsg, cnnFrom, VouchId, domMsg, bCheck and
                // bBeforCheckStock. bIsRedVouch, sAddedState and bReMote are passed by value.
                ParameterModifier pModifier1 = new ParameterModifier(13);
                for (int k = 4; k < 10; k++)
                {
                    pModifier1[k] = true;
                }

                ParameterModifier[] pArray1 = new ParameterModifier[] { pModifier1 };
                succeed = (Boolean)oType.InvokeMember("Insert", BindingFlags.InvokeMethod, null, oCOM, oArg1, pArray1, null, oPArray);

                if (!succeed)
                {
                    // The error text is read from oArg1[4] because the by-ref write-back lands in
                    // the array, not in the local msg.
                    throw new Exception("单据生成失败:" + oArg1[4].ToString());
                }

                //单据号
                VouchId = oArg1[6].ToString();
                // oArg1[6] is the VouchId slot, where Insert wrote the new voucher ID.
                result[0] = VouchId;

                // The code is read back by ID, so result[1] reflects what was stored rather than
                // the local cVouchCode.
                sql = "SELECT TOP 1 cVouchCode FROM dbo.AdjustPVouch WITH(NOLOCK) WHERE ID=" + VouchId;
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                result[1] = Convert.ToString(dt.Rows[0]["cVouchCode"]);

            }
            catch (Exception ex)
            {
                // Every failure, including the guards, leaves the method as an exception, so
                // callers never get a partly filled result.
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="VouchId">货位调整单ID</param>
        /// <param name="u8login">登陆对象</param>
        /// <returns></returns>
        public Boolean Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            // Sent as errMsg; the component's text comes back through oArg[2], not through this
            // local.
            string cbMsg = "";
            bool Result = false;
            try
            {

                if (VouchId == 0) { throw new Exception("货位调整单ID不能为空!"); }
                if (u8login == null) { throw new Exception("系统登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                // ADODB state 0 means closed; the connection is reopened with empty credentials
                // and -1 (unspecified options), relying on its existing connection string.
                if (cnnFrom.State == 0) { cnnFrom.Open("", "", "", -1); }

                Type oType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object oCOM = Activator.CreateInstance(oType);

                //初始化登陆对象
                object[] oArg = new object[] { u8login, cbMsg };
                // Unlike Add and UnVerify, IniLogin here gets no names or modifiers, so only its
                // boolean result is used.
                Result = (Boolean)oType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, oCOM, oArg, null, null, null);
                if (!Result) { throw new Exception("初始化组件失败!"); }

                //审核提交
                string[] oPArray = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // If the ID has no head row, the method fails here before the component is asked
                // to verify.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.adjustpm  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtTs = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                if (dtTs.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                // ufts is passed to the component as a string in the TimeStamp slot.
                object ufts = dtTs.Rows[0]["ufts"].ToString();

                oArg = new object[] { VouchType.PosAdjustVouch, VouchId, cbMsg, cnnFrom, ufts };
                // Indices 2 to 4 (errMsg, cnnFrom, TimeStamp) are by-ref, and the component's
                // error text is read from oArg[2].
                ParameterModifier pModifier = new ParameterModifier(5);
                for (int j = 2; j < 5; j++)
                {
                    pModifier[j] = true;
                }
                ParameterModifier[] pArray = new ParameterModifier[] { pModifier };
                Result = (Boolean)oType.InvokeMember("Verify", BindingFlags.InvokeMethod, null, oCOM, oArg, pArray, null, oPArray);
                if (!Result)
                {
                    throw new Exception("审核单据失败:" + oArg[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// 取消审核
        /// </summary>
        /// <param name="VouchId">货位调整单ID</param>
        /// <param name="u8login">登陆对象</param>
        /// <returns></returns>
        public Boolean UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            string cbMsg = "";
            bool Result = false;
            try
            {

                if (VouchId == 0) { throw new Exception("货位调整单ID不能为空!"); }
                if (u8login == null) { throw new Exception("系统登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                // Same closed-connection handling as Verify.
                if (cnnFrom.State == 0) { cnnFrom.Open("", "", "", -1); }

                Type oType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object oCOM = Activator.CreateInstance(oType);

                //初始化登陆对象
                string[] oPArray = new string[] { "oLogin", "errMsg" };
                object[] oArg = new object[] { u8login, cbMsg };

                ParameterModifier pModifier = new ParameterModifier(2);
                pModifier[1] = true;
                ParameterModifier[] pArray = new ParameterModifier[] { pModifier };

                // IniLogin is called the same way as in Add, with named arguments and errMsg
                // by-ref.
                Result = (Boolean)oType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, oCOM, oArg, pArray, null, oPArray);
                if (!Result) { throw new Exception("初始化组件失败!"); }


                //弃审
                // bCheck 是否需要库存检查
                // bBeforCheckStock 审核时是否提前检查库存
                oPArray = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                // Passed as domMsg; it is not read after UnVerify returns.
                DOMDocument docMsg = new DOMDocumentClass();
                Boolean bCheck = true;
                Boolean bBeforCheckStock = true;
                Boolean bList = false;
                // The ufts lookup matches Verify; a missing head row stops the call before the
                // component runs.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.adjustpm  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtTs = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                if (dtTs.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                object ufts = dtTs.Rows[0]["ufts"].ToString();

                oArg = new object[] { VouchType.PosAdjustVouch, VouchId, cbMsg, cnnFrom, ufts, docMsg, bCheck, bBeforCheckStock, bList };
                // Every argument after sVouchType and VouchId is by-ref, from errMsg at index 2
                // through bList at index 8.
                ParameterModifier pModifier2 = new ParameterModifier(9);
                for (int j = 2; j < 9; j++)
                {
                    pModifier2[j] = true;
                }
                ParameterModifier[] pArray2 = new ParameterModifier[] { pModifier2 };
                Result = (Boolean)oType.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, oCOM, oArg, pArray2, null, oPArray);
                if (!Result)
                {
                    // Only the component's raw errMsg text is thrown, with no prefix.
                    throw new Exception(oArg[2].ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return Result;
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="VouchId">货位调整单ID</param>
        /// <param name="u8login">登陆对象</param>
        /// <returns></returns>
        public Boolean Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            string cbMsg = "";
            Boolean Result = false;
            try
            {

                if (VouchId == 0) { throw new Exception("货位调整单ID不能为空!"); }
                if (u8login == null) { throw new Exception("系统登陆对象尚未构建!"); }
                if (cnnFrom == null) { throw new Exception("数据库尚未初始化!"); }
                if (cnnFrom.State == 0) { cnnFrom.Open("", "", "", -1); }

                Type oType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object oCOM = Activator.CreateInstance(oType);

                //初始化登陆对象
                object[] oArg = new object[] { u8login, cbMsg };
                // This IniLogin passes the arguments by position, with no names or by-ref flags.
                Result = (Boolean)oType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, oCOM, oArg);
                if (!Result) { throw new Exception("初始化组件失败!"); }

                //删除
                // bCheck 是否需要库存检查
                // bBeforCheckStock 审核时是否提前检查库存
                string[] oPArray = new String[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };
                DOMDocument docMsg = new DOMDocumentClass();
                Boolean bCheck = true;
                Boolean bBeforCheckStock = true;
                Boolean bList = false;
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.adjustpm  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtTs = DBhelper.ExecuteReturnDt(cnnFrom, sql, null);
                if (dtTs.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                object ufts = dtTs.Rows[0]["ufts"].ToString();

                // Same nine-argument shape as UnVerify, so the same by-ref indices apply.
                oArg = new object[] { VouchType.PosAdjustVouch, VouchId, cbMsg, cnnFrom, ufts, docMsg, bCheck, bBeforCheckStock, bList };
                ParameterModifier pModifier2 = new ParameterModifier(9);
                for (int j = 2; j < 9; j++)
                {
                    pModifier2[j] = true;
                }
                ParameterModifier[] pArray2 = new ParameterModifier[] { pModifier2 };
                Result = (Boolean)oType.InvokeMember("Delete", BindingFlags.InvokeMethod, null, oCOM, oArg, pArray2, null, oPArray);
                if (!Result)
                {
                    // Non-blank errMsg text takes priority; the stock detail from domMsg is built
                    // only when errMsg is blank.
                    if (!oArg[2].ToString().Trim().Equals("")) { throw new Exception(oArg[2].ToString()); }

                    // docMsg is re-read from oArg[5] because the by-ref write-back may replace the
                    // object passed in.
                    docMsg = (DOMDocument)oArg[5];
                    StringBuilder sbErroMsg = new StringBuilder();
                    string xml = docMsg.xml;
                    // Each z:row under zeroout adds one bracketed segment: inventory code and
                    // name, document quantity and pieces, then current, available and
                    // forecast-available quantity and pieces. If the list is empty, the exception
                    // message is empty.
                    IXMLDOMNodeList nodeList = docMsg.selectNodes(@"//rs:data/zeroout/z:row");
                    foreach (IXMLDOMNode nodel in nodeList)
                    {
                        IXMLDOMElement ele = (IXMLDOMElement)nodel;
                        sbErroMsg.Append("【存货编码[" + ele.getAttribute("cinvcode").ToString() + "]");
                        sbErroMsg.Append(",存货名称[" + ele.getAttribute("cinvname").ToString() + "]");
                        sbErroMsg.Append(",单据数量[" + ele.getAttribute("iquantity").ToString() + "]");
                        sbErroMsg.Append(",单据件数[" + ele.getAttribute("inum").ToString() + "]");
                        sbErroMsg.Append(",现存数量[" + ele.getAttribute("icurquantity").ToString() + "]");
                        sbErroMsg.Append(",现存件数[" + ele.getAttribute("icurnum").ToString() + "]");
                        sbErroMsg.Append(",可用数量[" + ele.getAttribute("iavaquantity").ToString() + "]");
                        sbErroMsg.Append(",可用件数[" + ele.getAttribute("iavanum").ToString() + "]");
                        sbErroMsg.Append(",预计可用数量[" + ele.getAttribute("iforquantity").ToString() + "]");
                        sbErroMsg.Append(",预计可用件数[" + ele.getAttribute("ifornum").ToString() + "]】");
                    }
                    throw new Exception(sbErroMsg.ToString());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns true only when Delete succeeded; every failing path throws instead.
            return Result;
        }
    }
}

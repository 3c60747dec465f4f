/*
 * Drives the other stock-in voucher through a late-bound COM voucher component and an audit
 * service proxy, using an ADODB connection and a login object supplied by the caller. Every
 * voucher operation first creates USERPCO.VoucherCO by ProgID and calls IniLogin with that login.
 * Only after IniLogin succeeds does the code invoke Insert, Load, Verify, UnVerify or Delete by
 * name through InvokeMember, and it reads output values such as error text or the new ID back from
 * the same argument array. Add and AddWithPos validate and number the lines, choose a code, and
 * build header and body XML from empty recordsets before inserting. Audit and UnAudit resolve a
 * user token and submit a key set to the approval flow, and every failure is raised as an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model.Common;
using MSXML2;
using ADODB;
using System.Xml;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// 生成单据,单据类型[其他入库单]
    /// </summary>
    public class OtherInDAL
    {
        /// <summary>
        /// 添加单据
        /// </summary>
        /// <param name="r08Head">单据表头</param>
        /// <param name="r08Body">单据表体</param>
        /// <param name="u8login">U8登录操作对象</param>
        /// <param name="cnnFrom">数据库链接对象</param>
        /// <returns>返回操作信息0=>id,1=>vouchcode</returns>
        public string[] Add(Model.ST.OtherIn.Head r08Head,
            List<Model.ST.OtherIn.Body> r08Body,
            Object u8login,
            ADODB.Connection cnnFrom)
        {
            // vouchcode first holds the code written into the header XML. It is then cleared so
            // Insert can return the new ID through its slot, and finally it holds the code read
            // back from RdRecord08.
            string vouchcode = "";
            string sErrMsg = "";
            string jsonStr = "";
            // Index 0 receives the new voucher ID and index 1 the stored voucher code; the array
            // is returned only when every step succeeds.
            string[] reval = new string[] { "", "" };

            MSXML2.DOMDocument domHead;
            MSXML2.DOMDocument domBody;
            MSXML2.DOMDocument domMsg;
            MSXML2.IXMLDOMElement iXMLDOMElement;

            Type type;
            object objVou关Co;
            string[] lstrPara;
            object[] objPara;
            ParameterModifier parameterModifier;
            ParameterModifier[] parameterModifiers;
            Boolean bResult;
            object objLogin;
            string strSQL;

            Boolean bSwitch, bCheck, bBefor, bRed;
            string sAddState;
            object[] objPara1;
            ParameterModifier[] parameterModifiers2;
            int intI;
            string[] ArrayAdd;

            DataTable dt;

            try
            {
                //校验数据
                if (u8login == null)
                {
                    // These checks run before any COM object is created, so a missing login,
                    // connection or header, or an empty line list, fails without touching the
                    // component.
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (r08Head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }
                if (r08Body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }

                domHead = new MSXML2.DOMDocument();
                domBody = new MSXML2.DOMDocument();
                domMsg = new MSXML2.DOMDocument();

                //初始化
                type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                // The component is created from a ProgID and called late-bound, so member and
                // argument names below must match it exactly; a mismatch shows up only at run time
                // as a reflection exception.
                objVou关Co = Activator.CreateInstance(type);

                // The names in lstrPara bind the values in objPara by name rather than by
                // position.
                lstrPara = new string[] { "oLogin", "errMsg" };
                objPara = new object[] { u8login, sErrMsg };
                parameterModifier = new ParameterModifier(2);
                // Marks errMsg (index 1) as by-reference so the component can write its error text
                // back into objPara[1].
                parameterModifier[1] = true;
                parameterModifiers = new ParameterModifier[] { parameterModifier };

                // IniLogin is called before any other member, and its boolean result gates
                // everything that follows.
                bResult = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVou关Co, objPara, parameterModifiers, null, lstrPara);

                if (bResult == false)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }

                objLogin = type.InvokeMember("Login", BindingFlags.GetProperty, null, objVou关Co, null);

                // The header is stamped with the voucher template ID before ConvertU8HeadXML
                // serializes it into the header XML.
                r08Head.VT_ID = VouchVTID.OtherInVouch;

                //红蓝字计算
                if (r08Head.bIsRedVouch)
                {
                    //判断表体是否存在数量是正数的数据,是的话提示完毕
                    if (r08Body.Where(b =>
                       {
                           // A red voucher rejects any line with a positive quantity, while zero
                           // passes both this rule and the blue one. For example, quantities -5
                           // and 0 are accepted, but -5 and 2 throw.
                           return b.iQuantity > 0;
                       }).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    //判断表体是否存在数量是负数的数据,是的话提示完毕
                    if (r08Body.Where(b =>
                    {
                        // Mirror rule for blue vouchers: any negative line quantity aborts the
                        // save before anything is written.
                        return b.iQuantity < 0;
                    }).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }

                //计算行号
                if (!r08Body.FirstOrDefault().irowno.HasValue)
                {
                    // Row numbers are generated only when the first line lacks one. Every line is
                    // then renumbered 1..Count in list order, so three lines become 1, 2, 3 even
                    // if later lines carried their own numbers. If the first line has a number,
                    // all lines keep the values given.
                    for (intI = 1; intI <= r08Body.Count; intI++)
                    {
                        r08Body[intI - 1].irowno = intI;
                    }
                }

                strSQL = "";

                //计算单据号
                if (string.IsNullOrEmpty(vouchcode))
                {
                    // vouchcode is always empty at this point, so the code is derived from the
                    // most recently made voucher (ordered by dnmaketime), whose code NextVouchCode
                    // uses to compute the next one.
                    strSQL = "SELECT TOP 1 cCode FROM dbo.RdRecord08 WITH(NOLOCK) ORDER BY dnmaketime DESC";

                    dt = DBhelper.ExecuteReturnDt(cnnFrom, strSQL);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        vouchcode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord08", "cCode", Convert.ToString(dt.Rows[0]["cCode"]));
                    }
                    else
                    {
                        // With no existing vouchers the code is OI, then the voucher date as
                        // yyyyMMdd, then 000001, which gives a 16-character code.
                        vouchcode = "OI" + r08Head.dDate.ToString("yyyyMMdd") + "000001";
                    }
                }

                //构造单据头 XML 
                strSQL = "select '' as editprop,m.* from KCOtherInH m with(nolock) where 1=2";
                // The WHERE 1=2 query returns no rows, only the column layout of KCOtherInH plus
                // an empty editprop column. ConvertU8HeadXML then fills that header document, and
                // the rs:data/z:row row it holds is selected next. If no row exists, the
                // setAttribute call fails.
                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, strSQL);
                //创建节点属性
                U8APIHelper.ConvertU8HeadXML<Model.ST.OtherIn.Head>(domHead, r08Head);
                //获取集合节点
                iXMLDOMElement = (IXMLDOMElement)domHead.selectSingleNode("//rs:data/z:row");
                //设置单据号
                iXMLDOMElement.setAttribute("ccode", vouchcode);
                // The system barcode joins the prefix ||st|, the voucher type and the code with
                // pipes, so it carries the same tentative code as ccode.
                iXMLDOMElement.setAttribute("csysbarcode", "||st|" + VouchType.OtherInVouch + "|" + vouchcode);

                //构造单据体 XML
                strSQL = "select '' as editprop,d.* from KCOtherInB d with(nolock) where 1=2";
                // The same empty-schema query is used for the body view KCOtherInB, and
                // ConvertU8BodyXML then fills it from the lines.
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strSQL);
                //先填入数据，然后再拷入数据集，否则会出错
                U8APIHelper.ConvertU8BodyXML<Model.ST.OtherIn.Body>(domBody, r08Body);

                //单据指针
                domMsg = new MSXML2.DOMDocumentClass();
                //确定函数变参的数量
                ArrayAdd = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                bSwitch = true;//是否允许单据切换
                bCheck = true;//是否直接审核
                bRed = r08Head.bIsRedVouch;
                bBefor = false;//校验现存量
                sAddState = "";//单据添加状态
                // Cleared so the VouchId slot starts empty. After Insert, the component writes the
                // new voucher ID into objPara1[6].
                vouchcode = "";//单据编码
                jsonStr = "";//货位数据

                //函数执行
                objPara1 = new object[] { VouchType.OtherInVouch, domHead, domBody, jsonStr, sErrMsg, cnnFrom, vouchcode, domMsg, bSwitch, bCheck, bRed, sAddState, bBefor };
                // Indices 4 to 9 of the 13 arguments are marked by-reference, which lets the
                // component return its error text in objPara1[4] and the new voucher ID in
                // objPara1[6].
                parameterModifier = new ParameterModifier(13);
                for (intI = 4; intI < 10; intI++)
                {
                    parameterModifier[intI] = true;
                }

                parameterModifiers2 = new ParameterModifier[] { parameterModifier };

                // Insert binds its arguments by the names in ArrayAdd and returns false on
                // failure, leaving the reason in the errMsg slot.
                bResult = (bool)type.InvokeMember("Insert", BindingFlags.InvokeMethod,
                       null, objVou关Co, objPara1, parameterModifiers2, null, ArrayAdd);

                if (bResult == false)
                {
                    throw new Exception("单据生成失败:" + objPara1[4].ToString());
                }
                // The VouchId slot holds the numeric ID of the saved voucher, so at this point
                // vouchcode carries an ID, not a code.
                vouchcode = objPara1[6].ToString();

                reval[0] = vouchcode;

                //获取单据号
                strSQL = "SELECT TOP 1 cCode FROM dbo.RdRecord08 WITH(NOLOCK) WHERE ID=" + vouchcode;
                // Reads back the stored code for the new ID, so reval[1] reflects what was saved
                // rather than the tentative code computed earlier. An ID with no matching row
                // makes Rows[0] throw.
                dt = DBhelper.ExecuteReturnDt(cnnFrom, strSQL);
                vouchcode = Convert.ToString(dt.Rows[0]["cCode"]);

                reval[1] = vouchcode;
            }
            catch (Exception e)
            {
                throw e;
            }

            // Reached only after Insert succeeded and the code lookup found a row.
            return reval;
        }

        /// <summary>
        /// 添加单据,带货位
        /// </summary>
        /// <param name="r08Head">单据表头</param>
        /// <param name="r08Body">单据表体</param>
        /// <param name="r08Pos">单据货位</param>
        /// <param name="u8login">U8登录操作对象</param>
        /// <param name="cnnFrom">数据库链接对象</param>
        /// <returns>返回操作信息0=>id,1=>vouchcode</returns>
        public string[] AddWithPos(Model.ST.OtherIn.Head r08Head,
            List<Model.ST.OtherIn.Body> r08Body,
            Object u8login,
            ADODB.Connection cnnFrom,
            List<Model.ST.InvPosition> r08Pos)
        {
            // Same sequence as Add up to and including Insert. What differs is the optional reload
            // of the saved voucher when positions are supplied.
            string vouchcode = "";
            string sErrMsg = "";
            string jsonStr = "";
            string[] reval = new string[] { "", "" };

            MSXML2.DOMDocument domHead;
            MSXML2.DOMDocument domBody;
            MSXML2.DOMDocument domMsg;
            MSXML2.IXMLDOMElement iXMLDOMElement;

            Type type;
            object objVou关Co;
            string[] lstrPara;
            object[] objPara;
            ParameterModifier parameterModifier;
            ParameterModifier[] parameterModifiers;
            Boolean bResult;
            object objLogin;
            string strSQL;

            Boolean bSwitch, bCheck, bBefor, bRed;
            string sAddState;
            object[] objPara1;
            ParameterModifier[] parameterModifiers2;
            int intI;
            IXMLDOMDocument2 domPos, domTranNO, domSrc;
            string[] ArrayAdd;
            Boolean bList;
            string sWhere, sBodyWhere_Order;
            object[] objPara2;
            ParameterModifier parameterModifiers3;
            ParameterModifier[] parameterModifiers4;

            DataTable dt;

            try
            {
                //校验数据
                if (u8login == null)
                {
                    // The same guard order as Add: login, connection, header, then a non-empty
                    // line list.
                    throw new Exception("U8登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (r08Head == null)
                {
                    throw new Exception("单据表头数据不能为空!");
                }
                if (r08Body.Count == 0)
                {
                    throw new Exception("单据表体数据不能为空!");
                }

                domHead = new MSXML2.DOMDocument();
                domBody = new MSXML2.DOMDocument();
                domMsg = new MSXML2.DOMDocument();

                //初始化
                type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                // A fresh component instance is created per call. The same instance is later used
                // for both Insert and Load, so the Load call runs in the session IniLogin set up.
                objVou关Co = Activator.CreateInstance(type);

                lstrPara = new string[] { "oLogin", "errMsg" };
                objPara = new object[] { u8login, sErrMsg };
                parameterModifier = new ParameterModifier(2);
                parameterModifier[1] = true;
                parameterModifiers = new ParameterModifier[] { parameterModifier };

                bResult = (bool)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVou关Co, objPara, parameterModifiers, null, lstrPara);

                if (bResult == false)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }

                objLogin = type.InvokeMember("Login", BindingFlags.GetProperty, null, objVou关Co, null);

                r08Head.VT_ID = VouchVTID.OtherInVouch;

                //红蓝字计算
                if (r08Head.bIsRedVouch)
                {
                    //判断表体是否存在数量是正数的数据,是的话提示完毕
                    if (r08Body.Where(b =>
                       {
                           // Red vouchers may not contain positive line quantities; zero passes.
                           return b.iQuantity > 0;
                       }).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    //判断表体是否存在数量是负数的数据,是的话提示完毕
                    if (r08Body.Where(b =>
                    {
                        // Blue vouchers may not contain negative line quantities; zero passes.
                        return b.iQuantity < 0;
                    }).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }

                //计算行号
                if (!r08Body.FirstOrDefault().irowno.HasValue)
                {
                    for (intI = 1; intI <= r08Body.Count; intI++)
                    {
                        r08Body[intI - 1].irowno = intI;
                    }
                }

                strSQL = "";

                //计算单据号
                if (string.IsNullOrEmpty(vouchcode))
                {
                    strSQL = "SELECT TOP 1 cCode FROM dbo.RdRecord08 WITH(NOLOCK) ORDER BY dnmaketime DESC";

                    dt = DBhelper.ExecuteReturnDt(cnnFrom, strSQL);

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // The next code is derived from the latest code in RdRecord08 by
                        // dnmaketime, as in Add.
                        vouchcode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord08", "cCode", Convert.ToString(dt.Rows[0]["cCode"]));
                    }
                    else
                    {
                        // Fallback code when the table is empty: OI, the voucher date as yyyyMMdd,
                        // and 000001.
                        vouchcode = "OI" + r08Head.dDate.ToString("yyyyMMdd") + "000001";
                    }
                }
                
                //构造单据头 XML 
                strSQL = "select '' as editprop,m.* from KCOtherInH m with(nolock) where 1=2";
                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, strSQL);
                //创建节点属性
                U8APIHelper.ConvertU8HeadXML<Model.ST.OtherIn.Head>(domHead, r08Head);
                //获取集合节点
                iXMLDOMElement = (IXMLDOMElement)domHead.selectSingleNode("//rs:data/z:row");
                //设置单据号
                iXMLDOMElement.setAttribute("ccode", vouchcode);
                // The barcode repeats the tentative code with the ||st| prefix and the voucher
                // type.
                iXMLDOMElement.setAttribute("csysbarcode", "||st|" + VouchType.OtherInVouch + "|" + vouchcode);

                //构造单据体 XML
                strSQL = "select '' as editprop,d.* from KCOtherInB d with(nolock) where 1=2";
                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, strSQL);
                //先填入数据，然后再拷入数据集，否则会出错
                U8APIHelper.ConvertU8BodyXML<Model.ST.OtherIn.Body>(domBody, r08Body);

                //单据指针
                domMsg = new MSXML2.DOMDocumentClass();
                //确定函数变参的数量
                ArrayAdd = new string[] { "sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg", "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };
                bSwitch = true;//是否允许单据切换
                bCheck = true;//是否直接审核
                bRed = r08Head.bIsRedVouch;
                bBefor = false;//校验现存量
                sAddState = "";//单据添加状态
                // Emptied so Insert can return the new ID in objPara1[6].
                vouchcode = "";//单据编码
                jsonStr = "";//货位数据

                //函数执行
                objPara1 = new object[] { VouchType.OtherInVouch, domHead, domBody, jsonStr, sErrMsg, cnnFrom, vouchcode, domMsg, bSwitch, bCheck, bRed, sAddState, bBefor };
                // Indices 4 to 9 are by-reference, including errMsg at 4 and the ID slot at 6.
                parameterModifier = new ParameterModifier(13);
                for (intI = 4; intI < 10; intI++)
                {
                    parameterModifier[intI] = true;
                }

                parameterModifiers2 = new ParameterModifier[] { parameterModifier };

                bResult = (bool)type.InvokeMember("Insert", BindingFlags.InvokeMethod,
                       null, objVou关Co, objPara1, parameterModifiers2, null, ArrayAdd);

                if (bResult == false)
                {
                    // The component's own error text from objPara1[4] is appended to the failure
                    // message.
                    throw new Exception("单据生成失败:" + objPara1[4].ToString());
                }

                // The saved voucher is reloaded only when a non-null, non-empty position list is
                // passed. Otherwise the method goes straight to reading back the code.
                if (r08Pos != null && r08Pos.Count > 0)
                {
                    //单据指针
                    domPos = null;//--表头
                    domTranNO = null;//--表体
                    domSrc = null;//--货位

                    //函数中变参
                    ArrayAdd = new string[] { "sVouchType", "sWhere", "DomHead", "domBody", "domPos", "errMsg", "bGetBlank", "sBodyWhere_Order" };

                    // Load gets a filter on the ID that Insert returned, so ID 1234 gives
                    // ID='1234', together with voucher type code 08 and list view off.
                    bList = false;//是否列表方式展示
                    sWhere = "ID='" + objPara1[6] + "'";//跳转来的单据标识
                    sBodyWhere_Order = "";//表体排序

                    objPara2 = new object[] { "08", sWhere, domPos, domTranNO, domSrc, sErrMsg, bList, sBodyWhere_Order };
                    // Of the eight Load arguments, indices 2 to 5 are by-reference, so the three
                    // documents and errMsg come back in objPara2.
                    parameterModifiers3 = new ParameterModifier(8);

                    for (intI = 2; intI < 6; intI++)
                    {
                        parameterModifiers3[intI] = true;
                    }

                    parameterModifiers4 = new ParameterModifier[] { parameterModifiers3 };

                    // Load fills the three document slots, which are cast from objPara2 back to
                    // IXMLDOMDocument2 below.
                    bResult = (bool)type.InvokeMember("Load", BindingFlags.InvokeMethod,
                        null, objVou关Co, objPara2, parameterModifiers4, null, ArrayAdd);

                    // If Load leaves any of these slots null, the .xml access that follows throws
                    // a NullReferenceException.
                    domPos = (IXMLDOMDocument2)objPara2[2];
                    domTranNO = (IXMLDOMDocument2)objPara2[3];
                    domSrc = (IXMLDOMDocument2)objPara2[4];
                    sWhere = domPos.xml;
                    sWhere = domTranNO.xml;
                    sWhere = domSrc.xml;
                }
                // objPara1[6] still holds the ID from Insert, because Load used its own argument
                // array.
                vouchcode = objPara1[6].ToString();

                reval[0] = vouchcode;

                //获取单据号
                strSQL = "SELECT TOP 1 cCode FROM dbo.RdRecord08 WITH(NOLOCK) WHERE ID=" + vouchcode;
                // Looks up the stored code for the new ID; a missing row makes Rows[0] throw.
                dt = DBhelper.ExecuteReturnDt(cnnFrom, strSQL);
                vouchcode = Convert.ToString(dt.Rows[0]["cCode"]);

                reval[1] = vouchcode;
            }
            catch (Exception e)
            {
                throw e;
            }

            return reval;
        }


        /// <summary>
        /// 拼接货位XML,为了节省代码,
        /// </summary>
        /// <param name="iPos"></param>
        /// <returns></returns>
        public string PosXml(List<Model.ST.InvPosition> iPos)
        {
            // Builds a Positions root with one Details child per entry, carrying row number,
            // quantity, count and position code as attributes. An empty list yields just the empty
            // root element.
            XmlDocument ipDoc = new XmlDocument();
            XmlElement iPosEle = ipDoc.CreateElement("Positions");
            XmlElement iPosDetailEle = null;
            ipDoc.AppendChild(iPosEle);
            // Re-selects the root that was just appended so Details elements can be attached to
            // it.
            XmlNode iPosEleNode = ipDoc.SelectSingleNode("Positions");
            foreach (Model.ST.InvPosition iP in iPos)
            {

                iPosDetailEle = ipDoc.CreateElement("Details");

                // Values are formatted with parameterless ToString(), so number formatting follows
                // the current culture.
                iPosDetailEle.SetAttribute("iRowNo", iP.iRowNo.ToString());
                iPosDetailEle.SetAttribute("iQuantity", iP.iQuantity.ToString());
                iPosDetailEle.SetAttribute("iNum", iP.iNum.ToString());
                iPosDetailEle.SetAttribute("cPosCode", iP.cPosCode);

                iPosEleNode.AppendChild(iPosDetailEle);
            }
            return ipDoc.OuterXml;
        }
        /// <summary>
        /// 弃审
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool UnVerify(int VouchId,
            Object u8login,
            ADODB.Connection cnnFrom)
        {
            // sErrorMsg only seeds the errMsg argument; the component's message is read from
            // objPara[2] afterwards.
            string sErrorMsg = "";
            Boolean Result = false;

            try
            {
                // An ID of 0 is treated as missing. Other IDs are checked only by the ufts lookup
                // below.
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                // State 0 is ADO's closed state. Open with empty arguments and -1 (unspecified
                // options) reopens the connection with the connection string it already holds.
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //初始化
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objVouchCO = Activator.CreateInstance(type);
                string[] lstrPara = new string[] { "oLogin", "errMsg" };
                object[] objPara = new object[] { u8login, sErrorMsg };
                ParameterModifier parameterModifier = new ParameterModifier(2);
                // errMsg is by-reference so a failed IniLogin could report its text in objPara[1].
                parameterModifier[1] = true;
                ParameterModifier[] parameterModifiers = new ParameterModifier[] { parameterModifier };

                //初始化保存单据组件
                Result = (Boolean)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                     null, objVouchCO, objPara, parameterModifiers, null, lstrPara);

                if (Result == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                //调用弃审方法
                lstrPara = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                MSXML2.IXMLDOMDocument2 domMsg = new MSXML2.DOMDocumentClass();
                Boolean bCheck = true;//是否直接审核
                Boolean bBeforCheckStock = true;//是否检查可用量
                Boolean bList = false;//是否列表方式
                // The voucher's current ufts value is fetched and later passed as TimeStamp,
                // converted to its string form.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherinh  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                // An unknown ID is reported here, before the component is called.
                if (dt.Rows.Count == 0) throw new Exception("单据不存在请检查!");
                object staps = dt.Rows[0]["ufts"].ToString();


                objPara = new object[] { VouchType.OtherInVouch, VouchId, sErrorMsg, cnnFrom, staps, domMsg, bCheck, bBeforCheckStock, bList };
                // Indices 2 to 8 of the nine arguments are by-reference, including errMsg at index
                // 2, which supplies the exception text when UnVerify returns false.
                parameterModifier = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    parameterModifier[i] = true;
                }
                parameterModifiers = new ParameterModifier[] { parameterModifier };

                //调用方法
                Result = (Boolean)type.InvokeMember("UnVerify", BindingFlags.InvokeMethod,
                     null, objVouchCO, objPara, parameterModifiers, null, lstrPara);

                if (Result == false)
                {
                    throw new Exception(objPara[2].ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Result is true whenever this line is reached, because every false outcome throws
            // above.
            return Result;
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Verify(int VouchId,
            Object u8login,
            ADODB.Connection cnnFrom)
        {
            string sErrorMsg = "";
            Boolean Result = false;

            try
            {
                // Zero is rejected as a missing voucher ID.
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                // Reopens a closed connection (state 0) with its existing connection string.
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //初始化
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objVouchCO = Activator.CreateInstance(type);
                object[] objPara = new object[] { u8login, sErrorMsg };
                // Unlike UnVerify, IniLogin is called here positionally, with arguments matched by
                // order rather than by name.
                Result = (Boolean)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVouchCO, objPara, null, null, null);

                if (Result == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                //调用审核方法
                string[] lstrPara = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // The ufts value becomes the TimeStamp argument, and a missing row stops the
                // method before Verify runs.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherinh WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0) throw new Exception("单据不存在请检查!");
                object staps = dt.Rows[0]["ufts"].ToString();

                objPara = new object[] { VouchType.OtherInVouch, VouchId, sErrorMsg, cnnFrom, staps };
                // Five arguments, of which indices 2 to 4 are by-reference, so the failure text is
                // read from objPara[2].
                ParameterModifier parameterModifier = new ParameterModifier(5);
                for (int i = 2; i < 5; i++)
                {
                    parameterModifier[i] = true;
                }
                ParameterModifier[] parameterModifiers = new ParameterModifier[] { parameterModifier };

                //调用方法
                Result = (Boolean)type.InvokeMember("Verify", BindingFlags.InvokeMethod,
                     null, objVouchCO, objPara, parameterModifiers, null, lstrPara);

                if (Result == false)
                {
                    throw new Exception("审核单据失败:" + objPara[2].ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Only a true result from Verify reaches this return.
            return Result;
        }

        /// <summary>
        /// 审批通过
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <param name="opinion"></param>
        /// <returns></returns>
        public bool Audit(int VouchId,
            Object u8login,
            ADODB.Connection cnnFrom,
            string opinion)
        {
            string sErrorMsg = "";
            Boolean bResult = false;

            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //初始化
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objVouchCO = Activator.CreateInstance(type);
                object[] objPara = new object[] { u8login, sErrorMsg };
                // Initializes a voucher component with the login; the approval calls below go
                // through a separate proxy.
                bResult = (Boolean)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVouchCO, objPara, null, null, null);

                if (bResult == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                string[] lstrPara = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // Only the voucher code is fetched here; it goes into the key set sent to the
                // approval service.
                string strSql = string.Format("SELECT TOP 1 ccode FROM dbo.kcotherinh WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                    throw new Exception("单据不存在请检查!");

                string cVouchCode = dt.Rows[0]["ccode"].ToString();

                NormalDAL dal = new NormalDAL();

                // The approval service identifies the user by the login object's userToken
                // property rather than by the login object itself.
                String token = dal.InvokeProperty(u8login, "userToken");

                String cardNumber = VouchCardNumber.OtherInVouch;
                // The flow check targets the Submit action of this voucher card, so a card number
                // X gives the action key X.Submit.
                String actionKey = cardNumber + ".Submit";

                // The audit proxy is a separate COM type, created and invoked late-bound like the
                // voucher component.
                Type AuditServiceProxytype = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");


                var classMembers = AuditServiceProxytype.GetMethods();

                Object AuditServiceProxy = Activator.CreateInstance(AuditServiceProxytype);

                object[] param = new object[] { cardNumber, actionKey, token, sErrorMsg };

                // IsFlowEnabled2 is called positionally with card number, action key, token and an
                // error string. A false result leads to the flow-not-enabled exception below.
                bResult = (Boolean)AuditServiceProxytype.InvokeMember("IsFlowEnabled2", BindingFlags.InvokeMethod,
                   null, AuditServiceProxy, param, null, null, null);

                if (bResult == true)
                {
                    // The key set identifies the voucher by ID, by card number as VoucherType, and
                    // by the code read above.
                    string xml1 = "<KeySet><Key name = 'VoucherId' value = '" + VouchId + "'/><Key name = 'VoucherType' value = '" + VouchCardNumber.OtherInVouch + "' /><Key name = 'VoucherCode' value = '" + cVouchCode + "' /></KeySet>";
                    string[] lstrPara1 = new string[] { "keySet", "action", "state", "opinion", "token", "auditResult" };

                    // action and state are passed as short values, both 1.
                    short action = 1, state = 1;

                    object[] param1 = new object[] { xml1, action, state, opinion, token, sErrorMsg };

                    // Only auditResult (index 5) is by-reference. On failure it holds an XML
                    // document whose root Result element carries an errMsg attribute.
                    ParameterModifier parameterModifier = new ParameterModifier(6);
                    parameterModifier[5] = true;
                    ParameterModifier[] parameterModifiers = new ParameterModifier[] { parameterModifier };
                    bResult = (Boolean)AuditServiceProxytype.InvokeMember("Audit2", BindingFlags.InvokeMethod,
                   null, AuditServiceProxy, param1, parameterModifiers, null, lstrPara1);

                    if (bResult == false)
                    {
                        XmlDocument doc = new XmlDocument();
                        // Takes errMsg from the first Result element. If there is none, the
                        // exception message stays the empty seed string.
                        doc.LoadXml(param1[5].ToString());
                        XmlNodeList nodeList = doc.SelectNodes("/Result");
                        foreach (XmlElement node in nodeList)
                        {
                            sErrorMsg = node.GetAttribute("errMsg");
                            break;
                        }
                        throw new Exception(sErrorMsg);
                    }
                }
                else
                {
                    // Approval cannot proceed without an enabled flow, so this case throws rather
                    // than returning false.
                    throw new Exception("单据没有启用审批流!");
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // True on this path, since every rejection throws.
            return bResult;
        }

        /// <summary>
        /// 审批不通过
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <param name="opinion"></param>
        /// <returns></returns>
        public bool UnAudit(int VouchId,
            Object u8login,
            ADODB.Connection cnnFrom,
            string opinion)
        {
            string sErrorMsg = "";
            Boolean bResult = false;

            try
            {
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //初始化
                Type type = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objVouchCO = Activator.CreateInstance(type);
                object[] objPara = new object[] { u8login, sErrorMsg };
                bResult = (Boolean)type.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVouchCO, objPara, null, null, null);

                if (bResult == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                string[] lstrPara = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp" };
                // The voucher code is needed for the key set passed to Abandon2.
                string strSql = string.Format("SELECT TOP 1 ccode FROM dbo.kcotherinh WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                    throw new Exception("单据不存在请检查!");

                string cVouchCode = dt.Rows[0]["ccode"].ToString();

                NormalDAL dal = new NormalDAL();

                // The user token comes from the login's userToken property, as in Audit.
                String token = dal.InvokeProperty(u8login, "userToken");

                String cardNumber = VouchCardNumber.OtherInVouch;
                // The flow check uses the same Submit action key as Audit, although the call below
                // goes to Abandon2 instead of Audit2.
                String actionKey = cardNumber + ".Submit";

                Type AuditServiceProxytype = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");


                var classMembers = AuditServiceProxytype.GetMethods();

                Object AuditServiceProxy = Activator.CreateInstance(AuditServiceProxytype);

                object[] param = new object[] { cardNumber, actionKey, token, sErrorMsg };

                bResult = (Boolean)AuditServiceProxytype.InvokeMember("IsFlowEnabled2", BindingFlags.InvokeMethod,
                   null, AuditServiceProxy, param, null, null, null);

                if (bResult == true)
                {
                    string xml1 = "<KeySet><Key name = 'VoucherId' value = '" + VouchId + "'/><Key name = 'VoucherType' value = '" + VouchCardNumber.OtherInVouch + "' /><Key name = 'VoucherCode' value = '" + cVouchCode + "' /></KeySet>";
                    // Abandon2 takes five named arguments and no action value.
                    string[] lstrPara1 = new string[] { "keySet", "opinion", "state", "token", "auditResult" };

                    short state = 1;

                    object[] param1 = new object[] { xml1, opinion, state, token, sErrorMsg };

                    ParameterModifier parameterModifier = new ParameterModifier(5);
                    // auditResult at index 4 is the only by-reference slot and carries the result
                    // XML on failure.
                    parameterModifier[4] = true;
                    ParameterModifier[] parameterModifiers = new ParameterModifier[] { parameterModifier };
                    bResult = (Boolean)AuditServiceProxytype.InvokeMember("Abandon2", BindingFlags.InvokeMethod,
                   null, AuditServiceProxy, param1, parameterModifiers, null, lstrPara1);

                    if (bResult == false)
                    {
                        XmlDocument doc = new XmlDocument();
                        // Error text is extracted as in Audit, from the errMsg attribute of the
                        // first Result element.
                        doc.LoadXml(param1[4].ToString());
                        XmlNodeList nodeList = doc.SelectNodes("/Result");
                        foreach (XmlElement node in nodeList)
                        {
                            sErrorMsg = node.GetAttribute("errMsg");
                            break;
                        }
                        throw new Exception(sErrorMsg);
                    }
                }
                else
                {
                    // Without an enabled approval flow the abandon is refused with an exception.
                    throw new Exception("单据没有启用审批流!");
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return bResult;
        }
        
        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Delete(int VouchId,
            Object u8login,
            ADODB.Connection cnnFrom)
        {
            string sErrorMsg = "";
            Boolean Result = false;

            try
            {
                // Zero is rejected as a missing ID before any COM object is created.
                if (VouchId == 0)
                {
                    throw new Exception("其他入库单ID不能为空!");
                }
                if (u8login == null)
                {
                    throw new Exception("系统登陆对象尚未构建!");
                }
                if (cnnFrom == null)
                {
                    throw new Exception("数据库尚未初始化!");
                }
                if (cnnFrom.State == 0)
                {
                    cnnFrom.Open("", "", "", -1);
                }

                //初始化
                Type type = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                // The voucher component is created as in the other methods, and IniLogin is called
                // positionally with the login and an error string.
                Type typeVouchCO = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objVouchCO = Activator.CreateInstance(typeVouchCO);
                object[] objPara = new object[] { u8login, sErrorMsg };
                Result = (Boolean)typeVouchCO.InvokeMember("IniLogin", BindingFlags.InvokeMethod,
                    null, objVouchCO, objPara);

                if (Result == false)
                {
                    throw new Exception("初始化组件失败!");
                }

                //调用删除方法
                string[] lstrPara = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg", "bCheck", "bBeforCheckStock", "bList" };

                MSXML2.IXMLDOMDocument2 domMsg = new MSXML2.DOMDocumentClass();
                Boolean bCheck = true;//是否直接审核
                Boolean bBeforCheckStock = true;//是否检查可用量
                Boolean bList = false;//是否列表方式
                // The current ufts value is passed as TimeStamp, and an unknown ID throws here.
                string strSql = string.Format("SELECT TOP 1 ufts FROM dbo.kcotherinh WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dt = DBhelper.ExecuteReturnDt(cnnFrom, strSql);
                if (dt.Rows.Count == 0)
                    throw new Exception("单据不存在请检查!");
                object staps = dt.Rows[0]["ufts"].ToString();

                // Same nine-argument layout as UnVerify: type, ID, errMsg, connection, timestamp,
                // message document and three flags.
                objPara = new object[] { VouchType.OtherInVouch, VouchId, sErrorMsg, cnnFrom, staps, domMsg, bCheck, bBeforCheckStock, bList };
                // Indices 2 to 8 are by-reference, so both errMsg and the domMsg document can be
                // inspected after a failed Delete.
                ParameterModifier parameterModifier = new ParameterModifier(9);
                for (int i = 2; i < 9; i++)
                {
                    parameterModifier[i] = true;
                }
                ParameterModifier[] parameterModifiers = new ParameterModifier[] { parameterModifier };

                //调用方法
                Result = (Boolean)typeVouchCO.InvokeMember("Delete", BindingFlags.InvokeMethod,
                     null, objVouchCO, objPara, parameterModifiers, null, lstrPara);

                if (Result == false)
                {
                    // A non-empty errMsg is used as the exception text. Only when it is blank does
                    // the method build a message from the zeroout rows in domMsg.
                    if (!objPara[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(objPara[2].ToString());
                    }
                    else
                    {
                        // The document is re-read from objPara[5] because the component returns it
                        // through the by-reference slot, not through the local created earlier.
                        domMsg = (MSXML2.IXMLDOMDocument2)objPara[5];
                        StringBuilder check = new StringBuilder();
                        string xml = domMsg.xml;
                        // Each row under rs:data/zeroout gives an inventory code and name with
                        // voucher quantity and count plus current, available and forecast
                        // quantities and counts. Each row becomes one bracketed 【…】 segment, so
                        // two rows give two segments joined without a separator.
                        MSXML2.IXMLDOMNodeList zeroList = domMsg.selectNodes("//rs:data/zeroout/z:row");
                        foreach (MSXML2.IXMLDOMNode zero in zeroList)
                        {
                            MSXML2.IXMLDOMElement row = zero as MSXML2.IXMLDOMElement;
                            check.Append("【存货编码[" + row.getAttribute("cinvcode") + "]");
                            check.Append(",存货名称[" + row.getAttribute("cinvname") + "]");
                            check.Append(",单据数量[" + row.getAttribute("iquantity") + "]");
                            check.Append(",单据件数[" + row.getAttribute("inum") + "]");
                            check.Append(",现存数量[" + row.getAttribute("icurquantity") + "]");
                            check.Append(",现存件数[" + row.getAttribute("icurnum") + "]");
                            check.Append(",可用数量[" + row.getAttribute("iavaquantity") + "]");
                            check.Append(",可用件数[" + row.getAttribute("iavanum") + "]");
                            check.Append(",预计可用数量[" + row.getAttribute("iforquantity") + "]");
                            check.Append(",预计可用件数[" + row.getAttribute("ifornum") + "]】");
                        }

                        // If no zeroout rows exist, the exception message is empty.
                        throw new Exception(check.ToString());
                    }

                    
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            // Result is true whenever this line is reached, because a false Delete always throws
            // above.
            return Result;
        }
    }
}

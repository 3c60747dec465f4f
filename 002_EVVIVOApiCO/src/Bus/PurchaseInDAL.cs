/*
 * Creates, audits, un-audits and deletes purchase receipt vouchers by driving the late-bound COM
 * voucher component "USERPCO.VoucherCO" through reflection, with an ADODB connection for the
 * supporting queries. Add checks the head and body entities, builds empty head and body XML
 * templates from zero-row queries, fills them from the entities, and can run each body row through
 * the component's CheckBody cost calculation before calling Insert. Verify and UnVerify first ask
 * an audit service proxy whether an approval flow is enabled and refuse if it is. Every component
 * call marks its output slots with a ParameterModifier, so the component's error text, IDs and XML
 * come back in the parameters array. Any failure surfaces as an Exception carrying that text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ADODB;
using EVVIVO.Api.CO.Tool;
using static EVVIVO.Api.Model.ST.PurchaseIn;
using EVVIVO.Api.Model.Common;
using MSXML2;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// 采购入库单 U8 API DAL
    /// </summary>
    public class PurchaseInDAL
    {
        #region "基础方法 - 公共模块"

        /// <summary>
        /// 将表体对象转换成U8需要的表体XML
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="domHead"></param>
        /// <param name="domBody"></param>
        /// <param name="typeCO"></param>
        /// <param name="objCO"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public DOMDocument ConvertU8BodyXML<T>(IXMLDOMDocument2 domHead, IXMLDOMDocument2 domBody, Type typeCO, Object objCO, List<T> parameter)
        {
            // The new body document starts as a copy of the template, so it has the same schema
            // and an empty rs:data node. Calculated rows are collected into it one by one.
            DOMDocument domBodyNew = new DOMDocumentClass();                            // 带有计算信息的表体XML
            domBodyNew.loadXML(domBody.xml);                                            // 根据模板创建的表体XML，刚开始没有参数值

            IXMLDOMNode node;                                                           // 表体节点
            IXMLDOMNode nodeNew;                                                        // 带计算信息节点
            IXMLDOMNode nodeChild;                                                      // 带计算信息节点下的子节点
            IXMLDOMElement element;                                                     // 转换过程中创建的表体节点,暂存

            #region 循环模板表体XML节点

            // Each entity takes three steps in order: its row is added to domBody, the component
            // calculates that row, and the calculated row is moved into domBodyNew. Because
            // rs:data/z:row below selects the first row, the row just calculated must be the only
            // row in domBody's rs:data at that point.
            foreach (T entity in parameter)
            {
                // The element is created by domBody, the document it is appended to.
                element = domBody.createElement("z:row");                               // 转换过程中创建的表体节点,暂存
                // Writes the entity's values onto the new row's attributes.
                U8APIHelper.ConvertU8Parameter<T>(element, entity);                    // 将转换对象属性转换到XML内

                node = domBody.selectSingleNode("//rs:data");                           // 表体节点
                node.appendChild(element);

                // CalCost receives domBody by ref and may rebind it to the document the component
                // hands back. Later rows are then created in, and selected from, that returned
                // document.
                CalCost(domHead, ref domBody, typeCO, objCO);                           // 按行计算信息

                nodeNew = domBodyNew.selectSingleNode("//rs:data");                     // 带计算信息表体节点;
                nodeChild = domBody.selectSingleNode("//rs:data/z:row");                // 临时表体节点（计算后的行节点）

                nodeNew.appendChild(nodeChild);
            }

            #endregion

            return domBodyNew;
        }

        /// <summary>
        /// 根据部分数据项（表头、表体），调用U8 CO组件计算成本
        /// </summary>
        /// <param name="domHead"></param>
        /// <param name="domBody"></param>
        /// <param name="typeCO"></param>
        /// <param name="objCO"></param>
        public void CalCost(IXMLDOMDocument2 domHead, ref IXMLDOMDocument2 domBody, Type typeCO, Object objCO)
        {
            // Starts empty and holds the errMsg slot; the component's message is read back from
            // the parameters array, not from this variable.
            string errMsg = string.Empty;

            // The array's positions must line up with parmNames below, because InvokeMember pairs
            // values with names by index. State 2 with row 0 asks the component to re-check the
            // first body row after a change to iUnitCost.
            Object[] parameters = new Object[]
            {
                VouchType.PurchaseIn,                               // 单据类型
                2,                                                  // 修改表体一条记录
                0,                                                  // 记录行号
                "iUnitCost",                                        // 更改的属性名
                domBody,                                            // 单据XML表体
                errMsg,                                             // 错误消息
                domHead                                             // 单据XML表头
            };

            string[] parmNames = new string[]{"sVouchType", "sState", "nRow", "sKey", "domBody", "errMsg", "DomHead" };

            // Marks slots 2, 4 and 5 (nRow, domBody, errMsg) as by-ref. Without this, the
            // component's changed body and error text would not be copied back into parameters[4]
            // and parameters[5].
            ParameterModifier pm = new ParameterModifier(7);
            pm[2] = true; pm[4] = true; pm[5] = true;
            ParameterModifier[] pms = new ParameterModifier[] { pm };

            bool result = false;

            // Calls CheckBody by named arguments. The bool result decides whether errMsg is raised
            // or the calculated body is kept.
            result = ((bool)typeCO.InvokeMember("CheckBody", BindingFlags.InvokeMethod, null, objCO, parameters, pms, null, parmNames));
            // Read after every call so the message is available for the exception below.
            errMsg = parameters[5].ToString();

            if (!result)
            {
                // Failure stops the whole conversion. No partially calculated rows are returned to
                // the caller.
                throw new Exception("PurchaseIn-CalCost:" + errMsg);
            }
            else
            {
                // On success the caller's domBody variable is replaced by the body the component
                // returned, which carries the computed cost fields.
                domBody = (DOMDocument)parameters[4];                                       // 单据XML表体
            }
        }

        #endregion

        #region "API方法 - PurchaseIn专属"

        /// <summary>
        /// 添加采购入库单接口
        /// </summary>
        /// <param name="head">单据实体</param>
        /// <param name="body">单据表体实体集</param>
        /// <param name="u8login">登陆对象</param>
        /// <param name="cnnFrom">数据库连接</param>
        /// <returns></returns>
        public string[] Add(Head head, List<Body> body, object u8login, Connection cnnFrom)
        {
            // Holds the code chosen before saving. The second result slot is filled later from the
            // database, not from this value.
            string strCode = "";                                    // 入库单编号
            string errMsg = "";                                     // 错误提示
            string domposition = "";                                // 新增序时簿定位，暂时置空
            // Slot 0 receives the new voucher ID and slot 1 the code read back after saving. Both
            // stay empty strings until Insert succeeds.
            string[] arrayResult = new string[] { "", "" };         // 返回结果列表

            DOMDocument domHead;                                    // 单据XML表头
            DOMDocument domBody;                                    // 单据XML表体
            DOMDocument domMsg;                                     // 定位XML
            IXMLDOMElement xmelement;                               // XML元素
            Type typeCO;                                            // CO组件类型
            Object objCO;                                           // COM组件
            String[] parmNames;                                     // 输入参数类型列表
            Object[] parameters;                                    // 输入参数列表
            ParameterModifier pm;
            ParameterModifier[] pms;
            bool bresult;                                           // 操作结果

            #region "校验参数"

            // All argument checks run before any COM object is created. Bad input therefore fails
            // without starting a component or touching the database.
            if (u8login == null)
            {
                throw new Exception("登陆对象尚未构建!");          // 参数校验
            }

            if (cnnFrom == null)
            {
                throw new Exception("数据库尚未初始化!");             // 参数校验
            }

            if (head == null)
            {
                throw new Exception("单据表头数据不能为空!");         // 参数校验
            }

            // An empty body list is rejected, since a voucher needs at least one line.
            if (body.Count == 0)
            {
                throw new Exception("单据表体数据不能为空!");       // 参数校验
            }

            #endregion

            try
            {
                #region "初始化创建组件"

                domHead = new DOMDocumentClass();                   // 单据XML表头
                domBody = new DOMDocumentClass();                   // 单据XML表体
                domMsg = new DOMDocumentClass();                    // 定位XML

                // Resolves the COM type from its ProgID. Activator then creates the component
                // instance that every later call in this method uses.
                typeCO = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                objCO = Activator.CreateInstance(typeCO);

                // 初始化登录信息
                parmNames = new string[] { "oLogin", "errMsg" };
                // IniLogin binds the component to the caller's login object. Only errMsg (index 1)
                // is marked by-ref.
                parameters = new object[] { u8login, errMsg };
                pm = new ParameterModifier(2);
                pm[1] = true;
                pms = new ParameterModifier[] { pm };

                // A false result here means the component cannot save anything. The method stops
                // with a fixed message.
                bresult = (bool)typeCO.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objCO, parameters, pms, null, parmNames);
                if (!bresult)
                {
                    throw new Exception("初始化保存单据组件失败!");
                }

                object token = typeCO.InvokeMember("Login", BindingFlags.GetProperty, null, objCO, null);

                #endregion

                #region "构造XML数据结构"

                // 表头数据规定
                head.VT_ID = VouchVTID.PurchaseIn;
                // VT_ID is set first so the head row carries the purchase-in template ID. A red
                // voucher may not contain positive quantities and a blue one may not contain
                // negative ones. A zero quantity passes either check: for a red voucher, lines of
                // -5 and 0 pass, while -5 and 3 fail on the 3.
                if (head.bIsRedVouch)
                {
                    head.bIsRedVouch = true;

                    if (body.Where(b => (b.iQuantity > 0)).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    head.bIsRedVouch = false;

                    if (body.Where(b => (b.iQuantity < 0)).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }


                // 表体数据规定
                if (head.bIsRedVouch)
                {
                    if (body.Where(b => (b.iQuantity > 0)).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是红单,表体数量不能为正数!");
                    }
                }
                else
                {
                    if (body.Where(b => (b.iQuantity < 0)).FirstOrDefault() != null)
                    {
                        throw new Exception("当前保存的单据是蓝单,表体数量不能为负数!");
                    }
                }

                if (body.Count < 1)
                {
                    throw new Exception("当前保存的单据无表体数据!");
                }

                // 如果第一个表体行号为空，则为所有表体行号进行赋值
                if (body.FirstOrDefault().irowno == null)
                {
                    // Numbering happens only when the first row's irowno is null. In that case
                    // every row is renumbered 1..n in list order, so three rows become 1, 2, 3 and
                    // any numbers already set on later rows are overwritten. If the first row has
                    // a number, no row is touched.
                    for (int i = 1; i <= body.Count; i++)
                    {
                        body[i - 1].irowno = i;
                    }
                }

                // 创建表头表体数据结构XML

                string extraHeadInfo = "";
                string extraBodyInfo = "";
                // "T" asks for head-table extras. The two out strings are spliced into the query
                // below: the first after the select list, the second after the FROM table.
                NormalDAL.GetExtraTableInfo("24", "T", cnnFrom, out extraHeadInfo, out extraBodyInfo);

                // The condition 1=2 returns no rows, so the query yields only the column layout,
                // with an empty editprop column first. That layout serves as the head template.
                string sql = string.Format("select '' as editprop,zpurrkdhead.* {0} from dbo.zpurrkdhead  with(nolock) {1} where 1=2", extraHeadInfo, extraBodyInfo);

                domHead = DBhelper.ExecuteAdodbXML(cnnFrom, sql);

                // Fills the single head row in the template from the head entity.
                U8APIHelper.ConvertU8HeadXML<Head>(domHead, head);

                // 处理单据编号，如果没有传入单据编号，则根据代码规则进行生成

                if (!string.IsNullOrEmpty(head.cCode))
                {
                    // A caller-supplied code is used exactly as given.
                    strCode = head.cCode;
                }
                else
                {
                    // Without a caller-supplied code, the most recently made RdRecord01 code (by
                    // dnmaketime) is passed to NextVouchCode to derive the next one. With no
                    // existing vouchers, the fallback is "CG", then dDate as yyyyMMdd, then
                    // "0001".
                    sql = "SELECT TOP 1 cCode FROM dbo.RdRecord01 WITH(NOLOCK) ORDER BY dnmaketime  DESC ";
                    DataTable dtCode = DBhelper.ExecuteReturnDt(cnnFrom, sql);

                    if (dtCode != null && dtCode.Rows.Count > 0)
                    {
                        strCode = NormalDAL.NextVouchCode(cnnFrom, "RdRecord01", "cCode", Convert.ToString(dtCode.Rows[0]["cCode"]));
                    }
                    else
                    {
                        strCode = "CG" + head.dDate.ToString("yyyyMMdd") + "0001";
                    }
                }

                // These attributes are written after the head conversion, so they override any
                // cCode the conversion set. The barcode joins "||st|", the voucher type, "|" and
                // the code.
                xmelement = domHead.selectSingleNode("//rs:data/z:row") as IXMLDOMElement;
                xmelement.setAttribute("cCode", strCode);
                xmelement.setAttribute("csysbarcode", "||st|" + VouchType.PurchaseIn.ToString() + "|" + strCode);
                // The same template approach is used for the body table with "B". The two out
                // variables are reused to hold the body-table fragments.
                NormalDAL.GetExtraTableInfo("24", "B", cnnFrom, out extraHeadInfo, out extraBodyInfo);
                sql = string.Format("select '' as editprop,zpurRkdTail.* {0} from dbo.zpurRkdTail  with(nolock) {1}  where 1=2", extraHeadInfo, extraBodyInfo);

                domBody = DBhelper.ExecuteAdodbXML(cnnFrom, sql);

                // When bCalCost is set, every row goes through the component's CheckBody before
                // saving. Otherwise the rows are written into the template with no cost
                // calculation.
                if (head.bCalCost)
                {
                    domBody = ConvertU8BodyXML<Body>(domHead, domBody, typeCO, objCO, body);
                }
                else
                {
                    U8APIHelper.ConvertU8BodyXML<Body>(domBody, body);
                }

                #endregion

                #region "调用CO组件保存单据"

                // A fresh message document for Insert's domMsg slot.
                domMsg = new DOMDocumentClass();

                // 保存参数设置
                parmNames = new string[]{"sVouchType", "DomHead", "domBody", "domPosition", "errMsg", "cnnFrom", "VouchId", "domMsg",
                                         "bCheck", "bBeforCheckStock", "bIsRedVouch", "sAddedState", "bReMote" };

                // bCheck and bBeforCheckStock ask the component to validate parameters and stock
                // before saving. bIsRedVouch repeats the head's already normalised red flag.
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bIsRedVouch = head.bIsRedVouch;
                string sAddedState = "";
                bool bReMote = false;
                string VouchId = "";

                errMsg = "";
                domposition = "";

                // The order must match parmNames: slot 4 is errMsg and slot 6 is VouchId, which
                // are read back after the call.
                parameters = new Object[]{VouchType.PurchaseIn,
                                         domHead,                                       // 单据XML表头
                                         domBody,                                       // 单据XML表体
                                         domposition,                                   // 新增序时簿定位
                                         errMsg,                                        // 错误消息
                                         cnnFrom,                                       // 数据库连接
                                         VouchId,                                       // 单据ID
                                         domMsg,                                        // 定位XML
                                         bCheck,                                        // 是否进行参数检查
                                         bBeforCheckStock,                              // 是否计算前校验库存
                                         bIsRedVouch,                                   // 采购入库单是否红单
                                         sAddedState,                                   // 单据新增状态
                                         bReMote};                                      // 是否远程保存

                pm = new ParameterModifier(13);

                // Slots 4 through 9 (errMsg, cnnFrom, VouchId, domMsg, bCheck, bBeforCheckStock)
                // are marked by-ref, so the component's output lands back in parameters.
                for (int i = 4; i < 10; i++)
                {
                    pm[i] = true;
                }

                pms = new ParameterModifier[] { pm };
                bresult = (bool)typeCO.InvokeMember("Insert", BindingFlags.InvokeMethod, null, objCO, parameters, pms, null, parmNames);

                if (!bresult)
                {
                    // The component's own error text from the errMsg slot is appended to the
                    // failure message.
                    throw new Exception("单据生成失败:" + parameters[4].ToString());
                }

                // The new voucher ID comes back through the by-ref VouchId slot.
                VouchId = parameters[6].ToString();
                arrayResult[0] = VouchId;

                #endregion

                // 根据保存后返回的单据ID获取当前单据的编码
                sql = "SELECT TOP 1 cCode FROM dbo.RdRecord01 WITH(NOLOCK) WHERE ID=" + VouchId;
                // The code is re-read by the new ID, so the returned code is whatever the saved
                // RdRecord01 row holds.
                DataTable dtc = DBhelper.ExecuteReturnDt(cnnFrom, sql);
                arrayResult[1] = Convert.ToString(dtc.Rows[0]["cCode"]);

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return arrayResult;
        }

        /// <summary>
        /// 审核采购入库单
        /// </summary>
        /// <param name="VouchId">单据ID</param>
        /// <param name="u8login">登陆对象</param>
        /// <param name="cnnFrom">数据库连接</param>
        /// <returns></returns>
        public bool Verify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool bresult = false;

            #region "校验参数"

            // Only zero is rejected as a missing ID. Any other value is looked up below.
            if (VouchId == 0)
            {
                throw new Exception("单据ID不能为空!");            // 参数校验
            }

            if (u8login == null)
            {
                throw new Exception("系统登陆对象尚未构建!");      // 参数校验
            }

            if (cnnFrom == null)
            {
                throw new Exception("数据库尚未初始化!");           // 参数校验
            }

            // State 0 is ADO's closed state. Open with empty arguments and option -1 opens the
            // connection with its existing settings.
            if (cnnFrom.State == 0)
            {
                cnnFrom.Open("", "", "", -1);                      // 判断数据库连接状态，没有打开则打开
            }

            #endregion

            try
            {
                #region 校验是否启用了审批流

                NormalDAL normalDAL = new NormalDAL();
                // Reads the userToken property from the login object. The audit proxy needs it to
                // look up flow settings for this user.
                object userToken = normalDAL.InvokeProperty(u8login, "userToken");                          // 登录token

                string cardNumber = VouchCardNumber.PurchaseIn;                                             // 单据卡片编码
                // The flow check uses the voucher's card number with ".Submit" as the business
                // action.
                string businessType = cardNumber + ".Submit";                                               // 业务动作类型

                Type type = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                Object obj = Activator.CreateInstance(type);

                object[] parameters = new object[] { cardNumber, businessType, userToken, errMsg };
                // IsFlowEnabled2 is called without modifiers, so only its bool result is used.
                // True means approval flow governs this voucher, and direct auditing is refused.
                bresult = (bool)type.InvokeMember("IsFlowEnabled2", BindingFlags.InvokeMethod, null, obj, parameters);

                if (bresult)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口审核单据!");
                }

                #endregion

                #region 初始化创建组件

                // A separate component instance is logged in for the audit call.
                Type typeCO = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objCO = Activator.CreateInstance(typeCO);

                // 初始化登录信息
                Object[] parameters2 = new object[] { u8login, errMsg };
                // Here IniLogin is called positionally, with no names or by-ref marks. Only its
                // return value is checked.
                bresult = (bool)typeCO.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objCO, parameters2);

                if (!bresult)
                {
                    throw new Exception("初始化组件失败!");
                }
                #endregion

                #region "调用CO组件审核单据"

                string[] parmNames = new string[]{"sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp"};

                // The header's current ufts timestamp is read just before the call and passed as
                // TimeStamp. A missing header row means the ID does not exist, and the method
                // stops before calling the component.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.zpurRkdHead WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtbArrive = DBhelper.ExecuteReturnDt(cnnFrom, sql);

                if (dtbArrive.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                string ts = dtbArrive.Rows[0]["ufts"].ToString();

                parameters2 = new Object[]{ VouchType.PurchaseIn,
                                            VouchId,
                                            errMsg,
                                            cnnFrom,
                                            ts};

                // Slots 2 through 4 (errMsg, cnnFrom, TimeStamp) are by-ref, so the component's
                // error text can be read from parameters2[2].
                ParameterModifier pm = new ParameterModifier(5);

                for (int i = 2; i < 5; i++)
                {
                    pm[i] = true;
                }

                ParameterModifier[] pms = new ParameterModifier[] { pm };

                bresult = (bool)typeCO.InvokeMember("Verify", BindingFlags.InvokeMethod, null, objCO, parameters2, pms, null, parmNames);

                if (!bresult)
                {
                    throw new Exception("审核单据失败:" + parameters2[2].ToString());
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reaching this line means Verify returned true. Every false result throws before this
            // point.
            return bresult;
        }

        /// <summary>
        /// 弃审采购入库单
        /// </summary>
        /// <param name="VouchId">单据ID</param>
        /// <param name="u8login">登陆对象</param>
        /// <param name="cnnFrom">数据库连接</param>
        /// <returns></returns>
        public bool UnVerify(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool bresult = false;

            #region "校验参数"

            if (VouchId == 0)
            {
                throw new Exception("单据ID不能为空!");           // 参数校验
            }

            if (u8login == null)
            {
                throw new Exception("系统登陆对象尚未构建!");     // 参数校验
            }

            if (cnnFrom == null)
            {
                throw new Exception("数据库尚未初始化!");         // 参数校验
            }

            if (cnnFrom.State == 0)
            {
                cnnFrom.Open("", "", "", -1);                     // 判断数据库连接状态，没有打开则打开
            }

            #endregion

            try
            {
                #region 校验是否启用了审批流

                NormalDAL normalDAL = new NormalDAL();
                // Same flow check as Verify. A voucher under approval flow cannot be un-audited
                // through this method.
                object userToken = normalDAL.InvokeProperty(u8login, "userToken");                          // 登录token

                string cardNumber = VouchCardNumber.PurchaseIn;                                             // 单据卡片编码
                string businessType = cardNumber + ".Submit";                                               // 业务动作类型

                Type type = NormalDAL.CreateComTypeFromString("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy");
                Object obj = Activator.CreateInstance(type);

                object[] parameters = new object[] { cardNumber, businessType, userToken, errMsg };
                bresult = (bool)type.InvokeMember("IsFlowEnabled2", BindingFlags.InvokeMethod, null, obj, parameters);

                if (bresult)
                {
                    throw new Exception("单据已启用审批流,不能使用当前接口弃审单据!");
                }

                #endregion

                #region 初始化创建组件

                Type typeCO = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objCO = Activator.CreateInstance(typeCO);

                // 初始化登录信息
                string[] parmNames = new string[] { "oLogin", "errMsg" };
                Object[] parameters2 = new object[] { u8login, errMsg };
                ParameterModifier pm1 = new ParameterModifier(2);
                pm1[1] = true;
                ParameterModifier[] pms1 = new ParameterModifier[] { pm1 };
                // Unlike Verify, this IniLogin call uses named arguments and marks errMsg as
                // by-ref.
                bresult = (bool)typeCO.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objCO, parameters2, pms1, null, parmNames);

                if (!bresult)
                {
                    throw new Exception("初始化组件失败!");
                }
                #endregion

                #region 调用CO组件弃审单据

                // Un-audit takes four more arguments than audit: a message document, the two check
                // flags and bList, which is passed as false.
                parmNames = new string[]{"sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg",
                                         "bCheck", "bBeforCheckStock", "bList"};

                IXMLDOMDocument2 domMsg = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                // The timestamp is read fresh from the header. A missing row stops the method
                // before the component is called.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.zpurRkdHead  WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtbArrive = DBhelper.ExecuteReturnDt(cnnFrom, sql);

                if (dtbArrive.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                string ts = dtbArrive.Rows[0]["ufts"].ToString();

                parameters2 = new Object[]{ VouchType.PurchaseIn,
                                            VouchId,
                                            errMsg,
                                            cnnFrom,
                                            ts,
                                            domMsg,
                                            bCheck,
                                            bBeforCheckStock,
                                            bList};

                ParameterModifier pm = new ParameterModifier(9);

                // Slots 2 through 8 are marked by-ref, covering errMsg through bList.
                for (int i = 2; i < 9; i++)
                {
                    pm[i] = true;
                }

                ParameterModifier[] pms = new ParameterModifier[] { pm };

                bresult = (bool)typeCO.InvokeMember("UnVerify", BindingFlags.InvokeMethod, null, objCO, parameters2, pms, null, parmNames);

                if (!bresult)
                {
                    // The component's error text is thrown as is, with no prefix.
                    throw new Exception(parameters2[2].ToString());
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bresult;
        }

        /// <summary>
        /// 删除采购入库单
        /// </summary>
        /// <param name="VouchId"></param>
        /// <param name="u8login"></param>
        /// <param name="cnnFrom"></param>
        /// <returns></returns>
        public bool Delete(int VouchId, object u8login, Connection cnnFrom)
        {
            string errMsg = "";
            bool bresult = false;

            #region "校验参数"

            if (VouchId == 0)
            {
                throw new Exception("单据ID不能为空!");            // 参数校验
            }

            if (u8login == null)
            {
                throw new Exception("系统登陆对象尚未构建!");      // 参数校验
            }

            if (cnnFrom == null)
            {
                throw new Exception("数据库尚未初始化!");           // 参数校验
            }

            if (cnnFrom.State == 0)
            {
                cnnFrom.Open("", "", "", -1);                      // 判断数据库连接状态，没有打开则打开
            }

            #endregion

            try
            {
                #region "初始化创建组件"

                Type typeLogin = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                Type typeCO = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                Object objCO = Activator.CreateInstance(typeCO);

                // 初始化登录信息
                Object[] parameters = new object[] { u8login, errMsg };

                // The component is logged in positionally. Only its bool result is checked.
                bresult = (bool)typeCO.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, objCO, parameters);
                if (!bresult)
                {
                    throw new Exception("初始化组件失败!");
                }

                #endregion

                #region "调用CO组件删除单据"

                // Delete takes the same argument layout as UnVerify, so the same by-ref slots 2
                // through 8 apply.
                String[] parmNames = new string[] { "sVouchType", "VouchId", "errMsg", "cnnFrom", "TimeStamp", "domMsg",
                                         "bCheck", "bBeforCheckStock", "bList"};

                IXMLDOMDocument2 domMsg = new DOMDocumentClass();
                bool bCheck = true;
                bool bBeforCheckStock = true;
                bool bList = false;

                // The header timestamp is read just before deletion. A missing row means the ID
                // does not exist.
                string sql = string.Format("SELECT TOP 1 ufts FROM dbo.zpurRkdHead WITH(NOLOCK) WHERE id = {0}", VouchId);
                DataTable dtbArrive = DBhelper.ExecuteReturnDt(cnnFrom, sql);

                if (dtbArrive.Rows.Count == 0)
                {
                    throw new Exception("单据不存在请检查!");
                }

                string ts = dtbArrive.Rows[0]["ufts"].ToString();

                parameters = new object[]{ VouchType.PurchaseIn,
                                            VouchId,
                                            errMsg,
                                            cnnFrom,
                                            ts,
                                            domMsg,
                                            bCheck,
                                            bBeforCheckStock,
                                            bList};

                ParameterModifier pm = new ParameterModifier(9);

                for (int i = 2; i < 9; i++)
                {
                    pm[i] = true;
                }

                ParameterModifier[] pms = new ParameterModifier[] { pm };

                bresult = (bool)typeCO.InvokeMember("Delete", BindingFlags.InvokeMethod, null, objCO, parameters, pms, null, parmNames);

                if (!bresult)
                {
                    // A non-empty errMsg is thrown directly. Otherwise the reason is read from the
                    // message document the component returned in slot 5.
                    if (!parameters[2].ToString().Trim().Equals(""))
                    {
                        throw new Exception(parameters[2].ToString());
                    }
                    else
                    {
                        domMsg = (IXMLDOMDocument2)parameters[5];
                        StringBuilder sb = new StringBuilder();
                        string s = domMsg.xml;
                        // Each rs:data/zeroout/z:row row describes one item that blocked the
                        // deletion. Its attributes give the voucher quantities against current,
                        // available and forecast stock.
                        IXMLDOMNodeList xmlNodeList = domMsg.selectNodes("//rs:data/zeroout/z:row");

                        // Builds one bracketed segment per row, so two blocking items give two
                        // 【...】 segments in sequence. With no such rows, the thrown message is an
                        // empty string.
                        foreach (IXMLDOMNode xmlNode in xmlNodeList)
                        {
                            IXMLDOMElement ele = xmlNode as IXMLDOMElement;
                            sb.Append("【存货编码[" + ele.getAttribute("cinvcode").ToString() + "]");
                            sb.Append(",存货名称[" + ele.getAttribute("cinvname").ToString() + "]");
                            sb.Append(",单据数量[" + ele.getAttribute("iquantity").ToString() + "]");
                            sb.Append(",单据件数[" + ele.getAttribute("inum").ToString() + "]");
                            sb.Append(",现存数量[" + ele.getAttribute("icurquantity").ToString() + "]");
                            sb.Append(",现存件数[" + ele.getAttribute("icurnum").ToString() + "]");
                            sb.Append(",可用数量[" + ele.getAttribute("iavaquantity").ToString() + "]");
                            sb.Append(",可用件数[" + ele.getAttribute("iavanum").ToString() + "]");
                            sb.Append(",预计可用数量[" + ele.getAttribute("iforquantity").ToString() + "]");
                            sb.Append(",预计可用件数[" + ele.getAttribute("ifornum").ToString() + "]】");
                        }

                        // This branch always throws, so a failed Delete never returns false.
                        throw new Exception(sb.ToString());
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // Reaching this line means the Delete call returned true.
            return bresult;
        }
        #endregion
    }
}

/*
 * Shared helpers for the U8 COM components. They cover logging in, deciding and fetching bill
 * numbers, generating the next unused voucher code, reading extension-column settings, and
 * creating and calling COM objects by ProgID. GetU8Login checks the service authorisation and
 * returns the logged-in clsLogin object. Every COM object created here gets its Type from
 * CreateComTypeFromString, which falls back to a scan of loaded assemblies. GetBillNo asks
 * BVoucherCodeAuto whether the bill format forbids manual numbering, and only then has PublicSub
 * assign a serial.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using EVVIVO.Api.CO.Tool;
using ADODB;
using MSXML2;
using EVVIVO.Api.Model;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// Declares no fields. The static helpers are called directly by MaterialOutDAL, while the
    /// instance methods need an instance of this class.
    /// </summary>
    public class NormalDAL
    {
        /// <summary>
        /// 获取U8单据编码
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="domHead"></param>
        /// <param name="u8login"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public string GetBillNo(string cardNumber, MSXML2.DOMDocument domHead, object u8login, ADODB.Connection connection)
        {
            // Stays empty when the bill format allows manual numbering, so an empty result means
            // no serial was assigned.
            string bilCode = "";

            try
            {
                object sLogin = null;

                Type clsVoucherType = NormalDAL.CreateComTypeFromString("USERPCO.VoucherCO");
                object clsVoucher = Activator.CreateInstance(clsVoucherType);

                Type clsCommonType = NormalDAL.CreateComTypeFromString("USCOMMON.PublicSub");
                object clsCommon = Activator.CreateInstance(clsCommonType);
                string sPassword = "";
                // errMsg (index 1) is by reference: the component's reason comes back in the array.
                object[] iniArgs = new object[] { u8login, sPassword };
                ParameterModifier iniRef = new ParameterModifier(2);
                iniRef[1] = true;
                // The arguments are passed positionally, since the names array is null. Index 1 is
                // marked by reference so the component can write into it.
                bool bret = (bool)clsVoucherType.InvokeMember("IniLogin", BindingFlags.InvokeMethod, null, clsVoucher, iniArgs, new ParameterModifier[] { iniRef }, null, null);
                if (!bret)
                    throw new Exception(Convert.ToString(iniArgs[1]));

                //获取login类的对象
                sLogin = clsVoucherType.InvokeMember("Login", BindingFlags.GetProperty, null, clsVoucher, null);

                // BVoucherCodeAuto initialises its own bill component for the same card number
                // over the connection's connection string.
                if (BVoucherCodeAuto(cardNumber, connection))
                {
                    // The call receives the login, card number and header XML, and its return
                    // value is turned into the bill code with ToString.
                    bilCode = clsCommonType.InvokeMember("SetBillSerial", BindingFlags.InvokeMethod, null, clsCommon, new object[] { sLogin, cardNumber, domHead }).ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bilCode;
        }

        /// <summary>
        /// 下一个单据号:单据号末尾的数字加一(位数不变),直到单据表中没有这个单据号
        /// </summary>
        /// <param name="cnnFrom">数据库链接对象</param>
        /// <param name="tableName">单据表</param>
        /// <param name="codeField">单据号字段</param>
        /// <param name="lastCode">最新的单据号</param>
        /// <returns></returns>
        public static string NextVouchCode(ADODB.Connection cnnFrom, string tableName, string codeField, string lastCode)
        {
            // A null lastCode is treated as empty, so the first candidate becomes "1".
            string code = lastCode ?? "";
            DataTable dt;
            do
            {
                // The lazy prefix leaves every trailing digit to group 2. For example, "AB0099"
                // splits into "AB" and "0099", and "AB" splits into "AB" and "".
                Match m = Regex.Match(code, @"^(.*?)(\d*)$");
                string digits = m.Groups[2].Value;
                // Parsing as decimal allows long digit runs, but a run longer than decimal can
                // hold makes decimal.Parse throw an OverflowException.
                decimal next = digits.Length == 0 ? 1 : decimal.Parse(digits) + 1;
                // Keeps the original width where the number fits. "0099" becomes "0100", while
                // "999" becomes "1000" and the code grows by one character.
                code = m.Groups[1].Value + next.ToString().PadLeft(digits.Length, '0');
                // The table and field names are concatenated as given, and only the candidate code
                // is sent as a parameter. Each taken candidate is incremented again from itself.
                dt = DBhelper.ExecuteReturnDt(cnnFrom, "SELECT COUNT(*) AS n FROM dbo." + tableName + " WITH(NOLOCK) WHERE " + codeField + "=@code",
                    new SqlParameter[] { new SqlParameter("@code", code) });
            } while (Convert.ToInt32(dt.Rows[0]["n"]) > 0);
            return code;
        }

        /// <summary>
        /// 获取扩展信息
        /// </summary>
        /// <param name="cardnumber"></param>
        /// <param name="cExtendType"></param>
        /// <param name="conn"></param>
        /// <param name="cExtendField"></param>
        /// <param name="cExtendJoin"></param>
        public static void GetExtraTableInfo(string cardnumber, string cExtendType, ADODB.Connection conn, out string cExtendField, out string cExtendJoin)
        {

            try
            {
                // Assigned first so both out values are defined even when no row matches.
                cExtendField = "";
                cExtendJoin = "";
                // Single quotes in both arguments are doubled so they stay inside the SQL
                // literals, and only rows with bextend='2' are considered.
                string cSQLSignDz = string.Format("select cextendfield,cextendjoin from voucherextendinfo with(nolock) where cardnumber='{0}' and cextendtype='{1}' and  bextend='2' ", (cardnumber ?? "").Replace("'", "''"), (cExtendType ?? "").Replace("'", "''"));


                DataTable dt = DBhelper.ExecuteAdodb(conn, cSQLSignDz);
                // When several rows match, only the first row returned is used.
                if (dt != null && dt.Rows.Count > 0)
                {
                    cExtendField = dt.Rows[0]["cextendfield"].ToString();
                    cExtendJoin = dt.Rows[0]["cextendjoin"].ToString();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 判断是否自动生成单据号
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public bool BVoucherCodeAuto(string cardNumber, ADODB.Connection connection)
        {
            try
            {
                MSXML2.IXMLDOMElement test;
                MSXML2.DOMDocument doc = new MSXML2.DOMDocumentClass();
                Type clsCommonType = NormalDAL.CreateComTypeFromString("UFBillComponent.clsBillComponent");
                object clsCommon = Activator.CreateInstance(clsCommonType);

                // InitBill receives the connection string rather than the open connection,
                // together with the card number.
                bool bret = (bool)clsCommonType.InvokeMember("InitBill", BindingFlags.InvokeMethod, null, clsCommon, new object[] { connection.ConnectionString, cardNumber });
                if (!bret)
                    throw new Exception("初始化单据格式失败!");
                string format = clsCommonType.InvokeMember("GetBillFormat", BindingFlags.InvokeMethod, null, clsCommon, null).ToString();
                doc.loadXML(format);
                // Takes the first 单据编号 element anywhere in the format XML. A missing element, or a
                // missing 允许手工修改 attribute, raises the next exception.
                test = (MSXML2.IXMLDOMElement)doc.selectSingleNode("//单据编号");
                if (test == null || test.getAttribute("允许手工修改") == null)
                    throw new Exception("单据格式中没有单据编号的设置!");
                // Only the text true, in any letter case, means manual editing is allowed and
                // returns false. Any other value, such as false or 0, returns true.
                if (test.getAttribute("允许手工修改").ToString().ToLower().Equals("true"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取登陆对象
        /// </summary>
        /// <param name="sSubId"></param>
        /// <param name="sAccId"></param>
        /// <param name="sYear"></param>
        /// <param name="sUserId"></param>
        /// <param name="sPassword"></param>
        /// <param name="sDate"></param>
        /// <param name="sServer"></param>
        /// <param name="sSerial"></param>
        /// <returns></returns>
        public object GetU8Login(string sSubId, string sAccId, string sYear, string sUserId, string sPassword, string sDate, string sServer, string sSerial = "")
        {
            Type clsType = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
            object clsObj = null;
            bool bret = false;
            try
            {
                #region .Net 授权代码

                DateTime dt = DateTime.Now;
                string cErrMsg = "";
                // Both locals are passed by ref so GetAuthorize can write into them. A non-empty
                // message fails first, and then a return value of 0 fails with the expiry message.
                int tp = new AuthorizeHelper().GetAuthorize(ref dt, ref cErrMsg);
                if (!string.IsNullOrEmpty(cErrMsg))
                {
                    throw new Exception(cErrMsg);
                }

                if (tp == 0)
                {
                    throw new Exception("当前服务授权时间已到!");
                }

                #endregion


                clsObj = Activator.CreateInstance(clsType);
                // Login takes eight positional arguments, and sSerial defaults to an empty string.
                bret = (bool)clsType.InvokeMember("Login", System.Reflection.BindingFlags.InvokeMethod, null, clsObj, new object[] { sSubId, sAccId, sYear, sUserId, sPassword, sDate, sServer, sSerial });
                if (!bret)
                {
                    // After a failed login, the component's ShareString property supplies the
                    // reason.
                    string sMsg = "登陆失败,原因:" + clsType.InvokeMember("ShareString", System.Reflection.BindingFlags.GetProperty, null, clsObj, null).ToString();
                    throw new Exception(sMsg);
                }

                // This object is what callers pass as u8login to the IniLogin calls in the voucher
                // classes.
                return clsObj;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 通过反射机制升成对象 调用方法

        /// <summary>
        /// 读取组件的属性值
        /// </summary>
        /// <param name="ComObject">组件实例</param>
        /// <param name="PropertyName">属性名称</param>
        /// <returns></returns>
        public string InvokeProperty(object ComObject, string PropertyName)
        {
            if (ComObject == null) throw new Exception("未能获取组件的实例");
            // The property value is converted with ToString, so a null value throws a
            // NullReferenceException.
            return ComObject.GetType().InvokeMember(PropertyName, BindingFlags.GetProperty, null, ComObject, null).ToString();
        }

        /// <summary>
        /// 通过ProgID创建对象实例
        /// </summary>
        /// <param name="ComObjectName"></param>
        /// <returns></returns>
        public object CreateComFromString(string ComObjectName)
        {
            Type type = CreateComTypeFromString(ComObjectName);
            // An unresolvable ProgID propagates as the exception rethrown by
            // CreateComTypeFromString.
            object obj = Activator.CreateInstance(type);
            return obj;
        }

        /// <summary>
        /// 通过ProgID获取组件类型
        /// </summary>
        /// <param name="ComObjectName"></param>
        /// <returns></returns>
        public static Type CreateComTypeFromString(string ComObjectName)
        {
            try
            {
                // With throwOnError set to true, an unknown ProgID throws instead of returning
                // null, and that exception leads into the assembly scan below.
                Type t = Type.GetTypeFromProgID(ComObjectName, true);
                return t;
            }
            catch (Exception)
            {
                // No COM activation (Mono): take the loaded class that carries this ProgId.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    // An assembly whose types cannot all be loaded is skipped entirely.
                    try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException) { continue; }
                    foreach (Type type in types)
                    {
                        var progId = (System.Runtime.InteropServices.ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(System.Runtime.InteropServices.ProgIdAttribute));
                        // The match ignores letter case, and the first matching type in assembly
                        // and type order is returned.
                        if (progId != null && string.Equals(progId.Value, ComObjectName, StringComparison.OrdinalIgnoreCase))
                            return type;
                    }
                }
                // A bare throw rethrows the original GetTypeFromProgID exception with its stack
                // trace intact.
                throw;
            }
        }

        /// <summary>
        /// 调用对象的方法
        /// </summary>
        /// <param name="ComObject">获取要调用的组件</param>
        /// <param name="Method">待调用的方法名称,如:'IniLogin'</param>
        /// <param name="Args">方法中的实参,如:new object[]{,''}</param>
        /// <returns></returns>
        public object InvokeMethod(object ComObject, string Method, object[] Args = null,System.Reflection.ParameterModifier[] paramMods = null, string[] namedParameter=null)
        {
            if (ComObject == null) throw new Exception("未能获取组件的实例");
            // Arguments marked in paramMods are written back into Args after the call, and
            // namedParameter names the entries of Args by position.
            return ComObject.GetType().InvokeMember(Method, BindingFlags.InvokeMethod, null, ComObject, Args, paramMods, null, namedParameter);
        }
        #endregion
    }

}

/*
 * Sends one sales order's body rows to a voucher component's VerifyVouch call through late-bound
 * COM calls made by reflection, along with the caller's bVerify flag. Verify first checks the
 * caller's login object. It then starts a system object with that login and hands it to the
 * voucher component's Init. Next it loads the order's rows as ADO XML and passes them on. Any
 * exception becomes strError and a false result, and the finally block closes the system object.
 */
using ADODB;
using EVVIVO.Api.CO.Tool;
using MSXML2;
using System;
using System.Linq;
using System.Reflection;
// ReSharper disable InconsistentNaming
namespace EVVIVO.Api.CO.Bus
{
    public class SaleOrderDAL
    {
        /// <summary>
        /// Returns true only when VerifyVouch gives back empty text. Every failure, including the
        /// login checks, is caught and reported through strError rather than thrown.
        /// </summary>
        public bool Verify(int dlid, Connection conn, object u8login, bool bVerify, bool bRedVouch, ref string strError)
        {
            bool bRet = false;
            Type cssaClientType = null;
            object cssaClientObj = null;
            try
            {
                DOMDocument bodysDoc = new DOMDocumentClass();
                DOMDocument errDoc = new DOMDocumentClass();
                int intLogFlag = 12;
                string strAuditProcess = "17";
                if (u8login == null)
                {
                    throw new Exception("用户登录失败");
                }
                // The type is resolved only to read LogState from the caller's existing login
                // object; no new login is created.
                Type clientLogType = NormalDAL.CreateComTypeFromString("U8Login.clsLogin");
                object logStateObj = clientLogType.InvokeMember("LogState", BindingFlags.GetProperty, null, u8login, null);
                // LogState is compared as text, so any value other than "0" counts as a failed
                // login.
                if (!logStateObj.ToString().Equals("0"))
                {
                    throw new Exception("用户登录失败");
                }
                cssaClientType = NormalDAL.CreateComTypeFromString("USSAServer.clsSystem");
                cssaClientObj = Activator.CreateInstance(cssaClientType);
                // Init must get the login before INIMySAInfor runs, and both must finish before
                // the system object goes to the voucher component's Init below.
                cssaClientType.InvokeMember("Init", BindingFlags.InvokeMethod, null, cssaClientObj, new object[] { u8login });
                cssaClientType.InvokeMember("INIMySAInfor", BindingFlags.InvokeMethod, null, cssaClientObj, null);
                Type clientType = NormalDAL.CreateComTypeFromString("VoucherCO_Sa.ClsVoucherCO_SA");
                object clientObj = Activator.CreateInstance(clientType);
                String strErrMsg = "";
                clientType.InvokeMember("Init", BindingFlags.InvokeMethod, null, clientObj, new object[] { intLogFlag, u8login, conn, "CS", cssaClientObj });

                cssaClientType.InvokeMember("bManualTrans", BindingFlags.SetProperty, null, cssaClientObj, new object[] { true });

                string strFieldsT = "";
                string strJoinT = "";

                NormalDAL.GetExtraTableInfo(strAuditProcess, "T", conn, out strFieldsT, out strJoinT);
                // The extra fields and join are spliced in before FROM and after the alias. The
                // rows sent to VerifyVouch carry the leading empty editprop column.
                string querybody = string.Format("select '' as editprop,saleorderq.* {0} from SaleOrderQ saleorderq with(nolock) {1} where saleorderq.id={2}", strFieldsT, strJoinT, dlid);
                bodysDoc = DBhelper.ExecuteAdodbXML(conn, querybody);
                strErrMsg = (string)clientType.InvokeMember("VerifyVouch", BindingFlags.InvokeMethod, null, clientObj, new object[] { bodysDoc, bVerify });
                // Null or empty text means success; anything else is rethrown so the catch turns
                // it into strError.
                if (!string.IsNullOrEmpty(strErrMsg))
                {
                    throw new Exception(strErrMsg);
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                bRet = false;
                strError = ex.Message;

            }
            finally
            {
                // The system object is closed on every path once it was made.
                if (cssaClientObj != null)
                    cssaClientType.InvokeMember("CloseSys", BindingFlags.InvokeMethod, null, cssaClientObj, null);
            }
            return bRet;
        }
    }
}

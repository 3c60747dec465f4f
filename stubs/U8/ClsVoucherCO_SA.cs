// Stand-in for the ERP's sales voucher component (ProgID VoucherCO_Sa.ClsVoucherCO_SA): approves or unapproves the dispatch note or sales order whose head rows a DOM holds, in the database stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using ADODB;
using MSXML2;

namespace VoucherCO_Sa
{
    [ComVisible(true), ProgId("VoucherCO_Sa.ClsVoucherCO_SA")]
    public class ClsVoucherCO_SA
    {
        /// <summary>Voucher type of Init -> head table, its key column (also the DOM row's attribute).</summary>
        static readonly Dictionary<int, string[]> Heads = new Dictionary<int, string[]>
        {
            { 9, new[] { "DispatchList", "dlid" } },   // dispatch note
            { 10, new[] { "DispatchList", "dlid" } },  // red dispatch note
            { 12, new[] { "SO_SOMain", "id" } },       // sales order
        };

        int voucherType;
        U8Login.clsLogin login;
        Connection conn;
        USSAServer.clsSystem system;

        public void Init(int voucherType, object oLogin, object conn, string sMode, object clsSystem)
        {
            this.voucherType = voucherType;
            login = oLogin as U8Login.clsLogin;
            this.conn = conn as Connection;
            system = clsSystem as USSAServer.clsSystem;
        }

        /// <summary>
        /// Approves (bVerify) or unapproves each voucher in domXml (ADO persisted XML of the head view): sets or clears cVerifier and
        /// dverifydate. Returns "" when done, else the reason. The row's ufts must still be the one in the DOM.
        /// </summary>
        public string VerifyVouch(object domXml, bool bVerify)
        {
            string[] head;
            if (login == null || conn == null || conn.State != (int)ObjectStateEnum.adStateOpen)
                return "销售单据组件尚未初始化(Init not called)";
            if (!Heads.TryGetValue(voucherType, out head))
                return "不支持的单据类型(unknown voucher type): " + voucherType;
            IXMLDOMNodeList rows = ((IXMLDOMNode)domXml).selectNodes("//rs:data/z:row");
            if (rows.length == 0)
                return "单据不存在(voucher not found)";

            bool ownTrans = system == null || !system.bManualTrans;
            if (ownTrans)
                conn.BeginTrans();
            try
            {
                string error = "";
                foreach (IXMLDOMNode node in rows)
                {
                    error = Change((IXMLDOMElement)node, head[0], head[1], bVerify);
                    if (error != "")
                        break;
                }
                if (ownTrans)
                {
                    if (error == "") conn.CommitTrans();
                    else conn.RollbackTrans();
                }
                return error;
            }
            catch (Exception)
            {
                if (ownTrans)
                    conn.RollbackTrans();
                throw;
            }
        }

        string Change(IXMLDOMElement row, string table, string key, bool bVerify)
        {
            object id = row.getAttribute(key);
            var found = id == null ? null : conn.StandInConnection.Execute("SELECT ufts, cVerifier FROM " + table + " WHERE " + key + " = ?", id)[0];
            if (found == null || found.Rows.Count == 0)
                return "单据不存在(voucher not found): " + id;
            object ufts = row.getAttribute("ufts");
            if (ufts != null && Convert.ToString(ufts) != Text(found.Rows[0][0]))
                return "单据已被他人修改,请重新读取(timestamp mismatch)";
            bool verified = Text(found.Rows[0][1]).Trim() != "";
            if (bVerify && verified)
                return "单据已审核(already approved)";
            if (!bVerify && !verified)
                return "单据尚未审核(not approved)";

            DateTime date;
            if (!DateTime.TryParse(login.CurDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                date = DateTime.Today;
            conn.StandInConnection.Execute("UPDATE " + table + " SET cVerifier = ?, dverifydate = ?, ufts = ISNULL(ufts, 0) + 1 WHERE " + key + " = ?",
                bVerify ? (object)login.cUserName : null, bVerify ? (object)date.Date : null, id);
            return "";
        }

        static string Text(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

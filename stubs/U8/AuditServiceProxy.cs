// Stand-in for the ERP's approval-workflow service (ProgID UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy): tells whether a card's workflow is on and approves or unapproves the voucher a key set names, in the database stand-in.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using ADODB;

namespace UFIDA.U8.Audit.ServiceProxy
{
    [ComVisible(true), ProgId("UFIDA.U8.Audit.ServiceProxy.AuditServiceProxy")]
    public class AuditServiceProxy
    {
        /// <summary>Card number (the key set's VoucherType) -> the stock voucher type the voucher component works on.</summary>
        static readonly Dictionary<string, string> VoucherTypes = new Dictionary<string, string>
        {
            { "24", "01" }, { "0301", "08" }, { "0302", "09" }, { "0411", "10" }, { "0412", "11" }, { "0303", "32" }, { "0304", "12" },
            { "0305", "15" }, { "0313", "19" },
        };

        /// <summary>True when the card's workflow is released for actionKey (Table_WorkFlowRelease, Status 0) in the token's account.</summary>
        public bool IsFlowEnabled2(string cardNumber, string actionKey, string token, string errMsg)
        {
            U8Login.clsLogin login = U8Login.clsLogin.FromToken(token);
            if (login == null)
                return false;
            Connection conn = Open(login);
            try
            {
                return conn.StandInConnection.Execute("SELECT 1 FROM Table_WorkFlowRelease WHERE cBizObjectId = ? AND cBizEventId = ? AND Status = 0",
                    cardNumber, actionKey)[0].Rows.Count > 0;
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>Approves the voucher named by keySet (the workflow's last step); auditResult is &lt;Result errMsg=".."/&gt;.</summary>
        public bool Audit2(string keySet, short action, short state, string opinion, string token, ref string auditResult)
        {
            return Change(keySet, token, USERPCO.VoucherCO.ApprovalChange.Verify, out auditResult);
        }

        /// <summary>Takes the approval back from the voucher named by keySet; auditResult as in Audit2.</summary>
        public bool Abandon2(string keySet, string opinion, short state, string token, ref string auditResult)
        {
            return Change(keySet, token, USERPCO.VoucherCO.ApprovalChange.UnVerify, out auditResult);
        }

        static bool Change(string keySet, string token, USERPCO.VoucherCO.ApprovalChange change, out string auditResult)
        {
            string error;
            U8Login.clsLogin login = U8Login.clsLogin.FromToken(token);
            var keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var doc = new XmlDocument();
            doc.LoadXml(keySet);
            foreach (XmlElement key in doc.SelectNodes("/KeySet/Key"))
                keys[key.GetAttribute("name")] = key.GetAttribute("value");
            string card, type, id;
            int voucherId;
            keys.TryGetValue("VoucherType", out card);
            keys.TryGetValue("VoucherId", out id);
            if (login == null)
                error = "登录已失效(unknown token)";
            else if (card == null || !VoucherTypes.TryGetValue(card, out type))
                error = "不支持的单据类型(unknown voucher type): " + card;
            else if (!int.TryParse(id, out voucherId))
                error = "单据ID错误(bad voucher id): " + id;
            else
            {
                Connection conn = Open(login);
                try
                {
                    error = USERPCO.VoucherCO.ChangeVoucher(conn.StandInConnection, login, type, voucherId, null, change);
                }
                finally
                {
                    conn.Close();
                }
            }
            auditResult = "<Result errMsg=\"" + SecurityElement.Escape(error) + "\"/>";
            return error == "";
        }

        static Connection Open(U8Login.clsLogin login)
        {
            Connection conn = new Connection { ConnectionString = login.UfDbName, ConnectionTimeout = 30 };
            conn.Open();
            return conn;
        }
    }
}

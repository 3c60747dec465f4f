// Stand-in for the ERP's stock voucher component (ProgID USERPCO.VoucherCO), its approval part: Verify and UnVerify set or clear the
// verifier and verify date on the voucher's head row (for transfers and shape changes also writing or removing their other-in/out vouchers,
// VoucherCO.StockVouchers.cs), Delete removes its head and body rows, in the database stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ADODB;
using SqlServerStandIn;

namespace USERPCO
{
    public partial class VoucherCO
    {
        internal enum ApprovalChange { Verify, UnVerify, Delete }

        /// <summary>The base tables of each voucher type (sVouchType): head and body, both keyed by ID.</summary>
        static readonly Dictionary<string, string[]> ApprovalTables = new Dictionary<string, string[]>
        {
            { "01", new[] { "RdRecord01", "rdrecords01" } },
            { "08", new[] { "RdRecord08", "rdrecords08" } },
            { "09", new[] { "RdRecord09", "rdrecords09" } },
            { "10", new[] { "RdRecord10", "rdrecords10" } },
            { "11", new[] { "RdRecord11", "rdrecords11" } },
            { "32", new[] { "RdRecord32", "rdrecords32" } },
            { "12", new[] { "TransVouch", "TransVouchs" } },
            { "15", new[] { "AssemVouch", "AssemVouchs" } },
            { "19", new[] { "AdjustPVouch", "AdjustPVouchs" } },
        };

        /// <summary>The head's verifier and verify-date columns carry one of these names.</summary>
        static readonly string[] VerifierColumns = { "cHandler", "cVerifyPerson", "cVerifier" };
        static readonly string[] VerifyDateColumns = { "dVeriDate", "dVerifyDate" };

        /// <summary>Approves the voucher; false with the reason in errMsg.</summary>
        public bool Verify(string sVouchType, int VouchId, ref string errMsg, ref object cnnFrom, ref string TimeStamp)
        {
            errMsg = RunApproval(sVouchType, VouchId, cnnFrom, TimeStamp, ApprovalChange.Verify);
            return errMsg == "";
        }

        /// <summary>Approves the voucher (the form with the shortage message and stock flags; no stock is checked here).</summary>
        public bool Verify(string sVouchType, int VouchId, ref string errMsg, ref object cnnFrom, ref string TimeStamp,
            ref object domMsg, ref bool bCheck, ref bool bBeforCheckStock, ref bool bList)
        {
            errMsg = RunApproval(sVouchType, VouchId, cnnFrom, TimeStamp, ApprovalChange.Verify);
            return errMsg == "";
        }

        /// <summary>Clears the verifier and verify date; false with the reason in errMsg.</summary>
        public bool UnVerify(string sVouchType, int VouchId, ref string errMsg, ref object cnnFrom, ref string TimeStamp,
            ref object domMsg, ref bool bCheck, ref bool bBeforCheckStock, ref bool bList)
        {
            errMsg = RunApproval(sVouchType, VouchId, cnnFrom, TimeStamp, ApprovalChange.UnVerify);
            return errMsg == "";
        }

        /// <summary>Removes an unapproved voucher's head and body rows; false with the reason in errMsg.</summary>
        public bool Delete(string sVouchType, int VouchId, ref string errMsg, ref object cnnFrom, ref string TimeStamp,
            ref object domMsg, ref bool bCheck, ref bool bBeforCheckStock, ref bool bList)
        {
            errMsg = RunApproval(sVouchType, VouchId, cnnFrom, TimeStamp, ApprovalChange.Delete);
            return errMsg == "";
        }

        /// <summary>Works on the caller's open connection (inside its transaction), else on the login's catalog.</summary>
        string RunApproval(string sVouchType, int VouchId, object cnnFrom, string TimeStamp, ApprovalChange change)
        {
            U8Login.clsLogin login = Login as U8Login.clsLogin;
            if (login == null)
                return "组件尚未初始化(IniLogin not called)";
            Connection conn = cnnFrom as Connection;
            bool own = conn == null || conn.State == (int)ObjectStateEnum.adStateClosed;
            if (own)
            {
                conn = new Connection { ConnectionString = login.UfDbName };
                conn.Open();
            }
            try
            {
                return ChangeVoucher(conn.StandInConnection, login, sVouchType, VouchId, TimeStamp ?? "", change);
            }
            finally
            {
                if (own)
                    conn.Close();
            }
        }

        /// <summary>
        /// Approves, unapproves or deletes voucher id of type sVouchType: "" when done, else the reason.
        /// timeStamp (the ufts the caller read) must match the row's; null skips that check.
        /// </summary>
        internal static string ChangeVoucher(StandInConnection con, U8Login.clsLogin login, string sVouchType, int id, string timeStamp, ApprovalChange change)
        {
            string[] tables;
            if (!ApprovalTables.TryGetValue(sVouchType ?? "", out tables))
                return "不支持的单据类型(unknown voucher type): " + sVouchType;
            string head = tables[0], body = tables[1];
            List<string> columns = con.Execute("SELECT * FROM " + head + " WHERE 1=2")[0].Columns.Select(c => c.Name).ToList();
            string verifier = ApprovalColumn(columns, VerifierColumns), verifyDate = ApprovalColumn(columns, VerifyDateColumns);

            ResultSet found = con.Execute("SELECT ufts, " + verifier + " FROM " + head + " WHERE ID = ?", id)[0];
            if (found.Rows.Count == 0)
                return "单据不存在(voucher not found): " + id;
            if (timeStamp != null && timeStamp != ApprovalText(found.Rows[0][0]))
                return "单据已被他人修改,请重新读取(timestamp mismatch)";
            bool verified = ApprovalText(found.Rows[0][1]).Trim() != "";

            switch (change)
            {
                case ApprovalChange.Verify:
                    if (verified)
                        return "单据已审核(already approved)";
                    DateTime date;
                    if (!DateTime.TryParse(login.CurDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        date = DateTime.Today;
                    con.Execute("UPDATE " + head + " SET " + verifier + " = ?, " + verifyDate + " = ?, ufts = ISNULL(ufts, 0) + 1 WHERE ID = ?",
                        login.cUserName, date.Date, id);
                    WriteStockVouchers(con, login, sVouchType, id);
                    break;
                case ApprovalChange.UnVerify:
                    if (!verified)
                        return "单据尚未审核(not approved)";
                    string refused = RemoveStockVouchers(con, sVouchType, id);
                    if (refused != "")
                        return refused;
                    con.Execute("UPDATE " + head + " SET " + verifier + " = NULL, " + verifyDate + " = NULL, ufts = ISNULL(ufts, 0) + 1 WHERE ID = ?", id);
                    break;
                case ApprovalChange.Delete:
                    if (verified)
                        return "单据已审核,不能删除(approved voucher)";
                    con.Execute("DELETE FROM " + body + " WHERE ID = ?", id);
                    con.Execute("DELETE FROM " + head + " WHERE ID = ?", id);
                    break;
            }
            return "";
        }

        static string ApprovalColumn(List<string> columns, string[] names)
        {
            string name = names.FirstOrDefault(n => columns.Contains(n, StringComparer.OrdinalIgnoreCase));
            if (name == null)
                throw new Exception("单据表头无审核列(no column " + string.Join("/", names) + ")");
            return name;
        }

        static string ApprovalText(object value)
        {
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}

/*
 * Checks that the verify, unverify, audit and delete jobs of each voucher controller change the
 * right ERP tables. The Voucher helper seeds one head row and one body row. Each test then posts
 * to a controller, with a session token or, for jobs that log in with the configured default
 * login, without one. Head reads the head row back to show the verifier, the date or the deletion.
 * The theories run one case per controller with the tables and columns that controller's voucher
 * uses, and AssertOk checks both the OK flag and the exact success message.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>Approving, unapproving and deleting stock vouchers, dispatch notes and sales orders (the ERP's voucher components).</summary>
    public class VoucherApprovalTests
    {
        /// <summary>
        /// Verify writes the session's login date rather than today, so this must equal the date
        /// Account.Login logs in with.
        /// </summary>
        private static readonly DateTime LoginDate = new DateTime(2020, 6, 1);

        private static void AssertOk(JObject answer, string msg)
        {
            // The flag is checked first with the server's Msg as failure text, so a refusal shows
            // its reason instead of only a message mismatch.
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal(msg, (string)answer["Msg"]);
        }

        /// <summary>A voucher's head row (id) and one body row, as the ERP holds them; verifier set when given.</summary>
        private static void Voucher(Account account, string head, string body, int id, string verifier = null, string verifierColumn = "cHandler")
        {
            // The body row's autoid is id * 10, so voucher 5 gets body row 50; the verifier update
            // is added only when a verifier is given, into whichever column the voucher type uses.
            account.Exec($"INSERT INTO {head}(ID) VALUES({id}); INSERT INTO {body}(ID, autoid) VALUES({id}, {id * 10});"
                + (verifier == null ? "" : $"UPDATE {head} SET {verifierColumn}='{verifier}' WHERE ID={id};"));
        }

        private static DataRow Head(Account account, string head, int id, string key = "ID")
        {
            // Returns null when no row matches, which the delete test relies on; the key is ID for
            // most heads but dlid for the dispatch note view.
            DataTable rows = account.Query($"SELECT * FROM {head} WHERE {key}={id}");
            return rows.Rows.Count == 0 ? null : rows.Rows[0];
        }

        /// <summary>
        /// TransVouch and ShapeChange work on the same TransVouch tables and answer the same
        /// message; transfers and adjustments keep the verifier in cVerifyPerson and dVerifyDate,
        /// the stock vouchers in cHandler and dVeriDate.
        /// </summary>
        [Theory]
        [InlineData("OtherOut", "RdRecord09", "rdrecords09", "cHandler", "dVeriDate", "审核其他出库单成功!")]
        [InlineData("OtherIn", "RdRecord08", "rdrecords08", "cHandler", "dVeriDate", "审核其他入库单成功!")]
        [InlineData("PurchaseIn", "RdRecord01", "rdrecords01", "cHandler", "dVeriDate", "审核采购入库单成功!")]
        [InlineData("SaleOut", "RdRecord32", "rdrecords32", "cHandler", "dVeriDate", "审核销售出库单成功!")]
        [InlineData("MaterialOut", "RdRecord11", "rdrecords11", "cHandler", "dVeriDate", "审核材料出库单成功!")]
        [InlineData("TransVouch", "TransVouch", "TransVouchs", "cVerifyPerson", "dVerifyDate", "审核调拨单成功!")]
        [InlineData("ShapeChange", "TransVouch", "TransVouchs", "cVerifyPerson", "dVerifyDate", "审核调拨单成功!")]
        [InlineData("Adjust", "AdjustPVouch", "AdjustPVouchs", "cVerifyPerson", "dVerifyDate", "审核货位调整单成功!")]
        public void Verify_sets_the_verifier_and_the_login_date(string controller, string head, string body, string verifier, string date, string msg)
        {
            var account = new Account();
            // The voucher starts with no verifier, so the values read back can only come from
            // Verify.
            Voucher(account, head, body, 5);
            AssertOk(Service.Post($"api/{controller}/Verify", new { VouchId = 5 }, account.Login()), msg);
            DataRow row = Head(account, head, 5);
            Assert.Equal("User " + account.Id, row[verifier]);
            Assert.Equal(LoginDate, row[date]);
        }

        [Theory]
        [InlineData("OtherOut", "RdRecord09", "rdrecords09", "cHandler", "dVeriDate", "弃审其他出库单成功!")]
        [InlineData("OtherIn", "RdRecord08", "rdrecords08", "cHandler", "dVeriDate", "弃审其他入库单成功!")]
        [InlineData("PurchaseIn", "RdRecord01", "rdrecords01", "cHandler", "dVeriDate", "弃审采购入库单成功!")]
        [InlineData("SaleOut", "RdRecord32", "rdrecords32", "cHandler", "dVeriDate", "弃审销售出库单成功!")]
        [InlineData("MaterialOut", "RdRecord11", "rdrecords11", "cHandler", "dVeriDate", "弃审材料出库单成功!")]
        [InlineData("TransVouch", "TransVouch", "TransVouchs", "cVerifyPerson", "dVerifyDate", "弃审调拨单成功!")]
        [InlineData("ShapeChange", "TransVouch", "TransVouchs", "cVerifyPerson", "dVerifyDate", "弃审调拨单成功!")]
        [InlineData("Adjust", "AdjustPVouch", "AdjustPVouchs", "cVerifyPerson", "dVerifyDate", "弃审货位调整单成功!")]
        public void UnVerify_clears_the_verifier_and_date(string controller, string head, string body, string verifier, string date, string msg)
        {
            var account = new Account();
            // The voucher starts approved by someone else on an earlier date, so both columns hold
            // values for UnVerify to clear.
            Voucher(account, head, body, 6, "someone", verifier);
            account.Exec($"UPDATE {head} SET {date}='2020-05-01' WHERE ID=6;");
            AssertOk(Service.Post($"api/{controller}/UnVerify", new { VouchId = 6 }, account.Login()), msg);
            DataRow row = Head(account, head, 6);
            Assert.Equal(DBNull.Value, row[verifier]);
            Assert.Equal(DBNull.Value, row[date]);
        }

        /// <summary>
        /// Consignment deletes from the sales-out tables and answers the sales-out message.
        /// </summary>
        [Theory]
        [InlineData("OtherOut", "RdRecord09", "rdrecords09", "删除其他出库单成功!")]
        [InlineData("OtherIn", "RdRecord08", "rdrecords08", "删除其他入库单成功!")]
        [InlineData("PurchaseIn", "RdRecord01", "rdrecords01", "删除采购入库单成功!")]
        [InlineData("SaleOut", "RdRecord32", "rdrecords32", "删除销售出库单成功!")]
        [InlineData("Consignment", "RdRecord32", "rdrecords32", "删除销售出库单成功!")]
        [InlineData("MaterialOut", "RdRecord11", "rdrecords11", "删除材料出库单成功!")]
        [InlineData("TransVouch", "TransVouch", "TransVouchs", "删除调拨单成功!")]
        [InlineData("ShapeChange", "TransVouch", "TransVouchs", "删除调拨单成功!")]
        [InlineData("Adjust", "AdjustPVouch", "AdjustPVouchs", "删除货位调整单成功!")]
        public void Delete_removes_head_and_body_rows(string controller, string head, string body, string msg)
        {
            var account = new Account();
            Voucher(account, head, body, 7);
            // A second voucher in the same tables must survive, which shows the delete is limited
            // to the posted id.
            Voucher(account, head, body, 8);
            AssertOk(Service.Post($"api/{controller}/Delete", new { VouchId = 7 }, account.Login()), msg);
            Assert.Null(Head(account, head, 7));
            Assert.Equal(0, account.Query($"SELECT * FROM {body} WHERE ID=7").Rows.Count);
            Assert.NotNull(Head(account, head, 8));
        }

        [Fact]
        public void OtherIn_Audit_and_UnAudit_go_through_the_released_workflow()
        {
            var account = new Account();
            Voucher(account, "RdRecord08", "rdrecords08", 9);
            // A released workflow row for 0301 is present; Audit and UnAudit still end with the
            // verifier column set and then cleared.
            account.Exec("INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('0301','0301.Submit',0);");
            string token = account.Login();
            AssertOk(Service.Post("api/OtherIn/Audit", new { VouchId = 9, opinion = "ok" }, token), "审批其他入库单成功!");
            Assert.Equal("User " + account.Id, Head(account, "RdRecord08", 9)["cHandler"]);
            AssertOk(Service.Post("api/OtherIn/UnAudit", new { VouchId = 9, opinion = "no" }, token), "弃审其他入库单成功!");
            Assert.Equal(DBNull.Value, Head(account, "RdRecord08", 9)["cHandler"]);

            // Once the voucher is no longer approved, a second UnAudit is refused as not approved.
            JObject again = Service.Post("api/OtherIn/UnAudit", new { VouchId = 9, opinion = "no" }, token);
            Assert.Equal("弃审其他入库单失败:单据尚未审核(not approved)", (string)again["Msg"]);
        }

        [Theory]
        [InlineData("TransVouch")]
        [InlineData("ShapeChange")]
        public void VerifyAll_approves_the_transfer_and_its_other_in_and_out_vouchers(string controller)
        {
            var account = new Account();
            // Approving transfer 3 writes its other-in (31) and other-out (40) vouchers.
            account.Exec("INSERT INTO TransVouch(ID,cTVCode,cOWhCode,cIWhCode) VALUES(3,'T001','01','02'); INSERT INTO TransVouchs(autoID,ID,cInvCode,iTVQuantity) VALUES(1,3,'A1',2);"
                + "INSERT INTO TransVouch(ID,cTVCode) VALUES(4,'T002'); INSERT INTO RdRecord08(ID,cCode,cBusCode) VALUES(30,'I030','T002');"
                + "INSERT INTO RdRecord09(ID,cCode,cBusCode) VALUES(39,'O039','T002');");
            // Transfer 4 already owns other-in 30 and other-out 39, so the vouchers written for
            // transfer 3 are expected at the next ids, 31 and 40.
            string token = account.Login();
            AssertOk(Service.Post($"api/{controller}/VerifyAll", new { VouchId = 3 }, token), "审核调拨单成功!");
            Assert.Equal("User " + account.Id, Head(account, "TransVouch", 3)["cVerifyPerson"]);
            Assert.Equal("User " + account.Id, Head(account, "RdRecord08", 31)["cHandler"]);
            Assert.Equal("User " + account.Id, Head(account, "RdRecord09", 40)["cHandler"]);
            // The new other-in takes the transfer's in-warehouse 02, while voucher 30 of transfer
            // 4 stays unapproved.
            Assert.Equal("02", Head(account, "RdRecord08", 31)["cWhCode"]);
            Assert.Equal(DBNull.Value, Head(account, "RdRecord08", 30)["cHandler"]);
            // With its other-in and other-out vouchers approved, the transfer can no longer be
            // unapproved.
            Assert.Equal("弃审调拨单失败:其他出入库单已审核,不能弃审(its other-in/out vouchers are approved)",
                (string)Service.Post($"api/{controller}/UnVerify", new { VouchId = 3 }, token)["Msg"]);
        }

        [Fact]
        public void TransVouch_VerifyOtherIn_approves_the_transfer_s_unapproved_other_in_with_the_configured_login()
        {
            // VerifyOtherIn is posted without a token and uses the configured default login, so
            // the account is made with that id and user and the verifier reads User 001.
            var account = new Account("001", "demo", "demo");
            account.Exec("INSERT INTO TransVouch(ID,cTVCode) VALUES(3,'T001');"
                + "INSERT INTO RdRecord08(ID,cCode,cBusCode) VALUES(31,'I031','T001');");
            AssertOk(Service.Post("api/TransVouch/VerifyOtherIn", new { VouchCode = "T001" }), "审核其他入库单成功!");
            Assert.Equal("User 001", Head(account, "RdRecord08", 31)["cHandler"]);

            // The other-in made from T001 is approved now, so a second call is refused.
            JObject again = Service.Post("api/TransVouch/VerifyOtherIn", new { VouchCode = "T001" });
            Assert.Equal("审核其他入库单失败:此调拨申请单生成的其它入库单已审核", (string)again["Msg"]);
        }

        [Fact]
        public void Consignment_Verify_and_UnVerify_approve_the_dispatch_note()
        {
            var account = new Account("001", "demo", "demo");
            account.Exec("INSERT INTO DispatchList(DLID,cDLCode) VALUES(12,'FH012');");
            // Posted without a token; the dispatch note is read back through Sales_FHD_T keyed by
            // dlid, and its verify date is today rather than a login date.
            AssertOk(Service.Post("api/Consignment/Verify", new { VouchId = 12 }), "审核发货单成功!");
            DataRow row = Head(account, "Sales_FHD_T", 12, "dlid");
            Assert.Equal("User 001", row["cverifier"]);
            Assert.Equal(DateTime.Today, row["dverifydate"]);
            // A second Verify on the same note is answered as already approved.
            Assert.Equal("单据已审核(already approved)", (string)Service.Post("api/Consignment/Verify", new { VouchId = 12 })["Msg"]);

            AssertOk(Service.Post("api/Consignment/UnVerify", new { VouchId = 12 }), "弃审发货单成功!");
            Assert.Equal(DBNull.Value, Head(account, "Sales_FHD_T", 12, "dlid")["cverifier"]);
        }

        [Fact]
        public void SaleOrder_Verify_and_UnVerify_approve_the_sales_order()
        {
            var account = new Account("001", "demo", "demo");
            account.Exec("INSERT INTO SO_SOMain(ID,cSOCode) VALUES(21,'SO021');");
            AssertOk(Service.Post("api/SaleOrder/Verify", new { VouchId = 21 }), "审核销售订单成功!");
            Assert.Equal("User 001", Head(account, "SO_SOMain", 21)["cVerifier"]);
            AssertOk(Service.Post("api/SaleOrder/UnVerify", new { VouchId = 21 }), "弃审销售订单成功!");
            Assert.Equal(DBNull.Value, Head(account, "SO_SOMain", 21)["cVerifier"]);

            // Id 22 was never inserted, so Verify answers not found.
            Assert.Equal("单据不存在(voucher not found)", (string)Service.Post("api/SaleOrder/Verify", new { VouchId = 22 })["Msg"]);
        }

        [Fact]
        public void A_missing_voucher_and_empty_ids_are_refused_before_the_component()
        {
            var account = new Account();
            string token = account.Login();
            // Id 404 has no head row and id 0 counts as empty, so each controller refuses before
            // calling the voucher component.
            Assert.Equal("审核其他出库单失败:单据不存在请检查!", (string)Service.Post("api/OtherOut/Verify", new { VouchId = 404 }, token)["Msg"]);
            Assert.Equal("审核其他出库单失败:其他入库单ID不能为空!", (string)Service.Post("api/OtherOut/Verify", new { VouchId = 0 }, token)["Msg"]);
            Assert.Equal("审批其他入库单失败:其他入库单ID不能为空!", (string)Service.Post("api/OtherIn/Audit", new { VouchId = 0 }, token)["Msg"]);
            Assert.Equal("删除材料出库单失败:单据ID不能为空!", (string)Service.Post("api/MaterialOut/Delete", new { VouchId = 0 }, token)["Msg"]);
            Assert.Equal("审核调拨单失败:调拨单ID不能为空!", (string)Service.Post("api/TransVouch/Verify", new { VouchId = 0 }, token)["Msg"]);
            Assert.Equal("弃审调拨单失败:货位调整单ID不能为空!", (string)Service.Post("api/TransVouch/UnVerify", new { VouchId = 0 }, token)["Msg"]);
            Assert.Equal("审核货位调整单失败:货位调整单ID不能为空!", (string)Service.Post("api/Adjust/Verify", new { VouchId = 0 }, token)["Msg"]);
            var pda = new Account("001", "demo", "demo"); // VerifyOtherIn logs in with DefaultLoginInfo before it checks the code
            Assert.Equal("单据号不能为空!", (string)Service.Post("api/TransVouch/VerifyOtherIn", new { VouchCode = "" })["Msg"]);
            // The refusal ends the transaction it opened, so the job's own log row is kept.
            Assert.Equal(1, pda.Query("SELECT * FROM KL_BAR_WebApiLogs WHERE Controller = 'TransVouch' AND ExecResult = '单据号不能为空!'").Rows.Count);
        }

        [Fact]
        public void A_released_workflow_refuses_direct_approval_of_its_own_card_only()
        {
            var account = new Account();
            Voucher(account, "RdRecord11", "rdrecords11", 1);
            Voucher(account, "RdRecord01", "rdrecords01", 2);
            Voucher(account, "RdRecord09", "rdrecords09", 3);
            // With workflows released for 0301, 24 and 0302, material-out still verifies while
            // purchase-in and other-out are refused.
            account.Exec("INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('0301','0301.Submit',0);"
                + "INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('24','24.Submit',0);"
                + "INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('0302','0302.Submit',0);");
            string token = account.Login();
            // The other-in card's workflow does not hold material-out vouchers.
            AssertOk(Service.Post("api/MaterialOut/Verify", new { VouchId = 1 }, token), "审核材料出库单成功!");
            Assert.Equal("审核采购入库单失败:单据已启用审批流,不能使用当前接口审核单据!", (string)Service.Post("api/PurchaseIn/Verify", new { VouchId = 2 }, token)["Msg"]);
            Assert.Equal("审核其他出库单失败:单据已启用审批流,不能使用当前接口审核单据!", (string)Service.Post("api/OtherOut/Verify", new { VouchId = 3 }, token)["Msg"]);

            // Adding a released row for 0412 makes material-out's UnVerify refused as well, so
            // unapproval is checked against the workflow too.
            account.Exec("INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('0412','0412.Submit',0);");
            Assert.Equal("弃审材料出库单失败:单据已启用审批流,不能使用当前接口弃审单据!", (string)Service.Post("api/MaterialOut/UnVerify", new { VouchId = 1 }, token)["Msg"]);
        }
    }
}

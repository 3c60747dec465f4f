/*
 * Exercises the voucher save endpoints by posting JSON requests through Service.Post and then
 * reading back the rows they wrote with Account.Query. Every request body is an array of entries
 * that pair an Inum, naming the voucher kind, with a Data object holding iHead and iBody. Save and
 * SaveBatch build these arrays, Saved unwraps an OK answer, and Refused checks an NG answer
 * against the matching log row. Each test creates an Account, seeds any source documents it needs
 * with Exec, posts, and asserts on the saved head and line tables. Add calls pass the token from
 * Login; AddByPDA calls pass none and use an Account built with three explicit arguments.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>Saving stock vouchers (Add, AddByPDA, MuiltVouchAdd) through the ERP's voucher component.</summary>
    public class VoucherSaveTests
    {
        /// <summary>Posts one voucher of the given Inum and returns the answer.</summary>
        static JObject Save(string path, string inum, object data, string token = null)
        {
            // Wraps a single voucher as a one-element array, which is the same shape the batch
            // endpoints take. A null token is passed on to Service.Post unchanged, and the
            // AddByPDA tests rely on that by leaving it out.
            return Service.Post(path, new[] { new { Inum = inum, Data = data } }, token);
        }

        /// <summary>Posts a batch of vouchers of the given Inum without a token (the PDA jobs) and returns the answer.</summary>
        static JObject SaveBatch(string path, string inum, params object[] datas)
        {
            // Every element reuses the same Inum, so a batch can only mix Data shapes and not
            // voucher kinds. Because no token is passed, this helper fits only the PDA endpoints.
            return Service.Post(path, datas.Select(d => new { Inum = inum, Data = d }).ToArray());
        }

        /// <summary>The saved voucher's result (Data[0]) of an answer that must be OK.</summary>
        static JToken Saved(JObject answer)
        {
            // Passes the server's Msg as the assertion message, so a failed save reports the
            // server's own reason and not a bare false.
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Only the first voucher's result is returned. Callers that post several vouchers read
            // answer["Data"] themselves, as the last test does.
            return answer["Data"][0];
        }

        /// <summary>An NG answer with the job's failure message, also written to the job's own error log row (cMemo).</summary>
        static void Refused(Account account, JObject answer, string msg, string memo)
        {
            // The message is matched by prefix only, because the full text ends with a server
            // detail the test doesn't fix. The exact text is then compared against the log.
            Assert.True((string)answer["Flag"] == "NG" && ((string)answer["Msg"]).StartsWith(msg), (string)answer["Msg"]);
            // Rows[0] throws if no log row carries this cMemo, so a refusal that went unlogged
            // fails here. The comparison also requires that the logged ExecResult equals the
            // returned Msg character for character.
            Assert.Equal((string)answer["Msg"], account.Query("SELECT ExecResult FROM KL_BAR_WebApiLogs WHERE cMemo = '" + memo + "'").Rows[0]["ExecResult"]);
        }

        /// <summary>
        /// Reads the first cell of the first row as a long. It is meant for COUNT(*) queries, which
        /// always return exactly one row.
        /// </summary>
        static long Count(Account account, string sql)
        {
            return Convert.ToInt64(account.Query(sql).Rows[0][0]);
        }

        /// <summary>
        /// Convert.ToString turns DBNull into an empty string. That is why a null column shows up
        /// as "" in the expected arrays, as with cpesocode in the SaleOut test.
        /// </summary>
        static string[] Column(DataTable table, string name)
        {
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).ToArray();
        }

        /// <summary>
        /// Two positive-quantity lines, 2 and 3.5, so every voucher built on them is a blue one.
        /// The array is shared by many tests and must stay unchanged.
        /// </summary>
        static readonly object[] TwoLines = { new { cInvCode = "A1", iQuantity = 2m }, new { cInvCode = "A2", iQuantity = 3.5m } };

        /// <summary>
        /// Checks one save from end to end: the returned code, the head and line tables, the API
        /// log row, the text file written for the voucher, and auto-numbering when no code is
        /// given.
        /// </summary>
        [Fact]
        public void OtherOut_Add_saves_the_voucher_its_lines_log_and_text_file()
        {
            var account = new Account();
            string folder = Path.Combine(Service.Root, "001_BriroRen", "UpLoad", "VoucherDatas");
            // Counts the OK files already in the folder before the save, so the later +1 check
            // still holds when earlier runs left files behind.
            int files = Directory.Exists(folder) ? Directory.GetFiles(folder, "OtherOut-OK-*").Length : 0;
            string token = account.Login();
            // The date is sent with a midnight time, and the head's ddate is later compared to a
            // plain DateTime of the same day.
            JToken saved = Saved(Save("api/OtherOut/Add", "OtherOut", new {
                iHead = new { cWhCode = "01", cRdCode = "201", cCode = "OO0001", dDate = "2020-06-02 00:00:00" }, iBody = TwoLines }, token));
            Assert.Equal("其他出库单", (string)saved["VouchType"]);
            Assert.Equal("OO0001", (string)saved["VouchCode"]);

            // VouchId arrives as a JSON number and is cast to long before being concatenated into
            // the SQL.
            DataRow head = account.Query("SELECT * FROM KCOtherOutH WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("01", head["cwhcode"]);
            Assert.Equal("其他出库", head["cbustype"]);
            // The asserted csysbarcode is "||st|", then a two-digit value (09 here), then a bar,
            // then the voucher code. Other tests show 01 for a purchase receipt and 19 for an
            // adjustment.
            Assert.Equal("||st|09|OO0001", head["csysbarcode"]);
            Assert.Equal(new DateTime(2020, 6, 2), head["ddate"]);
            DataTable lines = account.Query("SELECT cinvcode, iquantity FROM KCOtherOutB WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno");
            Assert.Equal(new[] { "A1", "A2" }, Column(lines, "cinvcode"));
            // The second line keeps the fractional 3.5 from TwoLines, which shows that quantities
            // are not rounded to whole numbers.
            Assert.Equal(3.5m, lines.Rows[1]["iquantity"]);
            // Reads the log table with no filter, so this check depends on this voucher's log
            // being the first row in the account.
            DataRow log = account.Query("SELECT * FROM KL_BAR_WebApiLogs").Rows[0];
            Assert.Equal("OO0001", log["VouchCode"]);
            Assert.Equal("OtherOut", log["BusCode"]);
            // Exactly one new OtherOut-OK file must appear for the one voucher saved above.
            Assert.Equal(files + 1, Directory.GetFiles(folder, "OtherOut-OK-*").Length);

            // Saved without a code, each voucher takes the number after the latest one.
            Assert.Equal(new[] { "OO0002", "OO0003" }, new[] { 1, 2 }.Select(i => (string)Saved(Save("api/OtherOut/Add", "OtherOut",
                new { iHead = new { cWhCode = "01" }, iBody = TwoLines }, token))["VouchCode"]).ToArray());
        }

        /// <summary>
        /// Sends five vouchers that must each be refused, then checks that none of them left a row
        /// behind.
        /// </summary>
        [Fact]
        public void OtherOut_Add_refuses_no_data_red_positive_blue_negative_empty_and_workflow_vouchers()
        {
            var account = new Account();
            string token = account.Login();
            // A null Data object gets its own message, raised inside the save step rather than by
            // the field checks.
            JObject none = Save("api/OtherOut/Add", "OtherOut", null, token);
            Assert.Equal("新增其他出库单失败:保存其他出库单失败:请输入正确的单据数据!", (string)none["Msg"]);
            // A red voucher needs negative line quantities, and TwoLines is positive, so it is
            // refused.
            JObject red = Save("api/OtherOut/Add", "OtherOut", new { iHead = new { cWhCode = "01", bIsRedVouch = true }, iBody = TwoLines }, token);
            Assert.Equal("新增其他出库单失败:当前保存的单据是红单,表体数量不能为正数!", (string)red["Msg"]);
            // The reverse rule: a blue voucher, which is the default when bIsRedVouch is absent,
            // refuses a negative quantity.
            JObject blue = Save("api/OtherOut/Add", "OtherOut", new { iHead = new { cWhCode = "01" }, iBody = new[] { new { cInvCode = "A1", iQuantity = -1m } } }, token);
            Assert.Equal("新增其他出库单失败:当前保存的单据是蓝单,表体数量不能为负数!", (string)blue["Msg"]);
            JObject empty = Save("api/OtherOut/Add", "OtherOut", new { iHead = new { cWhCode = "01" }, iBody = new object[0] }, token);
            Assert.Equal("新增其他出库单失败:单据表体数据不能为空!", (string)empty["Msg"]);
            // Seeds a workflow release row before the next post. The workflow refusal below is
            // asserted only with this row present.
            account.Exec("INSERT INTO Table_WorkFlowRelease(cBizObjectId,cBizEventId,Status) VALUES('0302','0302.Submit',0);");
            JObject flow = Save("api/OtherOut/Add", "OtherOut", new { iHead = new { cWhCode = "01", iswfcontrolled = 1 }, iBody = TwoLines }, token);
            Assert.Equal("新增其他出库单失败:单据已启用审批流,当前接口不支持审批流保存单据!", (string)flow["Msg"]);
            // Zero rows proves that every one of the five refusals stopped before anything was
            // written.
            Assert.Equal(0L, Count(account, "SELECT COUNT(*) FROM RdRecord09"));
        }

        [Fact]
        public void OtherOut_AddByPDA_saves_with_the_default_login_and_keeps_the_PDA_code()
        {
            // This account is built with explicit arguments and never logs in. The AddByPDA posts
            // below carry no token.
            var account = new Account("001", "demo", "demo");
            // The PDA code PDA-9 is expected both as ccode and in cdefine3.
            JToken saved = Saved(Save("api/OtherOut/AddByPDA", "OtherOut", new { iHead = new { cWhCode = "01", cCode = "PDA-9" }, iBody = TwoLines }));
            DataRow head = account.Query("SELECT ccode, cdefine3 FROM RdRecord09 WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("PDA-9", head["ccode"]);
            Assert.Equal("PDA-9", head["cdefine3"]);
            // Two line rows, one for each entry of TwoLines.
            Assert.Equal(2L, Count(account, "SELECT COUNT(*) FROM rdrecords09 WHERE id = " + (long)saved["VouchId"]));
            // The batch shares one transaction: a voucher without lines rolls back the one saved before it.
            Refused(account, SaveBatch("api/OtherOut/AddByPDA", "OtherOut", new { iHead = new { cWhCode = "01", cCode = "PDA-10" }, iBody = TwoLines }, new { iHead = new { cWhCode = "01", cCode = "PDA-11" } }),
                "新增其他出库单失败:", "保存其他出库单错误");
            // Only PDA-9 from the first save remains. PDA-10 was rolled back together with the
            // lineless PDA-11 that failed.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM RdRecord09"));
        }

        [Fact]
        public void OtherIn_Add_saves_the_voucher_under_a_code_of_its_own()
        {
            var account = new Account();
            // The cCode "ignored" is discarded, and the server assigns its own code.
            JToken saved = Saved(Save("api/OtherIn/Add", "OtherIn", new { iHead = new { cWhCode = "01", cRdCode = "101", cCode = "ignored", dDate = "2020-06-05 00:00:00" }, iBody = TwoLines }, account.Login()));
            Assert.Equal("其他入库单", (string)saved["VouchType"]);
            DataRow head = account.Query("SELECT * FROM KCOtherInH WHERE id = " + (long)saved["VouchId"]).Rows[0];
            // The assigned code is "OI", then the voucher date 20200605 taken from dDate, then the
            // six-digit sequence 000001 for the first voucher.
            Assert.Equal("OI20200605000001", head["ccode"]);
            Assert.Equal((string)saved["VouchCode"], head["ccode"]);
            // brdflag 1 is expected on this inbound voucher's head.
            Assert.Equal(1, head["brdflag"]);
            Assert.Equal(new[] { "A1", "A2" }, Column(account.Query("SELECT cinvcode FROM KCOtherInB WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno"), "cinvcode"));
        }

        [Fact]
        public void OtherIn_AddByPDA_splits_pieces_by_the_items_unit_group_and_refuses_a_voucher_without_lines()
        {
            var account = new Account("001", "demo", "demo");
            // Gives A1 the unit group G1 with a BOX unit at rate 12. A2 gets no Inventory row.
            account.Exec(@"INSERT INTO Inventory(cInvCode,cGroupCode,cSTComUnitCode) VALUES('A1','G1','BOX');
                INSERT INTO ComputationGroup(cGroupCode,cGroupName) VALUES('G1','g');
                INSERT INTO ComputationUnit(cComunitCode,cGroupCode,iChangRate) VALUES('BOX','G1',12);");
            // A1 sends 24 pieces and iNum 2, which matches 24 = 2 × 12 for the BOX rate. A2 sends
            // 5 and 5 but has no unit group.
            JToken saved = Saved(Save("api/OtherIn/AddByPDA", "OtherIn", new { iHead = new { cWhCode = "01", cCode = "PDA-1" },
                iBody = new[] { new { cInvCode = "A1", iQuantity = 24m, iNum = 2m }, new { cInvCode = "A2", iQuantity = 5m, iNum = 5m } } }));
            DataTable lines = account.Query("SELECT innum, iinvexchrate, inquantity, inum FROM rdrecords08 WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno");
            Assert.Equal(2m, lines.Rows[0]["innum"]);
            Assert.Equal(12m, lines.Rows[0]["iinvexchrate"]);
            Assert.Equal(5m, lines.Rows[1]["inquantity"]);
            // Without a unit group, A2's iNum is stored as null, while its quantity of 5 lands in
            // inquantity.
            Assert.Equal(DBNull.Value, lines.Rows[1]["inum"]);
            // Reads cdefine3 from the first row of RdRecord08 unfiltered, which relies on PDA-1
            // being the only voucher at this point.
            Assert.Equal("PDA-1", account.Query("SELECT cdefine3 FROM RdRecord08").Rows[0]["cdefine3"]);
            // The batch shares one transaction: a voucher without lines rolls back the one saved before it.
            Refused(account, SaveBatch("api/OtherIn/AddByPDA", "OtherIn", new { iHead = new { cWhCode = "01", cCode = "PDA-2" }, iBody = TwoLines }, new { iHead = new { cWhCode = "01", cCode = "PDA-3" } }),
                "新增其他入库单失败:", "保存其他入库单错误");
            // Only PDA-1 remains. PDA-2 was rolled back together with the lineless PDA-3.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM RdRecord08"));
        }

        /// <summary>An arrival note ARV1 (vendor V1, cost 5, order PO1) with lines 11 and 12.</summary>
        static void Arrival(Account account)
        {
            account.Exec(@"INSERT INTO PU_ArrivalVouch(ID,cCode,dDate,cVenCode,cexch_name,iExchRate,iTaxRate,cPTCode,cPersonCode) VALUES(1,'ARV1','2020-05-30','V1','人民币',1,13,'01','P1');
                INSERT INTO PU_ArrivalVouchs(Autoid,ID,cordercode,iTaxRate,iCost,bTaxCost,iinvexchrate,bgift,iPOsID,iNum,iQuantity) VALUES(11,1,'PO1',13,5,1,0,0,101,0,2);
                INSERT INTO PU_ArrivalVouchs(Autoid,ID,cordercode,iTaxRate,iCost,bTaxCost,iinvexchrate,bgift,iPOsID,iNum,iQuantity) VALUES(12,1,'PO1',13,5,1,0,0,102,0,3);");
        }

        /// <summary>
        /// Builds a purchase receipt sourced from ARV1. calCost sets bCalCost in the head, and code
        /// allows a second receipt with a new number.
        /// </summary>
        static object PurchaseIn(bool calCost = false, string code = "CG0001")
        {
            return new {
                iHead = new { cWhCode = "01", cCode = code, cSource = "采购到货单", cARVCode = "ARV1", cBusType = "普通采购", bCalCost = calCost },
                iBody = new[] { new { cInvCode = "A1", iQuantity = 2m, iArrsId = 11 }, new { cInvCode = "A2", iQuantity = 3m, iArrsId = 12 } } };
        }

        [Fact]
        public void PurchaseIn_Add_fills_the_voucher_from_the_arrival_note()
        {
            var account = new Account();
            Arrival(account);
            JToken saved = Saved(Save("api/PurchaseIn/Add", "PurchaseIn", PurchaseIn(), account.Login()));
            Assert.Equal("CG0001", (string)saved["VouchCode"]);
            DataRow head = account.Query("SELECT * FROM zpurrkdhead WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("V1", head["cVenCode"]);
            // ipurarriveid takes the arrival note's ID, which is 1.
            Assert.Equal(1L, head["ipurarriveid"]);
            Assert.Equal("||st|01|CG0001", head["csysbarcode"]);
            DataTable lines = account.Query("SELECT * FROM zpurRkdTail WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno");
            // Each line's iPOsID comes from the arrival line named by its iArrsId: 11 gives 101
            // and 12 gives 102.
            Assert.Equal(new[] { "101", "102" }, Column(lines, "iPOsID"));
            Assert.Equal(new[] { "ARV1", "ARV1" }, Column(lines, "cbarvcode"));
            // The unit cost 5 is copied from the arrival line's iCost, because the request sends
            // no cost.
            Assert.Equal(5m, lines.Rows[1]["iUnitCost"]);
        }

        [Fact]
        public void PurchaseIn_Add_refuses_a_missing_or_unknown_arrival_note()
        {
            var account = new Account();
            string token = account.Login();
            // No cARVCode is sent, so the check for an empty arrival code fires before any lookup.
            JObject noCode = Save("api/PurchaseIn/Add", "PurchaseIn", new { iHead = new { cSource = "采购到货单", cBusType = "普通采购" }, iBody = TwoLines }, token);
            Assert.Equal("新增采购入库单失败:采购入库单来源是采购到货单,到货单号不能为空!", (string)noCode["Msg"]);
            // The code X matches no arrival note, so the lookup itself fails.
            JObject unknown = Save("api/PurchaseIn/Add", "PurchaseIn", new { iHead = new { cSource = "采购到货单", cARVCode = "X", cBusType = "普通采购" }, iBody = TwoLines }, token);
            Assert.Equal("新增采购入库单失败:采购入库单来源是到货单,无法找到该到货单数据!", (string)unknown["Msg"]);
        }

        [Fact]
        public void PurchaseIn_AddByPDA_computes_the_amounts_through_CheckBody_and_refuses_an_unknown_item()
        {
            var account = new Account("001", "demo", "demo");
            Arrival(account);
            // Both items exist with bFixExch 0. The item lookup needs these rows, and the unknown
            // ZZ below has none.
            account.Exec("INSERT INTO Inventory(cInvCode,bFixExch) VALUES('A1',0); INSERT INTO Inventory(cInvCode,bFixExch) VALUES('A2',0);");
            JToken saved = Saved(Save("api/PurchaseIn/AddByPDA", "PurchaseIn", PurchaseIn(calCost: true)));
            DataTable lines = account.Query("SELECT iQuantity, iUnitCost, iPrice FROM rdrecords01 WHERE ID = " + (long)saved["VouchId"] + " ORDER BY irowno");
            // With bCalCost true, price equals quantity times the arrival cost of 5: 2 × 5 = 10
            // and 3 × 5 = 15. ToString("0") removes any scale differences.
            Assert.Equal(new[] { "10", "15" }, lines.Rows.Cast<DataRow>().Select(r => ((decimal)r["iPrice"]).ToString("0")));
            // An unknown item's lookup fails, and rolls back the voucher saved before it in the same batch.
            Refused(account, SaveBatch("api/PurchaseIn/AddByPDA", "PurchaseIn", PurchaseIn(true, "CG0002"),
                new { iHead = new { cWhCode = "01", cCode = "CG0003" }, iBody = new[] { new { cInvCode = "ZZ", iQuantity = 1m } } }), "新增采购入库单失败:", "保存采购入库单错误");
            // Only the first receipt, CG0001, remains. CG0002 was rolled back because CG0003
            // failed in the same batch.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM RdRecord01"));
        }

        /// <summary>A dispatch note 7 (DL7) with lines 71 (item A1, ordered PE) and 72 (A2).</summary>
        static void Dispatch(Account account)
        {
            // A1 has cSRPolicy PE and A2 has PC. The SaleOut test expects the sales order code
            // only on the PE line.
            account.Exec(@"INSERT INTO Inventory(cInvCode,cSRPolicy) VALUES('A1','PE');
                INSERT INTO Inventory(cInvCode,cSRPolicy) VALUES('A2','PC');
                INSERT INTO DispatchList(dlid,cdlcode,cbustype,bneedbill,cinvoicecompany) VALUES(7,'DL7','普通销售',1,'C9');
                INSERT INTO DispatchLists(iDLsID,dlid,cinvcode,iSOsID,cordercode,iorderrowno,bIAcreatebill) VALUES(71,7,'A1',501,'SO1',1,0);
                INSERT INTO DispatchLists(iDLsID,dlid,cinvcode,iSOsID,cordercode,iorderrowno,bIAcreatebill) VALUES(72,7,'A2',502,'SO1',2,0);");
        }

        static object SaleOut(string code)
        {
            // cDLCode carries the dispatch note's numeric dlid 7, not its code DL7. The head's
            // cbuscode then shows DL7 from the lookup.
            return new { iHead = new { cWhCode = "01", cCode = code, cSource = "发货单", cDLCode = 7 },
                iBody = new[] { new { cInvCode = "A1", iQuantity = 2m, iDLsID = 71 }, new { cInvCode = "A2", iQuantity = 3m, iDLsID = 72 } } };
        }

        [Fact]
        public void SaleOut_Add_links_the_lines_to_the_dispatch_note()
        {
            var account = new Account();
            Dispatch(account);
            JToken saved = Saved(Save("api/SaleOut/Add", "SaleOut", SaleOut("XS1"), account.Login()));
            Assert.Equal("销售出库单", (string)saved["VouchType"]);
            DataRow head = account.Query("SELECT * FROM KCSaleOutH WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("DL7", head["cbuscode"]);
            Assert.Equal("C9", head["cinvoicecompany"]);
            DataTable lines = account.Query("SELECT * FROM KCSaleOutB WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno");
            // iorderdid takes each dispatch line's iSOsID, giving 501 and 502.
            Assert.Equal(new[] { "501", "502" }, Column(lines, "iorderdid"));
            // Only A1, the PE item, gets the sales order code SO1. A2's null comes back as ""
            // through Column.
            Assert.Equal(new[] { "SO1", "" }, Column(lines, "cpesocode"));
            Assert.Equal(new[] { "DL7", "DL7" }, Column(lines, "cbdlcode"));
        }

        [Fact]
        public void SaleOut_Add_refuses_a_missing_or_unknown_dispatch_note()
        {
            var account = new Account();
            string token = account.Login();
            // cSource names a dispatch note but no cDLCode is sent, so the empty-ID check fires.
            JObject noId = Save("api/SaleOut/Add", "SaleOut", new { iHead = new { cSource = "发货单" }, iBody = TwoLines }, token);
            Assert.Equal("新增销售出库单失败:发货单ID不能为空!", (string)noId["Msg"]);
            // No dispatch note has dlid 99, so the lookup fails.
            JObject unknown = Save("api/SaleOut/Add", "SaleOut", new { iHead = new { cSource = "发货单", cDLCode = 99 }, iBody = TwoLines }, token);
            Assert.Equal("新增销售出库单失败:无法找到该发货单数据!", (string)unknown["Msg"]);
        }

        [Fact]
        public void SaleOut_AddByPDA_saves_with_the_default_login()
        {
            var account = new Account("001", "demo", "demo");
            Dispatch(account);
            JToken saved = Saved(Save("api/SaleOut/AddByPDA", "SaleOut", SaleOut("PDA-3")));
            Assert.Equal("PDA-3", account.Query("SELECT cdefine3 FROM RdRecord32 WHERE id = " + (long)saved["VouchId"]).Rows[0]["cdefine3"]);
            // The whole rdrecords32 table is counted, which works because this test saves exactly
            // one two-line voucher.
            Assert.Equal(2L, Count(account, "SELECT COUNT(*) FROM rdrecords32"));
        }

        [Fact]
        public void SaleOut_AddByPDA_refuses_a_missing_dispatch_note_and_rolls_back_the_vouchers_saved_before_it()
        {
            var account = new Account("001", "demo", "demo");
            Dispatch(account);
            // The array is typed as object[] because the two Data objects have different anonymous
            // types, which an implicitly typed array can't hold. The second voucher points at the
            // missing note 99.
            JObject answer = Service.Post("api/SaleOut/AddByPDA", new object[] { new { Inum = "SaleOut", Data = SaleOut("PDA-4") },
                new { Inum = "SaleOut", Data = new { iHead = new { cWhCode = "01", cCode = "PDA-5", cSource = "发货单", cDLCode = 99 }, iBody = TwoLines } } });
            // Flag and Msg are joined into a single string, so one assertion checks both.
            Assert.Equal("NG|新增销售出库单失败:无法找到该发货单数据!", answer["Flag"] + "|" + answer["Msg"]);
            // Zero rows: PDA-4 was rolled back although it was valid, because PDA-5 failed in the
            // same call.
            Assert.Equal(0L, Count(account, "SELECT COUNT(*) FROM RdRecord32"));
            // Exactly one log row records the failure, so the refusal is logged once and not once
            // per voucher.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM KL_BAR_WebApiLogs WHERE BusCode = 'SaleOut' AND ExecResult = '新增销售出库单失败:无法找到该发货单数据!'"));
        }

        [Fact]
        public void MaterialOut_Add_fills_the_lines_from_the_production_order()
        {
            var account = new Account();
            // Order MO3 has detail 31 for item P1, and allocations 301 and 302 carry operation
            // sequences 0010 and 0020.
            account.Exec(@"INSERT INTO mom_order(MoId,MoCode) VALUES(3,'MO3');
                INSERT INTO mom_orderdetail(MoDId,MoId,SortSeq,InvCode,Qty) VALUES(31,3,1,'P1',10);
                INSERT INTO mom_moallocate(AllocateId,MoDId,SortSeq,OpSeq,InvCode) VALUES(301,31,1,'0010','A1');
                INSERT INTO mom_moallocate(AllocateId,MoDId,SortSeq,OpSeq,InvCode) VALUES(302,31,2,'0020','A2');");
            // Each line's iMPoIds names an allocation, and the head's cMPoCode names the order.
            JToken saved = Saved(Save("api/MaterialOut/Add", "MaterialOut", new { iHead = new { cWhCode = "01", cCode = "CL1", cSource = "生产订单", cMPoCode = "MO3" },
                iBody = new[] { new { cInvCode = "A1", iQuantity = 2m, iMPoIds = 301 }, new { cInvCode = "A2", iQuantity = 3m, iMPoIds = 302 } } }, account.Login()));
            Assert.Equal("材料出库单", (string)saved["VouchType"]);
            DataRow head = account.Query("SELECT * FROM RecordOutQ WHERE id = " + (long)saved["VouchId"]).Rows[0];
            // cPsPcode is taken from the order detail's InvCode, P1.
            Assert.Equal("P1", head["cPsPcode"]);
            // iproorderid holds the order detail's MoDId, 31, not the order's MoId, 3.
            Assert.Equal(31, head["iproorderid"]);
            DataTable lines = account.Query("SELECT * FROM RecordOutSQ WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno");
            Assert.Equal(new[] { "MO3", "MO3" }, Column(lines, "cmocode"));
            // Each line's iopseq comes from the OpSeq of its allocation.
            Assert.Equal(new[] { "0010", "0020" }, Column(lines, "iopseq"));
            Assert.Equal("MaterialOut", account.Query("SELECT BusCode FROM KL_BAR_WebApiLogs").Rows[0]["BusCode"]);
        }

        [Fact]
        public void MaterialOut_Add_refuses_a_missing_or_unknown_order()
        {
            var account = new Account();
            string token = account.Login();
            JObject noCode = Save("api/MaterialOut/Add", "MaterialOut", new { iHead = new { cSource = "生产订单" }, iBody = TwoLines }, token);
            Assert.Equal("新增材料出库单失败:生产订单号不能为空!", (string)noCode["Msg"]);
            JObject unknown = Save("api/MaterialOut/Add", "MaterialOut", new { iHead = new { cSource = "生产订单", cMPoCode = "X" }, iBody = TwoLines }, token);
            Assert.Equal("新增材料出库单失败:无法找到该生产订单数据!", (string)unknown["Msg"]);
            // A different cSource with an iOMoMID of 9, for which no outsourcing rows exist, is
            // refused with a separate message.
            JObject outsourced = Save("api/MaterialOut/Add", "MaterialOut", new { iHead = new { cSource = "领料申请单" }, iBody = new[] { new { cInvCode = "A1", iQuantity = 1m, iOMoMID = 9 } } }, token);
            Assert.Equal("新增材料出库单失败:无法找到该委外订单数据!", (string)outsourced["Msg"]);
        }

        [Fact]
        public void MaterialOut_AddByPDA_issues_an_outsourcing_order_and_refuses_a_voucher_without_lines()
        {
            var account = new Account("001", "demo", "demo");
            // Outsourcing order OM4 for vendor V4 has detail 41 and materials 401 and 402. The
            // lines' iOMoMID values point at these materials.
            account.Exec(@"INSERT INTO OM_MOMain(MOID,cCode,cVenCode) VALUES(4,'OM4','V4');
                INSERT INTO OM_MODetails(MODetailsID,MOID,cInvCode,iVouchRowNo,iQuantity) VALUES(41,4,'P4',1,10);
                INSERT INTO OM_MOMaterials(MOMaterialsID,MoDetailsID,cInvCode) VALUES(401,41,'A1');
                INSERT INTO OM_MOMaterials(MOMaterialsID,MoDetailsID,cInvCode) VALUES(402,41,'A2');");
            JToken saved = Saved(Save("api/MaterialOut/AddByPDA", "MaterialOut", new { iHead = new { cWhCode = "01", cCode = "CL2", cSource = "领料申请单" },
                iBody = new[] { new { cInvCode = "A1", iQuantity = 2m, iOMoMID = 401 }, new { cInvCode = "A2", iQuantity = 3m, iOMoMID = 402 } } }));
            DataRow head = account.Query("SELECT * FROM RdRecord11 WHERE id = " + (long)saved["VouchId"]).Rows[0];
            // The business type is set by the server here, since the request never sends one.
            Assert.Equal("委外发料", head["cBusType"]);
            // The vendor V4 comes from OM_MOMain and not from the request.
            Assert.Equal("V4", head["cVenCode"]);
            // Every row of rdrecords11 is read unfiltered, which works because this voucher is the
            // only one saved so far.
            Assert.Equal(new[] { "OM4", "OM4" }, Column(account.Query("SELECT comcode FROM rdrecords11 ORDER BY irowno"), "comcode"));
            // A voucher without lines rolls back the voucher saved before it in the same batch.
            Refused(account, SaveBatch("api/MaterialOut/AddByPDA", "MaterialOut", new { iHead = new { cWhCode = "01", cCode = "CL3", cSource = "领料申请单" }, iBody = new[] { new { cInvCode = "A1", iQuantity = 1m, iOMoMID = 401 } } },
                new { iHead = new { cWhCode = "01", cCode = "CL4" } }), "新增材料出库单失败:", "保存材料出库单错误");
            // Only CL2 remains. CL3 was rolled back along with the lineless CL4.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM RdRecord11"));
        }

        /// <summary>
        /// Builds a two-line transfer from warehouse 01 to 02. cFunctionType is included, and the
        /// refusal test depends on leaving it out.
        /// </summary>
        static object Transfer(string code)
        {
            return new { iHead = new { cTVCode = code, cOWhCode = "01", cIWhCode = "02", dTVDate = "2020-06-03 00:00:00", cFunctionType = "调拨" },
                iBody = new[] { new { cInvCode = "A1", iTVQuantity = 2m }, new { cInvCode = "A2", iTVQuantity = 3m } } };
        }

        [Fact]
        public void TransVouch_Add_saves_a_transfer()
        {
            var account = new Account();
            string token = account.Login();
            JToken saved = Saved(Save("api/TransVouch/Add", "TransVouch", Transfer("TR1"), token));
            Assert.Equal("调拨单", (string)saved["VouchType"]);
            DataRow head = account.Query("SELECT * FROM TransM WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("TR1", head["ctvcode"]);
            Assert.Equal("02", head["ciwhcode"]);
            // Quantities are parsed and reformatted to six decimals, so the comparison doesn't
            // depend on the scale the column returns.
            Assert.Equal(new[] { "2.000000", "3.000000" }, Column(account.Query("SELECT itvquantity FROM TransD WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno"), "itvquantity").Select(q => decimal.Parse(q).ToString("0.000000")).ToArray());

            // Two earlier-dated transfers without a code: the latest by date stays TR1, so the second skips the TR2 that the first took.
            Assert.Equal(new[] { "TR2", "TR3" }, new[] { 1, 2 }.Select(i => (string)Saved(Save("api/TransVouch/Add", "TransVouch", new {
                iHead = new { cOWhCode = "01", cIWhCode = "02", dTVDate = "2020-06-02 00:00:00", cFunctionType = "调拨" }, iBody = new[] { new { cInvCode = "A1", iTVQuantity = 1m } } }, token))["VouchCode"]).ToArray());
        }

        [Fact]
        public void TransVouch_AddByPDA_saves_and_approves_a_transfer()
        {
            var account = new Account("001", "demo", "demo");
            // With no token, the PDA endpoint saves the transfer and also approves it. The
            // non-null dverifydate below shows the approval.
            JToken saved = Saved(Save("api/TransVouch/AddByPDA", "TransVouch", Transfer("TR3")));
            Assert.NotEqual(DBNull.Value, account.Query("SELECT dverifydate FROM TransVouch WHERE id = " + (long)saved["VouchId"]).Rows[0]["dverifydate"]);
            // Approval creates an issue slip that points back to TR3 through cbuscode.
            DataRow issue = account.Query("SELECT * FROM RdRecord09 WHERE cbuscode = 'TR3' AND cbustype = '调拨出库'").Rows[0];
            // The issue slip uses the outbound warehouse 01, and its handler is asserted to be
            // "User 001".
            Assert.Equal(new object[] { "01", "User 001" }, new[] { issue["cwhcode"], issue["chandler"] });
            // The issue slip's lines keep the transfer's item order.
            Assert.Equal(new[] { "A1", "A2" }, Column(account.Query("SELECT cinvcode FROM rdrecords09 WHERE id = " + issue["id"] + " ORDER BY autoid"), "cinvcode"));
            // A matching receipt is written to the inbound warehouse 02.
            Assert.Equal("02", account.Query("SELECT cwhcode FROM RdRecord08 WHERE cbuscode = 'TR3' AND cbustype = '调拨入库'").Rows[0]["cwhcode"]);
        }

        [Fact]
        public void TransVouch_AddByPDA_refuses_a_transfer_without_its_function_name()
        {
            var account = new Account("001", "demo", "demo");
            // The transfer saved before it in the same batch is rolled back with it.
            JObject answer = SaveBatch("api/TransVouch/AddByPDA", "TransVouch", Transfer("TR4"), new { iHead = new { cTVCode = "TR5", cOWhCode = "01", cIWhCode = "02" }, iBody = TwoLines });
            Assert.Equal("新增调拨单失败:传入数据错误,功能名称不能为空!", (string)answer["Msg"]);
            // No TransVouch rows remain, so the valid TR4 was rolled back as well.
            Assert.Equal(0L, Count(account, "SELECT COUNT(*) FROM TransVouch"));
        }

        [Fact]
        public void ShapeChange_Add_saves_a_transfer_as_written()
        {
            var account = new Account();
            // Posting the ShapeChange path with Inum "TransVouch" and a transfer body saves a
            // transfer, as the returned VouchType shows.
            JToken saved = Saved(Save("api/ShapeChange/Add", "TransVouch", Transfer("TR4"), account.Login()));
            Assert.Equal("调拨单", (string)saved["VouchType"]);
            Assert.Equal(2L, Count(account, "SELECT COUNT(*) FROM TransVouchs WHERE id = " + (long)saved["VouchId"]));
        }

        [Fact]
        public void ShapeChange_AddByPDA_saves_and_approves_a_shape_change()
        {
            var account = new Account("001", "demo", "demo");
            // A1 tracks neither batch nor free item. A2 tracks both, and their units differ: PCS
            // and BOX.
            account.Exec("INSERT INTO Inventory(cInvCode,cSTComUnitCode,bInvBatch,bInvQuality,bfree1) VALUES('A1','PCS',0,0,0); INSERT INTO Inventory(cInvCode,cSTComUnitCode,bInvBatch,bInvQuality,bfree1) VALUES('A2','BOX',1,0,1);");
            JToken saved = Saved(Save("api/ShapeChange/AddByPDA", "ShapeChange", new { iHead = new { cAVCode = "XT1", dAVDate = "2020-06-03 00:00:00" },
                iBody = new[] { new { cInvCode = "A1", bAVType = "转换前", iAVQuantity = 2m, cWhCode = "01", cAVBatch = "B1", cFree1 = "F1" },
                    new { cInvCode = "A2", bAVType = "转换后", iAVQuantity = 2m, cWhCode = "01", cAVBatch = "B2", cFree1 = "F2" } } }));
            // The stock unit comes from the item; batch and free item are kept only for items that carry them.
            DataTable lines = account.Query("SELECT cAssUnit, cAVBatch, cFree1 FROM AssemVouchs WHERE ID = " + (long)saved["VouchId"] + " ORDER BY autoID");
            // A1's batch B1 and free item F1 are dropped to empty strings, because its flags are
            // 0.
            Assert.Equal(new[] { "PCS", "", "" }, lines.Rows[0].ItemArray.Select(Convert.ToString));
            Assert.Equal(new[] { "BOX", "B2", "F2" }, lines.Rows[1].ItemArray.Select(Convert.ToString));
            // The A1 line, sent with the first bAVType value, yields an issue slip in RdRecord09
            // that is linked by cbuscode XT1.
            Assert.Equal("A1", account.Query("SELECT b.cinvcode FROM RdRecord09 h JOIN rdrecords09 b ON b.id = h.id WHERE h.cbuscode = 'XT1' AND h.chandler = 'User 001'").Rows[0]["cinvcode"]);
            // The A2 line, sent with the other bAVType value, yields a receipt in RdRecord08.
            Assert.Equal("A2", account.Query("SELECT b.cinvcode FROM RdRecord08 h JOIN rdrecords08 b ON b.id = h.id WHERE h.cbuscode = 'XT1' AND h.chandler = 'User 001'").Rows[0]["cinvcode"]);
        }

        [Fact]
        public void ShapeChange_AddByPDA_refuses_an_unknown_item_and_rolls_back_the_slips_saved_before_it()
        {
            var account = new Account("001", "demo", "demo");
            // Only A1 is seeded, so item ZZ in the second voucher has no Inventory row.
            account.Exec("INSERT INTO Inventory(cInvCode,cSTComUnitCode,bInvBatch,bInvQuality,bfree1) VALUES('A1','PCS',0,0,0);");
            // new[] is enough here, because both entries have the same anonymous type, down to
            // their line shapes.
            JObject answer = Service.Post("api/ShapeChange/AddByPDA", new[] {
                new { Inum = "ShapeChange", Data = new { iHead = new { cAVCode = "XT2" }, iBody = new[] { new { cInvCode = "A1", bAVType = "转换前", iAVQuantity = 2m, cWhCode = "01" },
                    new { cInvCode = "A1", bAVType = "转换后", iAVQuantity = 2m, cWhCode = "02" } } } },
                new { Inum = "ShapeChange", Data = new { iHead = new { cAVCode = "XT3" }, iBody = new[] { new { cInvCode = "ZZ", bAVType = "转换前", iAVQuantity = 2m, cWhCode = "01" },
                    new { cInvCode = "A1", bAVType = "转换后", iAVQuantity = 2m, cWhCode = "02" } } } } });
            Assert.Equal("NG", (string)answer["Flag"]);
            Assert.StartsWith("新增形态转换单失败:", (string)answer["Msg"]);
            // The counts can't be negative, so a sum of zero means no AssemVouch rows and no XT2
            // issue slip remain.
            Assert.Equal(0L, Count(account, "SELECT COUNT(*) FROM AssemVouch") + Count(account, "SELECT COUNT(*) FROM RdRecord09 WHERE cbuscode = 'XT2'"));
            // The failure is logged once under the save-error memo.
            Assert.Equal(1L, Count(account, "SELECT COUNT(*) FROM KL_BAR_WebApiLogs WHERE cMemo = '保存形态转换单错误'"));
        }

        [Fact]
        public void Adjust_Add_saves_a_position_adjustment()
        {
            var account = new Account();
            // The Adjust path is posted with Inum PosAdjust. Each line moves stock from cBPosCode
            // to cAPosCode.
            JToken saved = Saved(Save("api/Adjust/Add", "PosAdjust", new { iHead = new { cVouchCode = "AD1", cWhCode = "01", dDate = "2020-06-04 00:00:00" },
                iBody = new[] { new { cInvCode = "A1", cBPosCode = "P1", cAPosCode = "P2", iQuantity = 2m }, new { cInvCode = "A2", cBPosCode = "P1", cAPosCode = "P3", iQuantity = 1m } } }, account.Login()));
            DataRow head = account.Query("SELECT * FROM adjustpm WHERE id = " + (long)saved["VouchId"]).Rows[0];
            Assert.Equal("AD1", head["cVouchCode"]);
            // The csysbarcode type value for an adjustment is 19.
            Assert.Equal("||st|19|AD1", head["csysbarcode"]);
            // The after-positions P2 and P3 are stored in line order.
            Assert.Equal(new[] { "P2", "P3" }, Column(account.Query("SELECT cAPosCode FROM adjustpd WHERE id = " + (long)saved["VouchId"] + " ORDER BY irowno"), "cAPosCode"));
        }

        [Fact]
        public void MuiltVouchAdd_saves_a_red_product_receipt_marked_red()
        {
            var account = new Account();
            account.Exec("INSERT INTO mom_order(MoId,MoCode) VALUES(3,'MO3'); INSERT INTO mom_orderdetail(MoDId,MoId,SortSeq,InvCode,Qty) VALUES(31,3,1,'P1',10);");
            // A red product receipt through the combined endpoint uses a negative quantity, which
            // satisfies the same red-voucher rule that the OtherOut refusal test checks.
            JToken saved = Saved(Service.Post("api/System/MuiltVouchAdd", new object[] { new { Inum = "ProductIn", Data = new {
                iHead = new { cWhCode = "01", cSource = "生产订单", cMPoCode = "MO3", iproorderid = 31, bIsRedVouch = true },
                iBody = new[] { new { cInvCode = "P1", iQuantity = -2m } } } } }, account.Login()));
            Assert.Equal("产成品入库单", (string)saved["VouchType"]);
            // bredvouch is expected to be 1 for the red receipt.
            Assert.Equal(1, account.Query("SELECT bredvouch FROM RdRecord10 WHERE id = " + (long)saved["VouchId"]).Rows[0]["bredvouch"]);

            // An order made without a sales order has no order line id: its receipt is saved with none.
            account.Exec("INSERT INTO mom_order(MoId,MoCode) VALUES(4,'MO4'); INSERT INTO mom_orderdetail(MoDId,MoId,SortSeq,InvCode,Qty,OrderSeq,OrderType,SourceQCVouchType) VALUES(41,4,1,'P1',10,0,0,0);");
            // No iproorderid is sent this time, so the server has to find it from MO4.
            JToken plain = Saved(Service.Post("api/System/MuiltVouchAdd", new object[] { new { Inum = "ProductIn", Data = new {
                iHead = new { cWhCode = "01", cSource = "生产订单", cMPoCode = "MO4" }, iBody = new[] { new { cInvCode = "P1", iQuantity = 2m } } } } }, account.Login()));
            // The order detail's MoDId, 41, is filled in from the order.
            Assert.Equal(41L, account.Query("SELECT iproorderid FROM RdRecord10 WHERE id = " + (long)plain["VouchId"]).Rows[0][0]);
            // The line's iorderdid stays null, because MO4's detail has no sales order line behind
            // it.
            Assert.Equal(DBNull.Value, account.Query("SELECT iorderdid FROM rdrecords10 WHERE id = " + (long)plain["VouchId"]).Rows[0][0]);
        }

        [Fact]
        public void MuiltVouchAdd_saves_other_in_other_out_and_adjust_vouchers_in_one_call()
        {
            var account = new Account();
            // Three voucher kinds go in one call. The entries have different anonymous types,
            // which is why the array is object[].
            JObject answer = Service.Post("api/System/MuiltVouchAdd", new object[] {
                new { Inum = "OtherIn", Data = new { iHead = new { cWhCode = "01" }, iBody = TwoLines } },
                new { Inum = "OtherOut", Data = new { iHead = new { cWhCode = "01", cCode = "OO7" }, iBody = TwoLines } },
                new { Inum = "PosAdjust", Data = new { iHead = new { cVouchCode = "AD7", cWhCode = "01" }, iBody = new[] { new { cInvCode = "A1", cBPosCode = "P1", cAPosCode = "P2", iQuantity = 2m } } } } }, account.Login());
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // The results come back in request order, one VouchType per entry.
            Assert.Equal(new[] { "其他入库单", "其他出库单", "货位调整单" }, answer["Data"].Select(d => (string)d["VouchType"]));
            // The two rows come from the OtherIn voucher's two TwoLines entries.
            Assert.Equal(2L, Count(account, "SELECT COUNT(*) FROM rdrecords08"));
            // The given code OO7 is kept, and the code for OtherIn is left to the server.
            Assert.Equal("OO7", account.Query("SELECT ccode FROM RdRecord09").Rows[0]["ccode"]);
            Assert.Equal("AD7", account.Query("SELECT cVouchCode FROM AdjustPVouch").Rows[0]["cVouchCode"]);
        }
    }
}

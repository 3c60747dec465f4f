/*
 * Exercises the barcode, transfer, stocktake, stock-voucher approval and position-adjust endpoints
 * over HTTP, asserting both the JSON answers and the rows the stored procedures leave behind.
 * Every test starts from a fresh account built by ItemAccount, which lays down units, two items,
 * two warehouses, three stock rows and two barcodes. CheckVouchAccount and StockVoucherAccount add
 * a stocktake or a stock voucher on top of that. Each test logs in through the account, posts with
 * that token via Service.Post, and then reads tables back with account.Query. That readback checks
 * what was written or, after some refusals, that nothing was kept.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>The barcode jobs that run the project's stored procedures (001_BriroRen/Sql/Schema.sql).</summary>
    public class BarCodeProcedureTests
    {
        /// <summary>
        /// Shared seed. I01 is counted in KG and stocked in BOX at 12 KG each, and I02 has a past
        /// dEDate. W01 has bWhPos set and W02 does not. I01 batch B1 holds 30 in W01 and 4 in W02,
        /// and batch B2 holds 7 in W01. BC1 is a live barcode for 12 of I01/B1 in W01 with 2.5 in
        /// cBatchProperty1. BC2 points at the stopped I02.
        /// </summary>
        private static Account ItemAccount()
        {
            var account = new Account();
            account.Exec(@"
                INSERT INTO ComputationUnit(cComunitCode,cComUnitName,iChangRate) VALUES('KG','kg',1);
                INSERT INTO ComputationUnit(cComunitCode,cComUnitName,iChangRate) VALUES('BOX','box',12);
                INSERT INTO Inventory(cInvCode,cInvName,cInvAddCode,cInvStd,cComUnitCode,cSTComUnitCode) VALUES('I01','Item 1','A-01','10x10','KG','BOX');
                INSERT INTO Inventory(cInvCode,cInvName,dEDate) VALUES('I02','Stopped','2020-01-01');
                INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W01','Wh 1',1);
                INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W02','Wh 2',0);
                INSERT INTO CurrentStock(AutoID,cWhCode,cInvCode,cBatch,iQuantity) VALUES(1,'W01','I01','B1',30);
                INSERT INTO CurrentStock(AutoID,cWhCode,cInvCode,cBatch,iQuantity) VALUES(2,'W01','I01','B2',7);
                INSERT INTO CurrentStock(AutoID,cWhCode,cInvCode,cBatch,iQuantity) VALUES(3,'W02','I01','B1',4);
                INSERT INTO KL_BAR_HY_BarCodeMain(BarCode,cInvCode,cWhCode,pLot,qty,cBatchProperty1,iBarCodeState) VALUES('BC1','I01','W01','B1',12,2.5,'0');
                INSERT INTO KL_BAR_HY_BarCodeMain(BarCode,cInvCode,cWhCode,pLot,qty,iBarCodeState) VALUES('BC2','I02','W01','B1',1,'0');");
            return account;
        }

        [Fact]
        public void PrintInvBarCode_makes_numbered_label_barcodes()
        {
            var account = ItemAccount();
            string token = account.Login();
            // Batch B9 has no CurrentStock row anywhere, and the call still succeeds.
            var body = new { cWhCode = "W01", cInvCode = "I01", cBatch = "B9", iQuantity = 5, dWeight = 1.25 };
            JObject first = Service.Post("api/BarCode/PrintInvBarCode", body, token);
            Assert.True((string)first["Flag"] == "OK", (string)first["Msg"]);
            // Serials run per item per day: the first label is I01-yyyyMMdd-0001 and the same body
            // posted again gives -0002, so the fresh account matters here.
            string day = DateTime.Now.ToString("yyyyMMdd");
            Assert.Equal("I01-" + day + "-0001", (string)first["Data"]["BarCode"]);
            Assert.Equal("Item 1", (string)first["Data"]["cInvName"]);
            Assert.Equal(5.0, (double)first["Data"]["iQuantity"]);
            Assert.Equal(1.25m, (decimal)first["Data"]["dWeight"]);
            Assert.Equal("B9", (string)first["Data"]["cBatch"]);
            JObject second = Service.Post("api/BarCode/PrintInvBarCode", body, token);
            Assert.Equal("I01-" + day + "-0002", (string)second["Data"]["BarCode"]);
            // The second label is stored as a barcode row, with the body's cBatch written to pLot
            // and its warehouse to cWhCode.
            Assert.Equal(1, account.Query($"SELECT * FROM KL_BAR_HY_BarCodeMain WHERE BarCode='I01-{day}-0002' AND pLot='B9' AND cWhCode='W01'").Rows.Count);

            // An item code with no Inventory row is refused with NG and names the code.
            JObject unknown = Service.Post("api/BarCode/PrintInvBarCode", new { cWhCode = "W01", cInvCode = "NOPE", iQuantity = 1 }, token);
            Assert.Equal("NG", (string)unknown["Flag"]);
            Assert.Equal("存货编码不存在:NOPE", (string)unknown["Msg"]);
        }

        [Fact]
        public void BarCodeInfo_gives_the_barcode_item_units_and_stock()
        {
            var account = ItemAccount();
            string token = account.Login();
            JObject answer = Service.Post("api/BarCode/BarCodeInfo", new { cBarCode = "BC1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            JToken data = answer["Data"];
            Assert.Equal("I01", (string)data["cInvCode"]);
            Assert.Equal("B1", (string)data["cBatch"]);
            // qty and BarCodeWeight come from the barcode row: 12, and the 2.5 held in
            // cBatchProperty1. CurrentStockQty is the stock of the barcode's own warehouse and
            // batch, W01/B1 = 30, not the 37 of all I01 in W01.
            Assert.Equal(12m, (decimal)data["qty"]);
            Assert.Equal(2.5m, (decimal)data["BarCodeWeight"]);
            Assert.Equal(30m, (decimal)data["CurrentStockQty"]);
            Assert.Equal("Wh 1", (string)data["cWhName"]);
            Assert.True((bool)data["bWhPos"]);
            // The stock unit BOX gives its name and its rate 12 as STiinvexchrate.
            Assert.Equal("box", (string)data["cSTComUnitName"]);
            Assert.Equal(12m, (decimal)data["STiinvexchrate"]);
            // I01 has no dEDate, so the end date comes back as the text 空 rather than null.
            Assert.Equal("空", (string)data["edEDate"]);
            // Another warehouse's stock when the scanner names one.
            Assert.Equal(4m, (decimal)Service.Post("api/BarCode/BarCodeInfo", new { cBarCode = "BC1", cWhCode = "W02" }, token)["Data"]["CurrentStockQty"]);
        }

        [Fact]
        public void BarCodeInfo_refuses_empty_unknown_and_stopped_items()
        {
            var account = ItemAccount();
            string token = account.Login();
            // Three refusals: an empty code, a code with no barcode row, and BC2, whose item I02
            // ended on 2020-01-01.
            Assert.Equal("获取数据失败:条码不能为空!", (string)Service.Post("api/BarCode/BarCodeInfo", new { cBarCode = "" }, token)["Msg"]);
            Assert.Equal("请输入正确的条码！", (string)Service.Post("api/BarCode/BarCodeInfo", new { cBarCode = "NOPE" }, token)["Msg"]);
            JObject stopped = Service.Post("api/BarCode/BarCodeInfo", new { cBarCode = "BC2" }, token);
            Assert.Equal("NG", (string)stopped["Flag"]);
            Assert.Equal("物料已经停用，请检查！", (string)stopped["Msg"]);
        }

        [Fact]
        public void GetCheckInvStock_lists_the_stock_of_a_barcode_or_an_item()
        {
            var account = ItemAccount();
            string token = account.Login();
            JObject barcode = Service.Post("api/BarCode/GetCheckInvStock", new { cBarCode = "BC1" }, token);
            Assert.True((string)barcode["Flag"] == "OK", (string)barcode["Msg"]);
            // For a barcode, the lines are every warehouse holding the same item and batch: W01/B1
            // with 30 and W02/B1 with 4. Each line carries the barcode's own quantity, 12, as
            // iQuantity.
            Assert.Equal(new[] { "W01/B1/30/12", "W02/B1/4/12" }, barcode["Data"].Select(r => $"{r["cWhCode"]}/{r["cBatch"]}/{(decimal)r["iStockQuantity"]}/{(decimal)r["iQuantity"]}"));

            // An item's additional code in one warehouse: every batch.
            JObject item = Service.Post("api/BarCode/GetCheckInvStock", new { cBarCode = "A-01", cWhCode = "W01" }, token);
            // A-01 is I01's cInvAddCode. With W01 given, it yields B1 and B2, and W02's B1 is left
            // out.
            Assert.Equal(new[] { "B1", "B2" }, item["Data"].Select(r => (string)r["cBatch"]));

            JObject unknown = Service.Post("api/BarCode/GetCheckInvStock", new { cBarCode = "NOPE" }, token);
            // For an unknown code the NG is read from the first data row's cFlag, not from the
            // answer's Flag.
            Assert.Equal("NG", (string)unknown["Data"][0]["cFlag"]);
            Assert.Equal("条码/存货编码/存货代码不能为空!", (string)Service.Post("api/BarCode/GetCheckInvStock", new { cBarCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void GetTransVouchLeftData_lists_the_lines_not_yet_moved()
        {
            var account = ItemAccount();
            // T1 is approved (cVerifyPerson set) with two lines: I01 asks for 10 with 4 moved, and
            // I02 asks for 3 with 3 moved. T2 has no approver.
            account.Exec(@"
                INSERT INTO KL_BAR_AppTransVouch(ID,cTVCode,cOWhCode,cIWhCode,cIDepCode,cVerifyPerson) VALUES(1,'T1','W01','W02','D1','boss');
                INSERT INTO KL_BAR_AppTransVouchs(ID,irowno,cInvCode,iTVQuantity,iTvSumQuantity) VALUES(1,1,'I01',10,4);
                INSERT INTO KL_BAR_AppTransVouchs(ID,irowno,cInvCode,iTVQuantity,iTvSumQuantity) VALUES(1,2,'I02',3,3);
                INSERT INTO KL_BAR_AppTransVouch(ID,cTVCode,cOWhCode,cIWhCode) VALUES(2,'T2','W01','W02');");
            string token = account.Login();
            JObject answer = Service.Post("api/TransVouch/GetTransVouchLeftData", new { VouchCode = "T1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Only the I01 line is left, since 10 - 4 = 6 remains while I02 has 3 - 3 = 0. The
            // line still reports the asked and moved quantities, not their difference.
            JToken line = Assert.Single(answer["Data"]);
            Assert.Equal("00", (string)line["cFlag"]);
            Assert.Equal("I01", (string)line["cInvCode"]);
            // cIWhName is the name of the head's inbound warehouse W02.
            Assert.Equal("Wh 2", (string)line["cIWhName"]);
            Assert.Equal(10.0, (double)line["iTVQuantity"]);
            Assert.Equal(4.0, (double)line["iTvSumQuantity"]);

            // An unapproved request is refused and named, and an empty code gets its own message.
            Assert.Equal("调拨申请单未审核:T2", (string)Service.Post("api/TransVouch/GetTransVouchLeftData", new { VouchCode = "T2" }, token)["Msg"]);
            Assert.Equal("获取数据失败:单据号不能为空!", (string)Service.Post("api/TransVouch/GetTransVouchLeftData", new { VouchCode = "" }, token)["Msg"]);
        }
        /// <summary>
        /// Builds one CheckVouch envelope. The head names the count and W01 and carries the scanned
        /// barcodes: none when barcode is null, otherwise one scan of 12. The single body row sets
        /// line autoId to 12.5.
        /// </summary>
        private static object CheckVouchBody(string code, string barcode, int autoId = 11)
        {
            return new[] { new { Inum = "CheckVouch", Data = new {
                iHead = new { cCVCode = code, cWhCode = "W01", ALLBarCodes = barcode == null ? new object[0] : new object[] { new { cBarCode = barcode, iQuantity = 12, iRowNo = 1 } } },
                iBody = new[] { new { AutoID = autoId, cInvCode = "I01", iQuantity = 12.5, iNum = 2, iRowNo = 1 } } } } };
        }

        private static Account CheckVouchAccount()
        {
            var account = ItemAccount();
            account.Exec(@"
                INSERT INTO CheckVouch(ID,cCVCode,cWhCode) VALUES(5,'CV1','W01');
                INSERT INTO CheckVouchs(autoID,ID,irowno,cInvCode,cCVBatch,iCVQuantity) VALUES(11,5,1,'I01','B1',30);
                INSERT INTO CheckVouch(ID,cCVCode,cWhCode,dveridate) VALUES(6,'CV2','W01','2020-05-01');");
            return account;
        }

        [Fact]
        public void UpdatedByPDA_saves_the_counted_quantities_and_the_barcodes()
        {
            var account = CheckVouchAccount();
            string token = account.Login();
            JObject answer = Service.Post("api/CheckVouch/UpdatedByPDA", CheckVouchBody("CV1", "BC1"), token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal(12.5m, account.Query("SELECT iCVCQuantity FROM CheckVouchs WHERE autoID=11").Rows[0][0]);
            // One log row is written per scanned barcode. VouchCode holds the count's ID 5 rather
            // than its code CV1, the batch B1 comes from the barcode, and the quantity is the
            // scan's 12, not the counted 12.5.
            DataRow log = account.Query("SELECT * FROM KL_BAR_CbatchLogs").Rows.Cast<DataRow>().Single();
            Assert.Equal("BC1/5/盘点单/I01/B1/12", $"{log["barcode"]}/{log["VouchCode"]}/{log["cvouchtype"]}/{log["cinvcode"]}/{log["cbatch"]}/{(decimal)log["iquantity"]}");
        }

        [Fact]
        public void UpdatedByPDA_answers_NG_when_the_procedure_refuses_and_rolls_back_an_unknown_barcode()
        {
            var account = CheckVouchAccount();
            string token = account.Login();
            string folder = System.IO.Path.Combine(Service.Root, "001_BriroRen", "UpLoad", "VoucherDatas");
            // Counts the CheckVouch-OK-* and CheckVouch-NG-* files under UpLoad/VoucherDatas
            // before the call, since other tests may leave files there; a missing folder counts as
            // zero.
            Func<string, int> files = label => System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, "CheckVouch-" + label + "-*").Length : 0;
            int ok = files("OK"), ng = files("NG");
            JObject approved = Service.Post("api/CheckVouch/UpdatedByPDA", CheckVouchBody("CV2", "BC1"), token);
            Assert.Equal("NG", (string)approved["Flag"]);
            Assert.Equal("盘点单已审核:CV2", (string)approved["Msg"]);
            // The refused count on the approved CV2 leaves exactly one more NG file and no new OK
            // file.
            Assert.Equal(new[] { ok, ng + 1 }, new[] { files("OK"), files("NG") });
            // Body AutoID 99 names no line of CV1.
            Assert.Equal("盘点单行不存在:99", (string)Service.Post("api/CheckVouch/UpdatedByPDA", CheckVouchBody("CV1", "BC1", 99), token)["Msg"]);

            // An unknown barcode fails the whole save.
            JObject badCode = Service.Post("api/CheckVouch/UpdatedByPDA", CheckVouchBody("CV1", "NOPE"), token);
            Assert.Equal("保存盘点单失败:条码不存在:NOPE", (string)badCode["Msg"]);
            Assert.Equal(DBNull.Value, account.Query("SELECT iCVCQuantity FROM CheckVouchs WHERE autoID=11").Rows[0][0]);
            // A null barcode gives an empty ALLBarCodes, and data with no scans is refused.
            Assert.Equal("保存盘点单失败:数据传入错误!", (string)Service.Post("api/CheckVouch/UpdatedByPDA", CheckVouchBody("CV1", null), token)["Msg"]);
        }
        private static Account StockVoucherAccount(string rd)
        {
            var account = ItemAccount();
            account.Exec($@"
                INSERT INTO RdRecord{rd}(id,ccode,cwhcode) VALUES(7,'V7','W01');
                INSERT INTO rdrecords{rd}(autoid,id,irowno,cinvcode,cbatch,iquantity) VALUES(71,7,1,'I01','B1',12);
                INSERT INTO rdrecords{rd}(autoid,id,irowno,cinvcode,cbatch,iquantity) VALUES(72,7,2,'I01','B2',5);");
            return account;
        }

        private static object[] Scans(params long[] autoids)
        {
            // Makes one scan per autoid for voucher 7. Autoid 71 gets position P1, barcode BC1 and
            // 12. Any other id gets no position or barcode, 5, and row number id - 70, so 72 gives
            // 2 and 99 gives 29.
            return autoids.Select(a => (object)new { autoid = a, cposcode = a == 71 ? "P1" : "", VouchId = 7, cBarCode = a == 71 ? "BC1" : "", iQuantity = a == 71 ? 12 : 5, iRowNo = (int)(a - 70) }).ToArray();
        }

        [Fact]
        public void OtherOut_VerifyByPDA_checks_the_scans_then_approves()
        {
            var account = StockVoucherAccount("09");
            string token = account.Login();
            JObject answer = Service.Post("api/OtherOut/VerifyByPDA", Scans(71, 72), token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal("审核其他出库单成功!", (string)answer["Msg"]);
            // Approval writes the logged-in user's name into chandler; for this account that is
            // "User " plus its Id.
            Assert.Equal("User " + account.Id, account.Query("SELECT chandler FROM RdRecord09 WHERE id=7").Rows[0][0]);
            Assert.Equal("P1", account.Query("SELECT cposition FROM rdrecords09 WHERE autoid=71").Rows[0][0]);
            Assert.Equal("V7/OtherOut/W01/B1", account.Query("SELECT VouchCode||'/'||cvouchtype||'/'||cwhcode||'/'||cbatch FROM KL_BAR_CbatchLogs").Rows.Cast<DataRow>().Single()[0]);
        }

        [Fact]
        public void OtherOut_VerifyByPDA_refuses_scans_that_do_not_match_the_voucher()
        {
            var account = StockVoucherAccount("09");
            string token = account.Login();
            Assert.Equal("审核其他出库单失败:第2行扫描数量与单据数量不符", (string)Service.Post("api/OtherOut/VerifyByPDA", Scans(71), token)["Msg"]);
            Assert.Equal("审核其他出库单失败:扫描行不属于单据:99", (string)Service.Post("api/OtherOut/VerifyByPDA", Scans(71, 72, 99), token)["Msg"]);
            Assert.Equal("审核其他出库单失败:传入数据不能为空!", (string)Service.Post("api/OtherOut/VerifyByPDA", new object[0], token)["Msg"]);
            // None of the three refusals approved the voucher: chandler is still NULL.
            Assert.Equal(DBNull.Value, account.Query("SELECT chandler FROM RdRecord09 WHERE id=7").Rows[0][0]);
        }

        [Fact]
        public void OtherIn_VerifyByPDA_checks_the_scans_then_approves()
        {
            var account = StockVoucherAccount("08");
            string token = account.Login();
            JObject answer = Service.Post("api/OtherIn/VerifyByPDA", Scans(71, 72), token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal("审核其他入库单成功!", (string)answer["Msg"]);
            Assert.Equal("User " + account.Id, account.Query("SELECT chandler FROM RdRecord08 WHERE id=7").Rows[0][0]);
            Assert.Equal("P1", account.Query("SELECT cposition FROM rdrecords08 WHERE autoid=71").Rows[0][0]);
        }
        private static object AdjustBody(string barcode)
        {
            // Builds one PosAdjust envelope for W01 that moves I01 from P1 to P2: 12 of B1 and 5
            // of B2. It carries a single barcode scan of 12.
            return new[] { new { Inum = "PosAdjust", Data = new {
                iHead = new { cWhCode = "W01", cFunctionType = "货位调整单", ALLBarCodes = new[] { new { cBarCode = barcode, iQuantity = 12, iRowNo = 1 } } },
                iBody = new[] {
                    new { cInvCode = "I01", cBatch = "B1", cBPosCode = "P1", cAPosCode = "P2", iQuantity = 12, irowno = 1 },
                    new { cInvCode = "I01", cBatch = "B2", cBPosCode = "P1", cAPosCode = "P2", iQuantity = 5, irowno = 2 } } } } };
        }

        [Fact]
        public void Adjust_AddByPDA_saves_the_voucher_and_its_barcodes()
        {
            var account = ItemAccount();
            string token = account.Login();
            JObject answer = Service.Post("api/Adjust/AddByPDA", AdjustBody("BC1"), token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // The new voucher's ID comes back in the first data row. Both body lines are saved
            // under it, and the barcode log uses the ID as VouchCode and the function type as
            // cvouchtype.
            long id = (long)answer["Data"][0]["VouchId"];
            Assert.Equal(2, account.Query("SELECT * FROM AdjustPVouchs WHERE ID=" + id).Rows.Count);
            Assert.Equal(id + "/货位调整单/BC1", account.Query("SELECT VouchCode||'/'||cvouchtype||'/'||barcode FROM KL_BAR_CbatchLogs").Rows.Cast<DataRow>().Single()[0]);

            JObject unknown = Service.Post("api/Adjust/AddByPDA", AdjustBody("NOPE"), token);
            Assert.Equal("新增货位调整单失败:条码不存在:NOPE", (string)unknown["Msg"]);
            // The refused voucher is not kept: AdjustPVouch still holds only the first one.
            Assert.Equal(1, account.Query("SELECT * FROM AdjustPVouch").Rows.Count);

            // 150 barcodes make the procedure's XML longer than 8000 characters.
            string[] many = Enumerable.Range(1, 150).Select(i => "LONG" + i.ToString("000")).ToArray();
            // Gives each LONG barcode its own barcode row, so none of them is refused as unknown.
            account.Exec(string.Concat(many.Select(b => $"INSERT INTO KL_BAR_HY_BarCodeMain(BarCode,cInvCode,cWhCode,pLot,qty,iBarCodeState) VALUES('{b}','I01','W01','B1',1,'0');")));
            JArray vouchers = JArray.FromObject(AdjustBody("BC1"));
            // Replaces the scan list, so BC1 is no longer sent, and the edited array is passed on
            // as its JSON text.
            vouchers[0]["Data"]["iHead"]["ALLBarCodes"] = JArray.FromObject(many.Select(b => new { cBarCode = b, iQuantity = 1, iRowNo = 1 }));
            JObject longer = Service.Post("api/Adjust/AddByPDA", vouchers.ToString(), token);
            Assert.True((string)longer["Flag"] == "OK", (string)longer["Msg"]);
            // 151 log rows: one from the first voucher plus one for each of the 150 LONG scans, so
            // none was lost.
            Assert.Equal(151L, System.Convert.ToInt64(account.Query("SELECT COUNT(*) FROM KL_BAR_CbatchLogs").Rows[0][0]));
        }
    }
}

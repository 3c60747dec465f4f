/*
 * Tests the read-only lookup jobs that return a voucher's head and lines, stock by batch, item
 * lists and barcode XML, and separately CheckDeleteData. xUnit builds LookupAccount once for the
 * VoucherLookupTests class and shares it among its tests. It logs in and seeds items, units,
 * warehouses, a position, a department and receipt types, which the lookups join for names and
 * unit rates. Each test inserts its own voucher rows under codes and ids no other test uses, calls
 * one job through Ok, which asserts the OK flag, and compares chosen fields of Data.
 * CheckDeleteDataTests stands apart and makes its own default-login account.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>One account and token for the lookup tests; each test inserts its own rows under its own codes.</summary>
    public class LookupAccount
    {
        /// <summary>
        /// The account and token are set once at construction and shared by every test of the
        /// class, so tests must not reuse each other's codes or ids.
        /// </summary>
        public readonly Account Account = new Account();
        public readonly string Token;

        public LookupAccount()
        {
            Token = Account.Login();
            // I1 has box unit U2 at 12 pieces and I2 has no assistant unit; W2 uses positions and
            // W1 does not; the receipt type rows give the names the transfer and sales lookups
            // join by code.
            Account.Exec(@"
                INSERT INTO Inventory(cInvCode,cInvName,cInvAddCode,cInvCCode,bInvQuality,cComUnitCode,cSTComUnitCode) VALUES('I1','Inv 1','A1','C1',0,'U1','U2');
                INSERT INTO Inventory(cInvCode,cInvName,cInvAddCode,cInvCCode,bInvQuality) VALUES('I2','Inv 2','A2','C1',1);
                INSERT INTO ComputationUnit(cComunitCode,cComUnitName,iChangRate) VALUES('U1','pcs',1),('U2','box',12);
                INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W1','Wh 1',0),('W2','Wh 2',1);
                INSERT INTO Position(cPosCode,cPosName,cWhCode) VALUES('P1','Pos 1','W1');
                INSERT INTO Department(cDepCode,cDepName) VALUES('D1','Dep 1');
                INSERT INTO Rd_Style(cRdCode,cRdName) VALUES('12','Trans in'),('22','Trans out'),('32','Sale out');");
        }
    }

    /// <summary>Lookups on stock vouchers: other-in/out, sales-out, transfers, shape changes, production stock vouchers.</summary>
    public class VoucherLookupTests : IClassFixture<LookupAccount>
    {
        private readonly Account account;
        private readonly string token;

        /// <summary>
        /// xUnit passes in the class fixture, the same instance for each test of this class.
        /// </summary>
        public VoucherLookupTests(LookupAccount shared)
        {
            account = shared.Account;
            token = shared.Token;
        }

        private JObject Ok(string path, object body)
        {
            // Msg is the failure text, so a refused lookup shows the server's reason.
            JObject answer = Service.Post(path, body, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            return answer;
        }

        [Fact]
        public void GetOtherInData_reads_a_production_stock_voucher_with_its_lines()
        {
            // OI-1 lives in the production stock voucher tables, and both lines carry its id 7 and
            // VouchID.
            account.Exec(@"INSERT INTO Proc_Procedure_StockVoucher(id,VouchID,UWhCode,DQty) VALUES(7,'OI-1','W1',12.5);
                INSERT INTO Proc_Procedure_StockVouchers(id,VouchID,InvCode,WhCode,SQty) VALUES(7,'OI-1','I1','W1',4),(7,'OI-1','I2','W2',8.5);");
            JToken data = Ok("api/OtherIn/GetOtherInData", new { VouchCode = "OI-1" })["Data"];
            Assert.Equal("OI-1", (string)data["Header"]["VouchID"]);
            Assert.Equal("W1", (string)data["Header"]["UWhCode"]);
            Assert.Equal(12.5m, (decimal)data["Header"]["DQty"]);
            // @VouchID stands twice in the batch: both statements are bound, so the lines come back.
            Assert.Equal(new[] { "I1:W1:4", "I2:W2:8.5" }, data["Body"].Select(l => $"{l["InvCode"]}:{l["WhCode"]}:{(decimal)l["SQty"]:0.##}"));
        }

        [Fact]
        public void GetOtherOutData_reads_the_voucher_head_and_lines()
        {
            // ufts is stored as 5 and compared as a string, and the two lines come back with
            // quantities 5 and 6.5.
            account.Exec(@"INSERT INTO RdRecord09(id,ccode,cwhcode,ddate,ufts) VALUES(11,'OO-1','W1','2020-06-01',5);
                INSERT INTO rdrecords09(autoid,id,cinvcode,iquantity,irowno) VALUES(101,11,'I1',5,1),(102,11,'I2',6.5,2);");
            JToken data = Ok("api/OtherOut/GetOtherOutData", new { VouchCode = "OO-1" })["Data"];
            Assert.Equal("W1", (string)data["bill"]["cwhcode"]);
            Assert.Equal("5", (string)data["bill"]["ufts"]);
            Assert.Equal(new[] { 5.0, 6.5 }, data["lineList"].Select(l => (double)l["iquantity"]));
        }

        [Fact]
        public void GetDispatchListData_reads_the_dispatch_list_with_its_sale_type_default_send_type()
        {
            // Sale type 01 points at receipt type 32, so the head carries 32 and its Rd_Style name
            // as the default receipt type.
            account.Exec(@"INSERT INTO SaleType(cSTCode,cSTName,cRdCode) VALUES('01','Normal','32');
                INSERT INTO DispatchList(dlid,cdlcode,cstcode,ccuscode,bneedbill) VALUES(21,'DL-1','01','C1',1);
                INSERT INTO DispatchLists(iDLsID,dlid,cinvcode,iquantity,cwhcode) VALUES(201,21,'I1',3,'W1'),(202,21,'I2',4,'W1');");
            JToken data = Ok("api/SaleOut/GetDispatchListData", new { VouchCode = "DL-1" })["Data"];
            Assert.Equal("32", (string)data["Head"]["DefaultRdCode"]);
            Assert.Equal("Sale out", (string)data["Head"]["DefaultRdName"]);
            Assert.True((bool)data["Head"]["bneedbill"]);
            Assert.Equal(new[] { 201, 202 }, data["Body"].Select(l => (int)l["idlsid"]));
        }

        [Fact]
        public void GetSaleOutData_reads_the_sales_out_voucher()
        {
            account.Exec(@"INSERT INTO RdRecord32(id,ccode,ccuscode,cdlcode) VALUES(51,'SO-1','C1',21);
                INSERT INTO rdrecords32(autoid,id,irowno,cinvcode,iquantity,idlsid) VALUES(501,51,1,'I1',3,201),(502,51,2,'I2',1.5,202);");
            JToken data = Ok("api/SaleOut/GetSaleOutData", new { VouchCode = "SO-1" })["Data"];
            // cdlcode was stored as 21 and is read back as a number.
            Assert.Equal(21, (long)data["Head"]["cdlcode"]);
            Assert.Equal(new[] { 3.0, 1.5 }, data["Body"].Select(l => (double)l["iquantity"]));
        }

        [Fact]
        public void GetDispatchPickData_checks_its_input_and_answers_without_data()
        {
            // With both fields the job answers OK with its success message and no data is checked;
            // leaving out either field names that field in the refusal.
            JObject answer = Ok("api/SaleOut/GetDispatchPickData", new { cWhCode = "W1", VouchCode = "DL-1" });
            Assert.Equal("查找拣货路径成功!", (string)answer["Msg"]);
            Assert.Equal("查找拣货路径失败:仓库编码不能为空!", (string)Service.Post("api/SaleOut/GetDispatchPickData", new { VouchCode = "DL-1" }, token)["Msg"]);
            Assert.Equal("查找拣货路径失败:发货单号不能为空!", (string)Service.Post("api/SaleOut/GetDispatchPickData", new { cWhCode = "W1" }, token)["Msg"]);
        }

        private void Transfer(int id, string code)
        {
            account.Exec($@"INSERT INTO TransVouch(id,ctvcode,cowhcode,ciwhcode,ufts) VALUES({id},'{code}','W1','W2',9);
                INSERT INTO TransVouchs(autoid,id,ctvcode,cinvcode,itvquantity,irowno) VALUES({id}01,{id},'{code}','I1',3,1),({id}02,{id},'{code}','I2',2.5,2);");
        }

        [Fact]
        public void TransVouch_GetSdTransVouchData_reads_the_transfer()
        {
            Transfer(41, "TV-1");
            JToken data = Ok("api/TransVouch/GetSdTransVouchData", new { VouchCode = "TV-1" })["Data"];
            Assert.Equal("W2", (string)data["TransM"]["ciwhcode"]);
            Assert.Equal(new[] { 3.0, 2.5 }, data["TransDList"].Select(l => (double)l["itvquantity"]));
        }

        [Fact]
        public void ShapeChange_GetSdTransVouchData_reads_the_transfer()
        {
            Transfer(42, "TV-2");
            JToken data = Ok("api/ShapeChange/GetSdTransVouchData", new { VouchCode = "TV-2" })["Data"];
            // ShapeChange answers the same transfer under the keys M and D instead of TransM and
            // TransDList.
            Assert.Equal("9", (string)data["M"]["ufts"]);
            Assert.Equal(new[] { 4201L, 4202L }, data["D"].Select(l => (long)l["autoid"]));
        }

        [Fact]
        public void GetInventory_lists_the_items_named_in_the_extra_fields()
        {
            // X1 names I1 and I2 in its two extra fields and X2 names I2, so asking for X1 and X2
            // returns I1 and I2 once each; X3 is not asked for and its I9 is not returned. The
            // result is sorted before comparing, so the check does not depend on order.
            account.Exec(@"INSERT INTO Inventory_extradefine(cInvCode,cidefine1,cidefine2) VALUES('X1','I1','I2'),('X2','I2',NULL),('X3','I9',NULL);");
            JToken data = Ok("api/ShapeChange/GetInventory", new { Data = "X1, N'X2'" })["Data"];
            Assert.Equal(new[] { "I1:0:Inv 1", "I2:1:Inv 2" },
                data.Select(i => (string)i["cinvcode"] + ":" + (string)i["bInvQuality"] + ":" + (string)i["cInvName"]).OrderBy(s => s));
            // A leading unbalanced quote is refused as a bad item code format.
            Assert.Equal("获取数据失败:货品编码格式错误!", (string)Service.Post("api/ShapeChange/GetInventory", new { Data = "'X1" }, token)["Msg"]);
        }

        [Fact]
        public void GetMaxBarcode_lists_the_distinct_flow_numbers_of_a_prefix()
        {
            // The two MB rows share flow number 0007 and collapse to one; the MC row has another
            // prefix.
            account.Exec("INSERT INTO ShapeChangeNewBarcode(flowNum,cinStr) VALUES('0007','MB'),('0007','MB'),('0002','MC');");
            JToken data = Ok("api/ShapeChange/GetMaxBarcode", new { Data = "MB" })["Data"];
            Assert.Equal("0007", (string)data.Single()["flowNum"]);
        }

        [Fact]
        public void GetStockVoucherData_reads_the_voucher_and_its_lines_with_names()
        {
            account.Exec(@"INSERT INTO Proc_Procedure_StockVoucher(id,VouchID,DQty,PrintCount,StatusType) VALUES(8,'SV-1',12.5,1,2);
                INSERT INTO Proc_Procedure_StockVouchers(id,VouchID,InvCode,SQty,WhCode,Position) VALUES(8,'SV-1','I1',3,'W1','P1'),(8,'SV-1','I2',4,'W1',NULL);");
            JToken data = Ok("api/TransVouch/GetStockVoucherData", new { VouchCode = "SV-1" })["Data"];
            Assert.Equal(12.5m, (decimal)data["stockVoucher"]["DQty"]);
            Assert.Equal(2, (int)data["stockVoucher"]["StatusType"]);
            JToken first = data["stockVouchers"].First;
            // The first line's class and additional code come from Inventory, and the warehouse
            // and position names come from their tables by code.
            Assert.Equal("C1|A1|Wh 1|Pos 1|3", string.Join("|", first["cInvCCode"], first["cInvAddCode"], first["WhName"], first["PositionName"], (decimal)first["SQty"]));
        }

        [Fact]
        public void GetInvStockAscByBatch_lists_the_stock_left_by_batch()
        {
            // For I1 in W1, B2 has 10 less 2.5 out = 7.5 left and B1 has 5; B3 has 1 less 1 = 0
            // and is left out, and B4 is in W2; results run B1 then B2 by batch.
            account.Exec(@"INSERT INTO CurrentStock(AutoID,cWhCode,cInvCode,cBatch,cFree1,iQuantity,fOutQuantity,fAvaQuantity,iMassDate)
                VALUES(1,'W1','I1','B2','red',10,2.5,1,30),(2,'W1','I1','B1','red',5,0,0,NULL),(3,'W1','I1','B3','red',1,1,0,NULL),(4,'W2','I1','B4','red',8,0,0,NULL);");
            JToken data = Ok("api/TransVouch/GetInvStockAscByBatch", new { cInvCode = "I1", cWhCode = "W1" })["Data"];
            Assert.Equal(new[] { "B1:5", "B2:7.5" }, data.Select(r => (string)r["cBatch"] + ":" + (decimal)r["iQuantity"]));
            // The rate 12 and assistant unit U2 come from I1's stock unit in ComputationUnit.
            Assert.Equal(12m, (decimal)data[0]["iinvexchrate"]);
            Assert.Equal("U2", (string)data[0]["cAssUnit"]);
            Assert.Equal("存货编码和仓库编码不能为空!", (string)Service.Post("api/TransVouch/GetInvStockAscByBatch", new { cInvCode = "I1" }, token)["Msg"]);
        }

        [Fact]
        public void GetInvStockAscByBatch2_lists_the_available_stock_of_a_free_field()
        {
            // For I2 in W1 with cFree1 red, B2 gives 10 less 2.5 less 1 = 6.5, B3 gives 2 less 1
            // less 1 = 0 and drops out, and B1 is blue.
            account.Exec(@"INSERT INTO CurrentStock(AutoID,cWhCode,cInvCode,cBatch,cFree1,iQuantity,fOutQuantity,fAvaQuantity)
                VALUES(11,'W1','I2','B2','red',10,2.5,1),(12,'W1','I2','B1','blue',5,0,0),(13,'W1','I2','B3','red',2,1,1);");
            JToken data = Ok("api/TransVouch/GetInvStockAscByBatch2", new { cInvCode = "I2", cWhCode = "W1", cFree1 = "red" })["Data"];
            Assert.Equal("B2:red:6.5", string.Join(":", data.Single()["cBatch"], data.Single()["cFree1"], (decimal)data.Single()["iQuantity"]));
            Assert.Equal("存货编码和仓库编码不能为空!", (string)Service.Post("api/TransVouch/GetInvStockAscByBatch2", new { cWhCode = "W1" }, token)["Msg"]);
        }

        [Fact]
        public void GetAppTransVouchData_reads_an_approved_transfer_request_with_what_is_left()
        {
            // AT-1 is approved and AT-2 has no verifier; autoID 301 has 5 checked less 1 summed =
            // 4 pieces and 10 less 2.5 = 7.5 left, its in-warehouse W2 uses positions, and its out
            // receipt type 22 is named.
            account.Exec(@"INSERT INTO ST_AppTransVouch(ID,cTVCode,cOWhCode,cIWhCode,cIRdCode,cORdCode,cVerifyPerson) VALUES(31,'AT-1','W1','W2','12','22','boss'),(32,'AT-2','W1','W2','12','22',NULL);
                INSERT INTO ST_AppTransVouchs(autoID,ID,cInvCode,cTVBatch,iTVChkNum,iTvChkQuantity,iTVSumNum,iTvSumQuantity) VALUES(301,31,'I1','B1',5,10,1,2.5),(302,31,'I2',NULL,NULL,4,NULL,NULL),(303,32,'I1',NULL,1,1,0,0);");
            JToken data = Ok("api/TransVouch/GetAppTransVouchData", new { VouchCode = "AT-1" })["Data"];
            JToken line = data.Single(l => (int)l["autoID"] == 301);
            Assert.Equal("4|7.5|Wh 2|True|Trans out", string.Join("|", (decimal)line["iTVLeftNum"], (decimal)line["iTVLeftQuantity"], line["cIWhName"], line["bIWhPos"], line["cORdName"]));
            // AutoID 302 has no summed quantity and is expected to show 0 left.
            Assert.Equal(0m, (decimal)data.Single(l => (int)l["autoID"] == 302)["iTVLeftQuantity"]);
            Assert.Equal("单据验证失败:无此单据信息,或申请单未审核,请检查单据是否存在和正确!", (string)Service.Post("api/TransVouch/GetAppTransVouchData", new { VouchCode = "AT-2" }, token)["Msg"]);
        }

        [Fact]
        public void GetTransVouchData_reads_the_PDA_transfer_request_in_row_order()
        {
            // Row 2 is inserted before row 1, so the answer's order shows the lines are sorted by
            // irowno.
            account.Exec(@"INSERT INTO KL_BAR_AppTransVouch(cTVCode,cIWhCode,cOWhCode,cIDepCode,iverifystate) VALUES('KT-1','W2','W1','D1',1);
                INSERT INTO KL_BAR_AppTransVouchs(ID,irowno,cInvCode,iTVQuantity) SELECT ID,2,'I2',4 FROM KL_BAR_AppTransVouch WHERE cTVCode='KT-1';
                INSERT INTO KL_BAR_AppTransVouchs(ID,irowno,cInvCode,iTVQuantity,iTvSumQuantity,LastTransQuantity) SELECT ID,1,'I1',30,12,2 FROM KL_BAR_AppTransVouch WHERE cTVCode='KT-1';");
            // LastTransSumQuantity is the 12 summed less the 2 last transferred = 10, and the
            // department and in-warehouse names come from the seeded tables.
            JToken data = Ok("api/TransVouch/GetTransVouchData", new { VouchCode = "KT-1" })["Data"];
            Assert.Equal(new[] { "I1", "I2" }, data.Select(l => (string)l["cInvCode"]));
            // 30 pieces at 12 a box make 3 boxes; an item without an assistant unit makes none.
            Assert.Equal("3|10|Dep 1|Wh 2", string.Join("|", (double)data[0]["iTVNum"], (double)data[0]["LastTransSumQuantity"], data[0]["cDepName"], data[0]["cIWhName"]));
            Assert.Equal(0.0, (double)data[1]["iTVNum"]);
        }

        private static string Text(string path, string body)
        {
            // Posts the raw body without a token and returns the response text unparsed.
            return Service.Send(System.Net.Http.HttpMethod.Post, path, body).Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void AllBarCodeXML_writes_the_barcodes_as_XML()
        {
            // An action by accident: it answers a bare string, so it is called without a token (ActionFilter reads every answer with a token as MP_ApiResult).
            string answer = Text("api/PurchaseIn/AllBarCodeXML",
                "[{\"cBarCode\":\"B<1\",\"iQuantity\":2.5,\"iRowNo\":1},{\"cBarCode\":\"B2\",\"iQuantity\":1,\"iRowNo\":2}]");
            // The answer is a JSON string that holds the XML, so it is unwrapped before comparing;
            // the < in the barcode is escaped in its attribute.
            Assert.Equal("<BarCodes><Details cBarCode=\"B&lt;1\" iQuantity=\"2.5\" iRowNo=\"1\" /><Details cBarCode=\"B2\" iQuantity=\"1\" iRowNo=\"2\" /></BarCodes>",
                Newtonsoft.Json.JsonConvert.DeserializeObject<string>(answer));
            // An empty list is answered with the empty JSON string.
            Assert.Equal("\"\"", Text("api/PurchaseIn/AllBarCodeXML", "[]"));
        }

        [Fact]
        public void Voucher_lookups_refuse_an_empty_code_and_answer_an_unknown_one_as_missing()
        {
            string[] jobs = { "OtherIn/GetOtherInData", "OtherOut/GetOtherOutData", "SaleOut/GetDispatchListData", "SaleOut/GetSaleOutData",
                "ShapeChange/GetSdTransVouchData", "TransVouch/GetSdTransVouchData", "TransVouch/GetStockVoucherData", "TransVouch/GetAppTransVouchData", "TransVouch/GetTransVouchData" };
            // Each lookup is asked once with an empty code and once with NONE, which no test
            // inserts.
            foreach (string job in jobs)
            {
                string empty = (string)Service.Post("api/" + job, new { VouchCode = "" }, token)["Msg"];
                // GetSaleOutData's empty-code message ends in a full-width exclamation mark, so
                // the expected text is chosen per job.
                Assert.Equal(job == "SaleOut/GetSaleOutData" ? "单据号不能为空！" : "单据号不能为空!", empty);
                string missing = (string)Service.Post("api/" + job, new { VouchCode = "NONE" }, token)["Msg"];
                // GetAppTransVouchData answers an unknown code with its combined
                // not-found-or-unapproved message.
                Assert.Equal(job == "TransVouch/GetAppTransVouchData" ? "单据验证失败:无此单据信息,或申请单未审核,请检查单据是否存在和正确!" : "获取数据失败:当前单据不存在请检查!", missing);
            }
        }
    }

    /// <summary>TransVouch/CheckDeleteData logs in with Web.config's DefaultLoginInfo (account 001, user demo).</summary>
    public class CheckDeleteDataTests
    {
        [Fact]
        public void CheckDeleteData_tells_whether_a_PDA_voucher_was_saved_in_the_named_table()
        {
            // The account matches the default login, so the job, posted without a token, reads
            // this database.
            var account = new Account("001", "demo", "demo");
            account.Exec("INSERT INTO TransVouch(id,ctvcode,cdefine3) VALUES(1,'TV9','PDA-9'); INSERT INTO RdRecord08(id,ccode,cdefine3) VALUES(2,'R8','PDA-8');");
            // PDA-9 is saved in TransVouch as transfer TV9, so deletion is refused as NG with that
            // transfer's code in Data.
            JObject transfer = Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "PDA-9", TableName = "TransVouch" });
            Assert.Equal("NG|存在单据,不可删!|TV9", string.Join("|", transfer["Flag"], transfer["Msg"], transfer["Data"]));
            // PDA-8 exists in RdRecord08, and that match is answered with Data False.
            Assert.Equal("False", (string)Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "PDA-8", TableName = "Rdrecord08" })["Data"]);
            // PDA-9 is in none of these tables, so each one answers OK with Data True.
            foreach (string table in new[] { "rdrecord11", "Rdrecord01", "Rdrecord32", "Rdrecord08", "Rdrecord09", "Rdrecord10", "AssemVouch" })
            {
                JObject none = Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "PDA-9", TableName = table });
                Assert.Equal("OK|不存在单据,可删!|True", string.Join("|", none["Flag"], none["Msg"], none["Data"]));
            }
            // Table names are compared as spelled: TransVouch is accepted but transvouch is
            // refused as unknown.
            Assert.Equal("表名不存在,请检查!!", (string)Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "PDA-9", TableName = "transvouch" })["Msg"]);
            // An empty code and a missing table name are each refused with their own message.
            Assert.Equal("单据号不能为空!", (string)Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "", TableName = "TransVouch" })["Msg"]);
            Assert.Equal("表名不能为空!", (string)Service.Post("api/TransVouch/CheckDeleteData", new { VouchCode = "PDA-9" })["Msg"]);
            // Both refusals end the transaction they opened, so the job's own log rows are kept.
            Assert.Equal(2, account.Query("SELECT * FROM KL_BAR_WebApiLogs WHERE Controller = 'CheckDeleteData' AND ExecResult IN ('单据号不能为空!', '表名不能为空!')").Rows.Count);
        }
    }
}

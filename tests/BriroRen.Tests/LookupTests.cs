/*
 * Exercises the lookup endpoints over HTTP, each test seeding a fresh account with a few rows
 * through Exec and asking with that account's token. The answers are checked for which rows come
 * back, in what order, how NULLs and dates turn into text, and the refusal message for an empty
 * key. Three lookups are cached. The tests change the tables after a first call to show the
 * earlier list still comes back. They then ask from a second account with the same key to show
 * each account gets its own list.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>Lookups of master data, menus, barcodes, arrivals and counts (Position, WareHouse, BarCode, PurchaseReceipt, CheckVouch).</summary>
    public class LookupTests
    {
        private static string[] Codes(JToken data, string name)
        {
            // Projects one field of every data row to text, keeping the server's order, so
            // equality checks on the result also check that order.
            return data.Select(r => (string)r[name]).ToArray();
        }

        [Fact]
        public void Position_Get_returns_an_end_position_with_its_warehouse()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO Warehouse(cWhCode,cWhName,cWhAddress) VALUES('W1',N'仓一',NULL);
                INSERT INTO Position(cPosCode,cPosName,cWhCode,bPosEnd) VALUES('P1','Pos 1','W1',1),('P0','Pos 0','W1',0);");
            string token = account.Login();
            JObject answer = Service.Post("api/Position/Get", new { cPosCode = "P1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // P1 has bPosEnd 1 and comes back with its warehouse's name.
            Assert.Equal("仓一", (string)answer["Data"].Single()["cWhName"]);
            // A NULL cWhAddress comes back as an empty string.
            Assert.Equal("", (string)answer["Data"][0]["cWhAddress"]);
            // P0, with bPosEnd 0, gives an empty list rather than a refusal.
            Assert.Empty(Service.Post("api/Position/Get", new { cPosCode = "P0" }, token)["Data"]);
            Assert.Equal("获取数据失败:货位编码不能为空!", (string)Service.Post("api/Position/Get", new { cPosCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void Position_GetAllByWhCode_lists_end_positions_and_caches_them()
        {
            var account = new Account();
            string wh = "W" + account.Id;
            account.Exec($@"INSERT INTO Warehouse(cWhCode,cWhName) VALUES('{wh}','Wh');
                INSERT INTO Position(cPosCode,cPosName,cWhCode,bPosEnd) VALUES('P2','Pos 2','{wh}',1),('P1','Pos 1','{wh}',1),('P0','Pos 0','{wh}',0);");
            string token = account.Login();
            JObject answer = Service.Post("api/Position/GetAllByWhCode", new { cWhCode = wh }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Positions come sorted by code, P1 before P2 although P2 was inserted first. P0, with
            // bPosEnd 0, is left out.
            Assert.Equal(new[] { "P1", "P2" }, Codes(answer["Data"], "cPosCode"));

            // A position added now is not seen: the list comes from Redis for 10 seconds.
            account.Exec($"INSERT INTO Position(cPosCode,cPosName,cWhCode,bPosEnd) VALUES('P3','Pos 3','{wh}',1);");
            Assert.Equal(2, Service.Post("api/Position/GetAllByWhCode", new { cWhCode = wh }, token)["Data"].Count());
            // Another account's warehouse of the same code has its own positions, cached apart.
            var other = new Account();
            other.Exec($@"INSERT INTO Warehouse(cWhCode,cWhName) VALUES('{wh}','Wh');
                INSERT INTO Position(cPosCode,cPosName,cWhCode,bPosEnd) VALUES('Q1','Pos 1','{wh}',1);");
            // The second account gets only its own Q1, while the first account's list for the same
            // warehouse code is still cached.
            Assert.Equal(new[] { "Q1" }, Codes(Service.Post("api/Position/GetAllByWhCode", new { cWhCode = wh }, other.Login())["Data"], "cPosCode"));
            Assert.Equal("获取数据失败:仓库编码不能为空!", (string)Service.Post("api/Position/GetAllByWhCode", new { cWhCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void WareHouse_Get_returns_the_warehouse_with_its_department()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO Department(cDepCode,cDepName) VALUES('D1',N'部门一');
                INSERT INTO Warehouse(cWhCode,cWhName,cWhAddress,cDepCode,bWhPos,dWhEndDate) VALUES('W1','Wh 1','Street 1','D1',1,'2021-01-31');");
            string token = account.Login();
            JObject answer = Service.Post("api/WareHouse/Get", new { cWhCode = "W1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            JToken row = answer["Data"].Single();
            // The department name is joined in through the warehouse's cDepCode.
            Assert.Equal("部门一", (string)row["cDepName"]);
            Assert.True((bool)row["bWhPos"]);
            // The end date comes back as text in yyyy-MM-dd HH:mm:ss form.
            Assert.Equal("2021-01-31 00:00:00", (string)row["dWhEndDate"]);
            Assert.Equal("获取数据失败:仓库编码不能为空!", (string)Service.Post("api/WareHouse/Get", new { cWhCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void WareHouse_BatchGet_pages_in_code_order()
        {
            var account = new Account();
            account.Exec("INSERT INTO Warehouse(cWhCode,cWhName) VALUES('W3','Wh 3'),('W1','Wh 1'),('W2','Wh 2');");
            string token = account.Login();
            // Pages count from 1 in cWhCode order. Page 1 of size 2 is W1 and W2, so page 2 holds
            // only W3.
            JObject answer = Service.Post("api/WareHouse/BatchGet", new { PageIndex = 2, PageSize = 2 }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal(new[] { "W3" }, Codes(answer["Data"], "cWhCode"));
            // A page size of 0 is refused as empty.
            Assert.Equal("获取数据失败:页大小和页码不能为空!", (string)Service.Post("api/WareHouse/BatchGet", new { PageIndex = 1, PageSize = 0 }, token)["Msg"]);
        }

        [Fact]
        public void BarCode_UserVouchMenus_lists_the_token_users_menus_in_row_order()
        {
            var account = new Account();
            account.Exec($@"INSERT INTO KL_BAR_AssignVouchRight(cUserID,cVouchName,iRowNo,dCreateDate)
                VALUES('{account.UserId}',N'其他入库',2,'2020-01-02'),('{account.UserId}',N'材料出库',1,NULL),('other',N'盘点',0,NULL);");
            // No body is sent: the user is taken from the token, so the row for 'other' is left
            // out.
            JObject answer = Service.Post("api/BarCode/UserVouchMenus", null, account.Login());
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Menus are sorted by iRowNo (1 then 2), not by insert order.
            Assert.Equal(new[] { "材料出库", "其他入库" }, Codes(answer["Data"], "cVouchName"));
            // A set dCreateDate comes back in yyyy-MM-dd HH:mm:ss form.
            Assert.Equal("2020-01-02 00:00:00", (string)answer["Data"][1]["dCreateDate"]);
        }

        [Fact]
        public void BarCode_GetRdStyleByVouchName_lists_the_menus_end_types_of_one_direction()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO Rd_Style(cRdCode,cRdName,iRdGrade,bRdFlag,bRdEnd) VALUES('11','In',2,1,1),('1','In all',1,1,0),('21','Out',2,0,1),('12','In 2',2,1,1);
                INSERT INTO KL_BAR_RdStyle(cVouchName,cRdCode) VALUES('M','12'),('M','11'),('M','1'),('M','21'),('N','12');");
            string token = account.Login();
            JObject answer = Service.Post("api/BarCode/GetRdStyleByVouchName", new { VouchName = "M", bRdFlag = true }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Menu M maps to 12, 11, 1 and 21. Type 1 has bRdEnd 0 and type 21 has bRdFlag 0, so
            // only 11 and 12 are left, sorted by code. N's row is ignored.
            Assert.Equal(new[] { "11", "12" }, Codes(answer["Data"], "cRdCode"));
            // bRdFlag and iRdGrade come back as numbers, so the flag reads 1 rather than true.
            Assert.Equal(1, (int)answer["Data"][0]["bRdFlag"]);
            Assert.Equal(2, (int)answer["Data"][0]["iRdGrade"]);
            Assert.Equal("获取数据失败:菜单名称不能为空!", (string)Service.Post("api/BarCode/GetRdStyleByVouchName", new { VouchName = "" }, token)["Msg"]);
        }

        [Fact]
        public void BarCode_GetUserInfo_returns_the_token_users_SysUser_row()
        {
            var account = new Account();
            account.Exec($"INSERT INTO SysUser(UserID,UserName,UserType,cWhCode_Default,cPosCode_Default) VALUES('{account.UserId}',N'张三',2,'W1','P1'),('other','x',1,'W9',NULL);");
            // The token's user picks the row; the row for 'other' is ignored.
            JObject answer = Service.Post("api/BarCode/GetUserInfo", null, account.Login());
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            JToken row = answer["Data"].Single();
            Assert.Equal("张三", (string)row["UserName"]);
            Assert.Equal(2, (int)row["UserType"]);
            Assert.Equal("P1", (string)row["cPosCode_Default"]);
        }

        [Fact]
        public void BarCode_GetRd_Style_lists_the_types_of_one_direction()
        {
            var account = new Account();
            account.Exec("INSERT INTO Rd_Style(cRdCode,cRdName,iRdGrade,bRdFlag,bRdEnd) VALUES('11','In',1,1,1),('21','Out',1,0,1),('2','Out all',1,0,0);");
            JObject answer = Service.Post("api/BarCode/GetRd_Style", new { bRdFlag = false }, account.Login());
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Unlike the menu lookup, the non-end type 2 is kept here beside 21. The test sorts
            // the codes itself, so the server's order is not checked.
            Assert.Equal(new[] { "2", "21" }, Codes(answer["Data"], "cRdCode").OrderBy(c => c));
        }

        [Fact]
        public void BarCode_GetDepByVouchName_lists_the_menus_departments_and_caches_them()
        {
            var account = new Account();
            string menu = "Menu " + account.Id;
            account.Exec($@"INSERT INTO Department(cDepCode,cDepName) VALUES('D2','Dep 2'),('D1','Dep 1');
                INSERT INTO KL_BAR_Department(cVouchName,cDepCode) VALUES('{menu}','D2'),('{menu}','D1');");
            string token = account.Login();
            JObject answer = Service.Post("api/BarCode/GetDepByVouchName", new { VouchName = menu }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // D2 was mapped first, yet Dep 1 comes back before Dep 2.
            Assert.Equal(new[] { "Dep 1", "Dep 2" }, Codes(answer["Data"], "cDepName"));

            account.Exec($"DELETE FROM KL_BAR_Department WHERE cVouchName='{menu}';");
            // The menu's mappings are gone, yet both departments still come back from the cache.
            Assert.Equal(2, Service.Post("api/BarCode/GetDepByVouchName", new { VouchName = menu }, token)["Data"].Count());
            var other = new Account();
            other.Exec($@"INSERT INTO Department(cDepCode,cDepName) VALUES('D3','Dep 3');
                INSERT INTO KL_BAR_Department(cVouchName,cDepCode) VALUES('{menu}','D3');");
            // A second account using the same menu name gets only its own D3.
            Assert.Equal(new[] { "Dep 3" }, Codes(Service.Post("api/BarCode/GetDepByVouchName", new { VouchName = menu }, other.Login())["Data"], "cDepName"));
            Assert.Equal("获取数据失败:菜单名称不能为空!", (string)Service.Post("api/BarCode/GetDepByVouchName", new { VouchName = "" }, token)["Msg"]);
        }

        [Fact]
        public void BarCode_GetWhsByVouchName_lists_the_menus_warehouses_and_caches_them()
        {
            var account = new Account();
            string menu = "Menu " + account.Id;
            account.Exec($@"INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W2','Wh 2',0),('W1','Wh 1',1),('W3','Wh 3',1);
                INSERT INTO KL_BAR_Warehouse(cVouchName,cWhCode) VALUES('{menu}','W2'),('{menu}','W1');");
            string token = account.Login();
            JObject answer = Service.Post("api/BarCode/GetWhsByVouchName", new { VouchName = menu }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // Warehouses come sorted by code. W3 is not mapped yet, and W1's bWhPos comes back as
            // true.
            Assert.Equal(new[] { "W1", "W2" }, Codes(answer["Data"], "cWhCode"));
            Assert.True((bool)answer["Data"][0]["bWhPos"]);

            account.Exec($"INSERT INTO KL_BAR_Warehouse(cVouchName,cWhCode) VALUES('{menu}','W3');");
            // Mapping W3 after the first call changes nothing while the cached list lasts.
            Assert.Equal(2, Service.Post("api/BarCode/GetWhsByVouchName", new { VouchName = menu }, token)["Data"].Count());
            var other = new Account();
            other.Exec($@"INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W9','Wh 9',0);
                INSERT INTO KL_BAR_Warehouse(cVouchName,cWhCode) VALUES('{menu}','W9');");
            // A second account using the same menu name gets only its own W9.
            Assert.Equal(new[] { "W9" }, Codes(Service.Post("api/BarCode/GetWhsByVouchName", new { VouchName = menu }, other.Login())["Data"], "cWhCode"));
            Assert.Equal("获取数据失败:菜单名称不能为空!", (string)Service.Post("api/BarCode/GetWhsByVouchName", new { VouchName = "" }, token)["Msg"]);
        }

        [Fact]
        public void BarCode_GetInvData_lists_items_in_use_and_searches_code_and_additional_code()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO ComputationUnit(cComunitCode,cComUnitName) VALUES('U1',N'个');
                INSERT INTO Inventory(cInvCode,cInvName,cInvAddCode,cInvCCode,bInvBatch,cComUnitCode,dEDate) VALUES
                ('A01','Item A','K-7','0201',1,'U1',NULL),('B01','Item B','A01-X','0301',0,NULL,NULL),
                ('C01','Item C','A01','0401',0,NULL,NULL),('A02','Item A2',NULL,'0201',0,NULL,'2020-01-01');");
            string token = account.Login();
            JObject all = Service.Post("api/BarCode/GetInvData", new { cInvAddCode = "" }, token);
            Assert.True((string)all["Flag"] == "OK", (string)all["Msg"]);
            // An empty search lists A01 and B01. A02 is left out for its past dEDate, and C01 is
            // left out as well.
            Assert.Equal(new[] { "A01", "B01" }, Codes(all["Data"], "cInvCode"));
            // The unit name is joined from ComputationUnit by cComUnitCode, and bInvBatch comes
            // back as a boolean.
            Assert.Equal("个", (string)all["Data"][0]["cComUnitName"]);
            Assert.True((bool)all["Data"][0]["bInvBatch"]);

            // The search term is matched in the code (A01) and in the additional code (B01's A01-X); C01 is of another class.
            Assert.Equal(new[] { "A01", "B01" }, Codes(Service.Post("api/BarCode/GetInvData", new { cInvAddCode = "A01" }, token)["Data"], "cInvCode"));
        }

        [Fact]
        public void PurchaseReceipt_GetArrData_returns_the_arrival_head_and_lines()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO PU_ArrivalVouch(id,ccode,ddate,cvencode,cexch_name,iexchrate,itaxrate,bnegative) VALUES(5,'ARR1','2020-05-01','V1',N'人民币',1,13,0),(6,'ARR2','2020-05-02','V2',NULL,1,0,0);
                INSERT INTO PU_ArrivalVouchs(id,autoid,cinvcode,iquantity,inum,irowno,btaxcost,bgift) VALUES(5,51,'A01',10.5,2,1,1,0),(5,52,'B01',3,NULL,2,0,1),(6,61,'C01',1,NULL,1,0,0);");
            string token = account.Login();
            JObject answer = Service.Post("api/PurchaseReceipt/GetArrData", new { VouchCode = "ARR1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal("V1", (string)answer["Data"]["head"]["cvencode"]);
            Assert.Equal("人民币", (string)answer["Data"]["head"]["cexch_name"]);
            Assert.Equal(13m, (decimal)answer["Data"]["head"]["itaxrate"]);
            // Only the lines of arrival id 5 (ARR1) come back in body; ARR2's C01 is left out.
            Assert.Equal(new[] { "A01", "B01" }, Codes(answer["Data"]["body"], "cinvcode"));
            Assert.Equal(10.5m, (decimal)answer["Data"]["body"][0]["iquantity"]);
            // btaxcost 1 comes back as a boolean, and a decimal quantity keeps its fraction.
            Assert.True((bool)answer["Data"]["body"][0]["btaxcost"]);

            // An unknown code gets the 获取数据失败: prefix; an empty code gets a message without it.
            Assert.Equal("获取数据失败:当前单据不存在请检查!", (string)Service.Post("api/PurchaseReceipt/GetArrData", new { VouchCode = "ARR9" }, token)["Msg"]);
            Assert.Equal("单据号不能为空!", (string)Service.Post("api/PurchaseReceipt/GetArrData", new { VouchCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void CheckVouch_GetCheckVouchData_returns_the_lines_of_an_unapproved_count()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO Department(cDepCode,cDepName) VALUES('D1','Dep 1');
                INSERT INTO Warehouse(cWhCode,cWhName) VALUES('W1','Wh 1');
                INSERT INTO ComputationUnit(cComunitCode,cComUnitName) VALUES('U1','pcs');
                INSERT INTO Inventory(cInvCode,cInvName,cComUnitCode) VALUES('A01','Item A','U1'),('B01','Item B',NULL);
                INSERT INTO CheckVouch(ID,cCVCode,cWhCode,cDepCode,dveridate) VALUES(7,'CV1','W1','D1',NULL);
                INSERT INTO CheckVouchs(autoID,ID,irowno,cInvCode,cCVBatch,iCVQuantity,iCVCNum,cFree1) VALUES(72,7,2,'B01',NULL,2,1,NULL),(71,7,1,'A01','L1',5.5,NULL,N'红');");
            string token = account.Login();
            JObject answer = Service.Post("api/CheckVouch/GetCheckVouchData", new { VouchCode = "CV1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            // The lines were inserted row 2 first, yet the answer is in irowno order.
            Assert.Equal(new[] { "A01", "B01" }, Codes(answer["Data"], "cInvCode"));
            JToken first = answer["Data"][0];
            Assert.Equal("OK", (string)first["cFlag"]);
            // iQuantity is the book quantity iCVQuantity and cBatch is cCVBatch. The unit and
            // warehouse names and cFree1 come from the joined rows.
            Assert.Equal(5.5m, (decimal)first["iQuantity"]);
            Assert.Equal("L1", (string)first["cBatch"]);
            Assert.Equal("pcs", (string)first["cComUnitName"]);
            Assert.Equal("Wh 1", (string)first["cWhName"]);
            Assert.Equal("红", (string)first["cFree1"]);
            // B01's NULL batch comes back as an empty string.
            Assert.Equal("", (string)answer["Data"][1]["cBatch"]);
        }

        [Fact]
        public void CheckVouch_GetCheckVouchData_refuses_an_unknown_or_approved_count()
        {
            var account = new Account();
            account.Exec(@"INSERT INTO Inventory(cInvCode,cInvName) VALUES('A01','Item A');
                INSERT INTO CheckVouch(ID,cCVCode,dveridate) VALUES(7,'CV1',NULL),(8,'CV2','2020-06-01');
                INSERT INTO CheckVouchs(autoID,ID,irowno,cInvCode,iCVQuantity) VALUES(71,7,1,'A01',1),(81,8,1,'A01',1);");
            string token = account.Login();
            // A count with a dveridate is refused while the open CV1 is served. An unknown code
            // and an empty one each get their own message.
            Assert.Equal("盘点单已审核请检查!", (string)Service.Post("api/CheckVouch/GetCheckVouchData", new { VouchCode = "CV2" }, token)["Msg"]);
            Assert.Equal("OK", (string)Service.Post("api/CheckVouch/GetCheckVouchData", new { VouchCode = "CV1" }, token)["Flag"]);
            Assert.Equal("盘点单不存在请检查!", (string)Service.Post("api/CheckVouch/GetCheckVouchData", new { VouchCode = "CV9" }, token)["Msg"]);
            Assert.Equal("单据号不能为空", (string)Service.Post("api/CheckVouch/GetCheckVouchData", new { VouchCode = "" }, token)["Msg"]);
        }
    }
}

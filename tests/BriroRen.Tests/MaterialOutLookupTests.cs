/*
 * Integration tests that call the running service's MaterialOut and OtherIn lookup and save
 * endpoints and check the JSON they return. Most tests seed a fresh account database through
 * Account.Exec, log in for a token, post a request and compare fields of the answer's Data with
 * the seeded values. Each test also checks the error message for an empty or unknown key. The
 * Production fixture holds the shared manufacturing seed and the token, and its Post prefixes the
 * MaterialOut route.
 */
using Newtonsoft.Json.Linq;
using System.Data;
using System.Linq;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>Production lookups of material out (process plans, dispatch sheets, equipment), its record table, and OtherIn's assignment sheets.</summary>
    public class MaterialOutLookupTests
    {
        /// <summary>
        /// A production order line (MO1/1, item P01) with two allocated materials, its process plan step (barcode Plan), a team
        /// dispatch sheet (Team) and a person dispatch sheet (Person) on that step. Barcodes carry the account id: the jobs cache by barcode.
        /// </summary>
        private class Production
        {
            /// <summary>
            /// A new Account per fixture gives every test its own database and id, so seeded codes
            /// such as 'D1' or 'P01' never meet another test's rows.
            /// </summary>
            public readonly Account Account = new Account();
            /// <summary>
            /// Token stays null until the constructor has seeded the data and logged in at its end.
            /// </summary>
            public readonly string Token, Plan, Team, Person;

            public Production()
            {
                // The plan barcode is numeric and varies with the account, e.g. Id "457" gives
                // "5457", while the team and person barcodes become "T-457" and "P-457".
                Plan = (5000 + int.Parse(Account.Id)).ToString();
                Team = "T-" + Account.Id;
                Person = "P-" + Account.Id;
                // Allocation 112 (M02, SortSeq 2) is inserted before 111 (M01, SortSeq 1), so the
                // M01, M02 order the tests expect cannot come from insertion order. M02's IssQty
                // is NULL, the plan step has Qty_Receive 10.5 and OverQty 4, the team sheet has
                // State 3 and verifier 'boss', and the person sheet has State 1 and PersonCode
                // 'E1'.
                Account.Exec($@"INSERT INTO Department(cDepCode,cDepName) VALUES('D1',N'车间一');
                    INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('W1','Wh 1',1);
                    INSERT INTO Inventory(cInvCode,cInvName,cInvAddCode,cInvCCode) VALUES('P01','Product','PX','0101'),('M01','Mat 1','MX','0201'),('M02','Mat 2',NULL,'0201');
                    INSERT INTO mom_order(MoId,MoCode) VALUES(1,'MO1');
                    INSERT INTO mom_orderdetail(MoDId,MoId,SortSeq,InvCode,Qty,MDeptCode,Free1) VALUES(11,1,1,'P01',100,'D1','blue');
                    INSERT INTO mom_moallocate(AllocateId,MoDId,SortSeq,InvCode,BaseQtyN,BaseQtyD,Qty,IssQty,FVFlag,WIPType,QcFlag)
                        VALUES(112,11,2,'M02',2,1,200,NULL,1,3,1),(111,11,1,'M01',1,1,100,40.5,1,3,0);
                    INSERT INTO Proc_ProcedurePlanHdr(ID,ProductWayID,ID_Order,ProductCode,ProductQty,IsTeam) VALUES(1000,9,11,'P01',100,1);
                    INSERT INTO Proc_ProcedurePlanDtl(ID,PID,ProductWayID,ProcedureID,ProcedureCode,ProcedureName,OrgCode,Qty_Receive,OverQty)
                        VALUES({Plan},1000,9,300,'PC1',N'切割','D1',10.5,4);
                    INSERT INTO Proc_ProductWay_Procedure(ID,ProductWayID,ProcedureCode) VALUES(300,9,'PC1');
                    INSERT INTO Proc_ProductWay_Procedure_Mat(ProcedureID,ProductCode,UseQty,BaseQtyN,BaseQtyD,cDepCode,cWhCode) VALUES(300,'M01',2.5,1,1,'D1','W1');
                    INSERT INTO Proc_Procedure_TeamVoucher(id,idNo,MoCode,MoRowNo,PlanDtlID,State,VertifyPerson,StartTime,EndTime)
                        VALUES(1,'{Team}','MO1','1','{Plan}',3,'boss','2020-01-01 08:00:00','2020-01-02 08:00:00');
                    INSERT INTO Proc_Procedure_PersonVoucher(id,idNo,PersonVoucherNo,MoCode,MoRowNo,PlanDtlID,State,VertifyPerson,PersonCode)
                        VALUES(1,'{Person}','PV1','MO1','1','{Plan}',1,'lead','E1');");
                // Logging in after the seed keeps the token valid for a database that already
                // holds every row.
                Token = Account.Login();
            }

            public JObject Post(string action, object body)
            {
                // Only the action name varies, e.g. "GetProcedureType" posts to
                // api/MaterialOut/GetProcedureType with this fixture's token.
                return Service.Post("api/MaterialOut/" + action, body, Token);
            }
        }

        [Fact]
        public void GetMaterialOutInvData_returns_the_order_materials_for_each_kind_of_barcode()
        {
            var p = new Production();
            // The plan barcode matches Proc_ProcedurePlanDtl.ID, so this exercises the
            // process-plan branch.
            JObject plan = p.Post("GetMaterialOutInvData", new { cBarCode = p.Plan });
            Assert.True((string)plan["Flag"] == "OK", (string)plan["Msg"]);
            JToken lines = plan["Data"]["MaterialOutInvData"];
            Assert.Equal(new[] { "M01", "M02" }, lines.Select(l => (string)l["cInvCode"]));
            // M02's NULL IssQty is expected back as 0.
            Assert.Equal(40.5m, (decimal)lines[0]["IssQty"]);
            Assert.Equal(0m, (decimal)lines[1]["IssQty"]);
            // The department name comes from the order line's MDeptCode 'D1' joined to Department.
            Assert.Equal("车间一", (string)lines[0]["cDepName"]);
            JToken mat = plan["Data"]["Procedure_Mat"].Single();
            Assert.Equal(2.5m, (decimal)mat["UseQty"]);
            Assert.True((bool)mat["bWhPos"]);
            // The seed holds no verifier for a plan step, yet "admin" is expected here, while the
            // team sheet below returns its own 'boss'.
            Assert.Equal("admin", (string)mat["VertifyPerson"]);

            // Team and person dispatch sheets take State and the verifier from the sheet.
            JObject team = p.Post("GetMaterialOutInvData", new { cBarCode = p.Team });
            Assert.Equal(2, team["Data"]["MaterialOutInvData"].Count());
            Assert.Equal("boss", (string)team["Data"]["Procedure_Mat"][0]["VertifyPerson"]);
            JObject person = p.Post("GetMaterialOutInvData", new { cBarCode = p.Person });
            Assert.Equal(1, (int)person["Data"]["Procedure_Mat"][0]["State"]);

            // A barcode that matches no plan step or sheet, such as "X-457", gets the failure
            // message rather than empty data.
            Assert.Equal("获取数据失败,请检查条码是否正确!", (string)p.Post("GetMaterialOutInvData", new { cBarCode = "X-" + p.Account.Id })["Msg"]);
            Assert.Equal("条码不能为空!", (string)p.Post("GetMaterialOutInvData", new { cBarCode = "" })["Msg"]);
        }

        [Fact]
        public void GetOrderDetailData_returns_the_allocations_of_an_assignment_sheets_order_line()
        {
            var p = new Production();
            p.Account.Exec("INSERT INTO KL_BAR_AssignMaterialMain(cAMNo) VALUES('AM1'); INSERT INTO KL_BAR_AssignMaterialDetails(cAMNo,MoDId) VALUES('AM1',11);");
            JObject answer = p.Post("GetOrderDetailData", new { VouchCode = "AM1" });
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            JToken rows = answer["Data"]["AssemblyAmartialInvData"];
            // The names are sorted before comparing, so this assertion ignores the order the
            // service returns.
            Assert.Equal(new[] { "Mat 1", "Mat 2" }, rows.Select(r => (string)r["cInvName"]).OrderBy(n => n));
            JToken m02 = rows.Single(r => (string)r["InvCode"] == "M02");
            Assert.Equal(200m, (decimal)m02["Qty"]);
            Assert.Equal(3, (int)m02["WIPType"]);
            // QcFlag was seeded as the integer 1 and is expected back as the boolean true.
            Assert.True((bool)m02["QcFlag"]);
            Assert.Equal("获取数据失败:当前单据不存在请检查!", (string)p.Post("GetOrderDetailData", new { VouchCode = "AM9" })["Msg"]);
            Assert.Equal("单据号不能为空！", (string)p.Post("GetOrderDetailData", new { VouchCode = "" })["Msg"]);
        }

        [Fact]
        public void GetProcedureType_tells_plan_team_and_person_barcodes_apart()
        {
            var p = new Production();
            // Each barcode kind maps to its own type name in Data, and GetProcedureDataWithType
            // below expects that name back as sProcedureType.
            Assert.Equal("工序计划", (string)p.Post("GetProcedureType", new { cBarCode = p.Plan })["Data"]);
            Assert.Equal("班组派工", (string)p.Post("GetProcedureType", new { cBarCode = p.Team })["Data"]);
            Assert.Equal("人员派工", (string)p.Post("GetProcedureType", new { cBarCode = p.Person })["Data"]);
            Assert.Equal("条码不能为空!", (string)p.Post("GetProcedureType", new { cBarCode = "" })["Msg"]);
        }

        [Fact]
        public void GetProcedureDataWithType_returns_the_plan_and_the_scanned_step_or_sheet()
        {
            var p = new Production();
            JObject plan = p.Post("GetProcedureDataWithType", new { cBarCode = p.Plan, sProcedureType = "工序计划" });
            Assert.True((string)plan["Flag"] == "OK", (string)plan["Msg"]);
            Assert.Equal(1000m, (decimal)plan["Data"]["Proc_ProcedurePlanHdr"].Single()["ID"]);
            JToken step = plan["Data"]["Proc_ProcedurePlanBody"].Single();
            Assert.Equal("切割", (string)step["ProcedureName"]);
            // The expected 6.5 is the seeded Qty_Receive 10.5 minus OverQty 4. The team sheet on
            // the same step gives the same figure.
            Assert.Equal(6.5m, (decimal)step["UnOverQty"]);
            Assert.Equal("车间一", (string)step["cDepName"]);

            JToken team = p.Post("GetProcedureDataWithType", new { cBarCode = p.Team, sProcedureType = "班组派工" })["Data"]["Proc_ProcedurePlanBody"].Single();
            // The sheet's StartTime is expected as text in "yyyy-MM-dd HH:mm:ss" form.
            Assert.Equal("2020-01-01 08:00:00", (string)team["StartTime"]);
            Assert.Equal(6.5m, (decimal)team["UnOverQty"]);
            JToken person = p.Post("GetProcedureDataWithType", new { cBarCode = p.Person, sProcedureType = "人员派工" })["Data"]["Proc_ProcedurePlanBody"].Single();
            Assert.Equal("PV1", (string)person["PersonVoucherNo"]);
            // ProcedureCode 'PC1' is not on the person sheet, so it has to come from the plan step
            // that PlanDtlID points to.
            Assert.Equal("PC1", (string)person["ProcedureCode"]);

            // A team barcode sent with the plan type gets a type-mismatch message, but the same
            // barcode sent with the person type gets "not found". Leaving sProcedureType out gets
            // the empty-input message.
            Assert.Equal("当前工序条码类型是：工序计划,但是条码类型不正确!", (string)p.Post("GetProcedureDataWithType", new { cBarCode = p.Team, sProcedureType = "工序计划" })["Msg"]);
            Assert.Equal("获取数据失败,请检查工序条码是否正确!", (string)p.Post("GetProcedureDataWithType", new { cBarCode = p.Team, sProcedureType = "人员派工" })["Msg"]);
            Assert.Equal("条码和工序条码类型不能为空!", (string)p.Post("GetProcedureDataWithType", new { cBarCode = p.Team })["Msg"]);
        }

        [Fact]
        public void GetEquipByDepCode_lists_audited_equipment_and_caches_it()
        {
            var account = new Account();
            // The department code includes the account id, so this account's equipment rows are
            // the only ones under it.
            string dep = "D" + account.Id;
            // Of the four rows, E3 has no auditor and E4 sits in another department, so only E1
            // and E2 should be listed. They are expected in code order although E2 was inserted
            // first.
            account.Exec($"INSERT INTO EquipArchive(EquipcCode,EquipName,cDepCode,cAuditor) VALUES('E2','Eq 2','{dep}','a'),('E1','Eq 1','{dep}','a'),('E3','Eq 3','{dep}',NULL),('E4','Eq 4','X','a');");
            string token = account.Login();
            JObject answer = Service.Post("api/MaterialOut/GetEquipByDepCode", new { cDepCode = dep }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal(new[] { "E1", "E2" }, answer["Data"].Select(e => (string)e["EquipcCode"]));

            // E3 is audited now, but the second call still returns two rows, which shows the first
            // answer was cached.
            account.Exec($"UPDATE EquipArchive SET cAuditor='a' WHERE EquipcCode='E3';");
            Assert.Equal(2, Service.Post("api/MaterialOut/GetEquipByDepCode", new { cDepCode = dep }, token)["Data"].Count());
            var other = new Account();
            other.Exec($"INSERT INTO EquipArchive(EquipcCode,EquipName,cDepCode,cAuditor) VALUES('E9','Eq 9','{dep}','a');");
            // A second account with the same department code sees only its own E9, so the cache
            // key separates accounts.
            Assert.Equal(new[] { "E9" }, Service.Post("api/MaterialOut/GetEquipByDepCode", new { cDepCode = dep }, other.Login())["Data"].Select(e => (string)e["EquipcCode"]));
            Assert.Equal("部门不能为空!", (string)Service.Post("api/MaterialOut/GetEquipByDepCode", new { cDepCode = "" }, token)["Msg"]);
        }

        [Fact]
        public void GetEquipByEquipCode_finds_audited_equipment_only()
        {
            var account = new Account();
            account.Exec("INSERT INTO EquipArchive(EquipcCode,EquipName,cDepCode,cAuditor) VALUES('E1',N'设备一','D1','a'),('E3','Eq 3','D1',NULL);");
            string token = account.Login();
            JObject answer = Service.Post("api/MaterialOut/GetEquipByEquipCode", new { EquipcCode = "E1" }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            Assert.Equal("设备一", (string)answer["Data"].Single()["EquipName"]);
            // An unaudited code finds nothing: Data is an empty array, not an error.
            Assert.Empty(Service.Post("api/MaterialOut/GetEquipByEquipCode", new { EquipcCode = "E3" }, token)["Data"]);
        }

        [Fact]
        public void SaveMaterilOutRecord_inserts_the_records_for_the_token_user()
        {
            var account = new Account();
            string token = account.Login();
            // The second record carries only a barcode and a weight, which is enough for it to be
            // saved.
            JObject answer = Service.Post("api/MaterialOut/SaveMaterilOutRecord", new object[]
            {
                new { cBarCode = "BC1", cInvCode = "M01", cBatch = "L1", Weight = 1.25m, ConfirmDateTime = "2020-06-01 10:00:00", cDepCode = "D1", EquipCode = "E1", Remark = "r" },
                new { cBarCode = "BC2", Weight = 2m }
            }, token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            DataTable rows = account.Query("SELECT * FROM Api_MaterilOutRecord ORDER BY Id");
            Assert.Equal(2, rows.Rows.Count);
            // cUserId is not in the posted records; the service fills it from the token's login
            // user.
            Assert.Equal(account.UserId, rows.Rows[1]["cUserId"]);
            Assert.Equal(1.25m, System.Convert.ToDecimal(rows.Rows[0]["Weight"]));
            Assert.Equal("E1", rows.Rows[0]["EquipCode"]);

            // One empty barcode rejects the whole batch: BC3 is not saved either, and the count
            // stays at 2.
            JObject empty = Service.Post("api/MaterialOut/SaveMaterilOutRecord", new object[] { new { cBarCode = "BC3" }, new { cBarCode = "" } }, token);
            Assert.Equal("条码不能为空!", (string)empty["Msg"]);
            Assert.Equal(2, account.Query("SELECT * FROM Api_MaterilOutRecord").Rows.Count);
        }

        [Fact]
        public void OtherIn_GetAssignMaterialData_returns_the_sheet_with_its_order_line()
        {
            var p = new Production();
            p.Account.Exec(@"INSERT INTO Warehouse(cWhCode,cWhName,bWhPos) VALUES('216',N'留样仓',1);
                INSERT INTO Rd_Style(cRdCode,cRdName,iRdGrade,bRdFlag,bRdEnd) VALUES('112','Sample in',1,1,1);
                INSERT INTO KL_BAR_AssignMaterialMain(cAMNo,cMaker,dDate,cBatchNo,iInvQuantity,FinishWeight,iMassDate) VALUES('AM1','mk','2020-03-01',N'批1',7,2.5,30);
                INSERT INTO KL_BAR_AssignMaterialDetails(cAMNo,MoDId) VALUES('AM1',11);");
            JObject answer = Service.Post("api/OtherIn/GetAssignMaterialData", new { VouchCode = "AM1" }, p.Token);
            Assert.True((string)answer["Flag"] == "OK", (string)answer["Msg"]);
            JToken row = answer["Data"].Single();
            Assert.Equal("留样仓", (string)row["cWhName"]);
            Assert.Equal("112", (string)row["cRdCode"]);
            Assert.Equal("批1", (string)row["cBatch"]);
            Assert.Equal("MO1", (string)row["MoCode"]);
            Assert.Equal(2.5m, (decimal)row["FinishWeight"]);
            Assert.Equal(100m, (decimal)row["Qty"]);
            Assert.Equal("blue", (string)row["cFree1"]);
            Assert.Equal(30, (int)row["iMassDate"]);
            Assert.Equal("单据号不能为空!", (string)Service.Post("api/OtherIn/GetAssignMaterialData", new { VouchCode = "" }, p.Token)["Msg"]);
        }

        [Fact]
        public void OtherIn_AddByPDATest_answers_without_saving()
        {
            var account = new Account();
            // The string "[]" is sent as it stands, an empty JSON array, and the expected Flag is
            // "1" rather than "OK".
            JObject answer = Service.Post("api/OtherIn/AddByPDATest", "[]", account.Login());
            Assert.Equal("1", (string)answer["Flag"]);
        }
    }
}

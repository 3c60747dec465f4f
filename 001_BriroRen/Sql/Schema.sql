-- The project's own tables and stored procedures (T-SQL, SQL Server), created in every ERP account database (UFDATA_<acc>_<year>).

-- One row per logged API call (ActionFilter, ExceptionFilter, the voucher saves).
CREATE TABLE dbo.KL_BAR_WebApiLogs
(
    ID BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Controller NVARCHAR(100) NULL,
    Action NVARCHAR(100) NULL,
    ActionParms NVARCHAR(MAX) NULL,
    CreateDateTime DATETIME NOT NULL DEFAULT (GETDATE()),
    ExecStartTime DATETIME NULL,
    ExecEndTime DATETIME NULL,
    ExecCostTime FLOAT NULL,
    UserID NVARCHAR(50) NULL,
    BusCode NVARCHAR(100) NULL,
    BusName NVARCHAR(100) NULL,
    VouchCode NVARCHAR(100) NULL,
    VouchID BIGINT NULL,
    ExecFlag BIT NULL,
    ExecResult NVARCHAR(MAX) NULL,
    ExceptionMessage NVARCHAR(MAX) NULL,
    ExceptionType NVARCHAR(100) NULL,
    cMemo NVARCHAR(200) NULL,
    DeviceMAC NVARCHAR(100) NULL
)
GO

-- The PDA users and their defaults (warehouse, position, department, receive/send type).
CREATE TABLE dbo.SysUser
(
    UserID NVARCHAR(50) NOT NULL PRIMARY KEY,
    UserName NVARCHAR(100) NULL,
    UserPassWord NVARCHAR(100) NULL,
    IC NVARCHAR(100) NULL,
    UserType INT NULL,
    OrgID INT NULL,
    OrgCode NVARCHAR(100) NULL,
    OrgName NVARCHAR(100) NULL,
    OrgPIDPath NVARCHAR(100) NULL,
    StationCode NVARCHAR(100) NULL,
    CompanyID NVARCHAR(100) NULL,
    CompanyName NVARCHAR(100) NULL,
    Sex NVARCHAR(100) NULL,
    Addr NVARCHAR(100) NULL,
    Tel NVARCHAR(100) NULL,
    Email NVARCHAR(100) NULL,
    QQ NVARCHAR(100) NULL,
    WeChart NVARCHAR(100) NULL,
    DepositBank NVARCHAR(100) NULL,
    BankAccount NVARCHAR(100) NULL,
    IsActive INT NULL,
    Remark NVARCHAR(100) NULL,
    cWhCode_Default NVARCHAR(100) NULL,
    cWhName_Default NVARCHAR(100) NULL,
    cWhCode1 NVARCHAR(100) NULL,
    cWhName1 NVARCHAR(100) NULL,
    cPosCode_Default NVARCHAR(100) NULL,
    cPosName_Default NVARCHAR(100) NULL,
    cPosCode1 NVARCHAR(100) NULL,
    cPosName1 NVARCHAR(100) NULL,
    DeviceCode1 NVARCHAR(100) NULL,
    DeviceCode2 NVARCHAR(100) NULL,
    DeviceCode3 NVARCHAR(100) NULL,
    DeviceCode4 NVARCHAR(100) NULL,
    cWhCode_Product NVARCHAR(100) NULL,
    cWhName_Product NVARCHAR(100) NULL,
    cWhCode_Choose NVARCHAR(100) NULL,
    cWhName_Choose NVARCHAR(100) NULL,
    cDepName_Default NVARCHAR(100) NULL,
    cDepCode_Default NVARCHAR(100) NULL,
    cRdCode NVARCHAR(100) NULL,
    cRdName NVARCHAR(100) NULL,
    cPosCode_Choose NVARCHAR(100) NULL,
    cPosName_Choose NVARCHAR(100) NULL,
    cPosCode_Product NVARCHAR(100) NULL,
    cPosName_Product NVARCHAR(100) NULL
)
GO

-- The PDA menus (voucher names) each user may open, in iRowNo order.
CREATE TABLE dbo.KL_BAR_AssignVouchRight
(
    cUserID NVARCHAR(50) NOT NULL,
    cVouchName NVARCHAR(100) NOT NULL,
    iRowNo INT NULL,
    dCreateDate DATETIME NULL DEFAULT (GETDATE()),
    PRIMARY KEY (cUserID, cVouchName)
)
GO

-- The receive/send types a PDA menu (voucher name) offers.
CREATE TABLE dbo.KL_BAR_RdStyle
(
    cVouchName NVARCHAR(100) NOT NULL,
    cRdCode NVARCHAR(5) NOT NULL,
    PRIMARY KEY (cVouchName, cRdCode)
)
GO

-- The departments a PDA menu (voucher name) offers.
CREATE TABLE dbo.KL_BAR_Department
(
    cVouchName NVARCHAR(100) NOT NULL,
    cDepCode NVARCHAR(12) NOT NULL,
    PRIMARY KEY (cVouchName, cDepCode)
)
GO

-- The warehouses a PDA menu (voucher name) offers.
CREATE TABLE dbo.KL_BAR_Warehouse
(
    cVouchName NVARCHAR(100) NOT NULL,
    cWhCode NVARCHAR(10) NOT NULL,
    PRIMARY KEY (cVouchName, cWhCode)
)
GO

-- Material assignment sheets (OtherIn/GetAssignMaterialData, MaterialOut/GetOrderDetailData).
CREATE TABLE dbo.KL_BAR_AssignMaterialMain
(
    cAMNo NVARCHAR(30) NOT NULL PRIMARY KEY,
    cMaker NVARCHAR(50) NULL,
    dDate DATETIME NULL,
    cHandler NVARCHAR(50) NULL,
    cCloser NVARCHAR(50) NULL,
    cBatchNo NVARCHAR(60) NULL,
    iInvQuantity DECIMAL(28,6) NULL,
    FinishWeight DECIMAL(28,6) NULL,
    iMassDate INT NULL
)
GO

-- The production order lines (mom_orderdetail.MoDId) of an assignment sheet.
CREATE TABLE dbo.KL_BAR_AssignMaterialDetails
(
    AutoID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cAMNo NVARCHAR(30) NOT NULL,
    MoDId INT NULL
)
GO

-- Transfer requests made on the PDA (TransVouch/GetTransVouchData).
CREATE TABLE dbo.KL_BAR_AppTransVouch
(
    ID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    cTVCode NVARCHAR(30) NULL,
    cOWhCode NVARCHAR(10) NULL,
    cIWhCode NVARCHAR(10) NULL,
    cODepCode NVARCHAR(12) NULL,
    cIDepCode NVARCHAR(12) NULL,
    cVerifyPerson NVARCHAR(50) NULL,
    iverifystate INT NULL,
    cAMNo NVARCHAR(30) NULL,
    cMaker NVARCHAR(50) NULL
)
GO

-- Lines of KL_BAR_AppTransVouch.
CREATE TABLE dbo.KL_BAR_AppTransVouchs
(
    AutoID BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ID INT NOT NULL,
    irowno INT NULL,
    cInvCode NVARCHAR(60) NULL,
    cTVBatch NVARCHAR(60) NULL,
    iTVQuantity FLOAT NULL,
    iTvSumQuantity FLOAT NULL,
    LastTransQuantity FLOAT NULL,
    cFree1 NVARCHAR(60) NULL,
    cFree2 NVARCHAR(60) NULL,
    cFree3 NVARCHAR(60) NULL,
    cFree4 NVARCHAR(60) NULL,
    cFree5 NVARCHAR(60) NULL,
    cFree6 NVARCHAR(60) NULL,
    cFree7 NVARCHAR(60) NULL,
    cFree8 NVARCHAR(60) NULL,
    cFree9 NVARCHAR(60) NULL,
    cFree10 NVARCHAR(60) NULL
)
GO

-- Process plans: one per production order line (ID_Order = mom_orderdetail.MoDId).
CREATE TABLE dbo.Proc_ProcedurePlanHdr
(
    ID DECIMAL(18,0) NOT NULL PRIMARY KEY,
    ProductWayID DECIMAL(18,0) NULL,
    ID_Order DECIMAL(18,0) NULL,
    DocNO_Order NVARCHAR(60) NULL,
    RowNO DECIMAL(28,6) NULL,
    ProductCode NVARCHAR(60) NULL,
    ProductName NVARCHAR(255) NULL,
    ProductStd NVARCHAR(255) NULL,
    ProductBatch NVARCHAR(60) NULL,
    ProductQty DECIMAL(28,6) NULL,
    ProductOverQty DECIMAL(28,6) NULL,
    ProductUnit NVARCHAR(60) NULL,
    LineCode NVARCHAR(60) NULL,
    LineName NVARCHAR(255) NULL,
    ClassCode NVARCHAR(60) NULL,
    ClassName NVARCHAR(255) NULL,
    ClassOrgCode NVARCHAR(60) NULL,
    ClassOrgName NVARCHAR(255) NULL,
    ChargeUserID NVARCHAR(60) NULL,
    ChargeUserName NVARCHAR(255) NULL,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    Remark NVARCHAR(255) NULL,
    CreateUserID NVARCHAR(60) NULL,
    CreateUserName NVARCHAR(255) NULL,
    CreateTime DATETIME NULL,
    DocNO_Plan NVARCHAR(60) NULL,
    IsRework BIT NULL,
    IsTeam BIT NULL
)
GO

-- Process plan steps (PID = Proc_ProcedurePlanHdr.ID); ID is the step barcode scanned for a process plan.
CREATE TABLE dbo.Proc_ProcedurePlanDtl
(
    ID DECIMAL(18,0) NOT NULL PRIMARY KEY,
    PID DECIMAL(18,0) NOT NULL,
    ProductWayID DECIMAL(18,0) NULL,
    ProcedureID DECIMAL(18,0) NULL,
    ProcedureCode NVARCHAR(60) NULL,
    ProcedureName NVARCHAR(255) NULL,
    ProcedureDesc NVARCHAR(255) NULL,
    OverQty DECIMAL(28,6) NULL,
    OrgCode NVARCHAR(60) NULL,
    WorkTime DECIMAL(28,6) NULL,
    WorkTimeUnit NVARCHAR(60) NULL,
    WorkFee DECIMAL(28,6) NULL,
    MatFee DECIMAL(28,6) NULL,
    WorkFeeUnit NVARCHAR(60) NULL,
    TaxRate DECIMAL(28,6) NULL,
    CheckType NVARCHAR(60) NULL,
    ReportType NVARCHAR(60) NULL,
    RowNO DECIMAL(28,6) NULL,
    IP NVARCHAR(60) NULL,
    UseQty DECIMAL(28,6) NULL,
    Remark NVARCHAR(255) NULL,
    SVendorCode NVARCHAR(60) NULL,
    IsDA BIT NULL,
    IsSchedule BIT NULL,
    IsCheck BIT NULL,
    IsActive BIT NULL,
    IsWoke BIT NULL,
    IsWoke_EX BIT NULL,
    IsAuto BIT NULL,
    IsOnline BIT NULL,
    IsSpecial BIT NULL,
    IsFee BIT NULL,
    IsSub BIT NULL,
    IsBFF BIT NULL,
    IsQualityCheck BIT NULL,
    IsFirstCheck BIT NULL,
    CreateUserID NVARCHAR(60) NULL,
    CreateUserName NVARCHAR(255) NULL,
    CreateTime DATETIME NULL,
    UpdateUserID NVARCHAR(60) NULL,
    UpdateUserName NVARCHAR(255) NULL,
    UpdateTime DATETIME NULL,
    Qty_Quallified DECIMAL(28,6) NULL,
    Qty_Repair DECIMAL(28,6) NULL,
    Qty_Scrap DECIMAL(28,6) NULL,
    Qty_Out DECIMAL(28,6) NULL,
    Qty_InQuallified DECIMAL(28,6) NULL,
    Qty_InUnQuallified DECIMAL(28,6) NULL,
    Qty_Receive DECIMAL(28,6) NULL
)
GO

-- Team dispatch sheets: idNo is the barcode, PlanDtlID the plan step, MoCode/MoRowNo the order line.
CREATE TABLE dbo.Proc_Procedure_TeamVoucher
(
    id INT NOT NULL PRIMARY KEY,
    idNo NVARCHAR(60) NULL,
    TeamPlanNo NVARCHAR(60) NULL,
    MoCode NVARCHAR(60) NULL,
    MoRowNo NVARCHAR(60) NULL,
    Invcode NVARCHAR(60) NULL,
    InvName NVARCHAR(255) NULL,
    Invstd NVARCHAR(255) NULL,
    DocNO_Plan NVARCHAR(60) NULL,
    PlanDtlID NVARCHAR(60) NULL,
    ProcessCardID NVARCHAR(60) NULL,
    CreateTime DATETIME NULL,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    DepCode NVARCHAR(60) NULL,
    WeekTime NVARCHAR(60) NULL,
    State INT NULL,
    VertifyTime DATETIME NULL,
    VertifyPerson NVARCHAR(60) NULL,
    PlanRowNo NVARCHAR(60) NULL
)
GO

-- Person dispatch sheets, as the team sheets.
CREATE TABLE dbo.Proc_Procedure_PersonVoucher
(
    id INT NOT NULL PRIMARY KEY,
    idNo NVARCHAR(60) NULL,
    PersonVoucherNo NVARCHAR(60) NULL,
    TeamPlanNo NVARCHAR(60) NULL,
    MoCode NVARCHAR(60) NULL,
    MoRowNo NVARCHAR(60) NULL,
    Invcode NVARCHAR(60) NULL,
    InvName NVARCHAR(255) NULL,
    Invstd NVARCHAR(255) NULL,
    DocNO_Plan NVARCHAR(60) NULL,
    PlanDtlID NVARCHAR(60) NULL,
    ProcessCardID NVARCHAR(60) NULL,
    CreateTime DATETIME NULL,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    DepCode NVARCHAR(60) NULL,
    PersonCode NVARCHAR(60) NULL,
    WeekTime NVARCHAR(60) NULL,
    State INT NULL,
    VertifyTime DATETIME NULL,
    VertifyPerson NVARCHAR(60) NULL,
    PlanRowNo NVARCHAR(60) NULL
)
GO

-- The steps of a product routing.
CREATE TABLE dbo.Proc_ProductWay_Procedure
(
    ID DECIMAL(18,0) NOT NULL PRIMARY KEY,
    ProductWayID DECIMAL(18,0) NULL,
    ProcedureCode NVARCHAR(60) NULL
)
GO

-- The materials of a routing step (ProcedureID = Proc_ProductWay_Procedure.ID).
CREATE TABLE dbo.Proc_ProductWay_Procedure_Mat
(
    ProcedureID DECIMAL(18,0) NOT NULL,
    ProductCode NVARCHAR(60) NULL,
    ProductTypeCode NVARCHAR(60) NULL,
    ProductType NVARCHAR(60) NULL,
    UseQty DECIMAL(28,6) NULL,
    Unit NVARCHAR(60) NULL,
    BaseQtyN DECIMAL(28,6) NULL,
    BaseQtyD DECIMAL(28,6) NULL,
    cDepCode NVARCHAR(12) NULL,
    cWhCode NVARCHAR(10) NULL,
    cWorkCode NVARCHAR(60) NULL
)
GO

-- Production stock vouchers (VouchID is the voucher number).
CREATE TABLE dbo.Proc_Procedure_StockVoucher
(
    id INT NOT NULL PRIMARY KEY,
    VouchID NVARCHAR(50) NULL,
    VoucherDate DATETIME NULL,
    MoCode NVARCHAR(30) NULL,
    MoDId NVARCHAR(60) NULL,
    StartDate DATETIME NULL,
    EndDate DATETIME NULL,
    DocNO_Plan NVARCHAR(60) NULL,
    cpspcode NVARCHAR(60) NULL,
    cpspname NVARCHAR(255) NULL,
    DQty DECIMAL(28,6) NULL,
    UWhCode NVARCHAR(10) NULL,
    CreateTime DATETIME NULL,
    Maker NVARCHAR(50) NULL,
    PrintCount INT NULL,
    DispatchNo NVARCHAR(60) NULL,
    StatusType INT NULL
)
GO

-- Lines of a production stock voucher: id and VouchID repeat the header's (GetOtherInData joins on id, GetStockVoucherData on VouchID).
CREATE TABLE dbo.Proc_Procedure_StockVouchers
(
    AutoID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    id INT NOT NULL,
    VouchID NVARCHAR(50) NULL,
    InvCode NVARCHAR(60) NULL,
    InvName NVARCHAR(255) NULL,
    cInvStd NVARCHAR(255) NULL,
    ProcedureCode NVARCHAR(60) NULL,
    ProcedureName NVARCHAR(255) NULL,
    SQty DECIMAL(28,6) NULL,
    UQty DECIMAL(28,6) NULL,
    Batch NVARCHAR(60) NULL,
    WhCode NVARCHAR(10) NULL,
    Position NVARCHAR(20) NULL,
    StateType INT NULL
)
GO

-- Equipment by department; only audited rows (cAuditor set) are offered.
CREATE TABLE dbo.EquipArchive
(
    EquipcCode NVARCHAR(60) NOT NULL PRIMARY KEY,
    EquipName NVARCHAR(255) NULL,
    cDepCode NVARCHAR(12) NULL,
    cAuditor NVARCHAR(50) NULL
)
GO

-- Material-out records written by MaterialOut/SaveMaterilOutRecord (SqlSugar; table = class name).
CREATE TABLE dbo.Api_MaterilOutRecord
(
    Id BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CreateDateTime DATETIME NOT NULL DEFAULT (GETDATE()),
    cBarCode NVARCHAR(350) NULL,
    cUserId NVARCHAR(50) NULL,
    cInvCode NVARCHAR(60) NULL,
    cBatch NVARCHAR(60) NULL,
    Weight DECIMAL(28,6) NULL,
    ConfirmDateTime DATETIME NULL,
    cDepCode NVARCHAR(12) NULL,
    EquipCode NVARCHAR(60) NULL,
    Remark NVARCHAR(255) NULL
)
GO

-- The last flow number used per barcode prefix (ShapeChange/GetMaxBarcode).
CREATE TABLE dbo.ShapeChangeNewBarcode
(
    flowNum NVARCHAR(60) NULL,
    cinStr NVARCHAR(255) NULL
)
GO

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

-- Label barcodes (model EVVIVO.Api.Model.BarCode.KL_BAR_HY_BarCodeMain): one row per printed label; pLot is the batch, qty the
-- quantity, cBatchProperty1 the weight, iBarCodeState '0' = in use.
CREATE TABLE dbo.KL_BAR_HY_BarCodeMain
(
    BarCode NVARCHAR(350) NOT NULL PRIMARY KEY,
    BarCodeRule NVARCHAR(255) NULL,
    cInvCode NVARCHAR(60) NULL,
    cVenCode NVARCHAR(255) NULL,
    cWhCode NVARCHAR(10) NULL,
    cPosCode NVARCHAR(20) NULL,
    iInvSaleCost FLOAT NULL,
    dMdate DATETIME NULL,
    dVdate DATETIME NULL,
    iMassdate INT NULL,
    cMassUnit SMALLINT NULL,
    cChkItemCode NVARCHAR(255) NULL,
    cOther NVARCHAR(255) NULL,
    cHoldItem NVARCHAR(255) NULL,
    cSHoldItem NVARCHAR(255) NULL,
    cSilvItem NVARCHAR(255) NULL,
    cFree1 NVARCHAR(255) NULL,
    cFree2 NVARCHAR(255) NULL,
    cFree3 NVARCHAR(255) NULL,
    cFree4 NVARCHAR(255) NULL,
    cFree5 NVARCHAR(255) NULL,
    cFree6 NVARCHAR(255) NULL,
    cFree7 NVARCHAR(255) NULL,
    cFree8 NVARCHAR(255) NULL,
    cFree9 NVARCHAR(255) NULL,
    cFree10 NVARCHAR(255) NULL,
    qty FLOAT NULL,
    iNum DECIMAL(28,6) NULL,
    pLot NVARCHAR(60) NULL,
    ichangerate DECIMAL(28,6) NULL,
    cInvSN NVARCHAR(255) NULL,
    cDefine1 NVARCHAR(255) NULL,
    cDefine2 NVARCHAR(255) NULL,
    cDefine3 NVARCHAR(255) NULL,
    cDefine4 DATETIME NULL,
    cDefine5 INT NULL,
    cDefine6 DATETIME NULL,
    cDefine7 FLOAT NULL,
    cDefine8 NVARCHAR(255) NULL,
    cDefine9 NVARCHAR(255) NULL,
    cDefine10 NVARCHAR(255) NULL,
    cDefine11 NVARCHAR(255) NULL,
    cDefine12 NVARCHAR(255) NULL,
    cDefine13 NVARCHAR(255) NULL,
    cDefine14 NVARCHAR(255) NULL,
    cDefine15 INT NULL,
    cDefine16 FLOAT NULL,
    cDefine22 NVARCHAR(255) NULL,
    cDefine23 NVARCHAR(255) NULL,
    cDefine24 NVARCHAR(255) NULL,
    cDefine25 NVARCHAR(255) NULL,
    cDefine26 FLOAT NULL,
    cDefine27 FLOAT NULL,
    cDefine28 NVARCHAR(255) NULL,
    cDefine29 NVARCHAR(255) NULL,
    cDefine30 NVARCHAR(255) NULL,
    cDefine31 NVARCHAR(255) NULL,
    cDefine32 NVARCHAR(255) NULL,
    cDefine33 NVARCHAR(255) NULL,
    cDefine34 INT NULL,
    cDefine35 INT NULL,
    cDefine36 DATETIME NULL,
    cDefine37 DATETIME NULL,
    CreateDate DATETIME NULL,
    CreateTime DATETIME NULL,
    dBusDate DATETIME NULL,
    cBarcodeDefine1 NVARCHAR(255) NULL,
    cBarcodeDefine2 NVARCHAR(255) NULL,
    cBarcodeDefine3 NVARCHAR(255) NULL,
    cBarcodeDefine4 NVARCHAR(255) NULL,
    cBarcodeDefine5 NVARCHAR(255) NULL,
    cBarcodeDefine6 NVARCHAR(255) NULL,
    cBarcodeDefine7 NVARCHAR(255) NULL,
    cBarcodeDefine8 NVARCHAR(255) NULL,
    cBarcodeDefine9 NVARCHAR(255) NULL,
    cBarcodeDefine10 NVARCHAR(255) NULL,
    cComUnitCode NVARCHAR(255) NULL,
    cComAddUnitCode NVARCHAR(255) NULL,
    cSrcCode NVARCHAR(255) NULL,
    cSrcVouchType NVARCHAR(255) NULL,
    cSrcSubID INT NULL,
    cBarMainID INT NULL,
    cBarMainAutoID INT NULL,
    cMaker NVARCHAR(255) NULL,
    cGuid NVARCHAR(255) NULL,
    cLabelCode NVARCHAR(255) NULL,
    supBarCode NVARCHAR(255) NULL,
    iPrtCount INT NULL,
    iBarCodeState NVARCHAR(2) NULL,
    bExpSub INT NULL,
    cNoUseMaker NVARCHAR(255) NULL,
    dNoUseTime DATETIME NULL,
    bUseLs SMALLINT NULL,
    cInvBarCode NVARCHAR(255) NULL,
    cinvcBarCode NVARCHAR(255) NULL,
    cWhBarCode NVARCHAR(255) NULL,
    cPosBarCode NVARCHAR(255) NULL,
    cVenBarCode NVARCHAR(255) NULL,
    cSaleUnitCode NVARCHAR(255) NULL,
    iSaleQty DECIMAL(28,6) NULL,
    iSalePrice DECIMAL(28,6) NULL,
    iExpiratDateCalcu SMALLINT NULL,
    cExpirationdate NVARCHAR(255) NULL,
    dExpirationdate DATETIME NULL,
    cBatchProperty1 DECIMAL(28,6) NULL,
    cBatchProperty2 DECIMAL(28,6) NULL,
    cBatchProperty3 DECIMAL(28,6) NULL,
    cBatchProperty4 DECIMAL(28,6) NULL,
    cBatchProperty5 DECIMAL(28,6) NULL,
    cBatchProperty6 NVARCHAR(255) NULL,
    cBatchProperty7 NVARCHAR(255) NULL,
    cBatchProperty8 NVARCHAR(255) NULL,
    cBatchProperty9 NVARCHAR(255) NULL,
    cBatchProperty10 DATETIME NULL,
    irowno INT NULL,
    iRelAutoid INT NULL,
    cCusCode NVARCHAR(255) NULL,
    idemandtype TINYINT NULL,
    cdemandcode NVARCHAR(255) NULL,
    idemandseq INT NULL,
    cdemandid NVARCHAR(255) NULL,
    clastscantype NVARCHAR(255) NULL,
    vt_id INT NULL,
    cSN NVARCHAR(255) NULL
)
GO

-- Which voucher moved a barcode's quantity, from which warehouse and batch (model BriroRen.Models.KL_BAR_CbatchLogs).
CREATE TABLE dbo.KL_BAR_CbatchLogs
(
    ID BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    barcode NVARCHAR(350) NULL,
    VouchCode NVARCHAR(100) NULL,
    cvouchtype NVARCHAR(100) NULL,
    csource NVARCHAR(100) NULL,
    dmaketime DATETIME NULL,
    cwhcode NVARCHAR(10) NULL,
    cinvcode NVARCHAR(60) NULL,
    iquantity DECIMAL(28,6) NULL,
    cbatch NVARCHAR(60) NULL,
    cmaker NVARCHAR(50) NULL
)
GO

-- BarCode/PrintInvBarCode: a new label barcode for an item, warehouse, batch, quantity and weight, numbered
-- <item>-<yyyyMMdd>-<the item's 4-digit serial of the day>. One row: cFlag 'OK' with the label's data, or 'NG' with the reason.
CREATE PROCEDURE dbo.s_g_CreateNewBarCode
    @cWhCode NVARCHAR(100),
    @cInvCode NVARCHAR(100),
    @cBatch NVARCHAR(100),
    @iQuantity INT,
    @dWeight DECIMAL(38,6)
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS(SELECT 1 FROM dbo.Inventory WHERE cInvCode=@cInvCode)
    BEGIN
        SELECT 'NG' AS cFlag,'存货编码不存在:' + @cInvCode AS cResult;
        RETURN;
    END
    IF @cWhCode<>'' AND NOT EXISTS(SELECT 1 FROM dbo.Warehouse WHERE cWhCode=@cWhCode)
    BEGIN
        SELECT 'NG' AS cFlag,'仓库编码不存在:' + @cWhCode AS cResult;
        RETURN;
    END
    IF ISNULL(@iQuantity,0)<=0
    BEGIN
        SELECT 'NG' AS cFlag,'条码数量必须大于零!' AS cResult;
        RETURN;
    END
    DECLARE @cDate NVARCHAR(8);
    DECLARE @iSerial INT;
    DECLARE @BarCode NVARCHAR(350);
    SET @cDate=CONVERT(NVARCHAR(8),GETDATE(),112);
    SELECT @iSerial=COUNT(1)+1 FROM dbo.KL_BAR_HY_BarCodeMain WHERE BarCode LIKE @cInvCode + '-' + @cDate + '-%';
    SET @BarCode=@cInvCode + '-' + @cDate + '-' + RIGHT('0000' + CAST(@iSerial AS NVARCHAR(10)),4);
    INSERT INTO dbo.KL_BAR_HY_BarCodeMain(BarCode,BarCodeRule,cInvCode,cWhCode,pLot,qty,cBatchProperty1,CreateDate,CreateTime,iPrtCount,iBarCodeState)
    VALUES(@BarCode,'PrintInvBarCode',@cInvCode,@cWhCode,@cBatch,@iQuantity,@dWeight,CONVERT(NVARCHAR(10),GETDATE(),23),GETDATE(),1,'0');
    SELECT 'OK' AS cFlag,'' AS cResult,B.BarCode,ISNULL(I.cInvName,'') AS cInvName,B.cInvCode,B.qty AS iQuantity,B.cBatchProperty1 AS dWeight,
        B.cWhCode,ISNULL(I.cInvAddCode,'') AS cInvAddCode,CONVERT(NVARCHAR(19),B.CreateTime,120) AS PrintDate,ISNULL(I.cInvStd,'') AS cInvStd,
        B.pLot AS cBatch
    FROM dbo.KL_BAR_HY_BarCodeMain B INNER JOIN dbo.Inventory I ON I.cInvCode=B.cInvCode
    WHERE B.BarCode=@BarCode;
END
GO

-- BarCode/BarCodeInfo: a scanned barcode (in use) with its item, units, batch, quantity and the stock of that item and batch in the
-- given warehouse (or the barcode's own when none is given). No row when the barcode is unknown. edEDate is '空' when the item
-- has no stop date.
CREATE PROCEDURE dbo.s_g_GetThisBarCodeData
    @cBarCode NVARCHAR(350),
    @cWhCode NVARCHAR(100),
    @cPosCode NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    IF ISNULL(@cWhCode,'')=''
        SELECT @cWhCode=ISNULL(cWhCode,'') FROM dbo.KL_BAR_HY_BarCodeMain WHERE BarCode=@cBarCode;
    IF ISNULL(@cPosCode,'')=''
        SELECT @cPosCode=ISNULL(cPosCode,'') FROM dbo.KL_BAR_HY_BarCodeMain WHERE BarCode=@cBarCode;
    SELECT B.BarCode AS cBarCode,B.cInvCode,I.cInvCCode,ISNULL(I.cInvStd,'') AS cInvStd,ISNULL(I.cInvAddCode,'') AS cInvAddCode,
        ISNULL(I.bfree1,0) AS bfree1,I.dEDate,CASE WHEN I.dEDate IS NULL THEN '空' ELSE CONVERT(NVARCHAR(10),I.dEDate,23) END AS edEDate,
        @cWhCode AS cWhCode,ISNULL(W.cWhName,'') AS cWhName,ISNULL(W.bWhPos,0) AS bWhPos,@cPosCode AS cPosCode,ISNULL(P.cPosName,'') AS cPosName,
        ISNULL(B.pLot,'') AS cBatch,ISNULL(I.cGroupCode,'') AS cGroupCode,ISNULL(G.cGroupName,'') AS cGroupName,
        ISNULL(I.cComUnitCode,'') AS cComUnitCode,ISNULL(CU.cComUnitName,'') AS cComUnitName,
        ISNULL(I.cSTComUnitCode,'') AS cSTComUnitCode,ISNULL(SU.cComUnitName,'') AS cSTComUnitName,
        CAST(ISNULL(SU.iChangRate,0) AS DECIMAL(28,6)) AS STiinvexchrate,
        CAST(ISNULL(B.qty,0) AS DECIMAL(28,6)) AS qty,CAST(ISNULL(B.cBatchProperty1,0) AS DECIMAL(28,6)) AS BarCodeWeight,
        CAST(ISNULL(B.iNum,0) AS DECIMAL(28,6)) AS iNum,
        CAST(ISNULL((SELECT SUM(S.iQuantity) FROM dbo.CurrentStock S WHERE S.cWhCode=@cWhCode AND S.cInvCode=B.cInvCode
            AND ISNULL(S.cBatch,'')=ISNULL(B.pLot,'')),0) AS DECIMAL(28,6)) AS CurrentStockQty,
        CAST(ISNULL(B.iMassdate,0) AS INT) AS iMassdate,CAST(ISNULL(B.cMassUnit,0) AS INT) AS cMassUnit,B.dMdate,B.dVdate,
        ISNULL(B.cSrcCode,'') AS cSrcCode,ISNULL(B.cSrcVouchType,'') AS cSrcVouchType,CAST(ISNULL(B.cSrcSubID,0) AS INT) AS cSrcSubID,
        ISNULL(B.cSN,'') AS cSN,ISNULL(B.cDefine11,'') AS cDefine11,
        ISNULL(B.cFree1,'') AS cFree1,ISNULL(B.cFree2,'') AS cFree2,ISNULL(B.cFree3,'') AS cFree3,ISNULL(B.cFree4,'') AS cFree4,
        ISNULL(B.cFree5,'') AS cFree5,ISNULL(B.cFree6,'') AS cFree6,ISNULL(B.cFree7,'') AS cFree7,ISNULL(B.cFree8,'') AS cFree8,
        ISNULL(B.cFree9,'') AS cFree9,ISNULL(B.cFree10,'') AS cFree10
    FROM dbo.KL_BAR_HY_BarCodeMain B
    INNER JOIN dbo.Inventory I ON I.cInvCode=B.cInvCode
    LEFT JOIN dbo.Warehouse W ON W.cWhCode=@cWhCode
    LEFT JOIN dbo.Position P ON P.cPosCode=@cPosCode
    LEFT JOIN dbo.ComputationGroup G ON G.cGroupCode=I.cGroupCode
    LEFT JOIN dbo.ComputationUnit CU ON CU.cComunitCode=I.cComUnitCode
    LEFT JOIN dbo.ComputationUnit SU ON SU.cComunitCode=I.cSTComUnitCode
    WHERE B.BarCode=@cBarCode AND ISNULL(B.iBarCodeState,'0')='0';
END
GO

-- BarCode/GetCheckInvStock: the stock on hand of what a barcode, an item code or an item's additional code names, one row per
-- warehouse and batch (in the given warehouse only, when one is given; of the barcode's batch only, for a barcode). iQuantity is
-- the barcode's quantity (0 for an item code). One 'NG' row when the code names nothing.
CREATE PROCEDURE dbo.s_g_CheckInvStock
    @cBarCode NVARCHAR(350),
    @cWhCode NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @cInvCode NVARCHAR(60);
    DECLARE @cBatch NVARCHAR(60);
    DECLARE @iQuantity DECIMAL(28,6);
    SET @iQuantity=0;
    SELECT @cInvCode=cInvCode,@cBatch=ISNULL(pLot,''),@iQuantity=ISNULL(qty,0) FROM dbo.KL_BAR_HY_BarCodeMain WHERE BarCode=@cBarCode;
    IF @cInvCode IS NULL
        SELECT @cInvCode=cInvCode FROM dbo.Inventory WHERE cInvCode=@cBarCode OR cInvAddCode=@cBarCode;
    IF @cInvCode IS NULL
    BEGIN
        SELECT 'NG' AS cFlag,'条码/存货编码/存货代码不存在:' + @cBarCode AS cResult;
        RETURN;
    END
    SELECT 'OK' AS cFlag,'' AS cResult,S.cInvCode,S.cWhCode,ISNULL(S.cBatch,'') AS cBatch,CAST(@iQuantity AS DECIMAL(28,6)) AS iQuantity,
        CAST(ISNULL(S.iQuantity,0) AS DECIMAL(28,6)) AS iStockQuantity
    FROM dbo.CurrentStock S
    WHERE S.cInvCode=@cInvCode AND (ISNULL(@cWhCode,'')='' OR S.cWhCode=@cWhCode) AND (@cBatch IS NULL OR ISNULL(S.cBatch,'')=@cBatch)
        AND ISNULL(S.iQuantity,0)<>0
    ORDER BY S.cWhCode,S.cBatch;
END
GO

-- TransVouch/GetTransVouchLeftData: the lines of an approved PDA transfer request (KL_BAR_AppTransVouch) not yet fully moved.
-- cFlag per line: '00' nothing to note, '01' no stock in the out warehouse, '05' out and in warehouse are the same (the stock
-- does not change); 'NG' with the reason when the request is unknown, not approved or all moved.
CREATE PROCEDURE dbo.s_g_GetTransVouchLeftData
    @cTVCode NVARCHAR(350)
AS
BEGIN
    SET NOCOUNT ON;
    IF NOT EXISTS(SELECT 1 FROM dbo.KL_BAR_AppTransVouch WHERE cTVCode=@cTVCode)
    BEGIN
        SELECT 'NG' AS cFlag,'调拨申请单不存在:' + @cTVCode AS cResult;
        RETURN;
    END
    IF NOT EXISTS(SELECT 1 FROM dbo.KL_BAR_AppTransVouch WHERE cTVCode=@cTVCode AND ISNULL(cVerifyPerson,'')<>'')
    BEGIN
        SELECT 'NG' AS cFlag,'调拨申请单未审核:' + @cTVCode AS cResult;
        RETURN;
    END
    IF NOT EXISTS(SELECT 1 FROM dbo.KL_BAR_AppTransVouchs KS INNER JOIN dbo.KL_BAR_AppTransVouch K ON KS.ID=K.ID
        WHERE K.cTVCode=@cTVCode AND ISNULL(KS.iTvSumQuantity,0)<ISNULL(KS.iTVQuantity,0))
    BEGIN
        SELECT 'NG' AS cFlag,'调拨申请单已全部调拨:' + @cTVCode AS cResult;
        RETURN;
    END
    SELECT CASE WHEN K.cOWhCode=K.cIWhCode THEN '05'
            WHEN ISNULL((SELECT SUM(S.iQuantity) FROM dbo.CurrentStock S WHERE S.cWhCode=K.cOWhCode AND S.cInvCode=KS.cInvCode),0)<=0 THEN '01'
            ELSE '00' END AS cFlag,
        CASE WHEN K.cOWhCode=K.cIWhCode THEN '库存不会产生变更'
            WHEN ISNULL((SELECT SUM(S.iQuantity) FROM dbo.CurrentStock S WHERE S.cWhCode=K.cOWhCode AND S.cInvCode=KS.cInvCode),0)<=0 THEN '库存为零'
            ELSE '' END AS cResult,
        K.cTVCode,K.cIWhCode,ISNULL(WI.cWhName,'') AS cIWhName,K.cOWhCode,ISNULL(WO.cWhName,'') AS cOWhName,KS.cInvCode,
        ISNULL(I.cInvName,'') AS cInvName,ISNULL(K.cIDepCode,'') AS cIDepCode,ISNULL(I.cInvAddCode,'') AS cInvAddCode,K.cVerifyPerson,
        CAST(ISNULL(KS.iTVQuantity,0) AS FLOAT) AS iTVQuantity,CAST(ISNULL(KS.iTvSumQuantity,0) AS FLOAT) AS iTvSumQuantity
    FROM dbo.KL_BAR_AppTransVouchs KS
    INNER JOIN dbo.KL_BAR_AppTransVouch K ON KS.ID=K.ID
    LEFT JOIN dbo.Inventory I ON I.cInvCode=KS.cInvCode
    LEFT JOIN dbo.Warehouse WI ON WI.cWhCode=K.cIWhCode
    LEFT JOIN dbo.Warehouse WO ON WO.cWhCode=K.cOWhCode
    WHERE K.cTVCode=@cTVCode AND ISNULL(KS.iTvSumQuantity,0)<ISNULL(KS.iTVQuantity,0)
    ORDER BY KS.irowno;
END
GO

-- ControllerHelper.HandleBarCode (Adjust/AddByPDA, CheckVouch/UpdatedByPDA): records the barcodes scanned for a saved voucher
-- (<Xml><BarCodes><Details cBarCode iQuantity iRowNo LineKey/>..</BarCodes><SourceDatas>..</SourceDatas></Xml>) in
-- KL_BAR_CbatchLogs, with the warehouse, item and batch of each label. One row: cFlag 'OK', or 'NG' naming an unknown barcode.
CREATE PROCEDURE dbo.s_g_HandleBarCode
    @AllXML XML,
    @VouchName NVARCHAR(100),
    @VouchId NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @cBarCode NVARCHAR(350);
    DROP TABLE IF EXISTS #BarCodes;
    SELECT T.c.value('@cBarCode','NVARCHAR(350)') AS cBarCode,T.c.value('@iQuantity','DECIMAL(28,6)') AS iQuantity,
        T.c.value('@iRowNo','INT') AS iRowNo
    INTO #BarCodes FROM @AllXML.nodes('/Xml/BarCodes/Details') AS T(c);
    SELECT @cBarCode=T.cBarCode FROM #BarCodes T WHERE NOT EXISTS(SELECT 1 FROM dbo.KL_BAR_HY_BarCodeMain B WHERE B.BarCode=T.cBarCode);
    IF @cBarCode IS NOT NULL
    BEGIN
        DROP TABLE #BarCodes;
        SELECT 'NG' AS cFlag,'条码不存在:' + @cBarCode AS cResult;
        RETURN;
    END
    INSERT INTO dbo.KL_BAR_CbatchLogs(barcode,VouchCode,cvouchtype,csource,dmaketime,cwhcode,cinvcode,iquantity,cbatch)
    SELECT T.cBarCode,@VouchId,@VouchName,'HandleBarCode',GETDATE(),B.cWhCode,B.cInvCode,T.iQuantity,B.pLot
    FROM #BarCodes T INNER JOIN dbo.KL_BAR_HY_BarCodeMain B ON B.BarCode=T.cBarCode;
    DROP TABLE #BarCodes;
    SELECT 'OK' AS cFlag,'条码处理成功' AS cResult;
END
GO

-- CheckVouch/UpdatedByPDA: the PDA's JSON of vouchers (a List<MP_SaveVouchDatas<..>>); [0].Inum names the voucher. 'CheckVouch':
-- the counted quantity and number of each line (iBody AutoID) of the unapproved stock count [0].Data.iHead.cCVCode. One row:
-- cFlag 'OK' with cResult '<Inum>:<code>:<ID>', or 'NG' with the reason.
CREATE PROCEDURE dbo.s_g_AllInterFaces
    @JsonData NVARCHAR(MAX)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Inum NVARCHAR(50);
    DECLARE @cCVCode NVARCHAR(30);
    DECLARE @ID INT;
    DECLARE @iAutoID INT;
    SET @Inum=JSON_VALUE(@JsonData,'$[0].Inum');
    IF ISNULL(@Inum,'')<>'CheckVouch'
    BEGIN
        SELECT 'NG' AS cFlag,'不支持的单据接口:' + ISNULL(@Inum,'') AS cResult;
        RETURN;
    END
    SET @cCVCode=JSON_VALUE(@JsonData,'$[0].Data.iHead.cCVCode');
    SELECT @ID=ID FROM dbo.CheckVouch WHERE cCVCode=@cCVCode;
    IF @ID IS NULL
    BEGIN
        SELECT 'NG' AS cFlag,'盘点单不存在:' + ISNULL(@cCVCode,'') AS cResult;
        RETURN;
    END
    IF EXISTS(SELECT 1 FROM dbo.CheckVouch WHERE ID=@ID AND dveridate IS NOT NULL)
    BEGIN
        SELECT 'NG' AS cFlag,'盘点单已审核:' + @cCVCode AS cResult;
        RETURN;
    END
    DROP TABLE IF EXISTS #CheckLines;
    SELECT AutoID,iQuantity,iNum INTO #CheckLines
    FROM OPENJSON(@JsonData,'$[0].Data.iBody') WITH (AutoID INT '$.AutoID',iQuantity DECIMAL(28,6) '$.iQuantity',iNum DECIMAL(28,6) '$.iNum') AS J;
    SELECT @iAutoID=L.AutoID FROM #CheckLines L WHERE NOT EXISTS(SELECT 1 FROM dbo.CheckVouchs S WHERE S.ID=@ID AND S.autoID=L.AutoID);
    IF @iAutoID IS NOT NULL
    BEGIN
        DROP TABLE #CheckLines;
        SELECT 'NG' AS cFlag,'盘点单行不存在:' + CAST(@iAutoID AS NVARCHAR(20)) AS cResult;
        RETURN;
    END
    UPDATE dbo.CheckVouchs SET iCVCQuantity=(SELECT SUM(L.iQuantity) FROM #CheckLines L WHERE L.AutoID=CheckVouchs.autoID),
        iCVCNum=(SELECT SUM(L.iNum) FROM #CheckLines L WHERE L.AutoID=CheckVouchs.autoID)
    WHERE ID=@ID AND autoID IN (SELECT AutoID FROM #CheckLines);
    DROP TABLE #CheckLines;
    SELECT 'OK' AS cFlag,@Inum + ':' + @cCVCode + ':' + CAST(@ID AS NVARCHAR(20)) AS cResult;
END
GO

-- OtherOut/VerifyByPDA: checks the scanned lines (<Voucher><Details autoid cposcode VouchId cBarCode iQuantity iRowNo/>..</Voucher>)
-- against the other-out voucher before it is approved: each scanned line is a line of its voucher, and each line of the voucher
-- is scanned in full. Then the scanned position goes to the line and each barcode to KL_BAR_CbatchLogs. A mismatch raises an
-- error (the caller reads no result).
CREATE PROCEDURE dbo.s_g_VerifyByPDA
    @VerifyDatas XML,
    @VouchName NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @msg NVARCHAR(400);
    DROP TABLE IF EXISTS #Scans;
    SELECT T.c.value('@autoid','BIGINT') AS autoid,T.c.value('@cposcode','NVARCHAR(60)') AS cposcode,T.c.value('@VouchId','BIGINT') AS VouchId,
        T.c.value('@cBarCode','NVARCHAR(350)') AS cBarCode,T.c.value('@iQuantity','DECIMAL(28,6)') AS iQuantity
    INTO #Scans FROM @VerifyDatas.nodes('/Voucher/Details') AS T(c);
    SELECT @msg='扫描行不属于单据:' + CAST(S.autoid AS NVARCHAR(20)) FROM #Scans S
    WHERE NOT EXISTS(SELECT 1 FROM dbo.rdrecords09 B WHERE B.autoid=S.autoid AND B.id=S.VouchId);
    IF @msg IS NULL
        SELECT @msg='第' + CAST(B.irowno AS NVARCHAR(10)) + '行扫描数量与单据数量不符' FROM dbo.rdrecords09 B
        WHERE B.id IN (SELECT VouchId FROM #Scans)
            AND ISNULL((SELECT SUM(S.iQuantity) FROM #Scans S WHERE S.autoid=B.autoid),0)<>ISNULL(B.iquantity,0);
    IF @msg IS NOT NULL
    BEGIN
        DROP TABLE #Scans;
        RAISERROR(@msg,16,1);
        RETURN;
    END
    UPDATE dbo.rdrecords09 SET cposition=(SELECT MAX(S.cposcode) FROM #Scans S WHERE S.autoid=rdrecords09.autoid)
    WHERE autoid IN (SELECT autoid FROM #Scans WHERE ISNULL(cposcode,'')<>'');
    INSERT INTO dbo.KL_BAR_CbatchLogs(barcode,VouchCode,cvouchtype,csource,dmaketime,cwhcode,cinvcode,iquantity,cbatch)
    SELECT S.cBarCode,H.ccode,@VouchName,'VerifyByPDA',GETDATE(),H.cwhcode,B.cinvcode,S.iQuantity,B.cbatch
    FROM #Scans S INNER JOIN dbo.rdrecords09 B ON B.autoid=S.autoid INNER JOIN dbo.RdRecord09 H ON H.id=B.id
    WHERE ISNULL(S.cBarCode,'')<>'';
    DROP TABLE #Scans;
    SELECT 'OK' AS cFlag,'' AS cResult;
END
GO

-- OtherIn/VerifyByPDA: as s_g_VerifyByPDA, for the other-in voucher (RdRecord08/rdrecords08).
CREATE PROCEDURE dbo.s_g_VerifyRds08ByPDA
    @VerifyDatas XML,
    @VouchName NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @msg NVARCHAR(400);
    DROP TABLE IF EXISTS #Scans;
    SELECT T.c.value('@autoid','BIGINT') AS autoid,T.c.value('@cposcode','NVARCHAR(60)') AS cposcode,T.c.value('@VouchId','BIGINT') AS VouchId,
        T.c.value('@cBarCode','NVARCHAR(350)') AS cBarCode,T.c.value('@iQuantity','DECIMAL(28,6)') AS iQuantity
    INTO #Scans FROM @VerifyDatas.nodes('/Voucher/Details') AS T(c);
    SELECT @msg='扫描行不属于单据:' + CAST(S.autoid AS NVARCHAR(20)) FROM #Scans S
    WHERE NOT EXISTS(SELECT 1 FROM dbo.rdrecords08 B WHERE B.autoid=S.autoid AND B.id=S.VouchId);
    IF @msg IS NULL
        SELECT @msg='第' + CAST(B.irowno AS NVARCHAR(10)) + '行扫描数量与单据数量不符' FROM dbo.rdrecords08 B
        WHERE B.id IN (SELECT VouchId FROM #Scans)
            AND ISNULL((SELECT SUM(S.iQuantity) FROM #Scans S WHERE S.autoid=B.autoid),0)<>ISNULL(B.iquantity,0);
    IF @msg IS NOT NULL
    BEGIN
        DROP TABLE #Scans;
        RAISERROR(@msg,16,1);
        RETURN;
    END
    UPDATE dbo.rdrecords08 SET cposition=(SELECT MAX(S.cposcode) FROM #Scans S WHERE S.autoid=rdrecords08.autoid)
    WHERE autoid IN (SELECT autoid FROM #Scans WHERE ISNULL(cposcode,'')<>'');
    INSERT INTO dbo.KL_BAR_CbatchLogs(barcode,VouchCode,cvouchtype,csource,dmaketime,cwhcode,cinvcode,iquantity,cbatch)
    SELECT S.cBarCode,H.ccode,@VouchName,'VerifyByPDA',GETDATE(),H.cwhcode,B.cinvcode,S.iQuantity,B.cbatch
    FROM #Scans S INNER JOIN dbo.rdrecords08 B ON B.autoid=S.autoid INNER JOIN dbo.RdRecord08 H ON H.id=B.id
    WHERE ISNULL(S.cBarCode,'')<>'';
    DROP TABLE #Scans;
    SELECT 'OK' AS cFlag,'' AS cResult;
END
GO

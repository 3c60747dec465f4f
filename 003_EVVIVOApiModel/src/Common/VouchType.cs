namespace EVVIVO.Api.Model.Common
{
    /// <summary>
    /// 单据类型
    /// </summary>
    public static class VouchType
    {
        /// <summary>
        /// 其他入库单						08
        /// </summary>
        public static string OtherInVouch = "08";

        /// <summary>
        /// 其他出库单						09
        /// </summary>
        public static string OtherOutVouch = "09";

        /// <summary>
        /// 入库调整单						20
        /// </summary>
        public static string AdjustInVouch = "20";

        /// <summary>
        /// 出库调整单						21
        /// </summary>
        public static string AdjustOutVouch = "21";

        /// <summary>
        /// 采购入库单						01
        /// </summary>
        public static string PurchaseIn = "01";

        /// <summary>
        /// 即时凭证							19
        /// </summary>
        public static string PosAdjustVouch = "19";

        /// <summary>
        /// 产品入库单						10
        /// </summary>
        public static string ProductIn = "10";

        /// <summary>
        /// 盘点表							18
        /// </summary>
        public static string CheckVouch = "18";

        /// <summary>
        /// 材料出库单  					11
        /// </summary>
        public static string MaterialOut = "11";

        /// <summary>
        /// 检验入库单					34
        /// </summary>
        public static string QcInput = "34";

        /// <summary>
        /// 形态转换单					15
        /// </summary>
        public static string ShapeChangVouch = "15";

        /// <summary>
        /// 调拨申请单					62
        /// </summary>
        public static string TransRequestVouch = "62";

        /// <summary>
        /// 调拨单							12
        /// </summary>
        public static string TransVouch = "12";

        /// <summary>
        /// 发货单							05
        /// </summary>
        public static string DispatchList = "05";

        /// <summary>
        /// 委外发货单						06
        /// </summary>
        public static string EnDispatchList = "06";

        /// <summary>
        /// 采购订单						57
        /// </summary>
        public static string PurchaseOrder = "57";

        /// <summary>
        /// 到货单							56
        /// </summary>
        public static string ArriveList = "56";

        /// <summary>
        /// 报货单							68
        /// </summary>
        public static string BHAdviseVouch = "68";

        /// <summary>
        /// 采购材料出库						105
        /// </summary>
        public static string CgCld = "105";

        /// <summary>
        /// 采购检验单						103
        /// </summary>
        public static string CgJyd = "103";

        /// <summary>
        /// 出货材料出库						112
        /// </summary>
        public static string ChCld = "112";

        /// <summary>
        /// 产品材料出库						106
        /// </summary>
        public static string Cpcld = "106";

        /// <summary>
        /// 产品检验单						104
        /// </summary>
        public static string CpJyd = "104";

        /// <summary>
        /// 车皮材料出库						111
        /// </summary>
        public static string CThCld = "111";

        /// <summary>
        /// 件配套备料单						47
        /// </summary>
        public static string DecReady = "47";

        /// <summary>
        /// 件配套检验备料单					48
        /// </summary>
        public static string DecReadyQc = "48";

        /// <summary>
        /// 出口订单						125
        /// </summary>
        public static string ExOrder = "125";

        /// <summary>
        /// 出口销售单						120
        /// </summary>
        public static string ExSaleList = "120";

        /// <summary>
        /// 故障退库单						130
        /// </summary>
        public static string FailureBackVouch = "130";

        /// <summary>
        /// 零配件退库单					129
        /// </summary>
        public static string FittingsBackVouch = "129";

        /// <summary>
        /// 费用发票						27
        /// </summary>
        public static string GeneralInvoice = "27";

        /// <summary>
        /// 组明细单						13
        /// </summary>
        public static string GroupVouch = "13";

        /// <summary>
        /// GSP质量通知单					95
        /// </summary>
        public static string GspQDInform = "95";

        /// <summary>
        /// GSP_warnning不良记录单				96
        /// </summary>
        public static string GspQQHB = "96";

        /// <summary>
        /// GSP收货单						94
        /// </summary>
        public static string GspQyCj = "94";

        /// <summary>
        /// GSP入库验收单					98
        /// </summary>
        public static string GspQyRkys = "98";

        /// <summary>
        /// GSP退货验收单					97
        /// </summary>
        public static string GspQyThYs = "97";

        /// <summary>
        /// GSP收货验收单					93
        /// </summary>
        public static string GspVoucher = "93";

        /// <summary>
        /// 进货单							122
        /// </summary>
        public static string IMArriveList = "122";

        /// <summary>
        /// 货位调拨单						51
        /// </summary>
        public static string InvPosition = "51";

        /// <summary>
        /// 拆零单							65
        /// </summary>
        public static string IssueInVouch = "65";

        /// <summary>
        /// 装零单							66
        /// </summary>
        public static string IssueOutVouch = "66";

        /// <summary>
        /// 进厂检验单						115
        /// </summary>
        public static string Jcjyd = "115";

        /// <summary>
        /// 外借出库单						127
        /// </summary>
        public static string LendingOutbound = "127";

        /// <summary>
        /// 要料单							64
        /// </summary>
        public static string MaterialAppealVouch = "64";

        /// <summary>
        /// 材料出库备料						39
        /// </summary>
        public static string MaterialFd = "39";

        /// <summary>
        /// OM订单							999
        /// </summary>
        public static string OmOrder = "999";

        /// <summary>
        /// 配件借用单						128
        /// </summary>
        public static string PartApplyVouch = "128";

        /// <summary>
        /// 配件领用单						131
        /// </summary>
        public static string PartConsumeVouch = "131";

        /// <summary>
        /// 生产订单						99
        /// </summary>
        public static string ProductOrder = "99";

        /// <summary>
        /// 发票							25
        /// </summary>
        public static string PurchaseInvoice = "25";

        /// <summary>
        /// 备料出库						51
        /// </summary>
        public static string QcDispatch = "51";

        /// <summary>
        /// 品检报废单						55
        /// </summary>
        public static string QcScrapVouch = "55";

        /// <summary>
        /// 不良判次						102
        /// </summary>
        public static string QmBlpcl = "102";

        /// <summary>
        /// 检验单							100
        /// </summary>
        public static string QmVoucher = "100";

        /// <summary>
        /// 终检品检						101
        /// </summary>
        public static string QmZj = "101";

        /// <summary>
        /// 收货凭证						123
        /// </summary>
        public static string ReceiptDocument = "123";

        /// <summary>
        /// 红字材料出库单					50
        /// </summary>
        public static string RedMaterialOut = "50";

        /// <summary>
        /// 补货申请						126
        /// </summary>
        public static string ReplenishApply = "126";

        /// <summary>
        /// 状态调整						998
        /// </summary>
        public static string ReserveAdjust = "998";

        /// <summary>
        /// 零售日报表						29
        /// </summary>
        public static string RetailDaily = "29";

        /// <summary>
        /// ROP采购建议					60
        /// </summary>
        public static string ROPCgjh = "60";

        /// <summary>
        /// 销售调拨单					28
        /// </summary>
        public static string SaleMove = "28";

        /// <summary>
        /// 销售订单						124
        /// </summary>
        public static string SaleOrder = "124";

        /// <summary>
        /// 销售出库单						32
        /// </summary>
        public static string SaleOutVouch = "32";

        /// <summary>
        /// 采购、销售结算单					7
        /// </summary>
        public static string SASettleVouch = "7";

        /// <summary>
        /// 报废单							46
        /// </summary>
        public static string ScrapOut = "46";

        /// <summary>
        /// 报废补打单						45
        /// </summary>
        public static string ScrapVouch = "45";

        /// <summary>
        /// 组装拆卸单						14
        /// </summary>
        public static string SepVouch = "14";

        /// <summary>
        /// 专用发票						26
        /// </summary>
        public static string SpecialInvoice = "26";

        /// <summary>
        /// 备货单							121
        /// </summary>
        public static string StockUPList = "121";

        /// <summary>
        /// 退货材料出库						113
        /// </summary>
        public static string ThCld = "113";

        /// <summary>
        /// 调拨单预审						63
        /// </summary>
        public static string TransSimulate = "63";

        /// <summary>
        /// 形态转化单引用					50
        /// </summary>
        public static string VouchRef = "50";

        /// <summary>
        /// 自开票材料出库						110
        /// </summary>
        public static string ZkpCld = "110";
    }
}

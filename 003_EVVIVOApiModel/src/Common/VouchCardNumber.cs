namespace EVVIVO.Api.Model.Common
{
    /// <summary>
    /// Form card numbers. They are compared as strings, so the leading zero counts. They differ
    /// from the other code sets for the same document: other inbound is card 0301, VouchType "08"
    /// and VouchVTID 67.
    /// </summary>
    public static class VouchCardNumber
    {
        /// <summary>
        /// 其他入库单卡号 0301
        /// </summary>
        public static string OtherInVouch = "0301";
        /// <summary>
        /// 其他出库单卡号			      0302
        /// </summary>
        public static string OtherOutVouch = "0302";

        /// <summary>
        /// 即时凭证单卡号		      0313
        /// </summary>
        public static string PosAdjustVouch = "0313";

        /// <summary>
        /// 到货单卡号				      24
        /// </summary>
        public static string PurchaseIn = "24";

        /// <summary>
        /// 产成品入库单卡号		      0411
        /// </summary>
        public static string ProductIn = "0411";

        /// <summary>
        /// 盘点单卡号				      0307
        /// </summary>
        public static string CheckVouch = "0307";

        /// <summary>
        /// 材料出库单卡号			      0412
        /// </summary>
        public static string MaterialOut = "0412";

        /// <summary>
        /// 检验入库单卡号		      0319
        /// </summary>
        public static string QcInput = "0319";

        /// <summary>
        /// 形态转换单卡号		      0305
        /// </summary>
        public static string ShapeChangVouch = "0305";

        /// <summary>
        /// 调拨单申请卡号		      0324
        /// </summary>
        public static string TransRequestVouch = "0324";

        /// <summary>
        /// 调拨单卡号				      0304
        /// </summary>
        public static string TransVouch = "0304";

        /// <summary>
        /// 销售出库单卡号		      0303
        /// </summary>
        public static string SaleOut = "0303";
    }
}

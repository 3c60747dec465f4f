namespace EVVIVO.Api.Model.Common
{
    /// <summary>
    /// Integer type IDs. Compared with a nullable VT_ID such as AssemVouch.Head.VT_ID, a null
    /// equals none of them.
    /// </summary>
    public static class VouchVTID
    {
        /// <summary>
        /// 其他入库单
        /// </summary>
        public static int OtherInVouch = 67;

        /// <summary>
        /// 其他出库单
        /// </summary>
        public static int OtherOutVouch = 85;

        /// <summary>
        /// 即时凭证
        /// </summary>
        public static int PosAdjustVouch = 113;

        /// <summary>
        /// 采购入库单
        /// </summary>
        public static int PurchaseIn = 27;

        /// <summary>
        /// 材料出库单
        /// </summary>
        public static int MaterialOut = 65;

        /// <summary>
        /// 产成品入库单
        /// </summary>
        public static int ProductIn = 63;

        /// <summary>
        /// 销售出库单
        /// </summary>
        public static int SaleOut = 87;

        /// <summary>
        /// 形态转换单
        /// </summary>
        public static int ShapeChange = 91;
        /// <summary>
        /// Transfer document, paired with VouchType "12" and card number 0304.
        /// </summary>
        public static int TransVouch = 89;
    }
}

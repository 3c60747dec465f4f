namespace BriroRen.Models
{
    /// <summary>
    /// 工单信息实体
    /// </summary>
    public class m_ProcdureData
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string DocNO_Order { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureCode { get; set; }

        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureName { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public string cInvStd { get; set; }

        /// <summary>
        /// 成品名字
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 生产数量
        /// </summary>
        public decimal? ProductQty { get; set; }

        /// <summary>
        /// 完成数量
        /// </summary>
        public decimal? OverQty { get; set; }

        /// <summary>
        /// 报废数量
        /// </summary>
        public decimal? Qty_Scrap { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string Free1 { get; set; }

        /// <summary>
        /// 产品批次
        /// </summary>
        public string ProductBatch { get; set; }
    }
}

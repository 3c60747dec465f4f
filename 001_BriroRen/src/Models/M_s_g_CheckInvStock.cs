namespace BriroRen.Models
{
    /// <summary>
    /// 存储过程 s_g_CheckInvStock 返回结果(条码现存量检查)
    /// </summary>
    public class M_s_g_CheckInvStock
    {
        public string cFlag { get; set; }
        public string cResult { get; set; }
        public string cInvCode { get; set; }
        public string cWhCode { get; set; }
        public string cBatch { get; set; }
        /// <summary>
        /// 条码数量
        /// </summary>
        public decimal iQuantity { get; set; }
        /// <summary>
        /// 现存量
        /// </summary>
        public decimal iStockQuantity { get; set; }
    }
}

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 单据条码流水(随单据一起上传,不写入单据)
    /// </summary>
    public class ALLBarCode
    {
        public string cBarCode { get; set; }
        public decimal? iQuantity { get; set; }
        public int? iRowNo { get; set; }
        /// <summary>
        /// 行键,与表体行的 LineKey 对应
        /// </summary>
        public string LineKey { get; set; }
    }
}

using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 生成新条码返回类实体
    /// </summary>
    public class m_CreateNewBarCode
    {
        /// <summary>
        /// 执行标志(1成功,0失败)
        /// </summary>
        public string cFlag { get; set; }
        /// <summary>
        /// 返回消息(失败原因)
        /// </summary>
        public string cResult { get; set; }
        /// <summary>
        /// 生成的新条码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// 存货名称
        /// </summary>
        public string cInvName { get; set; }
        /// <summary>
        /// 存货编码
        /// </summary>
        public string cInvCode { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double iQuantity { get; set; }
        /// <summary>
        /// Weight of the new barcode, kept as decimal while iQuantity is double.
        /// </summary>
        public decimal dWeight { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string cWhCode { get; set; }
        /// <summary>
        /// 存货代码
        /// </summary>
        public string cInvAddCode { get; set; }
        /// <summary>
        /// 打印日期
        /// </summary>
        public string PrintDate { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string cInvStd { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string cBatch { get; set; }
    }
}

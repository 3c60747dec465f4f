using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 获取存货可用量（按先进先出）返回类实体
    /// </summary>
    /// <remarks>获取存货可用量（按先进先出）</remarks>
    public class m_GetInvStockAscByBatch
    {
        /// <summary>
        /// 存货编码
        /// </summary>
        public string cInvCode { get; set; }
        /// <summary>
        /// 存货颜色
        /// </summary>
        public string cFree1 { get; set; }
        /// <summary>
        /// 物料库存现存数量
        /// </summary>
        public decimal iQuantity { get; set; }
        /// <summary>
        /// 批次可用数量
        /// </summary>
        public decimal fAvaQuantity { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string cBatch { get; set; }
        /// <summary>
        /// 批次生成日期
        /// </summary>
        public DateTime? dMdate { get; set; }
        /// <summary>
        /// 批次失效日期
        /// </summary>
        public DateTime? dVDate { get; set; }
        /// <summary>
        /// 存货有效期
        /// </summary>
        public int iMassDate { get; set; }
        /// <summary>
        /// 有效期单位
        /// </summary>
        public int cMassUnit { get; set; }
        /// <summary>
        /// 批次辅计量单位
        /// </summary>
        public string cAssUnit { get; set; }
        /// <summary>
        /// 批次换算率
        /// </summary>
        public decimal iinvexchrate { get; set; }
    }
}

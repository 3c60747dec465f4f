using System;
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    /// <summary>
    /// 仓库批次关系表
    /// </summary>
    public class KL_BAR_CbatchLogs
    {
        /// <summary>
        /// Kept empty so the mapper can create instances.
        /// </summary>
        public KL_BAR_CbatchLogs()
        { }
        /// <summary>
        /// Key filled by the database: inserts leave it out, so a value set here before insert is
        /// not written.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsOnlyIgnoreInsert = true)]
        public Int64 ID { get; set; }
        public string barcode { get; set; }
        /// <summary>
        /// 出库单号
        /// </summary>
        public string VouchCode { get; set; }
        /// <summary>
        /// 出库类型
        /// </summary>
        public string cvouchtype { get; set; }
        /// <summary>
        /// 出库来源
        /// </summary>
        public string csource { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime dmaketime { get; set; }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public string cwhcode { get; set; }
        /// <summary>
        /// Together with cbatch and cwhcode, this records which stock batch the barcode quantity
        /// came from.
        /// </summary>
        public string cinvcode { get; set; }
        /// <summary>
        /// Decimal, so quantities add without floating-point drift.
        /// </summary>
        public Decimal iquantity { get; set; }
        /// <summary>
        /// 物料批次
        /// </summary>
        public string cbatch { get; set; }
        public string cmaker { get; set; }
    }
}

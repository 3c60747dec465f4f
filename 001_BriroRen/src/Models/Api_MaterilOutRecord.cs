using SqlSugar;
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 领料扫码刷单记录对象
    /// </summary>
    public class Api_MaterilOutRecord
    {   
        /// <summary>
        /// 主键
        /// </summary>
        [SugarColumn(IsPrimaryKey = true,IsOnlyIgnoreInsert =true)]
        public long Id { get; set; }

        /// <summary>
        /// 扫码时间
        /// </summary>
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// 产品条码
        /// </summary>
        public string cBarCode { get; set; }

        /// <summary>
        /// 扫描人
        /// </summary>
        public string cUserId { get; set; }
        /// <summary>
        /// 领料物料
        /// </summary>
        public string cInvCode { get; set; }
        /// <summary>
        /// 领料批号
        /// </summary>
        public string cBatch { get; set; }
        /// <summary>
        /// 物料件数
        /// </summary>
        public decimal Weight { get; set; }

        /// <summary>
        /// 领料时间
        /// </summary>
        public DateTime? ConfirmDateTime { get; set; }

        /// <summary>
        /// Department and equipment recorded with each issue scan.
        /// </summary>
        public string cDepCode { get; set; }
        public string EquipCode { get; set; }

        /// <summary>
        /// Free-text note stored with the scan record.
        /// </summary>
        public string Remark { get; set; }
    }
}

using System;

namespace BriroRen.Models
{
    /// <summary>
    /// Header row of a production process plan. Only ID, ProductQty and ProductOverQty are
    /// non-nullable, so a plan can be held before order, line and time fields are filled in.
    /// </summary>
    public class Proc_ProcedurePlanHdr
    {
        /// <summary>
        /// Explicit parameterless constructor, so serializers and the ORM can create the type
        /// without arguments.
        /// </summary>
        public Proc_ProcedurePlanHdr()
        {
        }
        /// <summary>
        /// 计划单ID
        /// </summary>
        public decimal ID { get; set; }
        /// <summary>
        /// 生产方式ID
        /// </summary>
        public decimal? ProductWayID { get; set; }
        /// <summary>
        /// 生产订单ID
        /// </summary>
        public decimal? ID_Order { get; set; }
        /// <summary>
        /// 生产订单编号
        /// </summary>
        public string DocNO_Order { get; set; }
        /// <summary>
        /// 行号
        /// </summary>
        public decimal? RowNO { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string ProductCode { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string ProductStd { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string ProductBatch { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal ProductQty { get; set; }
        /// <summary>
        /// 超产量
        /// </summary>
        public decimal ProductOverQty { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string ProductUnit { get; set; }
        /// <summary>
        /// 生产线编码
        /// </summary>
        public string LineCode { get; set; }
        /// <summary>
        /// 生产线名称
        /// </summary>
        public string LineName { get; set; }
        /// <summary>
        /// 班组编码
        /// </summary>
        public string ClassCode { get; set; }
        /// <summary>
        /// 班组名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string ClassOrgCode { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string ClassOrgName { get; set; }
        /// <summary>
        /// 负责人
        /// </summary>
        public string ChargeUserID { get; set; }
        /// <summary>
        /// 负责人名称
        /// </summary>
        public string ChargeUserName { get; set; }
        /// <summary>
        /// 生产开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// 生产结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// 备注标题
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string CreateUserID { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string CreateUserName { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// Plan document number, kept as a string. The person, team and stock voucher types each
        /// carry a DocNO_Plan string of the same name.
        /// </summary>
        public string DocNO_Plan { get; set; }
        /// <summary>
        /// Nullable flag. Null is a third state apart from false, so readers must test HasValue or
        /// compare with true.
        /// </summary>
        public bool? IsRework { get; set; }
        /// <summary>
        /// 是否小组计划工序
        /// </summary>
        public bool? IsTeam { get; set; }
    }
}

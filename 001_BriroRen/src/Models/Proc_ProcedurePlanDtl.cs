/*
 * Holds one detail row of a plan as plain properties; the empty constructor sets nothing, so every
 * field starts at its type's default.
 */
using System;
using System.Web;
using SqlSugar;
namespace BriroRen.Models
{
    public class Proc_ProcedurePlanDtl
    {
        public Proc_ProcedurePlanDtl()
        {

        }
        /// <summary>
        /// ID, PID, ProductWayID, ProcedureID and RowNO are decimals rather than integer types, and
        /// each starts at 0 on a new object.
        /// </summary>
        public decimal ID { get; set; }

        public decimal PID { get; set; }

        public decimal ProductWayID { get; set; }

        public decimal ProcedureID { get; set; }

        public string ProcedureCode { get; set; }

        public string ProcedureName { get; set; }

        public string ProcedureDesc { get; set; }

        public decimal OverQty { get; set; }

        public decimal UnOverQty { get; set; }

        public string OrgCode { get; set; }

        public string cDepCode { get; set; }

        public string cDepName { get; set; }

        /// <summary>
        /// WorkTime and WorkFee are nullable while MatFee and TaxRate are not, so only the first
        /// two can tell an unset value from 0.
        /// </summary>
        public decimal? WorkTime { get; set; }

        public string WorkTimeUnit { get; set; }

        public decimal? WorkFee { get; set; }

        public decimal MatFee { get; set; }

        public string WorkFeeUnit { get; set; }

        public decimal TaxRate { get; set; }

        public string CheckType { get; set; }

        public string ReportType { get; set; }

        public decimal RowNO { get; set; }

        public string IP { get; set; }

        public decimal UseQty { get; set; }

        public string Remark { get; set; }

        public string SVendorCode { get; set; }

        /// <summary>
        /// The Is flags are nullable bools, giving three states: true, false, and null for not set.
        /// </summary>
        public bool? IsDA { get; set; }

        public bool? IsSchedule { get; set; }

        public bool? IsCheck { get; set; }

        public bool? IsActive { get; set; }

        public bool? IsWoke { get; set; }

        public bool? IsWoke_EX { get; set; }

        public bool? IsAuto { get; set; }

        public bool? IsOnline { get; set; }

        public bool? IsSpecial { get; set; }

        public bool? IsFee { get; set; }

        public bool? IsSub { get; set; }

        public bool? IsBFF { get; set; }

        public bool? IsQualityCheck { get; set; }

        public bool? IsFirstCheck { get; set; }

        /// <summary>
        /// Creation and update details: user id and name strings plus nullable times.
        /// </summary>
        public string CreateUserID { get; set; }

        public string CreateUserName { get; set; }

        public DateTime? CreateTime { get; set; }

        public string UpdateUserID { get; set; }

        public string UpdateUserName { get; set; }

        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// The Qty_ counters are non-nullable decimals, each starting at 0.
        /// </summary>
        public decimal Qty_Quallified{ get; set; }

        public decimal Qty_Repair{ get; set; }

        public decimal Qty_Scrap{ get; set; }

        public decimal Qty_Out{ get; set; }

        public decimal Qty_InQuallified { get; set; }

        public decimal Qty_InUnQuallified { get; set; }

        public decimal Qty_Receive { get; set; }
    }
}

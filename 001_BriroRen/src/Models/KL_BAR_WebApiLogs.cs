/*
 * Holds one log record as plain properties: call names, parameter text, timings, user and voucher
 * details, results and exception text.
 */
using System;
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    public class KL_BAR_WebApiLogs
    {
        public KL_BAR_WebApiLogs()
        { }
        /// <summary>
        /// SqlSugar treats ID as the primary key and leaves it out of INSERT statements, so a value
        /// set here before an insert is not written.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsOnlyIgnoreInsert = true)]
        public Int64 ID { get; set; }
        public string Controller { get; set; }
        public string Action { get; set; }
        public string ActionParms { get; set; }
        public DateTime CreateDateTime { get; set; }
        /// <summary>
        /// The start, end and cost fields are nullable, so null marks a value not yet recorded,
        /// while CreateDateTime is non-nullable and starts at DateTime.MinValue.
        /// </summary>
        public DateTime? ExecStartTime { get; set; }
        public DateTime? ExecEndTime { get; set; }
        public double? ExecCostTime { get; set; }
        public string UserID { get; set; }
        public string BusCode { get; set; }
        public string BusName { get; set; }
        public string VouchCode { get; set; }
        public long? VouchID { get; set; }
        public bool? ExecFlag { get; set; }
        public string ExecResult { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
        public string cMemo { get; set; }
        public string DeviceMAC { get; set; }
    }
}

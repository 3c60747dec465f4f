/*
 * Holds one material row for a procedure as plain properties with no logic.
 */
using System.Web;
using SqlSugar;
namespace BriroRen.Models
{
    public class Procedure_Mat
    {
        public decimal ProcedureID { get; set; }
        public string ProductCode { get; set; }
        public string ProductTypeCode { get; set; }
        public string ProductType { get; set; }
        public decimal UseQty { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// BaseQtyN and BaseQtyD are separate decimals, both 0 on a new object; nothing here
        /// combines them.
        /// </summary>
        public decimal BaseQtyN { get; set; }
        public decimal BaseQtyD { get; set; }
        public string cDepCode { get; set; }
        public string cWhCode { get; set; }
        public bool bWhPos { get; set; }
        public string cWorkCode { get; set; }
        public string cInvCode { get; set; }
        public string cInvAddCode { get; set; }
        public string cInvName { get; set; }
        public string cInvStd { get; set; }
        public string cInvCCode { get; set; }
        /// <summary>
        /// State is an int and VertifyPerson a string; neither is checked here.
        /// </summary>
        public int State { get; set; }
        public string VertifyPerson { get; set; }
    }
}

/*
 * Flat row that carries document-level fields (cAMNo, cMaker, dDate, cRdCode, cWhCode) beside
 * inventory fields (item, batch, colour, units and the ten free fields) in one object. Several
 * names match OtherIn.Head and OtherIn.Body, but two need care when copied there. dDate is
 * nullable while OtherIn.Head.dDate is not. iinvexchrate is double while OtherIn.Body.iinvexchrate
 * is decimal?, which C# converts only with an explicit cast.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 配料单(留样入库用)
    /// </summary>
    public class KL_BAR_AssignMaterialMain
    {
        public int iMassDate { get; set; }
        public string cAMNo { get; set; }
        public string cMaker { get; set; }
        public DateTime? dDate { get; set; }
        public string cRdCode { get; set; }
        public string cRdName { get; set; }
        public string cWhCode { get; set; }
        public string cWhName { get; set; }
        public bool bWhPos { get; set; }
        public string cHandler { get; set; }
        public string cCloser { get; set; }
        public string cBatch { get; set; }
        public int MoDId { get; set; }
        public string MoCode { get; set; }
        /// <summary>
        /// Three separate quantities are kept (iInvQuantity, FinishWeight, Qty). Nothing here ties
        /// one to another, so each must be read from its own column.
        /// </summary>
        public decimal iInvQuantity { get; set; }
        public decimal FinishWeight { get; set; }
        public string cInvCode { get; set; }
        public string cInvAddCode { get; set; }
        public string cInvName { get; set; }
        public string cInvStd { get; set; }
        public string cInvCCode { get; set; }
        public decimal Qty { get; set; }
        public string InvColorType { get; set; }
        public string InvColor { get; set; }
        public string InvColorValue { get; set; }
        public string cAssUnit { get; set; }
        /// <summary>
        /// ComputationUnit.iChangRate is a float column, as in m_TransVouchData.
        /// </summary>
        public double iinvexchrate { get; set; }
        public string cFree1 { get; set; }
        public string cFree2 { get; set; }
        public string cFree3 { get; set; }
        public string cFree4 { get; set; }
        public string cFree5 { get; set; }
        public string cFree6 { get; set; }
        public string cFree7 { get; set; }
        public string cFree8 { get; set; }
        public string cFree9 { get; set; }
        public string cFree10 { get; set; }
    }
}

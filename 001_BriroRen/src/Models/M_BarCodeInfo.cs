/*
 * Holds the values gathered for one barcode as plain properties with no logic: stock, warehouse,
 * position, unit, batch, free-item, date and source fields. Callers fill and read them directly,
 * and the class keeps no two fields in step.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 解析条码
    /// </summary>
    public class M_BarCodeInfo
    {
        public decimal CurrentStockQty { get; set; }
        public string cAssComUnitCode { get; set; }
        public bool bfree1 { get; set; }
        public string cWhCode { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it starts at DateTime.MinValue, while edEDate beside it is a
        /// string and dVdate and dMdate below are nullable.
        /// </summary>
        public DateTime dEDate { get; set; }
        public string edEDate { get; set; }
        public string cWhName { get; set; }
        public bool bWhPos { get; set; }
        public string cPosCode { get; set; }
        public string cPosName { get; set; }
        public string cComUnitCode { get; set; }
        public string cComUnitName { get; set; }
        public string cBatch { get; set; }

        /// <summary>
        /// A second batch string next to cBatch; the class does not link the two.
        /// </summary>
        public string OldBatch { get; set; }
        public string cBarCode { get; set; }
        public string cInvCode { get; set; }
        public string cSTComUnitCode { get; set; }
        public string cSTComUnitName { get; set; }
        /// <summary>
        /// Each iinvexchrate field is a decimal that starts at 0, so dividing by one that was never
        /// set throws DivideByZeroException.
        /// </summary>
        public decimal STiinvexchrate { get; set; }
        public string cProductUnitCode { get; set; }
        public string cProductUnitName { get; set; }
        public decimal PDiinvexchrate { get; set; }
        public string cPUComUnitCode { get; set; }
        public string cPUComUnitName { get; set; }
        public decimal PUiinvexchrate { get; set; }
        public string cSAComUnitCode { get; set; }
        public string cSAComUnitName { get; set; }
        public decimal SAiinvexchrate { get; set; }
        public string cInvStd { get; set; }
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
        public decimal qty { get; set; }
        public decimal BarCodeWeight { get; set; }
        public decimal iNum { get; set; }
        public decimal Num { get; set; }
        /// <summary>
        /// PackSize is a double while qty, iNum and Num are decimal, so arithmetic mixing them
        /// needs an explicit cast.
        /// </summary>
        public double PackSize { get; set; }
        public string cGroupCode { get; set; }
        public string cGroupName { get; set; }
        public string cInvAddCode { get; set; }
        public int iMassdate { get; set; }
        public DateTime? dVdate { get; set; }
        /// <summary>
        /// Typed int despite the c prefix, like iMassdate above.
        /// </summary>
        public int cMassUnit { get; set; }
        public DateTime? dMdate { get; set; }
        public string cSrcCode { get; set; }
        public string cSrcVouchType { get; set; }
        public int cSrcSubID { get; set; }
        public string cSN { get; set; }
        public bool bPropertyCheck { get; set; }
        public string InvPosCode { get; set; }
        public string InvPosName { get; set; }
        public string InvWhCode { get; set; }
        public string InvWhName { get; set; }
        public string cInvCCode { get; set; }
        public string cTVCode { get; set; }
        public string InvColorType { get; set; }
        public string InvColor { get; set; }
        public string InvColorValue { get; set; }
        public string cDefine11 { get; set; }
        /// <summary>
        /// boxCount, branchCount, weight and iPosStockQty are strings, unlike the decimal
        /// CurrentStockQty, so any arithmetic on them needs parsing first.
        /// </summary>
        public string boxCount { get; set; }

        public string branchCount { get; set; }
        public string weight { get; set; }
        public string iPosStockQty { get; set; }
    }
}

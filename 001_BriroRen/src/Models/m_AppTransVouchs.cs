/*
 * Flat row holding a transfer-request header (code, out and in warehouses, departments,
 * cIRdCode/cORdCode, approvers) together with one of its lines and that line's quantities. The
 * warehouse, department and code fields carry the same names as in WhTrans.Head, and the item and
 * free fields match WhTrans.Body.
 */
namespace BriroRen.Models
{
    /// <summary>
    /// 调拨申请单(已审核)及其剩余可调拨数量
    /// </summary>
    public class m_AppTransVouchs
    {
        public string cTVCode { get; set; }
        public string cOWhCode { get; set; }
        public string cOWhName { get; set; }
        public bool bOWhPos { get; set; }
        public string cIWhCode { get; set; }
        public string cIWhName { get; set; }
        public bool bIWhPos { get; set; }
        public string cODepCode { get; set; }
        public string cIDepCode { get; set; }
        public string cIRdCode { get; set; }
        public string cIRdName { get; set; }
        public string cORdCode { get; set; }
        public string cORdName { get; set; }
        public string cVerifyPerson { get; set; }
        public string capprovar { get; set; }
        /// <summary>
        /// Spellings mix TV and Tv (iTVChkNum beside iTvChkQuantity), so case-sensitive mapping
        /// must use each one exactly.
        /// </summary>
        public decimal iTVChkNum { get; set; }
        public decimal iTvChkQuantity { get; set; }
        public decimal iTVSumNum { get; set; }
        public decimal iTvSumQuantity { get; set; }
        public decimal iTVLeftNum { get; set; }
        public decimal iTVLeftQuantity { get; set; }
        public decimal iinvexchrate { get; set; }
        public int autoID { get; set; }
        public string cInvCode { get; set; }
        public string cInvName { get; set; }
        public string cInvStd { get; set; }
        public string cInvAddCode { get; set; }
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
        /// <summary>
        /// WhTrans.Body calls the batch cTVBatch, so copying by name alone leaves it unset there.
        /// </summary>
        public string cBatch { get; set; }
    }
}

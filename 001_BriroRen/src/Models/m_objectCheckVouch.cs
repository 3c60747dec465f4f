/*
 * Each row adds one count-sheet line to the inherited result fields. iQuantity and iNum are
 * non-nullable and read 0 when no line data was filled.
 */
namespace BriroRen.Models
{
    /// <summary>
    /// 盘点单数据:失败时只有 cFlag/cResult,成功时每行带盘点单表体
    /// </summary>
    public class m_objectCheckVouch : m_ProcCommonResult
    {
        public int autoID { get; set; }
        public int iRowNo { get; set; }
        public string cInvCode { get; set; }
        public string cInvName { get; set; }
        /// <summary>
        /// This is spelled cComunitCode while the name beside it is cComUnitName, so a
        /// case-sensitive mapper needs the exact spelling of each.
        /// </summary>
        public string cComunitCode { get; set; }
        public string cComUnitName { get; set; }
        public string cInvAddCode { get; set; }
        public string cInvStd { get; set; }
        public string cBatch { get; set; }
        public string cDepCode { get; set; }
        public string cDepName { get; set; }
        public decimal iQuantity { get; set; }
        public string cWhCode { get; set; }
        public string cWhName { get; set; }
        public decimal iNum { get; set; }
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

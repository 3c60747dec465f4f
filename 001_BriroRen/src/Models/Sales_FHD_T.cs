/*
 * Header row of a dispatch note, carrying customer, department, salesperson and address fields. A
 * SaleOut.Head can take dlid into cDLCode, since an int widens to long? implicitly.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 发货单表头(Sales_FHD_T),表体见 Sales_FHD_W;另带销售类型的默认出库类别
    /// </summary>
    public class Sales_FHD_T
    {
        /// <summary>
        /// Dispatch note id; the lines in Sales_FHD_W point back to it through dlid.
        /// </summary>
        public int dlid { get; set; }
        public string cdlcode { get; set; }
        /// <summary>
        /// This date is nullable, unlike OtherIn.Head.dDate, so a missing date must be replaced
        /// before it is copied into a sale-out head.
        /// </summary>
        public DateTime? ddate { get; set; }
        public string cbustype { get; set; }
        public string cstcode { get; set; }
        public string ccuscode { get; set; }
        public string ccusabbname { get; set; }
        public string ccusname { get; set; }
        public string cdepcode { get; set; }
        public string cdepname { get; set; }
        public string cpersoncode { get; set; }
        public string cpersonname { get; set; }
        public string csocode { get; set; }
        public string cshipaddress { get; set; }
        public string caddcode { get; set; }
        public string cinvoicecompany { get; set; }
        /// <summary>
        /// This is bool here but bool? on SaleOut.Body, so it converts implicitly in that direction
        /// only.
        /// </summary>
        public bool bneedbill { get; set; }
        public bool breturnflag { get; set; }
        public string cmemo { get; set; }
        public string cmaker { get; set; }
        public string cverifier { get; set; }
        public string ufts { get; set; }
        public string DefaultRdCode { get; set; }
        public string DefaultRdName { get; set; }
    }
}

/*
 * Flat row of a sale-out body, one object per line, tied to its header by id. Its columns match
 * SaleOut.Body in the API model by name when case is ignored, but the types do not always agree.
 * Every numeric property is non-nullable and starts at 0 in a new object, while the two dates
 * start as null.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 销售出库单子表(KCSaleOutB),表头见 KCSaleOutH;属性名与视图列名一致
    /// </summary>
    public class KCSaleOutB
    {
        /// <summary>
        /// Header id (KCSaleOutH.id).
        /// </summary>
        public long id { get; set; }
        public long autoid { get; set; }
        public int irowno { get; set; }
        public string cinvcode { get; set; }
        public string cinvaddcode { get; set; }
        public string cinvname { get; set; }
        public string cinvstd { get; set; }
        public string cinvm_unit { get; set; }
        public string cbatch { get; set; }
        public string cposition { get; set; }
        public string cposname { get; set; }
        public string cfree1 { get; set; }
        public string cfree2 { get; set; }
        public string cfree3 { get; set; }
        public string cfree4 { get; set; }
        public string cfree5 { get; set; }
        public string cfree6 { get; set; }
        public string cfree7 { get; set; }
        public string cfree8 { get; set; }
        public string cfree9 { get; set; }
        public string cfree10 { get; set; }
        public decimal iquantity { get; set; }
        public decimal inum { get; set; }
        public decimal inquantity { get; set; }
        public decimal innum { get; set; }
        public string cassunit { get; set; }
        /// <summary>
        /// This is decimal here, the same as the rate SaleOut.Body inherits, so it copies across
        /// without a cast.
        /// </summary>
        public decimal iinvexchrate { get; set; }
        public DateTime? dmadedate { get; set; }
        public DateTime? dvdate { get; set; }
        public int idlsid { get; set; }
        public string cbdlcode { get; set; }
        public int iorderdid { get; set; }
        public string iordercode { get; set; }
        public int iorderseq { get; set; }
        public string cbdefine8 { get; set; }
        public string cbdefine9 { get; set; }
        public string cbmemo { get; set; }
        public double cdefine26 { get; set; }
        public double cdefine27 { get; set; }
        public string cdefine33 { get; set; }
        /// <summary>
        /// This is int here but short? on SaleOut.Body, so copying it there needs an explicit
        /// narrowing cast.
        /// </summary>
        public int iposflag { get; set; }
        public string corufts { get; set; }
    }
}

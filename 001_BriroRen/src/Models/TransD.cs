/*
 * Carries one wide row of values as public auto-properties, with no logic or checks between
 * fields. Non-nullable numbers and bools read 0 or false when unset, and the many DateTime? fields
 * read null. Several names match fields in Sales_FHD_W but differ in type, such as cinvdefine15,
 * cdefine36 and irowno, so mapping between the two classes needs explicit conversions rather than
 * a straight member copy.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class TransD
    {
        public string cinvname { get; set; }

        public string cinvaddcode { get; set; }

        public string creplaceitem { get; set; }

        public string cinvstd { get; set; }

        public string cposition { get; set; }

        public string cinvccode { get; set; }

        public string cinvm_unit { get; set; }

        public string cinvdefine1 { get; set; }

        public string cinvdefine2 { get; set; }

        public string cinvdefine3 { get; set; }

        public string cinvdefine4 { get; set; }

        public string cinvdefine5 { get; set; }

        public string cinvdefine6 { get; set; }

        public string cinvdefine7 { get; set; }

        public string cinvdefine8 { get; set; }

        public string cinvdefine9 { get; set; }

        public string cinvdefine10 { get; set; }

        /// <summary>
        /// cinvdefine11 and cinvdefine12 are ints, so a missing value reads as 0.
        /// </summary>
        public int cinvdefine11 { get; set; }

        public int cinvdefine12 { get; set; }

        /// <summary>
        /// cinvdefine13 and cinvdefine14 are doubles with binary rounding, the same as in
        /// Sales_FHD_W.
        /// </summary>
        public double cinvdefine13 { get; set; }

        public double cinvdefine14 { get; set; }

        /// <summary>
        /// cinvdefine15 and cinvdefine16 are DateTime? here but strings in Sales_FHD_W. Converting
        /// a string with DateTime.Parse throws on text that is not a date.
        /// </summary>
        public DateTime? cinvdefine15 { get; set; }

        public DateTime? cinvdefine16 { get; set; }

        /// <summary>
        /// iid, rdsid, id, itrids and autoid are plain ints that default to 0 when unassigned.
        /// </summary>
        public int iid { get; set; }

        public double igrossweight { get; set; }

        public double inetweight { get; set; }

        public string ctvbatch { get; set; }

        /// <summary>
        /// itvnum, itvquantity and the cost and price fields are decimals, so sums of them keep
        /// exact base-ten digits.
        /// </summary>
        public decimal itvnum { get; set; }

        public decimal iinvexchrate { get; set; }

        public decimal itvquantity { get; set; }

        public decimal itvacost { get; set; }

        public decimal itvaprice { get; set; }

        public decimal itvpcost { get; set; }

        public decimal itvpprice { get; set; }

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

        public string cinva_unit { get; set; }

        public string ctvcode { get; set; }

        public string cinvcode { get; set; }

        public int rdsid { get; set; }

        public int id { get; set; }

        public int itrids { get; set; }

        public string cbarcode { get; set; }

        public string cassunit { get; set; }

        public DateTime? ddisdate { get; set; }

        public int autoid { get; set; }

        public string cdefine22 { get; set; }

        public string cdefine23 { get; set; }

        public string cdefine24 { get; set; }

        public string cdefine25 { get; set; }

        /// <summary>
        /// cdefine26 and cdefine27 are doubles, and cdefine34 and cdefine35 below are ints.
        /// </summary>
        public double cdefine26 { get; set; }

        public double cdefine27 { get; set; }

        public string cdefine28 { get; set; }

        public string cdefine29 { get; set; }

        public string cdefine30 { get; set; }

        public string cdefine31 { get; set; }

        public string cdefine32 { get; set; }

        public string cdefine33 { get; set; }

        public int cdefine34 { get; set; }

        public int cdefine35 { get; set; }

        /// <summary>
        /// cdefine36 and cdefine37 are DateTime? here, while Sales_FHD_W declares them as strings.
        /// </summary>
        public DateTime? cdefine36 { get; set; }

        public DateTime? cdefine37 { get; set; }

        public string citemcode { get; set; }

        public int impoids { get; set; }

        public string citem_class { get; set; }

        public decimal fsalecost { get; set; }

        public decimal fsaleprice { get; set; }

        public string cname { get; set; }

        public string citemcname { get; set; }

        public int imassdate { get; set; }

        public DateTime? dmadedate { get; set; }

        public string corufts { get; set; }

        public string cbvencode { get; set; }

        public string cinvouchcode { get; set; }

        public string cinvouchtype { get; set; }

        public string cvenname { get; set; }

        public string cmassunit { get; set; }

        /// <summary>
        /// issodid is a string while issotype and isoseq are ints. idsodid below follows the same
        /// pattern.
        /// </summary>
        public string issodid { get; set; }

        public int issotype { get; set; }

        public string csocode { get; set; }

        public int isoseq { get; set; }

        public string csdemandmemo { get; set; }

        public string idsodid { get; set; }

        public int idsotype { get; set; }

        public string cdsocode { get; set; }

        public int idsoseq { get; set; }

        public string cddemandmemo { get; set; }

        public string comcode { get; set; }

        public string cmocode { get; set; }

        public string invcode { get; set; }

        public string invname { get; set; }

        public int imoseq { get; set; }

        public int iomids { get; set; }

        public int imoids { get; set; }

        public bool bcosting { get; set; }

        public string cinposcode { get; set; }

        public string cinposname { get; set; }

        public string coutposcode { get; set; }

        public string coutposname { get; set; }

        public string cvmivencode { get; set; }

        public string cvmivenname { get; set; }

        public int iinvsncount { get; set; }

        /// <summary>
        /// iuninvsncount is a decimal while iinvsncount is an int, so comparing the two needs a
        /// conversion.
        /// </summary>
        public decimal iuninvsncount { get; set; }

        public int iexpiratdatecalcu { get; set; }

        public string cexpirationdate { get; set; }

        public DateTime? dexpirationdate { get; set; }

        /// <summary>
        /// The cbatchproperty family has the same mix as in Sales_FHD_W: five decimals, four
        /// strings and one nullable DateTime.
        /// </summary>
        public decimal cbatchproperty1 { get; set; }

        public decimal cbatchproperty2 { get; set; }

        public decimal cbatchproperty3 { get; set; }

        public decimal cbatchproperty4 { get; set; }

        public decimal cbatchproperty5 { get; set; }

        public string cbatchproperty6 { get; set; }

        public string cbatchproperty7 { get; set; }

        public string cbatchproperty8 { get; set; }

        public string cbatchproperty9 { get; set; }

        public DateTime? cbatchproperty10 { get; set; }

        public string cciqbookcode { get; set; }

        public string cbmemo { get; set; }

        public string cbinvsn { get; set; }

        /// <summary>
        /// irowno is an int here but a long in Sales_FHD_W. Moving a value from there into this
        /// field needs an explicit cast that can overflow above 2,147,483,647.
        /// </summary>
        public int irowno { get; set; }

        public string strowguid { get; set; }

        public int vmiveniid { get; set; }

        public int bveniid { get; set; }

        public string cbsourcecodels { get; set; }

        public string cmolotcode { get; set; }

        public string cinvouchercode { get; set; }

        public int cinvoucherlineid { get; set; }

        public string cinvouchertype { get; set; }

        public string cbsysbarcode { get; set; }

        public decimal iavaquantity { get; set; }

        /// <summary>
        /// iavanum is a string while iavaquantity is a decimal, so iavanum must be parsed before
        /// any arithmetic.
        /// </summary>
        public string iavanum { get; set; }

        public decimal ipresent { get; set; }

        public decimal ipresentnum { get; set; }

        /// <summary>
        /// csyssourceautoid is a string while autoid is an int, so matching the two needs a
        /// conversion.
        /// </summary>
        public string csyssourceautoid { get; set; }
    }
}

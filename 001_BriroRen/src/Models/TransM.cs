/*
 * Carries one header row of values as public auto-properties with no behaviour. The custom cdefine
 * fields mix strings, ints, a double and nullable dates, so each must be read by its own type.
 * Dates are DateTime?, so unset dates are null, while int counters and states read 0 when unset.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class TransM
    {
        public DateTime? dtvdate { get; set; }

        public string ctvcode { get; set; }

        public string codepcode { get; set; }

        public string csysbarcode { get; set; }

        public string cidepcode { get; set; }

        public string cirdcode { get; set; }

        /// <summary>
        /// id and vt_id are ints that default to 0, so an unset id cannot be told from a real 0.
        /// </summary>
        public int id { get; set; }

        public int vt_id { get; set; }

        public string cverifyperson { get; set; }

        public DateTime? dverifydate { get; set; }

        public string csource { get; set; }

        public string ctvmemo { get; set; }

        public string cpersoncode { get; set; }

        public string cdefine1 { get; set; }

        public string cdefine2 { get; set; }

        public string cdefine3 { get; set; }

        /// <summary>
        /// cdefine4 and cdefine6 are DateTime?, cdefine5 is an int, and cdefine7 is a double, while
        /// cdefine1 to 3 and 8 to 10 are strings.
        /// </summary>
        public DateTime? cdefine4 { get; set; }

        public int cdefine5 { get; set; }

        public DateTime? cdefine6 { get; set; }

        public double cdefine7 { get; set; }

        public string cdefine9 { get; set; }

        public string cdefine8 { get; set; }

        public string cdefine10 { get; set; }

        public string ctranrequestcode { get; set; }

        public int iproorderid { get; set; }

        public string caccounter { get; set; }

        public string cmaker { get; set; }

        public string cdepname { get; set; }

        public string cpersonname { get; set; }

        public string cdepname_1 { get; set; }

        public string crdname { get; set; }

        public string crdname_1 { get; set; }

        public string cordertype { get; set; }

        public string cowhcode { get; set; }

        public string ciwhcode { get; set; }

        public string cwhname { get; set; }

        public string cwhname_1 { get; set; }

        public string cpspcode { get; set; }

        public string cinvname { get; set; }

        public string cmpocode { get; set; }

        /// <summary>
        /// iquantity is a double here but a decimal in Sales_FHD_W, so copying between them needs a
        /// cast that may change the last digits.
        /// </summary>
        public double iquantity { get; set; }

        /// <summary>
        /// btransflag is an int while itransflag below is a string. The two are separate values
        /// that this class does not keep in step.
        /// </summary>
        public int btransflag { get; set; }

        public string cdefine11 { get; set; }

        public string cdefine12 { get; set; }

        public string cdefine13 { get; set; }

        public string cdefine14 { get; set; }

        /// <summary>
        /// cdefine15 is an int and cdefine16 a double, while cdefine11 to cdefine14 are strings.
        /// </summary>
        public int cdefine15 { get; set; }

        public double cdefine16 { get; set; }

        public string itransflag { get; set; }

        public string cversion { get; set; }

        public int bomid { get; set; }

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

        public string ufts { get; set; }

        public string cordcode { get; set; }

        public string cmodifyperson { get; set; }

        public DateTime? dmodifydate { get; set; }

        public DateTime? dnmaketime { get; set; }

        public DateTime? dnmodifytime { get; set; }

        public DateTime? dnverifytime { get; set; }

        /// <summary>
        /// ireturncount, iverifystate and iswfcontrolled are ints that read 0 when unset, and
        /// nothing here limits their ranges.
        /// </summary>
        public int ireturncount { get; set; }

        public int iverifystate { get; set; }

        public int iswfcontrolled { get; set; }

        public string chinvsn { get; set; }

        public string cbustype { get; set; }

        public string csourcecodels { get; set; }

        /// <summary>
        /// iPrintCount is an int that starts at 0. This class never increments it.
        /// </summary>
        public int iPrintCount { get; set; }

        public string csourceguid { get; set; }

        public string cCurrentAuditor { get; set; }

        public string cofactorycode { get; set; }

        public string cofactoryname { get; set; }

        public string cifactorycode { get; set; }

        public string cifactoryname { get; set; }

        public string csyssource { get; set; }

        public string csyssourceid { get; set; }
    }
}

/*
 * Holds one flat record of header values as public get and set properties, with no constructor,
 * checks or other logic, so callers may fill, read or overwrite fields in any order. On a new
 * object the string and nullable DateTime properties start as null, while the int, long, double,
 * decimal and bool properties start at zero or false. For those value-type fields a stored zero or
 * false cannot be told apart from a value that was never set.
 */
using System;
using System.Web;
using SqlSugar;
namespace BriroRen.Models
{
    public class KCSaleOutH
    {
        /// <summary>
        /// A 64-bit whole number, so it covers values beyond the int range used by fields such as
        /// vt_id.
        /// </summary>
        public long id { get; set; }

        public int brdflag { get; set; }

        public string cvouchtype { get; set; }

        public string csysbarcode { get; set; }

        public string cvouchname { get; set; }

        public string cbustype { get; set; }

        public string cbuscode { get; set; }

        /// <summary>
        /// A double, so quantities are binary floating point: adding 0.1 and 0.2 gives
        /// 0.30000000000000004, unlike the decimal febweight further down, which keeps base-10
        /// values exact.
        /// </summary>
        public double imquantity { get; set; }

        /// <summary>
        /// Nullable, so null marks an unset date; every date in this record is a DateTime? in the
        /// same way, none is a plain DateTime.
        /// </summary>
        public DateTime? darvdate { get; set; }

        public string cchkcode { get; set; }

        public DateTime? dchkdate { get; set; }

        public string cchkperson { get; set; }

        public int vt_id { get; set; }

        public bool bisstqc { get; set; }

        public string csource { get; set; }

        public string cwhcode { get; set; }

        public string cwhname { get; set; }

        public DateTime? ddate { get; set; }

        public string ccode { get; set; }

        public string crdcode { get; set; }

        public string crdname { get; set; }

        public string cdepcode { get; set; }

        public string cdepname { get; set; }

        public string cpersoncode { get; set; }

        public string cpersonname { get; set; }

        public string cstcode { get; set; }

        public string cstname { get; set; }

        public string ccuscode { get; set; }

        public string ccusabbname { get; set; }

        public string ccusperson { get; set; }

        public string ccusphone { get; set; }

        public string ccusname { get; set; }

        public string ccushand { get; set; }

        public string ccusaddress { get; set; }

        public string contactphone { get; set; }

        public string contactmobile { get; set; }

        public string cpsnophone { get; set; }

        public string cpsnmobilephone { get; set; }

        public string cdeliverunit { get; set; }

        public string ccontactname { get; set; }

        public string cmobilephone { get; set; }

        public string cofficephone { get; set; }

        public string cvencode { get; set; }

        public string cordercode { get; set; }

        /// <summary>
        /// Typed long despite the c prefix, so it holds only whole numbers and starts at 0, not
        /// null; cdlcode below works the same way.
        /// </summary>
        public long cbillcode { get; set; }

        public long cdlcode { get; set; }

        public string cmemo { get; set; }

        public string cmaker { get; set; }

        public string caccounter { get; set; }

        /// <summary>
        /// Typed int, so it starts at 0 and holds no text.
        /// </summary>
        public int cvenabbname { get; set; }

        public string chandler { get; set; }

        /// <summary>
        /// The cdefine fields do not share one type: 1 to 3 and 8 to 14 are strings, 4 and 6
        /// nullable dates, 5 and 15 int, 7 and 16 double, so code that walks them by number must
        /// handle each type separately.
        /// </summary>
        public string cdefine1 { get; set; }

        public string cdefine2 { get; set; }

        public string cdefine3 { get; set; }

        public DateTime? cdefine4 { get; set; }

        public int cdefine5 { get; set; }

        public DateTime? cdefine6 { get; set; }

        public double cdefine7 { get; set; }

        public string cdefine8 { get; set; }

        public string cdefine9 { get; set; }

        public string cdefine10 { get; set; }

        public string cdefine11 { get; set; }

        public string cdefine12 { get; set; }

        public string cdefine13 { get; set; }

        public string cdefine14 { get; set; }

        public int cdefine15 { get; set; }

        public double cdefine16 { get; set; }

        /// <summary>
        /// Stored as text; the class does no conversion on it.
        /// </summary>
        public string ufts { get; set; }

        public DateTime? dveridate { get; set; }

        public string gspcheck { get; set; }

        public bool bpufirst { get; set; }

        public bool biafirst { get; set; }

        public string isalebillid { get; set; }

        public string cshipaddress { get; set; }

        public string caddcode { get; set; }

        public bool bislsquery { get; set; }

        /// <summary>
        /// ireturncount, iverifystate and iswfcontrolled are non-nullable ints, so each starts at
        /// 0.
        /// </summary>
        public int ireturncount { get; set; }

        public int iverifystate { get; set; }

        public int iswfcontrolled { get; set; }

        public string cmodifyperson { get; set; }

        public DateTime? dmodifydate { get; set; }

        public DateTime? dnmaketime { get; set; }

        public DateTime? dnmodifytime { get; set; }

        public DateTime? dnverifytime { get; set; }

        public int bomfirst { get; set; }

        public string cusiid { get; set; }

        public string chinvsn { get; set; }

        public int iflowid { get; set; }

        public string cflowname { get; set; }

        public string csourcels { get; set; }

        public int iPrintCount { get; set; }

        /// <summary>
        /// The ccusdefine fields mix types in a different order: 1 to 10 are strings, 11 and 12
        /// int, 13 and 14 double, 15 and 16 nullable dates.
        /// </summary>
        public string ccusdefine1 { get; set; }

        public string ccusdefine2 { get; set; }

        public string ccusdefine3 { get; set; }

        public string ccusdefine4 { get; set; }

        public string ccusdefine5 { get; set; }

        public string ccusdefine6 { get; set; }

        public string ccusdefine7 { get; set; }

        public string ccusdefine8 { get; set; }

        public string ccusdefine9 { get; set; }

        public string ccusdefine10 { get; set; }

        public int ccusdefine11 { get; set; }

        public int ccusdefine12 { get; set; }

        public double ccusdefine13 { get; set; }

        public double ccusdefine14 { get; set; }

        public DateTime? ccusdefine15 { get; set; }

        public DateTime? ccusdefine16 { get; set; }

        public string cCurrentAuditor { get; set; }

        public string cvoucherstate { get; set; }

        public string cinvoicecompany { get; set; }

        public string cinvoicecompanyabbname { get; set; }

        /// <summary>
        /// The only decimal in this record, so values keep exact base-10 digits: 0.1 plus 0.2 is
        /// exactly 0.3 here.
        /// </summary>
        public decimal febweight { get; set; }

        public string cebweightunit { get; set; }

        public string cebexpresscode { get; set; }

        /// <summary>
        /// bscanexpress and isMDdispatch are ints rather than bools, so they are not limited to 0
        /// and 1.
        /// </summary>
        public int bscanexpress { get; set; }

        public string cinspector { get; set; }

        public DateTime? dinspecttime { get; set; }

        public string cweighter { get; set; }

        public DateTime? dweighttime { get; set; }

        public string outid { get; set; }

        public int isMDdispatch { get; set; }

        public string cfactorycode { get; set; }

        public string cfactoryname { get; set; }

        public string cgcroutecode { get; set; }

        public string cgcroutename { get; set; }

        public string cchecksignflag { get; set; }
    }
}

using System;
using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 存货数据记录-生成单据用 其他出库单抬头
    /// </summary>
    public class KCOtherOutH
    {
        /// <summary>
        /// Header of an other-issue document. The lines in KCOtherOutB point back to it through
        /// iid.
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// Receive/issue flag for the document direction. Other-issue headers set it for an
        /// issue.
        /// </summary>
        public int brdflag { get; set; }

        public string cvouchtype { get; set; }

        public string csysbarcode { get; set; }

        public string cvouchname { get; set; }

        public string cbustype { get; set; }

        public string cbuscode { get; set; }

        public string cwhcode { get; set; }

        public string cwhname { get; set; }

        /// <summary>
        /// Document date. It is nullable, unlike most numeric members.
        /// </summary>
        public DateTime? ddate { get; set; }

        public string ccode { get; set; }

        public string crdcode { get; set; }

        public string crdname { get; set; }

        public string cdepcode { get; set; }

        public string cdepname { get; set; }

        public string cpersoncode { get; set; }

        public string cpersonname { get; set; }

        public string chandler { get; set; }

        public string cmemo { get; set; }

        public string caccounter { get; set; }

        public string cmaker { get; set; }

        /// <summary>
        /// Header quantity total. It is a double, while the line quantities are decimal.
        /// </summary>
        public double imquantity { get; set; }

        public DateTime? darvdate { get; set; }

        public string cchkcode { get; set; }

        public DateTime? dchkdate { get; set; }

        public string cchkperson { get; set; }

        /// <summary>
        /// Template id for the document layout.
        /// </summary>
        public int vt_id { get; set; }

        public bool bisstqc { get; set; }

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

        public string cvencode { get; set; }

        public string cvenabbname { get; set; }

        public string csource { get; set; }

        public DateTime? dveridate { get; set; }

        public bool bpufirst { get; set; }

        public bool biafirst { get; set; }

        public bool bislsquery { get; set; }

        public int ireturncount { get; set; }

        /// <summary>
        /// Verification and workflow state are stored as ints. Their values come from the
        /// accounting suite.
        /// </summary>
        public int iverifystate { get; set; }

        public int iswfcontrolled { get; set; }

        /// <summary>
        /// Timestamp value carried as a string and compared for concurrency when the header is
        /// updated.
        /// </summary>
        public string ufts { get; set; }

        public string cmodifyperson { get; set; }

        public DateTime? dmodifydate { get; set; }

        public DateTime? dnmaketime { get; set; }

        public DateTime? dnmodifytime { get; set; }

        public DateTime? dnverifytime { get; set; }

        public int bomfirst { get; set; }

        public int vendoriid { get; set; }

        public string chinvsn { get; set; }

        public string csourcels { get; set; }

        public string csourcecodels { get; set; }

        public int iPrintCount { get; set; }

        public string ctransflag { get; set; }

        public string ccurrentauditor { get; set; }

        public string cfactorycode { get; set; }

        public string cfactoryname { get; set; }

        public string cchecksignflag { get; set; }
    }
}

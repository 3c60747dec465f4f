using System;
using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 存货数据记录-生成单据用 其他出库单子表
    /// </summary>
    public   class KCOtherOutB
    {  

        /// <summary>
        /// Line record for an other-issue document. Value-type members get 0 or false when the
        /// JSON leaves them out, so an absent value cannot be told apart from a real zero.
        /// </summary>
        public  long id { get; set; }
 
        public  string cinvcode { get; set; }
 
        public  string cbarcode { get; set; }
 
        public  string cinvaddcode { get; set; }
 
        public  string cinvname { get; set; }
 
        public  string cinvstd { get; set; }
 
        public  string cfree1 { get; set; }
 
        public  string cfree2 { get; set; }
 
        public  string cfree3 { get; set; }
 
        public  string cfree4 { get; set; }
 
        public  string cfree5 { get; set; }
 
        public  string cfree6 { get; set; }
 
        public  string cfree7 { get; set; }
 
        public  string cfree8 { get; set; }
 
        public  string cfree9 { get; set; }
 
        public  string cfree10 { get; set; }
 
        /// <summary>
        /// inquantity, iquantity and inum are separate columns. Set the one the document logic
        /// reads.
        /// </summary>
        public  decimal inquantity { get; set; }
 
        public  decimal innum { get; set; }
 
        public  string cbatch { get; set; }
 
        public  string cassunit { get; set; }
 
        public  DateTime? dmadedate { get; set; }
 
        public  string cinva_unit { get; set; }
 
        public  decimal inum { get; set; }
 
        /// <summary>
        /// Exchange rate between the main and assistant units. For example, 12 pieces at a rate of
        /// 10 give a main quantity of 120.
        /// </summary>
        public  decimal iinvexchrate { get; set; }
 
        public  string cinvccode { get; set; }
 
        public  string cinvm_unit { get; set; }
 
        public  decimal iquantity { get; set; }
 
        public  decimal iunitcost { get; set; }
 
        public  decimal iprice { get; set; }
 
        public  decimal ipunitcost { get; set; }
 
        public  decimal ipprice { get; set; }
 
        public  DateTime? dvdate { get; set; }
 
        public  string cposition { get; set; }
 
        public  string creplaceitem { get; set; }
 
        /// <summary>
        /// Links the line to its header id.
        /// </summary>
        public  int iid { get; set; }
 
        public  string cinvdefine1 { get; set; }
 
        public  string cinvdefine2 { get; set; }
 
        public  string cinvdefine3 { get; set; }
 
        public  string cinvdefine4 { get; set; }
 
        public  string cinvdefine5 { get; set; }
 
        public  string cinvdefine6 { get; set; }
 
        public  string cinvdefine7 { get; set; }
 
        public  string cinvdefine8 { get; set; }
 
        public  string cinvdefine9 { get; set; }
 
        public  string cinvdefine10 { get; set; }
 
        public  int cinvdefine11 { get; set; }
 
        public  int cinvdefine12 { get; set; }
 
        public  double cinvdefine13 { get; set; }
 
        public  double cinvdefine14 { get; set; }
 
        public  DateTime? cinvdefine15 { get; set; }
 
        public  DateTime? cinvdefine16 { get; set; }
 
        /// <summary>
        /// Line auto id, kept separate from id.
        /// </summary>
        public  long autoid { get; set; }
 
        /// <summary>
        /// Typed long here, unlike the string ccode on the header.
        /// </summary>
        public  long cvouchcode { get; set; }
 
        public  decimal isoutquantity { get; set; }
 
        public  decimal isoutnum { get; set; }
 
        public  string cdefine22 { get; set; }
 
        public  string cdefine23 { get; set; }
 
        public  string cdefine24 { get; set; }
 
        public  string cdefine25 { get; set; }
 
        public  double cdefine26 { get; set; }
 
        public  double cdefine27 { get; set; }
 
        public  string cdefine28 { get; set; }
 
        public  string cdefine29 { get; set; }
 
        public  string cdefine30 { get; set; }
 
        public  string cdefine31 { get; set; }
 
        public  string cdefine32 { get; set; }
 
        public  string cdefine33 { get; set; }
 
        public  int cdefine34 { get; set; }
 
        public  int cdefine35 { get; set; }
 
        public  DateTime? cdefine36 { get; set; }
 
        public  DateTime? cdefine37 { get; set; }
 
        public  long icheckids { get; set; }
 
        public  long itrids { get; set; }
 
        public  string citemcode { get; set; }
 
        public  string citem_class { get; set; }
 
        public  string cname { get; set; }
 
        public  string citemcname { get; set; }
 
        public  int imassdate { get; set; }
 
        public  string cbvencode { get; set; }
 
        public  string cinvouchcode { get; set; }
 
        public  string cvenname { get; set; }
 
        public  string cposname { get; set; }
 
        public  string cmassunit { get; set; }
 
        public  string cveninvcode { get; set; }
 
        public  string cveninvname { get; set; }
 
        public  string ccheckcode { get; set; }
 
        public  long icheckidbaks { get; set; }
 
        public  string crejectcode { get; set; }
 
        public  long irejectids { get; set; }
 
        public  string ccheckpersoncode { get; set; }
 
        public  DateTime? dcheckdate { get; set; }
 
        public  string ccheckpersonname { get; set; }
 
        public  int isotype { get; set; }
 
        public  string isodid { get; set; }
 
        public  string csocode { get; set; }
 
        public  int isoseq { get; set; }
 
        public  string cdemandmemo { get; set; }
 
        public  string cbaccounter { get; set; }
 
        /// <summary>
        /// bool columns default to false when they are absent.
        /// </summary>
        public  bool bcosting { get; set; }
 
        public  DateTime? dbkeepdate { get; set; }
 
        public  string cvmivencode { get; set; }
 
        public  string cvmivenname { get; set; }
 
        public  bool bvmiused { get; set; }
 
        public  decimal ivmisettlequantity { get; set; }
 
        public  decimal ivmisettlenum { get; set; }
 
        public  int iinvsncount { get; set; }
 
        public  string csrpolicy { get; set; }
 
        public  decimal iuninvsncount { get; set; }
 
        public  int irsrowno { get; set; }
 
        public  long ioritrackid { get; set; }
 
        public  int iexpiratdatecalcu { get; set; }
 
        public  string cexpirationdate { get; set; }
 
        public  DateTime? dexpirationdate { get; set; }
 
        /// <summary>
        /// Row version value carried as a string.
        /// </summary>
        public  string corufts { get; set; }
 
        public  decimal ibondedsumqty { get; set; }
 
        public  decimal cbatchproperty1 { get; set; }
 
        public  decimal cbatchproperty2 { get; set; }
 
        public  decimal cbatchproperty3 { get; set; }
 
        public  decimal cbatchproperty4 { get; set; }
 
        public  decimal cbatchproperty5 { get; set; }
 
        public  string cbatchproperty6 { get; set; }
 
        public  string cbatchproperty7 { get; set; }
 
        public  string cbatchproperty8 { get; set; }
 
        public  string cbatchproperty9 { get; set; }
 
        public  DateTime? cbatchproperty10 { get; set; }
 
        public  string cbmemo { get; set; }
 
        public  string cbserviceoid { get; set; }
 
        public  string cserviceoid { get; set; }
 
        public  string cbinvsn { get; set; }
 
        public  int irowno { get; set; }
 
        /// <summary>
        /// Row guid string used to match lines.
        /// </summary>
        public  string strowguid { get; set; }
 
        public  int vmiveniid { get; set; }
 
        public  int bveniid { get; set; }
 
        public  string cinvouchtype { get; set; }
 
        public  string coritracktype { get; set; }
 
        public  string cbsourcecodels { get; set; }
 
        public  int igroupno { get; set; }
 
        public  int idebitids { get; set; }
 
        public  int idebitchildids { get; set; }
 
        public  string cciqbookcode { get; set; }
 
        public  string cbsysbarcode { get; set; }
 
        public  int icrmvouchids { get; set; }
 
        public  string ccrmvouchcode { get; set; }
 
        public  int iposflag { get; set; }
    }
}

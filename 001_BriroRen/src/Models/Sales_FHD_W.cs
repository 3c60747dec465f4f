/*
 * Carries one wide row of values as public auto-properties, with no methods, validation or links
 * between fields. Value-type fields that are not nullable start at 0 or false, so an unset value
 * reads the same as a real zero or false. Only the DateTime? fields can show absence as null.
 * Amounts and quantities are mostly decimal, while a few costs, weights and custom fields are
 * double, so arithmetic that mixes them needs an explicit cast. Several numbered families change
 * type partway through, so code that walks a family by index must switch on type member by member.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class Sales_FHD_W
    {
        public string cmemo { get; set; }

        /// <summary>
        /// An int that defaults to 0 when never assigned, so a caller cannot tell an unset autoid
        /// from a real 0.
        /// </summary>
        public int autoid { get; set; }

        public string cwhname { get; set; }

        public string cfree1 { get; set; }

        public string cfree2 { get; set; }

        public string cwhcode { get; set; }

        public string body_outid { get; set; }

        public string cinvcode { get; set; }

        /// <summary>
        /// Like every bool here, this reads false when not assigned, so a missing flag and an
        /// explicit false look the same.
        /// </summary>
        public bool bservice { get; set; }

        public string cinvaddcode { get; set; }

        public string cinvname { get; set; }

        public string cinvstd { get; set; }

        public string cunitid { get; set; }

        public string ccorcode { get; set; }

        public string cinvm_unit { get; set; }

        /// <summary>
        /// igrouptype is a plain int. Nothing in this class limits its range or checks it against
        /// cgroupcode.
        /// </summary>
        public int igrouptype { get; set; }

        public string cgroupcode { get; set; }

        public string cinva_unit { get; set; }

        public string cbsysbarcode { get; set; }

        /// <summary>
        /// decimal keeps base-ten fractions exactly: 0.1m + 0.2m equals 0.3m, whereas the double
        /// sum 0.1 + 0.2 gives 0.30000000000000004.
        /// </summary>
        public decimal inum { get; set; }

        public decimal iinvexchrate { get; set; }

        public decimal iquantity { get; set; }

        public decimal isettlenum { get; set; }

        public decimal isettlequantity { get; set; }

        public decimal iquotedprice { get; set; }

        public decimal itaxunitprice { get; set; }

        public decimal iunitprice { get; set; }

        public decimal imoney { get; set; }

        public decimal itax { get; set; }

        public decimal idiscount { get; set; }

        public string cbatch { get; set; }

        public int dlid { get; set; }

        public int icorid { get; set; }

        public decimal inatunitprice { get; set; }

        public decimal inatmoney { get; set; }

        public decimal inattax { get; set; }

        public decimal inatsum { get; set; }

        public decimal inatdiscount { get; set; }

        public decimal isum { get; set; }

        /// <summary>
        /// iinvlscost is a double among decimal amounts. Adding it to imoney or isum needs an
        /// explicit cast, and the binary fraction may not match the decimal value digit for digit.
        /// </summary>
        public double iinvlscost { get; set; }

        /// <summary>
        /// ibatch is an int while cbatch is a string and binvbatch a bool. The three are separate
        /// fields that no code here keeps in step.
        /// </summary>
        public int ibatch { get; set; }

        public string cinvouchtype { get; set; }

        public bool binvbatch { get; set; }

        public string cwhvaluestyle { get; set; }

        /// <summary>
        /// bfree1 to bfree10 are ten independent bools. This class does not link them to the string
        /// fields cfree1 to cfree10.
        /// </summary>
        public bool bfree1 { get; set; }

        public bool bfree2 { get; set; }

        public bool bfree3 { get; set; }

        public bool bfree4 { get; set; }

        public bool bfree5 { get; set; }

        public bool bfree6 { get; set; }

        public bool bfree7 { get; set; }

        public bool bfree8 { get; set; }

        public bool bfree9 { get; set; }

        public bool bfree10 { get; set; }

        /// <summary>
        /// bsalepricefree1 to bsalepricefree10 are another independent run of bools, each
        /// defaulting to false.
        /// </summary>
        public bool bsalepricefree1 { get; set; }

        public bool bsalepricefree2 { get; set; }

        public bool bsalepricefree3 { get; set; }

        public bool bsalepricefree4 { get; set; }

        public bool bsalepricefree5 { get; set; }

        public bool bsalepricefree6 { get; set; }

        public bool bsalepricefree7 { get; set; }

        public bool bsalepricefree8 { get; set; }

        public bool bsalepricefree9 { get; set; }

        public bool bsalepricefree10 { get; set; }

        /// <summary>
        /// cbatchproperty1 to cbatchproperty5 are decimals, 6 to 9 are strings, and 10 is a
        /// nullable DateTime, so the family spans three types.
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

        /// <summary>
        /// This is the only member of the cbatchproperty family that can hold null. The decimal
        /// members read 0 when unset, and the string members read null.
        /// </summary>
        public DateTime? cbatchproperty10 { get; set; }

        public bool bbatchcreate { get; set; }

        /// <summary>
        /// bbatchproperty1 to bbatchproperty10 are all bools, unlike the mixed-type cbatchproperty
        /// family they sit beside.
        /// </summary>
        public bool bbatchproperty1 { get; set; }

        public bool bbatchproperty2 { get; set; }

        public bool bbatchproperty3 { get; set; }

        public bool bbatchproperty4 { get; set; }

        public bool bbatchproperty5 { get; set; }

        public bool bbatchproperty6 { get; set; }

        public bool bbatchproperty7 { get; set; }

        public bool bbatchproperty8 { get; set; }

        public bool bbatchproperty9 { get; set; }

        public bool bbatchproperty10 { get; set; }

        /// <summary>
        /// cinvdefine1 to cinvdefine10 are strings, 11 and 12 are ints, 13 and 14 are doubles, and
        /// 15 and 16 are strings again.
        /// </summary>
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

        public int cinvdefine11 { get; set; }

        public int cinvdefine12 { get; set; }

        public double cinvdefine13 { get; set; }

        public double cinvdefine14 { get; set; }

        /// <summary>
        /// cinvdefine15 and cinvdefine16 are strings here but DateTime? in TransD, so copying
        /// between the two classes needs a parse or a format step.
        /// </summary>
        public string cinvdefine15 { get; set; }

        public string cinvdefine16 { get; set; }

        /// <summary>
        /// iinvweight and ivolume are doubles, so totals built from them carry binary rounding,
        /// unlike the decimal quantity fields.
        /// </summary>
        public double iinvweight { get; set; }

        public double ivolume { get; set; }

        public decimal kl { get; set; }

        public decimal kl2 { get; set; }

        public bool binvtype { get; set; }

        /// <summary>
        /// itb, dvdate and dmdate are strings, so any number or date they carry is neither parsed
        /// nor checked by this class.
        /// </summary>
        public string itb { get; set; }

        public string dvdate { get; set; }

        public string dmdate { get; set; }

        public bool binvquality { get; set; }

        public int imassdate { get; set; }

        public string cmassunit { get; set; }

        public decimal itaxrate { get; set; }

        /// <summary>
        /// cdefine22 to cdefine25 are strings, 26 and 27 are doubles, 28 to 33 are strings, 34 and
        /// 35 are ints, and 36 and 37 are strings.
        /// </summary>
        public string cdefine22 { get; set; }

        public string cdefine23 { get; set; }

        public string cdefine24 { get; set; }

        public string cdefine25 { get; set; }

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
        /// iinvsprice and iinvncost are doubles, not decimals, so they need a cast before they are
        /// combined with the decimal price fields.
        /// </summary>
        public double iinvsprice { get; set; }

        public double iinvncost { get; set; }

        /// <summary>
        /// cdefine36 and cdefine37 are strings here while TransD declares them DateTime?, so values
        /// moved between the classes must be converted.
        /// </summary>
        public string cdefine36 { get; set; }

        public string cdefine37 { get; set; }

        public int isosid { get; set; }

        public int idlsid { get; set; }

        public string citemcode { get; set; }

        public decimal iretquantity { get; set; }

        public decimal fensettlequan { get; set; }

        public decimal fensettlesum { get; set; }

        public decimal isettleprice { get; set; }

        public string citem_class { get; set; }

        public string csocode { get; set; }

        public decimal dkl1 { get; set; }

        public decimal dkl2 { get; set; }

        public decimal fsalecost { get; set; }

        public decimal fsaleprice { get; set; }

        public string cvenabbname { get; set; }

        public string cinvccode { get; set; }

        public string citemname { get; set; }

        public string citem_cname { get; set; }

        public string cbodymemo { get; set; }

        public string cfree3 { get; set; }

        public string cfree4 { get; set; }

        public string cfree5 { get; set; }

        public string cfree6 { get; set; }

        public string cfree7 { get; set; }

        public string cfree8 { get; set; }

        public string cfree9 { get; set; }

        public string cfree10 { get; set; }

        /// <summary>
        /// bgsp is a string, as are several other b-prefixed fields below such as bqaneedcheck,
        /// bneedsign and bserial, so their values are compared as text, not as bools.
        /// </summary>
        public string bgsp { get; set; }

        public bool btrack { get; set; }

        public string ccode { get; set; }

        public bool bSpecialties { get; set; }

        public bool bisstqc { get; set; }

        public int cinvauthid { get; set; }

        public string cgspstate { get; set; }

        public decimal foutquantity { get; set; }

        public decimal foutnum { get; set; }

        public bool bsettleall { get; set; }

        public string csettleall { get; set; }

        public string ccomunitcode { get; set; }

        public int ippartseqid { get; set; }

        public int ippartid { get; set; }

        public decimal ippartqty { get; set; }

        public string cbarcode { get; set; }

        public string ccontractid { get; set; }

        public string ccontracttagcode { get; set; }

        public string ccontractrowguid { get; set; }

        public string batomodel { get; set; }

        public string bptomodel { get; set; }

        public string bqaneedcheck { get; set; }

        public DateTime? dwhenddate { get; set; }

        /// <summary>
        /// bgift, bsaleprice and btracksalebill are ints rather than bools, so tests against them
        /// are numeric and can see values other than 0 and 1.
        /// </summary>
        public int bgift { get; set; }

        public int bsaleprice { get; set; }

        public string bqaurgency { get; set; }

        public string cposition { get; set; }

        public string cbookwhcode { get; set; }

        public string bqachecking { get; set; }

        public int btracksalebill { get; set; }

        public string bqachecked { get; set; }

        public int idemandtype { get; set; }

        public string cdemandcode { get; set; }

        public string cdemandmemo { get; set; }

        public string cdemandid { get; set; }

        /// <summary>
        /// idemandseq is a long, wider than the int ids around it. Assigning it to an int needs an
        /// explicit cast.
        /// </summary>
        public long idemandseq { get; set; }

        public decimal iqaquantity { get; set; }

        public decimal iqanum { get; set; }

        public string ccusinvcode { get; set; }

        public string ccusinvname { get; set; }

        public decimal fretsum { get; set; }

        /// <summary>
        /// irowno is a long here but an int in TransD. In the default unchecked context, casting
        /// 3,000,000,000 down to int gives -1,294,967,296.
        /// </summary>
        public long irowno { get; set; }

        public string binvmodel { get; set; }

        public string csrpolicy { get; set; }

        public decimal fsumsignquantity { get; set; }

        public decimal fsumsignnum { get; set; }

        public decimal funsignquantity { get; set; }

        public decimal funsignnum { get; set; }

        public string cvmivencode { get; set; }

        public string cvmivenname { get; set; }

        public decimal fcusminprice { get; set; }

        /// <summary>
        /// cexpirationdate is a string, iexpiratdatecalcu an int and dexpirationdate a nullable
        /// DateTime. No code derives one from another, so a caller must set each one.
        /// </summary>
        public string cexpirationdate { get; set; }

        public int iexpiratdatecalcu { get; set; }

        public DateTime? dexpirationdate { get; set; }

        public decimal fretqtywkp { get; set; }

        public decimal fretqtyykp { get; set; }

        public string cordercode { get; set; }

        /// <summary>
        /// iorderrowno is another long row number, distinct from irowno, with no link to it in this
        /// class.
        /// </summary>
        public long iorderrowno { get; set; }

        public int ispecialtype { get; set; }

        public string cbaccounter { get; set; }

        public bool bcosting { get; set; }

        public decimal imoneysum { get; set; }

        public decimal iexchsum { get; set; }

        public string bneedsign { get; set; }

        public string bsignover { get; set; }

        public int iinvid { get; set; }

        public int autoid2 { get; set; }

        public string bproxywh { get; set; }

        public decimal tbquantity { get; set; }

        public decimal dblpreexchmomey { get; set; }

        public decimal dblpremomey { get; set; }

        public string creasoncode { get; set; }

        public string creasonname { get; set; }

        public string clossmaker { get; set; }

        /// <summary>
        /// dlossdate is a string while dlosstime is a DateTime?, so only dlosstime can be
        /// null-checked or compared as a date.
        /// </summary>
        public string dlossdate { get; set; }

        public DateTime? dlosstime { get; set; }

        /// <summary>
        /// bcontrolserial is a true bool, while bserial below is a string, so the two are tested in
        /// different ways.
        /// </summary>
        public bool bcontrolserial { get; set; }

        public string bserial { get; set; }

        public int iinvsncount { get; set; }

        public string cvencode { get; set; }

        public string bneedloss { get; set; }

        public decimal flossrate { get; set; }

        public decimal frlossqty { get; set; }

        public decimal fulossqty { get; set; }

        public int isettletype { get; set; }

        public string crelacuscode { get; set; }

        /// <summary>
        /// isaleoutid is a long and reads 0 when unset.
        /// </summary>
        public long isaleoutid { get; set; }

        public string crelacusname { get; set; }

        public DateTime? dkeepdate { get; set; }

        public string cscloser { get; set; }

        /// <summary>
        /// bbatch and bcode are strings, unlike the bool binvbatch above.
        /// </summary>
        public string bbatch { get; set; }

        public string bcode { get; set; }

        public string bmpforderclosed { get; set; }

        public decimal fappretwkpqty { get; set; }

        public decimal fappretwkpsum { get; set; }

        public decimal fappretykpqty { get; set; }

        public decimal fappretykpsum { get; set; }

        public string cparentcode { get; set; }

        public string cchildcode { get; set; }

        public decimal fchildqty { get; set; }

        public decimal fchildrate { get; set; }

        public int icalctype { get; set; }

        /// <summary>
        /// irtnappid is a long and crtnappcode a string. This class keeps no link between them.
        /// </summary>
        public long irtnappid { get; set; }

        public string crtnappcode { get; set; }

        /// <summary>
        /// fxjquantity and fxjnum are doubles, unlike most f-prefixed amounts here, which are
        /// decimal.
        /// </summary>
        public double fxjquantity { get; set; }

        public double fxjnum { get; set; }

        public string cinvcname { get; set; }

        public bool biacreatebill { get; set; }

        public decimal fretykpsum { get; set; }

        /// <summary>
        /// icoridlsid is a long, whereas icorid and idlsid above are ints, so copying an int into
        /// it widens without a cast.
        /// </summary>
        public long icoridlsid { get; set; }

        public decimal fstockquan { get; set; }

        public decimal fstockquano { get; set; }

        public decimal fcanusequan { get; set; }

        public decimal fcanusequano { get; set; }

        public decimal fretailrealamount { get; set; }

        public decimal fretailsettleamount { get; set; }

        public string cfactorycode { get; set; }

        public string cfactoryname { get; set; }

        /// <summary>
        /// gcsourceid and gcsourceids are both ints, each defaulting to 0, with no relation
        /// enforced between them.
        /// </summary>
        public int gcsourceid { get; set; }

        public int gcsourceids { get; set; }
    }
}

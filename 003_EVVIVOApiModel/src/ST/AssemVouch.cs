/*
 * Models one voucher as a header object plus two lists of line rows, with the header and row
 * shapes nested as Head and Body. The constructor only stores the three references it is given: it
 * doesn't copy, check or link them, so null or empty lists pass straight through and the caller's
 * later changes to those lists show up here. Properties marked NotMapped are left out by Entity
 * Framework-style mapping. They carry request-side values such as a verify flag, barcodes, a
 * function type, a source code, a line key, a source detail ID and a quantity next to the mapped
 * columns. Head and Body both carry cAVCode and an ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    public class AssemVouch
    {

        /// <summary>
        /// Has no initializer, so it stays null until the constructor or a caller sets it.
        /// </summary>
        public Head iHead;

        /// <summary>
        /// iBody and iBody2 use the same Body type, so nothing in the type itself tells the two
        /// lists apart; what each one holds depends on how the caller fills it.
        /// </summary>
        public List<Body> iBody;

        public List<Body> iBody2;

        /// <summary>
        /// The order of the arguments matters, because bodies goes to iBody and bodies2 goes to
        /// iBody2. Swapping them compiles and swaps the two lists without any error.
        /// </summary>
        public AssemVouch(Head head, List<Body> bodies, List<Body> bodies2)
        {
            this.iHead = head;
            this.iBody = bodies;
            this.iBody2 = bodies2;
        }

        /// <summary>
        /// Most columns are nullable, so a missing value stays null. dAVDate, ID and bTransFlag are
        /// not nullable and default to DateTime.MinValue, 0 and false when a caller never sets
        /// them.
        /// </summary>
        public class Head
        {
            /// <summary>
            /// 是否审核
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }

            [NotMapped]
            public List<ALLBarCode> ALLBarCodes { get; set; }

            [NotMapped]
            public string cFunctionType { get; set; }
            [NotMapped]
            public string SourceCode { get; set; }

            /// <summary>
            /// Declared as a string despite the b prefix, so any check on it must compare text
            /// rather than test a bool.
            /// </summary>
            public string bWireless { get; set; }

            public string csource { get; set; }

            public string cAVCode { get; set; }

            public int? iswfcontrolled { get; set; }

            public int? iverifystate { get; set; }

            public DateTime? dnmodifytime { get; set; }

            public string itransflag { get; set; }

            public string cModifyPerson { get; set; }

            public DateTime? dModifyDate { get; set; }

            public DateTime? dnmaketime { get; set; }

            public DateTime? dnverifytime { get; set; }

            public int? ireturncount { get; set; }

            public string cVouchType { get; set; }

            public string cAccPCode { get; set; }

            /// <summary>
            /// Not nullable, unlike the other header dates, so leaving it unset gives
            /// DateTime.MinValue instead of null.
            /// </summary>
            public DateTime dAVDate { get; set; }

            public string cDepCode { get; set; }

            public string cPersonCode { get; set; }

            public string cIRdCode { get; set; }

            public string cORdCode { get; set; }

            public decimal? iAVExpense { get; set; }

            public string cAVMemo { get; set; }

            public string cAccounter { get; set; }

            public string cMaker { get; set; }

            public decimal? iNetLock { get; set; }

            /// <summary>
            /// cDefine1 to cDefine16 are not all strings: 4 and 6 are DateTime?, 5 and 15 are int?,
            /// 7 and 16 are decimal?, and the rest are strings. Values assigned to them must match
            /// each declared type.
            /// </summary>
            public string cDefine1 { get; set; }

            public string cDefine2 { get; set; }

            public string cDefine3 { get; set; }

            public DateTime? cDefine4 { get; set; }

            public int? cDefine5 { get; set; }

            public DateTime? cDefine6 { get; set; }

            public decimal? cDefine7 { get; set; }

            public string cDefine8 { get; set; }

            public string cDefine9 { get; set; }

            public string cDefine10 { get; set; }

            /// <summary>
            /// A plain int that defaults to 0, unlike Body.ID, which is nullable.
            /// </summary>
            public int ID { get; set; }

            public bool bTransFlag { get; set; }

            /// <summary>
            /// Nullable, so an unset value reads as null rather than 0.
            /// </summary>
            public int? VT_ID { get; set; }

            public string cVerifyPerson { get; set; }

            public DateTime? dVerifyDate { get; set; }

            public string cDefine11 { get; set; }

            public string cDefine12 { get; set; }

            public string cDefine13 { get; set; }

            public string cDefine14 { get; set; }

            public int? cDefine15 { get; set; }

            public decimal? cDefine16 { get; set; }

            public DateTime? ufts { get; set; }

            public string cVersion { get; set; }

            public int? BomId { get; set; }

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

            public decimal? parentscrp { get; set; }

            public int? iPrintCount { get; set; }

            public string ctransflag { get; set; }
        }

        /// <summary>
        /// Describes one line row. Like Head, it mixes NotMapped request fields with mapped
        /// columns.
        /// </summary>
        public class Body
        {
            /// <summary>
            /// 行唯一标识
            /// </summary>
            [NotMapped]
            public string LineKey { get; set; }
            [NotMapped]
            public int SourceDID { get; set; }
            [NotMapped]
            public decimal? iQuantity { get; set; }

            public int? ID { get; set; }

            public string cAVCode { get; set; }

            public string bAVType { get; set; }

            public string cWhCode { get; set; }

            public string cInvCode { get; set; }

            public int? RdsID { get; set; }

            public decimal? iAVNum { get; set; }

            public decimal? iAVQuantity { get; set; }

            public decimal? iAVACost { get; set; }

            public decimal? iAVAPrice { get; set; }

            public decimal? iAVPCost { get; set; }

            public decimal? iAVPPrice { get; set; }

            public string cAVBatch { get; set; }

            public string cFree1 { get; set; }

            public string cFree2 { get; set; }

            public DateTime? dDisDate { get; set; }

            public string cDefine22 { get; set; }

            public string cDefine23 { get; set; }

            public string cDefine24 { get; set; }

            public string cDefine25 { get; set; }

            public decimal? cDefine26 { get; set; }

            public decimal? cDefine27 { get; set; }

            public string cItemCode { get; set; }

            public string cItem_class { get; set; }

            public string cName { get; set; }

            public string cItemCName { get; set; }

            /// <summary>
            /// A non-nullable int that defaults to 0 when unset. ID on the same row is nullable.
            /// </summary>
            public int autoID { get; set; }

            public string cBarCode { get; set; }

            public string cAssUnit { get; set; }

            public string cFree3 { get; set; }

            public string cFree4 { get; set; }

            public string cFree5 { get; set; }

            public string cFree6 { get; set; }

            public string cFree7 { get; set; }

            public string cFree8 { get; set; }

            public string cFree9 { get; set; }

            public string cFree10 { get; set; }

            public string cDefine28 { get; set; }

            public string cDefine29 { get; set; }

            public string cDefine30 { get; set; }

            public string cDefine31 { get; set; }

            public string cDefine32 { get; set; }

            public string cDefine33 { get; set; }

            public int? cDefine34 { get; set; }

            public int? cDefine35 { get; set; }

            public DateTime? cDefine36 { get; set; }

            public DateTime? cDefine37 { get; set; }

            public string cBVencode { get; set; }

            public string cInVouchCode { get; set; }

            public int? iMassDate { get; set; }

            public DateTime? dMadeDate { get; set; }

            public int? cMassUnit { get; set; }

            /// <summary>
            /// bfvqty and bCosting are plain bools, so they default to false instead of null when
            /// unset.
            /// </summary>
            public bool bfvqty { get; set; }

            public decimal? compscrp { get; set; }

            public decimal? baseqtyn { get; set; }

            public decimal? baseqtyd { get; set; }

            public bool bCosting { get; set; }

            public decimal? auxbaseqtyn { get; set; }

            public int? iExpiratDateCalcu { get; set; }

            public string cExpirationdate { get; set; }

            public DateTime? dExpirationdate { get; set; }

            public decimal? unitquantity { get; set; }

            public decimal? auxuseqty { get; set; }

            /// <summary>
            /// cBatchProperty1 to cBatchProperty5 are decimal?, 6 to 9 are strings, and 10 is
            /// DateTime?, so each slot takes only its declared type.
            /// </summary>
            public decimal? cBatchProperty1 { get; set; }

            public decimal? cBatchProperty2 { get; set; }

            public decimal? cBatchProperty3 { get; set; }

            public decimal? cBatchProperty4 { get; set; }

            public decimal? cBatchProperty5 { get; set; }

            public string cBatchProperty6 { get; set; }

            public string cBatchProperty7 { get; set; }

            public string cBatchProperty8 { get; set; }

            public string cBatchProperty9 { get; set; }

            public DateTime? cBatchProperty10 { get; set; }

            public string cciqbookcode { get; set; }

            public string cbMemo { get; set; }

            public int? irowno { get; set; }

            public string cvmivencode { get; set; }

            public string cinvouchtype { get; set; }

            public string cPosition { get; set; }

            /// <summary>
            /// Nullable, so a row with no group number reads null rather than 0.
            /// </summary>
            public int? iGroupNO { get; set; }
        }
    }
}

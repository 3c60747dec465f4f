/*
 * Models one outbound stock document as a single Head record, a list of Body rows and a list of
 * Body2 rows, bundled together by MaterialOut. None of these types holds logic: the constructor
 * only stores the three references it receives, and every other member is a public field or
 * auto-property that outside code reads and writes. Properties marked NotMapped are left out of
 * column mapping by tools that honor that attribute, such as Entity Framework, so they exist on
 * the object but are not persisted with it. Non-nullable value members fall back to their type
 * defaults when nothing sets them, while nullable ones stay null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 出库单
    /// </summary>
    public class MaterialOut
    {
        /// <summary>
        /// This is a public mutable field, not a property, so callers can replace it or set it to
        /// null at any time after construction.
        /// </summary>
        public Head iHead;
        /// <summary>
        /// The field holds the caller's own list instance, so rows added or removed through either
        /// reference show up in both places.
        /// </summary>
        public List<Body> iBody;
        /// <summary>
        /// The same sharing applies as for iBody. Body2 declares no key that ties its rows to a
        /// Body row.
        /// </summary>
        public List<Body2> iBody2;
        /// <summary>
        /// No null check or copying happens here. Passing null for any argument leaves that field
        /// null, and enumerating a null iBody or iBody2 would throw NullReferenceException.
        /// </summary>
        public MaterialOut(Head head, List<Body> bodies, List<Body2> bodies2)
        {
            iHead = head;
            iBody = bodies;
            iBody2 = bodies2;
        }

        /// <summary>
        /// 出库单-表头
        /// </summary>
        public class Head
        {

            /// <summary>
            /// ALLBarCodes is unmapped and stays null until something assigns a list to it.
            /// </summary>
            [NotMapped]
            public List<ALLBarCode> ALLBarCodes { get; set; }
            /// <summary>
            /// Any string, including null, is accepted here, because this class does no validation.
            /// </summary>
            [NotMapped]
            public string cFunctionType { get; set; }
            /// <summary>
            /// PrintData is typed as object, so it can hold any value, and readers must cast it
            /// back to the type they expect.
            /// </summary>
            [NotMapped]
            public object PrintData { get; set; }
            /// <summary>
            /// IsVerify is unmapped and not loaded from a stored row, so it reads false until code
            /// sets it.
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }
            [NotMapped]
            public bool bIsRedVouch { get; set; }

            /// <summary>
            /// From here on the members are mapped. bWireless holds text rather than a bool, so no
            /// true/false conversion happens in this class.
            /// </summary>
            public string bWireless { set; get; }
            /// <summary>
            /// Only cHDefine3, 4, 6 and 7 are declared, and all four are strings.
            /// </summary>
            public string cHDefine3 { set; get; }
            public string cHDefine4 { set; get; }
            public string cHDefine6 { set; get; }
            public string cHDefine7 { set; get; }



            /// <summary>
            /// ID is a non-nullable long, so an unset header reports 0 rather than null, and code
            /// that tests for a missing key has to compare against 0.
            /// </summary>
            public long ID { set; get; }
            /// <summary>
            /// bRdFlag is a byte, so it is limited to 0 through 255 and defaults to 0.
            /// </summary>
            public byte bRdFlag { set; get; }
            public string cVouchType { set; get; }
            public string cBusType { set; get; }
            public string cSource { set; get; }
            public string cBusCode { set; get; }
            public string cWhCode { set; get; }
            /// <summary>
            /// dDate is non-nullable, so a header built without it carries DateTime.MinValue,
            /// unlike dVeriDate and the other nullable dates.
            /// </summary>
            public DateTime dDate { set; get; }
            public string cCode { set; get; }
            public string cRdCode { set; get; }
            public string cDepCode { set; get; }
            public string cPersonCode { set; get; }
            public string cPTCode { set; get; }
            public string cSTCode { set; get; }
            public string cCusCode { set; get; }
            public string cVenCode { set; get; }
            public string cOrderCode { set; get; }
            public string cARVCode { set; get; }
            /// <summary>
            /// cBillCode and cDLCode are long?, so they take only numeric values or null, unlike
            /// the string members around them.
            /// </summary>
            public long? cBillCode { set; get; }
            public long? cDLCode { set; get; }
            public string cProBatch { set; get; }
            public string cHandler { set; get; }
            public string cMemo { set; get; }
            public bool bTransFlag { set; get; }
            public string cAccounter { set; get; }
            public string cMaker { set; get; }
            /// <summary>
            /// The cDefine members vary in type by number: 1 to 3 and 8 to 14 are strings, 4 and 6
            /// are DateTime?, 5 and 15 are int?, and 7 and 16 are double?.
            /// </summary>
            public string cDefine1 { set; get; }
            public string cDefine2 { set; get; }
            public string cDefine3 { set; get; }
            public DateTime? cDefine4 { set; get; }
            public int? cDefine5 { set; get; }
            public DateTime? cDefine6 { set; get; }
            public double? cDefine7 { set; get; }
            public string cDefine8 { set; get; }
            public string cDefine9 { set; get; }
            public string cDefine10 { set; get; }
            /// <summary>
            /// dKeepDate is a string, so no date parsing or range check applies to it here.
            /// </summary>
            public string dKeepDate { set; get; }
            public DateTime? dVeriDate { set; get; }
            public bool? bpufirst { set; get; }
            public bool? biafirst { set; get; }
            /// <summary>
            /// iMQuantity is double?, while the quantities in Body are decimal?, so moving a value
            /// between them needs an explicit cast in either direction.
            /// </summary>
            public double? iMQuantity { set; get; }
            public DateTime? dARVDate { set; get; }
            public string cChkCode { set; get; }
            public DateTime? dChkDate { set; get; }
            public string cChkPerson { set; get; }
            public int? VT_ID { set; get; }
            public bool bIsSTQc { set; get; }
            public string cDefine11 { set; get; }
            public string cDefine12 { set; get; }
            public string cDefine13 { set; get; }
            public string cDefine14 { set; get; }
            public int? cDefine15 { set; get; }
            public double? cDefine16 { set; get; }
            public string cPsPcode { set; get; }
            public string cMPoCode { set; get; }
            public string gspcheck { set; get; }
            public long? ipurorderid { set; get; }
            public int? iproorderid { set; get; }
            /// <summary>
            /// A null iExchRate means no rate was set, because this class supplies no default such
            /// as 1.
            /// </summary>
            public double? iExchRate { set; get; }
            public string cExch_Name { set; get; }
            public bool? bOMFirst { set; get; }
            public bool? bFromPreYear { set; get; }
            public bool? bIsLsQuery { set; get; }
            /// <summary>
            /// bIsComplement is short? rather than bool?, so it can hold values other than 0 and 1.
            /// </summary>
            public short? bIsComplement { set; get; }
            public byte? iDiscountTaxType { set; get; }
            public int? ireturncount { set; get; }
            public int? iverifystate { set; get; }
            public int? iswfcontrolled { set; get; }
            public string cModifyPerson { set; get; }
            public DateTime? dModifyDate { set; get; }
            public DateTime? dnmaketime { set; get; }
            public DateTime? dnmodifytime { set; get; }
            public DateTime? dnverifytime { set; get; }
            /// <summary>
            /// bredvouch is a mapped int? and is separate from the unmapped bool bIsRedVouch above.
            /// Nothing here keeps the two in step.
            /// </summary>
            public int? bredvouch { set; get; }
            public byte? bmotran { set; get; }
            public int? iFlowId { set; get; }
            public string cPZID { set; get; }
            public string cSourceLs { set; get; }
            public string cSourceCodeLs { set; get; }
            public bool? bHYVouch { set; get; }
            /// <summary>
            /// iPrintCount is a plain int?, and nothing in this class increments it.
            /// </summary>
            public int? iPrintCount { set; get; }
            public string csysbarcode { set; get; }
            public string cCurrentAuditor { set; get; }
            public string cCheckSignFlag { set; get; }
        }

        /// <summary>
        /// 出库单-表体
        /// </summary>
        public class Body
        {
            /// <summary>
            /// LineKey is the only unmapped member of Body and is null until assigned.
            /// </summary>
            [NotMapped]
            public string LineKey { set; get; }

            /// <summary>
            /// AutoID and ID are non-nullable longs that read 0 on a row created in code rather
            /// than loaded.
            /// </summary>
            public  long AutoID { set; get; }
            public long ID { set; get; }
            public string cInvCode { set; get; }
            /// <summary>
            /// Quantity and amount members in Body are decimal?, so null (no value set) is distinct
            /// from 0.
            /// </summary>
            public decimal? iNum { set; get; }
            public decimal? iQuantity { set; get; }
            public decimal? iUnitCost { set; get; }
            public decimal? iPrice { set; get; }
            public decimal? iAPrice { set; get; }
            public decimal? iPUnitCost { set; get; }
            public decimal? iPPrice { set; get; }
            public string cBatch { set; get; }
            public string cObjCode { set; get; }
            /// <summary>
            /// cVouchCode is long? while cInVouchCode is a string, so the two cannot be compared
            /// directly without a conversion.
            /// </summary>
            public long? cVouchCode { set; get; }
            public string cInVouchCode { set; get; }
            public string cinvouchtype { set; get; }
            public decimal? iSOutQuantity { set; get; }
            public decimal? iSOutNum { set; get; }
            public long? coutvouchid { set; get; }
            public string coutvouchtype { set; get; }
            public decimal? iSRedOutQuantity { set; get; }
            public decimal? iSRedOutNum { set; get; }
            public string cFree1 { set; get; }
            public string cFree2 { set; get; }
            /// <summary>
            /// iFlag is a non-nullable byte that defaults to 0.
            /// </summary>
            public byte iFlag { set; get; }
            public decimal? iSQuantity { set; get; }
            public decimal? iSNum { set; get; }
            public decimal? iFNum { set; get; }
            public decimal? iFQuantity { set; get; }
            public DateTime? dVDate { set; get; }
            public long? iTrIds { set; get; }
            public string cPosition { set; get; }
            public string cDefine22 { set; get; }
            public string cDefine23 { set; get; }
            public string cDefine24 { set; get; }
            public string cDefine25 { set; get; }
            /// <summary>
            /// cDefine26 and cDefine27 are double?, unlike the decimal? quantities in this class.
            /// </summary>
            public double? cDefine26 { set; get; }
            public double? cDefine27 { set; get; }
            public string cItem_class { set; get; }
            public string cItemCode { set; get; }
            public string cName { set; get; }
            public string cItemCName { set; get; }
            public string cFree3 { set; get; }
            public string cFree4 { set; get; }
            public string cFree5 { set; get; }
            public string cFree6 { set; get; }
            public string cFree7 { set; get; }
            public string cFree8 { set; get; }
            public string cFree9 { set; get; }
            public string cFree10 { set; get; }
            public string cBarCode { set; get; }
            public decimal? iNQuantity { set; get; }
            public decimal? iNNum { set; get; }
            public string cAssUnit { set; get; }
            public DateTime? dMadeDate { set; get; }
            public int? iMassDate { set; get; }
            public string cDefine28 { set; get; }
            public string cDefine29 { set; get; }
            public string cDefine30 { set; get; }
            public string cDefine31 { set; get; }
            public string cDefine32 { set; get; }
            public string cDefine33 { set; get; }
            /// <summary>
            /// cDefine34 and 35 are int?, and cDefine36 and 37 are DateTime?. Body's cDefine
            /// numbers, 22 to 37, do not overlap the header's 1 to 16.
            /// </summary>
            public int? cDefine34 { set; get; }
            public int? cDefine35 { set; get; }
            public DateTime? cDefine36 { set; get; }
            public DateTime? cDefine37 { set; get; }
            public long? iMPoIds { set; get; }
            public long? iCheckIds { set; get; }
            public string cBVencode { set; get; }
            public bool? bGsp { set; get; }
            public string cGspState { set; get; }
            public string cCheckCode { set; get; }
            public long? iCheckIdBaks { set; get; }
            public string cRejectCode { set; get; }
            public long? iRejectIds { set; get; }
            public string cCheckPersonCode { set; get; }
            public DateTime? dCheckDate { set; get; }
            /// <summary>
            /// cMassUnit is short? and iMassDate is int?. This class derives no expiry date from
            /// them or from dMadeDate.
            /// </summary>
            public short? cMassUnit { set; get; }
            public string cMoLotCode { set; get; }
            public decimal? iMaterialFee { set; get; }
            public decimal? iProcessCost { set; get; }
            public decimal? iProcessFee { set; get; }
            public DateTime? dMSDate { set; get; }
            public decimal? iSMaterialFee { set; get; }
            public decimal? iSProcessFee { set; get; }
            public int? iOMoDID { set; get; }
            /// <summary>
            /// bFilled is long? while bChecked is bool?, so the b prefix does not mark one type in
            /// this class.
            /// </summary>
            public long? bFilled { set; get; }
            public bool? bChecked { set; get; }
            public long? iOMoMID { set; get; }
            public string cmworkcentercode { set; get; }
            public bool? bLPUseFree { set; get; }
            public int? iRSRowNO { set; get; }
            public long? iOriTrackID { set; get; }
            public string coritracktype { set; get; }
            public string cbaccounter { set; get; }
            public DateTime? dbKeepDate { set; get; }
            public bool? bCosting { set; get; }
            public bool? bVMIUsed { set; get; }
            public decimal? iVMISettleQuantity { set; get; }
            public decimal? iVMISettleNum { set; get; }
            public string cvmivencode { set; get; }
            public int? iInvSNCount { set; get; }
            public string cwhpersoncode { set; get; }
            public string cwhpersonname { set; get; }
            public long? iMaIDs { set; get; }
            public string cserviceoid { set; get; }
            public string cbserviceoid { set; get; }
            public decimal? iinvexchrate { set; get; }
            public string corufts { set; get; }
            public string comcode { set; get; }
            public string cmocode { set; get; }
            public string invcode { set; get; }
            public int? imoseq { set; get; }
            public string iopseq { set; get; }
            public string copdesc { set; get; }
            /// <summary>
            /// strContractGUID, strowguid and imoallocatesubid are Guid?, so an unset value is null
            /// rather than Guid.Empty.
            /// </summary>
            public Guid? strContractGUID { set; get; }
            public short? iExpiratDateCalcu { set; get; }
            public string cExpirationdate { set; get; }
            public DateTime? dExpirationdate { set; get; }
            public string cciqbookcode { set; get; }
            public decimal? iBondedSumQty { set; get; }
            public int? productinids { set; get; }
            public int? iorderdid { set; get; }
            public byte? iordertype { set; get; }
            public string iordercode { set; get; }
            public int? iorderseq { set; get; }
            public string isodid { set; get; }
            public byte? isotype { set; get; }
            public string csocode { set; get; }
            public int? isoseq { set; get; }
            public string ipesodid { set; get; }
            public byte? ipesotype { set; get; }
            public string cpesocode { set; get; }
            public int? ipesoseq { set; get; }
            /// <summary>
            /// cBatchProperty1 to 5 are decimal?, 6 to 9 are strings, and 10 is a DateTime?.
            /// </summary>
            public decimal? cBatchProperty1 { set; get; }
            public decimal? cBatchProperty2 { set; get; }
            public decimal? cBatchProperty3 { set; get; }
            public decimal? cBatchProperty4 { set; get; }
            public decimal? cBatchProperty5 { set; get; }
            public string cBatchProperty6 { set; get; }
            public string cBatchProperty7 { set; get; }
            public string cBatchProperty8 { set; get; }
            public string cBatchProperty9 { set; get; }
            public DateTime? cBatchProperty10 { set; get; }
            public string cbMemo { set; get; }
            public int? applydid { set; get; }
            public string applycode { set; get; }
            public int? irowno { set; get; }
            public Guid? strowguid { set; get; }
            public string cservicecode { set; get; }
            public decimal? ipreuseqty { set; get; }
            public decimal? ipreuseinum { set; get; }
            public int? bsupersede { set; get; }
            public decimal? isupersedeqty { set; get; }
            public int? isupersedempoids { set; get; }
            public Guid? imoallocatesubid { set; get; }
            public int? cInVoucherLineID { set; get; }
            public string cInVoucherCode { set; get; }
            public string cInVoucherType { set; get; }
            public string cbsysbarcode { set; get; }
            public string cSourceMOCode { set; get; }
            public int? iSourceMODetailsid { set; get; }
            public string cplanlotcode { set; get; }
            public int? bcanreplace { set; get; }
            public short? iposflag { set; get; }
            /// <summary>
            /// iposflag and bOutMaterials are both short?.
            /// </summary>
            public short? bOutMaterials { set; get; }
        }
        /// <summary>
        /// 出库单-变更数据
        /// </summary>
        public class Body2
        {
            /// <summary>
            /// iAVQuantity is decimal?, so a null quantity is distinct from 0.
            /// </summary>
            public decimal? iAVQuantity { set; get; }
            /// <summary>
            /// Body2 declares no ID or NotMapped member, so each row holds only this inventory
            /// code, a batch string and the quantity above.
            /// </summary>
            public string cInvCode { set; get; }
            public string cAVBatch { set; get; }
        }
    }
}

/*
 * Holds one stock document as a single object made of a header, a list of line rows and a list of
 * short barcode rows, all as plain public fields and auto-properties with no behaviour of their
 * own. The constructor only stores the three references it is given, so the caller and this object
 * share the same Head instance and list instances. No method here checks, fills or links anything,
 * and there is no required order of calls. Properties marked NotMapped in the header and line
 * types are skipped by any ORM that honours that attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    //入库单
    public class ProductIn
    {
        /// <summary>
        /// Public and settable, so it can be replaced or left null after construction; nothing in
        /// this class guards against a null header.
        /// </summary>
        public ProductIn.Head iHead;
        /// <summary>
        /// The same list object the caller passed in, not a copy, so rows added or removed through
        /// either reference show up in both.
        /// </summary>
        public List<ProductIn.Body> iBody;
        /// <summary>
        /// Barcode rows travel beside the line rows in a separate list; nothing here matches a
        /// Body2 entry to a Body entry.
        /// </summary>
        public List<ProductIn.Body2> iBody2;

        /// <summary>
        /// Assigns each argument as-is: null for any of the three is accepted and stored, and an
        /// empty list stays empty rather than becoming null.
        /// </summary>
        public ProductIn(ProductIn.Head head, List<ProductIn.Body> bodies, List<ProductIn.Body2> bodies2)
        {
            this.iHead = head;
            this.iBody = bodies;
            this.iBody2 = bodies2;
        }

        /// <summary>
        /// 表头
        /// </summary>
        public class Head
        {
            #region 额外属性
            /// <summary>
            /// The NotMapped properties in this region carry request or processing data that should
            /// not be written as table columns; ALLBarCodes holds ALLBarCode items.
            /// </summary>
            [NotMapped]
            public List<ALLBarCode> ALLBarCodes { get; set; }
            [NotMapped]
            public string cFunctionType { get; set; }
            [NotMapped]
            public string SourceCode { get; set; }
            /// <summary>
            /// Typed as object, so it can hold any value, and any caller reading it must cast or
            /// inspect it first.
            /// </summary>
            [NotMapped]
            public object PrintData { get; set; }
            [NotMapped]
            public bool IsVerify { get; set; }
            /// <summary>
            /// This bool is separate from the mapped bredvouch property further down, which is a
            /// nullable int; no code in this class keeps the two in step.
            /// </summary>
            [NotMapped]
            public bool bIsRedVouch { get; set; }
            #endregion
            /// <summary>
            /// Despite the b prefix this is a string, not a bool, so any caller must compare text
            /// rather than test a flag.
            /// </summary>
            public string bWireless { get; set; }
            /// <summary>
            /// A mapped string property; this class places no rule or format on its content.
            /// </summary>
            public string cAMNo { get; set; }
            /// <summary>
            /// 操作员
            /// </summary>
            public string userName { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public string iQty { get; set; }
            /// <summary>
            /// 扫描流水号
            /// </summary>
            public string chdefine3 { get; set; }
            /// <summary>
            /// 扫描批号
            /// </summary>
            public string chdefine4 { get; set; }
            /// <summary>
            /// 系统批号
            /// </summary>
            public string chdefine6 { get; set; }
            /// <summary>
            /// 扫描生产日期
            /// </summary>
            public string chdefine7 { get; set; }

            /// <summary>
            /// A non-nullable Int64 that is 0 until set; Body has an ID of the same type, but
            /// nothing in this file ties the two together.
            /// </summary>
            public Int64 ID { get; set; }
            /// <summary>
            /// Non-nullable Byte, so an unset value reads as 0, not as missing.
            /// </summary>
            public Byte bRdFlag { get; set; }
            public String cVouchType { get; set; }
            public String cBusType { get; set; }
            public String cSource { get; set; }
            public String cBusCode { get; set; }
            public String cWhCode { get; set; }
            /// <summary>
            /// Non-nullable, so if never assigned it holds DateTime.MinValue rather than null.
            /// </summary>
            public DateTime dDate { get; set; }
            public String cCode { get; set; }
            public String cRdCode { get; set; }
            public String cDepCode { get; set; }
            public String cPersonCode { get; set; }
            public String cPTCode { get; set; }
            public String cSTCode { get; set; }
            public String cCusCode { get; set; }
            public String cVenCode { get; set; }
            public String cOrderCode { get; set; }
            public String cARVCode { get; set; }
            /// <summary>
            /// Named with a c prefix but typed as a nullable Int64, so it holds a number or null,
            /// never text.
            /// </summary>
            public Nullable<Int64> cBillCode { get; set; }
            public Nullable<Int64> cDLCode { get; set; }
            public String cProBatch { get; set; }
            public String cHandler { get; set; }
            public String cMemo { get; set; }
            /// <summary>
            /// Non-nullable bool that reads false when unset, with no way to tell "not set" from
            /// "false".
            /// </summary>
            public Boolean bTransFlag { get; set; }
            public String cAccounter { get; set; }
            public String cMaker { get; set; }
            public String cDefine1 { get; set; }
            public String cDefine2 { get; set; }
            public String cDefine3 { get; set; }
            /// <summary>
            /// The numbered custom fields differ in type: 4 and 6 are nullable dates, 5 a nullable
            /// int, 7 a nullable double, and the rest strings.
            /// </summary>
            public Nullable<DateTime> cDefine4 { get; set; }
            public Nullable<Int32> cDefine5 { get; set; }
            public Nullable<DateTime> cDefine6 { get; set; }
            public Nullable<Double> cDefine7 { get; set; }
            public String cDefine8 { get; set; }
            public String cDefine9 { get; set; }
            public String cDefine10 { get; set; }
            /// <summary>
            /// Held as a string, while the neighbouring dVeriDate is a nullable DateTime, so the
            /// two dates need different handling.
            /// </summary>
            public String dKeepDate { get; set; }
            public Nullable<DateTime> dVeriDate { get; set; }
            public Nullable<Boolean> bpufirst { get; set; }
            public Nullable<Boolean> biafirst { get; set; }
            public Nullable<Double> iMQuantity { get; set; }
            public Nullable<DateTime> dARVDate { get; set; }
            public String cChkCode { get; set; }
            public Nullable<DateTime> dChkDate { get; set; }
            public String cChkPerson { get; set; }
            public Nullable<Int32> VT_ID { get; set; }
            /// <summary>
            /// Non-nullable bool, defaulting to false when the caller does not send it.
            /// </summary>
            public Boolean bIsSTQc { get; set; }
            public String cDefine11 { get; set; }
            public String cDefine12 { get; set; }
            public String cDefine13 { get; set; }
            public String cDefine14 { get; set; }
            /// <summary>
            /// Custom fields 15 and 16 return to numeric types (nullable int and nullable double)
            /// after the string fields 11 to 14.
            /// </summary>
            public Nullable<Int32> cDefine15 { get; set; }
            public Nullable<Double> cDefine16 { get; set; }
            public String cMPoCode { get; set; }
            public String gspcheck { get; set; }
            public Nullable<Int64> ipurorderid { get; set; }
            public Nullable<Int64> iproorderid { get; set; }
            public Nullable<Double> iExchRate { get; set; }
            public String cExch_Name { get; set; }
            public Nullable<Boolean> bOMFirst { get; set; }
            public Nullable<Boolean> bFromPreYear { get; set; }
            public Nullable<Boolean> bIsLsQuery { get; set; }
            public Nullable<Int16> bIsComplement { get; set; }
            public Nullable<Byte> iDiscountTaxType { get; set; }
            public Nullable<Int32> ireturncount { get; set; }
            public Nullable<Int32> iverifystate { get; set; }
            public Nullable<Int32> iswfcontrolled { get; set; }
            public String cModifyPerson { get; set; }
            public Nullable<DateTime> dModifyDate { get; set; }
            public Nullable<DateTime> dnmaketime { get; set; }
            public Nullable<DateTime> dnmodifytime { get; set; }
            public Nullable<DateTime> dnverifytime { get; set; }
            /// <summary>
            /// A nullable int, unlike the NotMapped bool bIsRedVouch above; setting one does not
            /// change the other.
            /// </summary>
            public Nullable<Int32> bredvouch { get; set; }
            public Nullable<Int32> iFlowId { get; set; }
            public String cPZID { get; set; }
            public String cSourceLs { get; set; }
            public String cSourceCodeLs { get; set; }
            public Nullable<Int32> iPrintCount { get; set; }
            public String csysbarcode { get; set; }
            public String cCurrentAuditor { get; set; }
            /// <summary>
            /// A nullable Guid here, whereas Body carries body_outid as a plain string.
            /// </summary>
            public Nullable<Guid> outid { get; set; }
            public String cCheckSignFlag { get; set; }
        }

        /// <summary>
        /// 表体
        /// </summary>
        public class Body
        {

            #region 额外参数
            /// <summary>
            /// Excluded from mapping; used only in memory, and this class sets no rule for its
            /// value or its uniqueness.
            /// </summary>
            [NotMapped]
            public string LineKey { get; set; }

            #endregion

            /// <summary>
            /// Non-nullable Int64, so a new row reads 0 until a value is assigned.
            /// </summary>
            public Int64 AutoID { get; set; }
            /// <summary>
            /// This and dMdateT are strings, separate from the typed dMadeDate further down;
            /// nothing here converts between them.
            /// </summary>
            public String dMdate { get; set; }
            public String dMdateT { get; set; }
            public Int64 ID { get; set; }
            public String cInvCode { get; set; }
            /// <summary>
            /// 库存数量
            /// </summary>
            public Nullable<Decimal> iNum { get; set; }
            /// <summary>
            /// 数量
            /// </summary>
            public Nullable<Decimal> iQuantity { get; set; }
            /// <summary>
            /// 单价
            /// </summary>
            public Nullable<Decimal> iUnitCost { get; set; }
            /// <summary>
            /// These price and cost fields are all nullable decimals and may each be null on their
            /// own.
            /// </summary>
            public Nullable<Decimal> iPrice { get; set; }
            public Nullable<Decimal> iAPrice { get; set; }
            public Nullable<Decimal> iPUnitCost { get; set; }
            public Nullable<Decimal> iPPrice { get; set; }
            /// <summary>
            /// 批号
            /// </summary>
            public String cBatch { get; set; }
            /// <summary>
            /// 出入库单号
            /// </summary>
            public Nullable<Int64> cVouchCode { get; set; }
            public String cInVouchCode { get; set; }
            public String cinvouchtype { get; set; }
            public Nullable<Decimal> iSOutQuantity { get; set; }
            public Nullable<Decimal> iSOutNum { get; set; }
            public String cFree1 { get; set; }
            public String cFree2 { get; set; }
            /// <summary>
            /// Non-nullable Byte, read as 0 when not set.
            /// </summary>
            public Byte iFlag { get; set; }
            public Nullable<Decimal> iFNum { get; set; }
            public Nullable<Decimal> iFQuantity { get; set; }
            public Nullable<DateTime> dVDate { get; set; }
            public String cPosition { get; set; }
            public String cDefine22 { get; set; }
            public String cDefine2 { get; set; }
            public String cDefine23 { get; set; }
            public String cDefine24 { get; set; }
            public String cDefine25 { get; set; }
            /// <summary>
            /// Custom line fields 26 and 27 are nullable doubles, 34 and 35 nullable ints, 36 and
            /// 37 nullable dates, and the others strings.
            /// </summary>
            public Nullable<Double> cDefine26 { get; set; }
            public Nullable<Double> cDefine27 { get; set; }
            public String cItem_class { get; set; }
            public String cItemCode { get; set; }
            public String cName { get; set; }
            public String cItemCName { get; set; }
            public String cFree3 { get; set; }
            public String cFree4 { get; set; }
            public String cFree5 { get; set; }
            public String cFree6 { get; set; }
            public String cFree7 { get; set; }
            public String cFree8 { get; set; }
            public String cFree9 { get; set; }
            public String cFree10 { get; set; }
            /// <summary>
            /// 条码
            /// </summary>
            public String cBarCode { get; set; }
            public Nullable<Decimal> iNQuantity { get; set; }
            public Nullable<Decimal> iNNum { get; set; }
            public String cAssUnit { get; set; }
            /// <summary>
            /// The typed production date, next to iMassDate below as a nullable int; nothing here
            /// derives one from the other.
            /// </summary>
            public Nullable<DateTime> dMadeDate { get; set; }
            public Nullable<Int32> iMassDate { get; set; }
            public String cDefine28 { get; set; }
            public String cDefine29 { get; set; }
            public String cDefine30 { get; set; }
            public String cDefine31 { get; set; }
            public String cDefine32 { get; set; }
            public String cDefine33 { get; set; }
            public Nullable<Int32> cDefine34 { get; set; }
            public Nullable<Int32> cDefine35 { get; set; }
            public Nullable<DateTime> cDefine36 { get; set; }
            public Nullable<DateTime> cDefine37 { get; set; }
            public Nullable<Int64> iMPoIds { get; set; }
            public Nullable<Int64> iCheckIds { get; set; }
            public String cBVencode { get; set; }
            public Nullable<Boolean> bGsp { get; set; }
            public String cGspState { get; set; }
            public String cCheckCode { get; set; }
            public Nullable<Int64> iCheckIdBaks { get; set; }
            public String cRejectCode { get; set; }
            public Nullable<Int64> iRejectIds { get; set; }
            public String cCheckPersonCode { get; set; }
            public Nullable<DateTime> dCheckDate { get; set; }
            /// <summary>
            /// Nullable Int16, so it is stored as a small number, not as unit text.
            /// </summary>
            public Nullable<Int16> cMassUnit { get; set; }
            public String cMoLotCode { get; set; }
            public Nullable<Boolean> bChecked { get; set; }
            public Nullable<Boolean> bRelated { get; set; }
            public String cmworkcentercode { get; set; }
            public Nullable<Boolean> bLPUseFree { get; set; }
            public Nullable<Int32> iRSRowNO { get; set; }
            /// <summary>
            /// 对应库存序列号主表中的iTrackId
            /// </summary>
            public Nullable<Int64> iOriTrackID { get; set; }
            public String coritracktype { get; set; }
            public String cbaccounter { get; set; }
            public Nullable<DateTime> dbKeepDate { get; set; }
            public Nullable<Boolean> bCosting { get; set; }
            public Nullable<Boolean> bVMIUsed { get; set; }
            public Nullable<Decimal> iVMISettleQuantity { get; set; }
            public Nullable<Decimal> iVMISettleNum { get; set; }
            public String cvmivencode { get; set; }
            public Nullable<Int32> iInvSNCount { get; set; }
            public String cwhpersoncode { get; set; }
            public String cwhpersonname { get; set; }
            public String cserviceoid { get; set; }
            public String cbserviceoid { get; set; }
            public Nullable<Decimal> iinvexchrate { get; set; }
            public String corufts { get; set; }
            public String cmocode { get; set; }
            public Nullable<Int32> imoseq { get; set; }
            public String iopseq { get; set; }
            public String copdesc { get; set; }
            /// <summary>
            /// Nullable Guid, so an absent value is null rather than Guid.Empty.
            /// </summary>
            public Nullable<Guid> strContractGUID { get; set; }
            public Nullable<Int16> iExpiratDateCalcu { get; set; }
            public String cExpirationdate { get; set; }
            public Nullable<DateTime> dExpirationdate { get; set; }
            public String cciqbookcode { get; set; }
            public Nullable<Decimal> iBondedSumQty { get; set; }
            public Nullable<Int32> productinids { get; set; }
            public Nullable<Int32> iorderdid { get; set; }
            public Nullable<Byte> iordertype { get; set; }
            public String iordercode { get; set; }
            public Nullable<Int32> iorderseq { get; set; }
            public String isodid { get; set; }
            public Nullable<Byte> isotype { get; set; }
            public String csocode { get; set; }
            public Nullable<Int32> isoseq { get; set; }
            /// <summary>
            /// Batch properties 1 to 5 are nullable decimals, 6 to 9 strings and 10 a nullable
            /// date, so the same numbering covers different types.
            /// </summary>
            public Nullable<Decimal> cBatchProperty1 { get; set; }
            public Nullable<Decimal> cBatchProperty2 { get; set; }
            public Nullable<Decimal> cBatchProperty3 { get; set; }
            public Nullable<Decimal> cBatchProperty4 { get; set; }
            public Nullable<Decimal> cBatchProperty5 { get; set; }
            public String cBatchProperty6 { get; set; }
            public String cBatchProperty7 { get; set; }
            public String cBatchProperty8 { get; set; }
            public String cBatchProperty9 { get; set; }
            public Nullable<DateTime> cBatchProperty10 { get; set; }
            public String cbMemo { get; set; }
            public Nullable<Int32> irowno { get; set; }
            /// <summary>
            /// A nullable Guid; unlike AutoID it can be null when not supplied.
            /// </summary>
            public Nullable<Guid> strowguid { get; set; }
            public String cservicecode { get; set; }
            public Nullable<Decimal> ipreuseqty { get; set; }
            public Nullable<Decimal> ipreuseinum { get; set; }
            public Nullable<Decimal> OutCopiedQuantity { get; set; }
            public String cbsysbarcode { get; set; }
            public String cplanlotcode { get; set; }
            public Nullable<Boolean> bmergecheck { get; set; }
            public Nullable<Int32> imergecheckautoid { get; set; }
            public Nullable<Int16> iposflag { get; set; }
            public Nullable<Int64> iorderdetailid { get; set; }
            /// <summary>
            /// A string, while Head.outid is a nullable Guid; comparing them needs a conversion.
            /// </summary>
            public String body_outid { get; set; }
        }

        /// <summary>
        /// 条码表体1
        /// </summary>
        public class Body2
        {
            /// <summary>
            /// Nullable, so a barcode row can carry no quantity at all, which is different from a
            /// quantity of zero.
            /// </summary>
            public Nullable<Decimal> iAVQuantity { get; set; }
            public String cInvCode { get; set; }
            /// <summary>
            /// Batch text for this barcode row, kept apart from Body.cBatch; nothing in this class
            /// matches the two.
            /// </summary>
            public String cAVBatch { get; set; }
        }
    }
}

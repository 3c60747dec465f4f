/*
 * Holds one document as a header record plus a list of row records and does no validation or
 * computation of its own. The outer class only pairs one Head with a list of Body rows through its
 * constructor. Head mixes properties marked NotMapped, which mapping based on the DataAnnotations
 * schema attributes leaves out, with plain properties that form the mapped shape. Body holds the
 * row-level values. Nothing in these types links rows to the header, so callers must keep any ID
 * values consistent themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// Container with no behaviour beyond the constructor. Both members are public fields that
    /// callers may reassign after construction, so the header and the rows can be replaced
    /// independently of each other.
    /// </summary>
    public class PurchaseIn
    {
        /// <summary>
        /// Header of the document. It holds whatever reference the constructor received, including
        /// null.
        /// </summary>
        public PurchaseIn.Head iHead;
        /// <summary>
        /// Rows of the document. The list is stored by reference, so adding or removing items
        /// through the caller's list changes what this object sees. An empty list means a document
        /// with no rows.
        /// </summary>
        public List<PurchaseIn.Body> iBody;
        /// <summary>
        /// Does plain assignment with no null checks and no copying. There is no parameterless
        /// constructor, so any code that creates this type must pass both arguments, though either
        /// may be null.
        /// </summary>
        public PurchaseIn(PurchaseIn.Head head, List<PurchaseIn.Body> bodies)
        {
            iHead = head;
            iBody = bodies;
        }


        /// <summary>
        /// Header record. Properties marked NotMapped are excluded when the type is mapped to
        /// storage, so their values exist only in memory on this object. The unmarked properties
        /// from chdefine8 onward make up the mapped shape.
        /// </summary>
        public class Head
        {
            /// <summary>
            /// 是否即时审核
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }

            /// <summary>
            /// 是否自动生成本单位的红蓝回冲单并保存
            /// </summary>
            [NotMapped]
            public bool bIsRedVouch { get; set; }

            /// <summary>
            /// 是否直接计算成本
            /// </summary>
            [NotMapped]
            public bool bCalCost { get; set; }
            /// <summary>
            /// Excluded from mapping like the flags above. It is free text, and nothing here
            /// restricts which values it may take.
            /// </summary>
            [NotMapped]
            public string cFunctionType { get; set; }

            /// <summary>
            /// 工序码流水
            /// </summary>
            [NotMapped]
            public List<ALLBarCode> ALLBarCodes { get; set; }





            /// <summary>
            /// 无线单据状态
            /// </summary>
            public string chdefine8 { get; set; }
            /// <summary>
            /// Like chdefine8, these and bWireless are plain strings with no format enforced here,
            /// so any flag meaning is up to the code that reads them.
            /// </summary>
            public string cHDefine4 { get; set; }
            public string bWireless { get; set; }
            /// <summary>
            /// Non-nullable value types such as ID, bRdFlag, dDate and bTransFlag always hold a
            /// value. If never set, they keep their defaults of 0, 0, DateTime.MinValue and false,
            /// which downstream code cannot tell apart from a value assigned on purpose.
            /// </summary>
            public long ID { get; set; }
            public byte bRdFlag { get; set; }
            public string cVouchType { get; set; }
            public string cBusType { get; set; }
            public string cSource { get; set; }
            public string cBusCode { get; set; }
            public string cWhCode { get; set; }
            public DateTime dDate { get; set; }
            public string cCode { get; set; }
            public string cRdCode { get; set; }
            public string cDepCode { get; set; }
            public string cPersonCode { get; set; }
            public string cPTCode { get; set; }
            public string cSTCode { get; set; }
            public string cCusCode { get; set; }
            public string cVenCode { get; set; }
            public string cOrderCode { get; set; }
            public string cARVCode { get; set; }
            /// <summary>
            /// cBillCode and cDLCode are nullable longs rather than strings, so they accept only
            /// whole numbers or null.
            /// </summary>
            public Nullable<long> cBillCode { get; set; }
            public Nullable<long> cDLCode { get; set; }
            public string cProBatch { get; set; }
            public string cHandler { get; set; }
            public string cMemo { get; set; }
            public bool bTransFlag { get; set; }
            public string cAccounter { get; set; }
            public string cMaker { get; set; }
            /// <summary>
            /// The numbered cDefine slots have fixed types. Slots 4 and 6 are dates, 5 is an
            /// integer, 7 is a double and the rest up to 10 are text, so a value must match the
            /// slot's type when assigned.
            /// </summary>
            public string cDefine1 { get; set; }
            public string cDefine2 { get; set; }
            public string cDefine3 { get; set; }
            public Nullable<DateTime> cDefine4 { get; set; }
            public Nullable<int> cDefine5 { get; set; }
            public Nullable<DateTime> cDefine6 { get; set; }
            public Nullable<double> cDefine7 { get; set; }
            public string cDefine8 { get; set; }
            public string cDefine9 { get; set; }
            public string cDefine10 { get; set; }
            /// <summary>
            /// Stored as text rather than a DateTime, so no date format is checked when it is set,
            /// unlike dVeriDate just below.
            /// </summary>
            public string dKeepDate { get; set; }
            public Nullable<DateTime> dVeriDate { get; set; }
            public Nullable<bool> bpufirst { get; set; }
            public Nullable<bool> biafirst { get; set; }
            public Nullable<double> iMQuantity { get; set; }
            public Nullable<DateTime> dARVDate { get; set; }
            public string cChkCode { get; set; }
            public Nullable<DateTime> dChkDate { get; set; }
            public string cChkPerson { get; set; }
            public Nullable<int> VT_ID { get; set; }
            public bool bIsSTQc { get; set; }
            /// <summary>
            /// In this second group, 11 to 14 are text, cDefine15 is an integer and cDefine16 is a
            /// double.
            /// </summary>
            public string cDefine11 { get; set; }
            public string cDefine12 { get; set; }
            public string cDefine13 { get; set; }
            public string cDefine14 { get; set; }
            public Nullable<int> cDefine15 { get; set; }
            public Nullable<double> cDefine16 { get; set; }
            public string gspcheck { get; set; }
            public Nullable<long> ipurorderid { get; set; }
            public Nullable<long> ipurarriveid { get; set; }
            public string iarriveid { get; set; }
            public string isalebillid { get; set; }
            /// <summary>
            /// The tax rate is a decimal while the exchange rate is a double. Arithmetic that
            /// combines them needs an explicit conversion: for example, iTaxRate * iExchRate does
            /// not compile until one side is cast.
            /// </summary>
            public Nullable<Decimal> iTaxRate { get; set; }
            public Nullable<double> iExchRate { get; set; }
            public string cExch_Name { get; set; }
            public Nullable<bool> bOMFirst { get; set; }
            public Nullable<bool> bFromPreYear { get; set; }
            public Nullable<bool> bIsLsQuery { get; set; }
            /// <summary>
            /// Short and byte fields such as bIsComplement and iDiscountTaxType accept only their
            /// type's range. A byte takes 0 to 255, and an explicit cast of the int 300 to byte
            /// gives 44 in an unchecked context.
            /// </summary>
            public Nullable<Int16> bIsComplement { get; set; }
            public Nullable<byte> iDiscountTaxType { get; set; }
            public Nullable<int> ireturncount { get; set; }
            public Nullable<int> iverifystate { get; set; }
            public Nullable<int> iswfcontrolled { get; set; }
            public string cModifyPerson { get; set; }
            /// <summary>
            /// These timestamps are nullable, so unset values stay null rather than
            /// DateTime.MinValue, unlike dDate.
            /// </summary>
            public Nullable<DateTime> dModifyDate { get; set; }
            public Nullable<DateTime> dnmaketime { get; set; }
            public Nullable<DateTime> dnmodifytime { get; set; }
            public Nullable<DateTime> dnverifytime { get; set; }
            public Nullable<int> bredvouch { get; set; }
            public string cVenPUOMProtocol { get; set; }
            public Nullable<DateTime> dCreditStart { get; set; }
            public Nullable<int> iCreditPeriod { get; set; }
            public Nullable<DateTime> dGatheringDate { get; set; }
            public Nullable<byte> bCredit { get; set; }
            public Nullable<int> iFlowId { get; set; }
            public string cPZID { get; set; }
            public string cSourceLs { get; set; }
            public string cSourceCodeLs { get; set; }
            /// <summary>
            /// Nullable, so a null print count is distinct from a count of zero, and code that
            /// increments it has to handle null first.
            /// </summary>
            public Nullable<int> iPrintCount { get; set; }
            public string csysbarcode { get; set; }
            public string cCurrentAuditor { get; set; }
            public string cCheckSignFlag { get; set; }
            /// <summary>
            /// Last header property. Like the other strings, it has no length or format limit in
            /// this class.
            /// </summary>
            public string cGCRouteCode { get; set; }
        }

        /// <summary>
        /// One row of the document. AutoID and ID are non-nullable longs that stay 0 until set, and
        /// this class neither assigns them nor ties ID to a Head.
        /// </summary>
        public class Body
        {
            public long AutoID { get; set; }
            public long ID { get; set; }
            public string cInvCode { get; set; }
            /// <summary>
            /// Row quantities and amounts are nullable decimals, so an unset amount is null rather
            /// than 0. Sums over rows must handle that case: in C#, adding 5 to a null iQuantity
            /// yields null, not 5.
            /// </summary>
            public Nullable<decimal> iNum { get; set; }
            public Nullable<decimal> iQuantity { get; set; }
            public Nullable<decimal> iUnitCost { get; set; }
            public Nullable<decimal> iPrice { get; set; }
            public Nullable<decimal> iAPrice { get; set; }
            public Nullable<decimal> iPUnitCost { get; set; }
            public Nullable<decimal> iPPrice { get; set; }
            public string cBatch { get; set; }
            public Nullable<long> cVouchCode { get; set; }
            public string cInVouchCode { get; set; }
            public string cinvouchtype { get; set; }
            public Nullable<decimal> iSOutQuantity { get; set; }
            public Nullable<decimal> iSOutNum { get; set; }
            public string cFree1 { get; set; }
            public string cbdefine6 { get; set; }
            public string cFree2 { get; set; }
            /// <summary>
            /// Non-nullable byte, so it is 0 whenever left unset.
            /// </summary>
            public byte iFlag { get; set; }
            public Nullable<DateTime> dSDate { get; set; }
            public Nullable<decimal> iTax { get; set; }
            public Nullable<decimal> iSQuantity { get; set; }
            public Nullable<decimal> iSNum { get; set; }
            public Nullable<decimal> iMoney { get; set; }
            public Nullable<decimal> iFNum { get; set; }
            public Nullable<decimal> iFQuantity { get; set; }
            public Nullable<DateTime> dVDate { get; set; }
            public string cPosition { get; set; }
            /// <summary>
            /// The row's numbered cDefine slots are typed too. 22 to 25 are text, while 26 and 27
            /// are doubles, so mixing them with the decimal amounts needs explicit casts.
            /// </summary>
            public string cDefine22 { get; set; }
            public string cDefine23 { get; set; }
            public string cDefine24 { get; set; }
            public string cDefine25 { get; set; }
            public Nullable<double> cDefine26 { get; set; }
            public Nullable<double> cDefine27 { get; set; }
            public string cItem_class { get; set; }
            public string cItemCode { get; set; }
            public Nullable<long> iPOsID { get; set; }
            public Nullable<decimal> fACost { get; set; }
            public string cName { get; set; }
            public string cItemCName { get; set; }
            public string cFree3 { get; set; }
            public string cFree4 { get; set; }
            public string cFree5 { get; set; }
            public string cFree6 { get; set; }
            public string cFree7 { get; set; }
            public string cFree8 { get; set; }
            public string cFree9 { get; set; }
            public string cFree10 { get; set; }
            public string cBarCode { get; set; }
            public Nullable<decimal> iNQuantity { get; set; }
            public Nullable<decimal> iNNum { get; set; }
            public string cAssUnit { get; set; }
            public Nullable<DateTime> dMadeDate { get; set; }
            public Nullable<int> iMassDate { get; set; }
            /// <summary>
            /// In this group, 28 to 33 are text, 34 and 35 are integers, and 36 and 37 are dates.
            /// </summary>
            public string cDefine28 { get; set; }
            public string cDefine29 { get; set; }
            public string cDefine30 { get; set; }
            public string cDefine31 { get; set; }
            public string cDefine32 { get; set; }
            public string cDefine33 { get; set; }
            public Nullable<int> cDefine34 { get; set; }
            public Nullable<int> cDefine35 { get; set; }
            public Nullable<DateTime> cDefine36 { get; set; }
            public Nullable<DateTime> cDefine37 { get; set; }
            public Nullable<long> iCheckIds { get; set; }
            public string cBVencode { get; set; }
            public string chVencode { get; set; }
            /// <summary>
            /// Nullable bools here and below have three states, so null must be handled separately
            /// from false when testing them.
            /// </summary>
            public Nullable<bool> bGsp { get; set; }
            public string cGspState { get; set; }
            public Nullable<long> iArrsId { get; set; }
            public string cCheckCode { get; set; }
            public Nullable<long> iCheckIdBaks { get; set; }
            public string cRejectCode { get; set; }
            public Nullable<long> iRejectIds { get; set; }
            public string cCheckPersonCode { get; set; }
            public Nullable<DateTime> dCheckDate { get; set; }
            public Nullable<decimal> iOriTaxCost { get; set; }
            public Nullable<decimal> iOriCost { get; set; }
            public Nullable<decimal> iOriMoney { get; set; }
            public Nullable<decimal> iOriTaxPrice { get; set; }
            public Nullable<decimal> ioriSum { get; set; }
            public Nullable<decimal> iTaxRate { get; set; }
            public Nullable<decimal> iTaxPrice { get; set; }
            public Nullable<decimal> iSum { get; set; }
            /// <summary>
            /// bTaxCost is a nullable bool, so code that branches on it has to decide how to treat
            /// null as well as true and false.
            /// </summary>
            public Nullable<bool> bTaxCost { get; set; }
            public string cPOID { get; set; }
            public Nullable<short> cMassUnit { get; set; }
            public Nullable<decimal> iMaterialFee { get; set; }
            public Nullable<decimal> iProcessCost { get; set; }
            public Nullable<decimal> iProcessFee { get; set; }
            public Nullable<DateTime> dMSDate { get; set; }
            public Nullable<decimal> iSMaterialFee { get; set; }
            public Nullable<decimal> iSProcessFee { get; set; }
            public Nullable<int> iOMoDID { get; set; }
            public string strContractId { get; set; }
            public string strCode { get; set; }
            public Nullable<bool> bChecked { get; set; }
            public Nullable<bool> bRelated { get; set; }
            public Nullable<long> iOMoMID { get; set; }
            /// <summary>
            /// iMatSettleState and iBillSettleCount are non-nullable ints, so a row that never sets
            /// them reports 0.
            /// </summary>
            public int iMatSettleState { get; set; }
            public int iBillSettleCount { get; set; }
            public Nullable<bool> bLPUseFree { get; set; }
            public Nullable<long> iOriTrackID { get; set; }
            public string coritracktype { get; set; }
            public string cbaccounter { get; set; }
            /// <summary>
            /// dbKeepDate is a nullable DateTime, whereas the header's dKeepDate is a string, so
            /// copying between them needs parsing or formatting.
            /// </summary>
            public Nullable<DateTime> dbKeepDate { get; set; }
            public Nullable<bool> bCosting { get; set; }
            public Nullable<decimal> iSumBillQuantity { get; set; }
            public Nullable<bool> bVMIUsed { get; set; }
            public Nullable<decimal> iVMISettleQuantity { get; set; }
            public Nullable<decimal> iVMISettleNum { get; set; }
            public string cvmivencode { get; set; }
            public Nullable<int> iInvSNCount { get; set; }
            public string cwhpersoncode { get; set; }
            public string cwhpersonname { get; set; }
            public Nullable<decimal> impcost { get; set; }
            public Nullable<int> iIMOSID { get; set; }
            public Nullable<int> iIMBSID { get; set; }
            public string cbarvcode { get; set; }
            /// <summary>
            /// Stored as text, so no date format is checked here, unlike the DateTime fields
            /// nearby.
            /// </summary>
            public string dbarvdate { get; set; }
            public Nullable<decimal> iinvexchrate { get; set; }
            public string corufts { get; set; }
            public string comcode { get; set; }
            /// <summary>
            /// Nullable Guid, so an unset contract reference is null rather than Guid.Empty.
            /// </summary>
            public Nullable<Guid> strContractGUID { get; set; }
            public Nullable<short> iExpiratDateCalcu { get; set; }
            public string cExpirationdate { get; set; }
            public Nullable<DateTime> dExpirationdate { get; set; }
            public string cciqbookcode { get; set; }
            public Nullable<decimal> iBondedSumQty { get; set; }
            public Nullable<byte> iordertype { get; set; }
            public Nullable<int> iorderdid { get; set; }
            public string iordercode { get; set; }
            public Nullable<int> iorderseq { get; set; }
            public string isodid { get; set; }
            public Nullable<byte> isotype { get; set; }
            public string csocode { get; set; }
            public Nullable<int> isoseq { get; set; }
            /// <summary>
            /// The batch property slots are typed by position. 1 to 5 are decimals, 6 to 9 are text
            /// and 10 is a date.
            /// </summary>
            public Nullable<decimal> cBatchProperty1 { get; set; }
            public Nullable<decimal> cBatchProperty2 { get; set; }
            public Nullable<decimal> cBatchProperty3 { get; set; }
            public Nullable<decimal> cBatchProperty4 { get; set; }
            public Nullable<decimal> cBatchProperty5 { get; set; }
            public string cBatchProperty6 { get; set; }
            public string cBatchProperty7 { get; set; }
            public string cBatchProperty8 { get; set; }
            public string cBatchProperty9 { get; set; }
            public Nullable<DateTime> cBatchProperty10 { get; set; }
            public string cbMemo { get; set; }
            public Nullable<decimal> iFaQty { get; set; }
            public Nullable<decimal> isTax { get; set; }
            /// <summary>
            /// irowno is nullable, so rows without an assigned number hold null, and ordering by it
            /// must place nulls explicitly.
            /// </summary>
            public Nullable<int> irowno { get; set; }
            /// <summary>
            /// Nullable Guid, so a row without an assigned identifier holds null rather than
            /// Guid.Empty.
            /// </summary>
            public Nullable<Guid> strowguid { get; set; }
            public Nullable<decimal> ipreuseqty { get; set; }
            public Nullable<decimal> ipreuseinum { get; set; }
            public Nullable<int> iDebitIDs { get; set; }
            public Nullable<decimal> OutCopiedQuantity { get; set; }
            public Nullable<int> iOldPartId { get; set; }
            public Nullable<decimal> fOldQuantity { get; set; }
            public string cbsysbarcode { get; set; }
            public Nullable<bool> bmergecheck { get; set; }
            public Nullable<int> iMergeCheckAutoId { get; set; }
            /// <summary>
            /// Nullable byte, limited to 0 to 255 when set.
            /// </summary>
            public Nullable<byte> bnoitemused { get; set; }
            public string cReworkMOCode { get; set; }
            public Nullable<int> iReworkMODetailsid { get; set; }
            public Nullable<int> iProductType { get; set; }
            public string cMainInvCode { get; set; }
            public Nullable<int> iMainMoDetailsID { get; set; }
            public Nullable<decimal> iShareMaterialFee { get; set; }
            public string cplanlotcode { get; set; }
            /// <summary>
            /// bgift and iposflag are nullable shorts, so assigning them from an int needs a cast
            /// and is limited to -32768 to 32767.
            /// </summary>
            public Nullable<short> bgift { get; set; }
            public Nullable<short> iposflag { get; set; }
            /// <summary>
            /// The closing properties are nullable ints plus one string, and null on any of them
            /// means the value was never set.
            /// </summary>
            public Nullable<int> GCSourceId { get; set; }
            public Nullable<int> GCSourceIds { get; set; }
            public string GCUpCardNum { get; set; }
            public Nullable<int> GCUpId { get; set; }
            public Nullable<int> GCUpIds { get; set; }
        }
    }
}

/*
 * Data model of an other-inbound document. OtherIn pairs one Head with a list of Body lines, and
 * the constructor only stores the references it is given, so later changes to that list show
 * through. OtherOut.Head and SaleOut.Head derive from Head and SaleOut.Body derives from Body, so
 * a member added here appears in those documents too. The two flags marked NotMapped are left out
 * of Entity Framework's column mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 其他入库单(RdRecord08)
    /// </summary>
    public class OtherIn
    {
        /// <summary>
        /// These are public fields rather than properties; Json.NET still writes them by default,
        /// under these exact names.
        /// </summary>
        public Head iHead;
        public List<Body> iBody;

        public OtherIn(Head head, List<Body> bodies)
        {
            iHead = head;
            iBody = bodies;
        }

        /// <summary>
        /// 其他入库单-表头
        /// </summary>
        public class Head
        {
            /// <summary>
            /// 是否即时审核
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }
            /// <summary>
            /// 是否红字单据
            /// </summary>
            [NotMapped]
            public bool bIsRedVouch { get; set; }

            public string bWireless { set; get; }
            public byte bRdFlag { set; get; }
            public string cBusType { set; get; }
            public string cSource { set; get; }
            public string cBusCode { set; get; }
            public string cWhCode { set; get; }
            /// <summary>
            /// This date is non-nullable, so a head whose date was never set holds
            /// DateTime.MinValue rather than null.
            /// </summary>
            public DateTime dDate { set; get; }
            public string cCode { set; get; }
            public string cRdCode { set; get; }
            public string cDepCode { set; get; }
            public string cPersonCode { set; get; }
            public string cHandler { set; get; }
            public string cMemo { set; get; }
            public string cMaker { set; get; }
            public string cDefine3 { set; get; }
            public int? VT_ID { set; get; }
            public int? iswfcontrolled { set; get; }
        }

        /// <summary>
        /// 其他入库单-表体
        /// </summary>
        public class Body
        {
            public string cInvCode { set; get; }
            /// <summary>
            /// Quantities are nullable, so an unset value stays null rather than 0.
            /// </summary>
            public decimal? iNum { set; get; }
            public decimal? iQuantity { set; get; }
            public string cBatch { set; get; }
            public string cPosition { set; get; }
            public string cFree1 { set; get; }
            public string cFree2 { set; get; }
            public string cFree3 { set; get; }
            public string cFree4 { set; get; }
            public string cFree5 { set; get; }
            public string cFree6 { set; get; }
            public string cFree7 { set; get; }
            public string cFree8 { set; get; }
            public string cFree9 { set; get; }
            public string cFree10 { set; get; }
            /// <summary>
            /// These two exist only here; OtherOut.Body does not have them.
            /// </summary>
            public decimal? iNQuantity { set; get; }
            public decimal? iNNum { set; get; }
            public string cAssUnit { set; get; }
            public decimal? iinvexchrate { set; get; }
            public int? irowno { set; get; }
            public short? iposflag { set; get; }
        }
    }
}

/*
 * Transfer document: one Head and a list of Body lines, stored as given by the constructor. It
 * shares no type with OtherIn. The head keeps out and in warehouses, departments and
 * cORdCode/cIRdCode side by side, and each line carries its own out and in position. Quantities
 * and batch use TV names (iTVNum, iTVQuantity, cTVBatch) instead of the iNum, iQuantity and cBatch
 * used by the other documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 调拨单(TransVouch)
    /// </summary>
    public class WhTrans
    {
        public Head iHead;
        public List<Body> iBody;

        public WhTrans(Head head, List<Body> bodies)
        {
            iHead = head;
            iBody = bodies;
        }

        /// <summary>
        /// 调拨单-表头
        /// </summary>
        public class Head
        {
            /// <summary>
            /// Both head flags are NotMapped and stay out of the column mapping; unlike PosAdjust,
            /// there is no ALLBarCodes list here.
            /// </summary>
            [NotMapped]
            public string cFunctionType { get; set; }
            /// <summary>
            /// 是否即时审核
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }

            public string bWireless { set; get; }
            public string cTVCode { set; get; }
            /// <summary>
            /// The date is named dTVDate, not dDate, and is non-nullable, so an unset date is
            /// DateTime.MinValue.
            /// </summary>
            public DateTime dTVDate { set; get; }
            public string cOWhCode { set; get; }
            public string cIWhCode { set; get; }
            public string cODepCode { set; get; }
            public string cIDepCode { set; get; }
            public string cORdCode { set; get; }
            public string cIRdCode { set; get; }
            public string cPersonCode { set; get; }
            public string cTVMemo { set; get; }
            public string cMaker { set; get; }
            /// <summary>
            /// 调拨申请单号
            /// </summary>
            public string cTranRequestCode { set; get; }
            /// <summary>
            /// This is spelled csource, while OtherIn.Head uses cSource, so a case-sensitive name
            /// match treats them as different members.
            /// </summary>
            public string csource { set; get; }
            public int? VT_ID { set; get; }
            public int? iswfcontrolled { set; get; }
        }

        /// <summary>
        /// 调拨单-表体
        /// </summary>
        public class Body
        {
            public string cInvCode { set; get; }
            public decimal? iTVNum { set; get; }
            public decimal? iTVQuantity { set; get; }
            public string cTVBatch { set; get; }
            /// <summary>
            /// 调出货位
            /// </summary>
            public string coutposcode { set; get; }
            /// <summary>
            /// 调入货位
            /// </summary>
            public string cinposcode { set; get; }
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
            public string cAssUnit { set; get; }
            /// <summary>
            /// The rate is nullable like the quantities, so an unset rate stays null rather than 0.
            /// </summary>
            public decimal? iinvexchrate { set; get; }
            /// <summary>
            /// 调拨申请单时间戳
            /// </summary>
            public string corufts { set; get; }
            public int? irowno { set; get; }
        }
    }
}

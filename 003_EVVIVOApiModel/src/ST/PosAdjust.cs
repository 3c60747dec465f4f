/*
 * Position-adjustment document: one Head and a list of Body lines, both stored as given by the
 * constructor. Unlike the other documents here, its Head does not derive from OtherIn.Head: it has
 * no cRdCode and names its number cVouchCode. Each line pairs a before and an after position for
 * one item and batch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 货位调整单(AdjustPVouch)
    /// </summary>
    public class PosAdjust
    {
        public Head iHead;
        public List<Body> iBody;

        public PosAdjust(Head head, List<Body> bodies)
        {
            iHead = head;
            iBody = bodies;
        }

        /// <summary>
        /// 货位调整单-表头
        /// </summary>
        public class Head
        {
            /// <summary>
            /// 工序码流水
            /// </summary>
            [NotMapped]
            public List<ALLBarCode> ALLBarCodes { get; set; }
            /// <summary>
            /// cFunctionType, like ALLBarCodes above it, is NotMapped and so stays out of the
            /// column mapping; the barcode list travels with the head but is not a column.
            /// </summary>
            [NotMapped]
            public string cFunctionType { get; set; }
            /// <summary>
            /// 是否即时审核
            /// </summary>
            [NotMapped]
            public bool IsVerify { get; set; }

            public string bWireless { set; get; }
            public string cVouchCode { set; get; }
            /// <summary>
            /// This date is non-nullable, so an unset date is DateTime.MinValue.
            /// </summary>
            public DateTime dDate { set; get; }
            public string cWhCode { set; get; }
            public string cDepCode { set; get; }
            public string cPersonCode { set; get; }
            public string cMemo { set; get; }
            public string cMaker { set; get; }
            public int? VT_ID { set; get; }
            public int? iswfcontrolled { set; get; }
        }

        /// <summary>
        /// 货位调整单-表体
        /// </summary>
        public class Body
        {
            public string cInvCode { set; get; }
            public string cBatch { set; get; }
            /// <summary>
            /// 调整前货位
            /// </summary>
            public string cBPosCode { set; get; }
            /// <summary>
            /// 调整后货位
            /// </summary>
            public string cAPosCode { set; get; }
            /// <summary>
            /// iQuantity and iNum are nullable, so a line can leave either unset as null. These
            /// lines have no iinvexchrate or cAssUnit.
            /// </summary>
            public decimal? iQuantity { set; get; }
            public decimal? iNum { set; get; }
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
            public int? irowno { set; get; }
        }
    }
}

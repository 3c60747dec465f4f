/*
 * Other-outbound document holding a Head, its Body lines and an InvPosition value, each stored as
 * given by the constructor. Head derives unchanged from OtherIn.Head, so it carries the same
 * columns and NotMapped flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 其他出库单(RdRecord09)
    /// </summary>
    public class OtherOut
    {
        public Head iHead;
        public List<Body> iBody;
        /// <summary>
        /// 货位数据
        /// </summary>
        public InvPosition iPos;

        public OtherOut(Head head, List<Body> bodies, InvPosition pos)
        {
            iHead = head;
            iBody = bodies;
            // pos is stored as passed, and nothing here checks it for null.
            iPos = pos;
        }

        /// <summary>
        /// 其他出库单-表头(与其他入库单表头同列)
        /// </summary>
        public class Head : OtherIn.Head
        {
        }

        /// <summary>
        /// 其他出库单-表体
        /// </summary>
        public class Body
        {
            /// <summary>
            /// Body is its own class, not derived from OtherIn.Body, so it lacks iNQuantity and
            /// iNNum and the two line types cannot stand in for each other.
            /// </summary>
            public string cInvCode { set; get; }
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
            public string cAssUnit { set; get; }
            public decimal? iinvexchrate { set; get; }
            public int? irowno { set; get; }
            public short? iposflag { set; get; }
        }
    }
}

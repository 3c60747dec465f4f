/*
 * Sale-out document. Head extends OtherIn.Head with customer and dispatch fields, and Body extends
 * OtherIn.Body with define, order and billing fields, so every other-inbound column, including the
 * NotMapped flags, is present too. The constructor stores head and lines as given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace EVVIVO.Api.Model.ST
{
    /// <summary>
    /// 销售出库单(RdRecord32)
    /// </summary>
    public class SaleOut
    {
        public Head iHead;
        public List<Body> iBody;

        public SaleOut(Head head, List<Body> bodies)
        {
            iHead = head;
            iBody = bodies;
        }

        /// <summary>
        /// 销售出库单-表头(其他入库单表头的列,另加销售出库的列)
        /// </summary>
        public class Head : OtherIn.Head
        {
            public string cSTCode { set; get; }
            public string cCusCode { set; get; }
            /// <summary>
            /// Despite the c prefix, this is the dispatch note's DLID; required when cSource is "发货单".
            /// </summary>
            public long? cDLCode { set; get; }
            public string cShipAddress { set; get; }
            public string caddcode { set; get; }
            public string cinvoicecompany { set; get; }
        }

        /// <summary>
        /// 销售出库单-表体(其他入库单表体的列,另加销售出库的列)
        /// </summary>
        public class Body : OtherIn.Body
        {
            /// <summary>
            /// These are double? here while the inherited quantities are decimal?, so moving values
            /// between them needs an explicit cast.
            /// </summary>
            public double? cDefine26 { set; get; }
            public double? cDefine27 { set; get; }
            public string cDefine33 { set; get; }
            public string cBDefine8 { set; get; }
            public string cBDefine9 { set; get; }
            public string cbMemo { set; get; }
            /// <summary>
            /// 发货单行ID
            /// </summary>
            public int? iDLsID { set; get; }
            public string cbdlcode { set; get; }
            public int? iorderdid { set; get; }
            public byte? iordertype { set; get; }
            public string iordercode { set; get; }
            public int? iorderseq { set; get; }
            /// <summary>
            /// ipesodid is a string while iorderdid is int?, so the two link fields do not share a
            /// type.
            /// </summary>
            public string ipesodid { set; get; }
            public byte? ipesotype { set; get; }
            public string cpesocode { set; get; }
            /// <summary>
            /// This flag is nullable, so null stays distinct from false.
            /// </summary>
            public bool? bneedbill { set; get; }
            public bool? bIAcreatebill { set; get; }
            public bool? bsaleoutcreatebill { set; get; }
        }
    }
}

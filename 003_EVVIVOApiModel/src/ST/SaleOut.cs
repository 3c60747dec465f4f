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
        /// 销售出库单-表体
        /// </summary>
        public class Body
        {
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
            public double? cDefine26 { set; get; }
            public double? cDefine27 { set; get; }
            public string cDefine33 { set; get; }
            public string cBDefine8 { set; get; }
            public string cBDefine9 { set; get; }
            public string cbMemo { set; get; }
            public decimal? iNQuantity { set; get; }
            public decimal? iNNum { set; get; }
            public string cAssUnit { set; get; }
            public decimal? iinvexchrate { set; get; }
            /// <summary>
            /// 发货单行ID
            /// </summary>
            public int? iDLsID { set; get; }
            public string cbdlcode { set; get; }
            public int? iorderdid { set; get; }
            public byte? iordertype { set; get; }
            public string iordercode { set; get; }
            public int? iorderseq { set; get; }
            public string ipesodid { set; get; }
            public byte? ipesotype { set; get; }
            public string cpesocode { set; get; }
            public bool? bneedbill { set; get; }
            public bool? bIAcreatebill { set; get; }
            public bool? bsaleoutcreatebill { set; get; }
            public int? irowno { set; get; }
            public short? iposflag { set; get; }
        }
    }
}

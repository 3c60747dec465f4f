using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 到货单主表
    /// ivtid	int
    /// ufts	nvarchar(max)	无用
    /// dDate	datetime
    /// id	int
    /// cCode	nvarchar(100)	到货单号
    /// cPTCode	nvarchar(10)	采购类型（编码和名称传的是一个
    /// cPTName	nvarchar(30)	采购类型
    /// cVenCode	nvarchar(20)
    /// cVenAbbName	nvarchar(100)
    /// cVenName	nvarchar(255)
    /// cDepCode	nvarchar(12)	无用
    /// cDepName	nvarchar(30)	无用
    /// cPersonCode	nvarchar(20)	无用
    /// cPersonName	nvarchar(30)	无用
    /// cPayCode	nvarchar(3)	无用
    /// cPayName	nvarchar(100)	无用
    /// cExch_Name	nvarchar(8)	无用
    /// cExch_Code	nvarchar(12)	无用
    /// iExchRate	float	无用
    /// cMemo	nvarchar(255)	无用
    /// cBusType	nvarchar(20)	无用
    /// cMaker	nvarchar(30)	单据创建人
    /// bNegative	bit
    /// cCloser	nvarchar(30)	唯一回传主表关闭人字段
    /// iDiscountTaxType	int
    /// cDefine1	nvarchar(60)	无用
    /// cDefine2	nvarchar(60)	业务员
    /// cDefine3	nvarchar(60)	到货单来源（普通、退货、换货、返修返厂
    /// cDefine4	datetime	预计到货时间
    /// cDefine5	int	货运方式（陆运、海运)
    /// cDefine6	datetime	无用
    /// cDefine7	float	无用
    /// cDefine8	nvarchar(60)	无用
    /// cDefine9	nvarchar(60)	无用
    /// cDefine10	nvarchar(60)	退货通知单号
    /// cDefine11	nvarchar(60)	无用
    /// cDefine12	nvarchar(60)	无用
    /// cDefine13	nvarchar(60)	订舱号
    /// cDefine14	nvarchar(60)	实际到货通知单号
    /// cDefine15	int	无用
    /// cDefine16	float	无用
    /// iTaxRate	decimal	无用
    /// cSCCode	nvarchar(12)
    /// cSCName	nvarchar(30)
    /// cAuthID	int
    /// cVenDefine1	nvarchar(30)	无用
    /// cVenDefine2	nvarchar(30)	无用
    /// cVenDefine3	nvarchar(30)	无用
    /// cVenDefine4	nvarchar(30)	无用
    /// cVenDefine5	nvarchar(30)	无用
    /// cVenDefine6	nvarchar(30)	无用
    /// cVenDefine7	nvarchar(30)	无用
    /// cVenDefine8	nvarchar(30)	无用
    /// cVenDefine9	nvarchar(30)	无用
    /// cVenDefine10	nvarchar(30)	无用
    /// cVenDefine11	int	无用
    /// cVenDefine12	int	无用
    /// cVenDefine13	float	无用
    /// cVenDefine14	float	无用
    /// cVenDefine15	datetime	无用
    /// cVenDefine16	datetime	无用
    /// iBillType	int	无用
    /// cVouchType	char(2)
    /// cMakeTime	datetime	无用
    /// cModifyTime	datetime	无用
    /// cModifyDate	datetime	无用
    /// cReviser	nvarchar(30)	无用
    /// dAuditDate	datetime	无用
    /// dAuditTime	datetime	无用
    /// cVerifier	nvarchar(30)	无用
    /// iVerifyStateEx	int	无用
    /// iReturnCount	int	无用
    /// iswfcontrolled	bit
    /// cVenPUOMProtocol	nvarchar(20)	币种，多个为至少一个币
    /// cVenPUOMProtocolName	nvarchar(60)	币种名称
    /// cChanger	nvarchar(30)
    /// cVoucherState	char(2)
    /// iflowid	int	无用
    /// cflowname	nvarchar(60)	物料类型，与表体一致
    /// bflowprocess	bit
    /// bStorageArrivalOrder	int	FA 采购 CA 委外
    /// iPrintCount	int	无用
    /// cSysBarCode	nvarchar(60)	无用
    /// cCurrentAuditor	nvarchar(30)	无用
    /// </summary>
    public class pu_ArrHead
    {
        /// <summary>
        /// Arrival document header. Property names are lowercase versions of the columns in the
        /// summary, and value-type fields default to 0 or false when absent.
        /// </summary>
        public int ivtid { get; set; }
        public string ufts { get; set; }
        public DateTime? ddate { get; set; }
        public int id { get; set; }
        /// <summary>
        /// Arrival document number, per the summary.
        /// </summary>
        public string ccode { get; set; }
        public string cptcode { get; set; }
        public string cptname { get; set; }
        public string cvencode { get; set; }
        public string cvenabbname { get; set; }
        public string cvenname { get; set; }
        public string cdepcode { get; set; }//无用
        public string cdepname { get; set; }//无用
        /// <summary>
        /// Entered by hand. It can be used to link the arrival to the matching purchase order.
        /// </summary>
        public string cpocode { get; set; }//用户手工输入，关联单号可关联对应采购单
        public string cpersoncode { get; set; }//无用
        public string cpersonname { get; set; }//业务员
        public string cpaycode { get; set; }//无用
        public string cpayname { get; set; }//无用
        public string cexch_name { get; set; }//无用
        public string cexch_code { get; set; }//无用
        public double iexchrate { get; set; }//无用
        public string cmemo { get; set; }//备注
        public string cbustype { get; set; }//无用
        public string cmaker { get; set; }//单据创建人
        /// <summary>
        /// bnegative is an int here, while the summary lists a bit column.
        /// </summary>
        public int bnegative { get; set; }// 无用
        /// <summary>
        /// The summary gives ccloser as the only header closer field sent back.
        /// </summary>
        public string ccloser { get; set; }//弃审人
        public int idiscounttaxtype { get; set; }	//无用
        public string cdefine1 { get; set; }//无用
        public string cdefine2 { get; set; }//无用
        public string cdefine3 { get; set; }//无用
        public DateTime? cdefine4 { get; set; }//无用
        public int cdefine5 { get; set; }//无用
        public DateTime? cdefine6 { get; set; }//无用
        public double cdefine7 { get; set; }//无用
        public string cdefine8 { get; set; }//无用
        public string cdefine9 { get; set; }//物料类型(可选：商品正常；商品不良；工废；料废
        public string cdefine10 { get; set; }//无用
        public string cdefine11 { get; set; }//无用
        public string cdefine12 { get; set; }//无用
        public string cdefine13 { get; set; }//无用
        public string cdefine14 { get; set; }//无用
        public int cdefine15 { get; set; }//无用
        public double cdefine16 { get; set; }//无用
        public decimal itaxrate { get; set; }//无用
        public string csccode { get; set; }//无用
        public string cscname { get; set; }//无用
        public int cauthid { get; set; }//无用
        public string cvendefine1 { get; set; }//无用
        public string cvendefine2 { get; set; }//无用
        public string cvendefine3 { get; set; }//无用
        public string cvendefine4 { get; set; }//无用
        public string cvendefine5 { get; set; }//无用
        public string cvendefine6 { get; set; }//无用
        public string cvendefine7 { get; set; }//无用
        public string cvendefine8 { get; set; }//无用
        public string cvendefine9 { get; set; }//无用
        public string cvendefine10 { get; set; }//无用
        public int cvendefine11 { get; set; }//无用
        public int cvendefine12 { get; set; }//无用
        public double cvendefine13 { get; set; }//无用
        public double cvendefine14 { get; set; }//无用
        public DateTime? cvendefine15 { get; set; }//无用
        public DateTime? cvendefine16 { get; set; }//无用
        public int ibilltype { get; set; }	//无用
        /// <summary>
        /// Document type string, commented as fixed at 0 for arrival documents.
        /// </summary>
        public string cvouchtype { get; set; }//到货单固定0
        public DateTime? cmaketime { get; set; }//无用
        public DateTime? cmodifytime { get; set; }//无用
        public DateTime? cmodifydate { get; set; }//无用
        public string creviser { get; set; }//无用
        public DateTime? cauditdate { get; set; }//无用
        public DateTime? caudittime { get; set; }//无用
        public string cverifier { get; set; }//无用
        public int iverifystateex { get; set; }//无用
        public int ireturncount { get; set; }//无用
        public bool iswfcontrolled { get; set; }//无用
        /// <summary>
        /// Currency code. The summary notes that when several currencies apply, at least one is
        /// given.
        /// </summary>
        public string cvenpuomprotocol { get; set; }//赋值币种
        public string cvenpuomprotocolname { get; set; }//币种名称
        public string cchanger { get; set; }//无
        /// <summary>
        /// Voucher state string, commented as fixed at the value B.
        /// </summary>
        public string cvoucherstate { get; set; }//固定B状态
        public int iflowid { get; set; }//无用
        /// <summary>
        /// Material type, with the listed choices. The summary says it matches the body.
        /// </summary>
        public string cflowname { get; set; }//物料类型(可选：商品正常；商品不良；工废；料废) 
        public bool bflowprocess { get; set; }	//无用
        public int bstoragearrivalorder { get; set; }//固定FA
        public int iprintcount { get; set; }//无用
        public string csysbarcode { get; set; }//无用
        public string ccurrentauditor { get; set; }//无用

    }
}

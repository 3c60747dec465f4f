using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 到货单明细
    /// id	int	NOT NULL		是
    /// cWhCode	nvarchar(20)			是
    /// cWhName	nvarchar(100)			是
    /// autoid	int	定位row用		是
    /// cInvCode	nvarchar(60)			是
    /// cInvAddCode	nvarchar(60)	无用		是
    /// cInvName	nvarchar(255)			是
    /// cInvStd	nvarchar(255)	存规格型号		是
    /// cInvCCode	nvarchar(12)	存存货分类		是
    /// cUnitID	nvarchar(20)			是
    /// cComUnitCode	nvarchar(60)	无用		是
    /// cInvM_Unit	nvarchar(8)	无用		是
    /// iGroupType	int	无用		
    /// cGroupCode	nvarchar(60)	无用		是
    /// cInvA_Unit	nvarchar(8)	无用		是
    /// bService	bit	无用		
    /// iInvExchRate	decimal	无用		
    /// bInvBatch	bit	无用		
    /// cBatch	nvarchar(30)			是
    /// dVDate	datetime	无用		是
    /// dPDate	datetime			是
    /// iMassDate	int	存临期天数		是
    /// cMassUnit	int	无用		是
    /// cGspState	nvarchar(30)	无用		是
    /// cCloser	nvarchar(30)	无用		
    /// iOriTaxCost	decimal	无用		
    /// iCorID	int	无用		
    /// iQuantity	decimal			是
    /// iNum	decimal			是
    /// iOriCost	decimal	无用		
    /// iOriMoney	decimal	无用		
    /// iOriTaxPrice	decimal	无用		
    /// iOriSum	decimal	无用		
    /// iCost	decimal	无用		
    /// iMoney	decimal	无用		
    /// iTaxPrice	decimal	无用		
    /// iSum	decimal	无用		
    /// cbCloser	nvarchar(30)	无用		是
    /// cFree1	nvarchar(30)			
    /// cFree2	nvarchar(30)			
    /// cDefine22	nvarchar(60)			
    /// cDefine23	nvarchar(60)			
    /// cDefine24	nvarchar(60)			
    /// cDefine25	nvarchar(60)			
    /// cDefine26	float			
    /// cDefine27	float			
    /// cDefine28	nvarchar(60)	存 托数		是
    /// cDefine29	nvarchar(60)	存每托件数		是
    /// cDefine30	nvarchar(60)	物料注意事项		是
    /// cDefine31	nvarchar(60)			
    /// cDefine32	nvarchar(60)			
    /// cDefine33	nvarchar(255)			
    /// cDefine34	nvarchar(255)			
    /// cDefine35	int			
    /// cDefine36	datetime			
    /// cDefine37	datetime			
    /// iTaxRate	decimal	无用		是
    /// cItemCode	nvarchar(30)			
    /// cItemName	nvarchar(60)			
    /// cItem_class	nvarchar(30)			
    /// cItem_name	nvarchar(120)			
    /// iPOsID	int			
    /// fValidQuantity	decimal	无用		
    /// fValidNum	decimal	无用		
    /// fValidInQuan	decimal	无用		
    /// fValidInNum	decimal	无用		
    /// fKPQuantity	decimal			
    /// fInValidQuantity	decimal	无用		
    /// fInValidNum	decimal	无用		
    /// fInValidInQuan	decimal	无用		
    /// fRetQuantity	decimal	无用		
    /// fRefuseQuantity	decimal	无用		
    /// fRefuseNum	decimal	无用		
    /// fRealQuantity	decimal	无用		
    /// fRealNum	decimal	无用		
    /// cFree3	nvarchar(30)			
    /// cFree4	nvarchar(30)			
    /// cFree5	nvarchar(30)			
    /// cFree6	nvarchar(30)			
    /// cFree7	nvarchar(30)			
    /// cFree8	nvarchar(30)			
    /// cFree9	nvarchar(30)			
    /// cFree10	nvarchar(30)			
    /// cinvdefine1	nvarchar(60)			
    /// cinvdefine2	nvarchar(60)			
    /// cinvdefine3	nvarchar(60)			
    /// cinvdefine4	nvarchar(60)			
    /// cinvdefine5	nvarchar(60)			
    /// cinvdefine6	nvarchar(60)			
    /// cinvdefine7	nvarchar(60)			
    /// cinvdefine8	nvarchar(60)			
    /// cinvdefine9	nvarchar(60)			
    /// cinvdefine10	nvarchar(60)			
    /// cinvdefine11	int			
    /// cinvdefine12	int			
    /// cinvdefine13	float			
    /// cinvdefine14	float			
    /// cinvdefine15	datetime			
    /// cinvdefine16	datetime			
    /// RejectSource	bit	无用		
    /// bGSP	int	无用		
    /// cinvauthid	int	无用		是
    /// bTaxCost	bit	无用		
    /// bInspect	int	无用		
    /// ContractRowGUID	nvarchar(50)	无用		
    /// cinvm_unit
    /// 主计量单位(无意义
    /// ccomunitcode
    /// 换算率
    /// cinva_unit
    /// 采购单位(无意义)
    /// ccomunitcode
    /// 换算率
    /// irowno
    /// 行号
    /// druninfoid
    /// 后台生成的行的唯一标识
    /// itotaltimes
    /// 外箱计量(无用)
    /// iremaintimes
    /// 外箱部分数量(无用)
    /// iexpiratdatecalcu
    /// 临期预警天数
    /// cexpirationdate
    /// 生产日期
    /// dexpirationdate
    /// 保质期
    /// cbatchproperty1
    /// 抽检数量（T）
    /// cbatchproperty2
    /// 毛重（F)
    /// cbatchproperty3
    /// 净重(F)
    /// cbatchproperty4
    /// 甲醛(F)
    /// cbatchproperty5
    /// 脲醛(F)
    /// cbatchproperty6
    /// 物料尺寸(F)
    /// cbatchproperty7
    /// 物料京东货号(F)
    /// cbatchproperty8
    /// 颜色(F)
    /// cbatchproperty9
    /// SKU(F)
    /// cbatchproperty10
    /// 厂家批次(F)
    /// cupsocode
    /// 上游单据号(无意义)
    /// ivouchrowno
    /// 上游行唯一标识(无意义)
    /// cbsysbarcode
    /// 系统单号(无意义)
    /// iproducttype
    /// 物料属性(无意义)
    /// cmaininvcode
    /// (无意义)
    /// imainmodetailsid
    /// (无意义)
    /// isourcemocode
    /// (无意义)
    /// isourcemodetailsid
    /// (无意义)
    /// freworkquantity
    /// (无意义)
    /// freworknum
    /// (无意义)
    /// fsumreworkquantity
    /// (无意义)
    /// fsumreworknum
    /// (无意义)
    /// planlotnumber
    /// 年份批次
    /// bgift
    /// 赠品(无意义)
    /// cfactorycode
    /// 厂家编码
    /// cfactoryname
    /// 厂家名称
    /// iarrsid
    /// 到货单明细id
    /// cbatchproperty14
    /// 物料注意事项
    /// cerptcode
    /// 无用
    /// caugaugecode
    /// 无用
    /// cCOCcode
    /// 无用
    /// cCOCname
    /// 无用
    /// cinvplancode	
    /// 无用
    /// cinvplanname	
    /// 无用
    /// iinvplanrate	
    /// 无用
    /// fplanqty
    /// 无用
    /// fplanunitqty
    /// 无用
    /// cinvgnamecode
    /// 无用
    /// cinvprefixalcode	
    /// 无用
    /// cinvlastalcode
    /// 无用
    /// crafttype
    /// 无用
    /// cArrsBarcode	
    /// 无用
    /// fKPNum	
    /// 无用
    /// iEntireHeadId	
    /// 无用
    /// iEntireRowId	
    /// 无用
    /// iPackCount	
    /// 无用
    /// iOriPackCost	
    /// 无用
    /// iOriPackMoney	
    /// 无用
    /// iOriPackTaxPrice
    /// 无用
    /// iOriPackSum	
    /// 无用
    /// iPackCost	
    /// 无用
    /// iPackMoney	
    /// 无用
    /// iPackTaxPrice
    /// iPackSum	
    /// iPackQuantity	
    /// iPackNum	
    /// iInPackQuantity	
    /// iInPackNum	
    /// iOrderAutoid	
    /// iOrderCode	
    /// iOrderRowNo	
    /// FPackRealQuantity
    /// FPackRealNum	
    /// FPackInvalidQuantity
    /// FPackInvalidNum	
    /// FInPackInvalidQuantity
    /// FInPackInvalidNum	
    /// cPackBatch	
    /// cPackcode	
    /// cPackname	
    /// iCorlocationid	
    /// iMassDateEssor	
    /// iinspecsamplenum
    /// </summary>
    public class pu_ArrBody
    {
        /// <summary>
        /// Property names are all lowercase, unlike the mixed-case column names in the summary.
        /// Mapping relies on name matching that ignores case, or on explicit configuration
        /// elsewhere.
        /// </summary>
        public int id { get; set; }
        public string cwhcode { get; set; }
        public string cwhname { get; set; }
        /// <summary>
        /// Per the summary, autoid locates the row, separate from id.
        /// </summary>
        public int autoid { get; set; }
        public string cinvcode { get; set; }
        public string cinvaddcode { get; set; }
        public string cinvname { get; set; }
        public string cinvstd { get; set; }//存规格
        public string cinvccode { get; set; }//存存货分类
        public string cunitid { get; set; }
        public string ccomunitcode { get; set; }//cInvM_Unit主计量
        /// <summary>
        /// The inline comments on ccomunitcode, cinvm_unit and cinva_unit follow the order given at
        /// the end of the summary. They are not the same as the column notes at its top.
        /// </summary>
        public string cinvm_unit { get; set; } //换算率
        public int igrouptype { get; set; }// 无用
        public string cgroupcode { get; set; }//无用
        public string cinva_unit { get; set; }//cInvA_Unit	采购单位(无用
        public bool bservice { get; set; }//无用
        public decimal iinvexchrate { get; set; }//无用
        public bool binvbatch { get; set; }//无用
        public string cbatch { get; set; }//批号
        public DateTime? dvdate { get; set; }//无用
        /// <summary>
        /// Nullable dates stay null when missing. Non-nullable numbers such as imassdate become 0.
        /// </summary>
        public DateTime? dpdate { get; set; }//生产日期
        public int imassdate { get; set; }//存临期天数
        public int cmassunit { get; set; }//无用
        public string cgspstate { get; set; }//无用
        public string ccloser { get; set; }//弃审人
        public decimal ioritaxcost { get; set; }//无用
        public int icorid { get; set; }//无用
        /// <summary>
        /// iquantity and inum are both non-nullable decimals, so an absent quantity arrives as 0.
        /// </summary>
        public decimal iquantity { get; set; }//数量
        public decimal inum { get; set; }//辅助数量
        public decimal ioricost { get; set; }//无用
        public decimal iorimoney { get; set; }//无用
        public decimal ioritaxprice { get; set; }	//无用
        public decimal iorisum { get; set; }	//无用
        public decimal icost { get; set; }	//无用
        public decimal imoney { get; set; }	//无用
        public decimal itaxprice { get; set; }//无用	
        public decimal isum { get; set; }//无用
        public string cbcloser { get; set; }//无用
        public string cfree1 { get; set; }//无用
        public string cfree2 { get; set; }//批次
        public string cdefine22 { get; set; }// 托箱号
        public string cdefine23 { get; set; }//托箱条码
        public string cdefine24 { get; set; }//托箱数
        public string cdefine25 { get; set; }//每托箱数量
        /// <summary>
        /// cdefine26 and cdefine27 are doubles, matching the float columns, while the other define
        /// fields here are strings or ints.
        /// </summary>
        public double cdefine26 { get; set; }
        public double cdefine27 { get; set; }
        public string cdefine28 { get; set; }//存 托数	
        public string cdefine29 { get; set; }//存每托件数
        public string cdefine30 { get; set; }//物料注意事项
        public string cdefine31 { get; set; }//无用
        public string cdefine32 { get; set; }//无用
        public string cdefine33 { get; set; }//盘点标识
        /// <summary>
        /// Held as an int where 1 marks a spot check and 0 no spot check, per the inline note.
        /// </summary>
        public int cdefine34 { get; set; }//标识（1 抽检 0不抽检
        public int cdefine35 { get; set; }// 无用
        public DateTime? cdefine36 { get; set; }//无用
        public DateTime? cdefine37 { get; set; }// 无用
        public decimal itaxrate { get; set; }//无用	
        public string citemcode { get; set; }//无用
        public string citemname { get; set; }//无用
        public string citem_class { get; set; }//无用
        public string citem_name { get; set; }//无用
        public int iposid { get; set; }//无用
        public decimal fvalidquantity { get; set; }//无用
        public decimal fvalidnum { get; set; }//无用
        public decimal fvalidinquan { get; set; }//无用
        public decimal fvalidinnum { get; set; }//无用
        public decimal fkpquantity { get; set; }//无用
        public decimal finvalidquantity { get; set; }//无用
        public decimal finvalidnum { get; set; }//无用
        public decimal finvalidinquan { get; set; }//无用
        public decimal fretquantity { get; set; }//无用
        public decimal frefusequantity { get; set; }//无用
        public decimal frefusenum { get; set; }//无用
        public decimal frealquantity { get; set; }//无用
        public decimal frealnum { get; set; }//无用
        public string cfree3 { get; set; }//无用
        public string cfree4 { get; set; }	//无用
        public string cfree5 { get; set; }//无用
        public string cfree6 { get; set; }	//无用
        public string cfree7 { get; set; }//无用
        public string cfree8 { get; set; }//无用
        public string cfree9 { get; set; }	//无用
        public string cfree10 { get; set; }//物料咨询-不含商检	无用
        public string cinvdefine1 { get; set; }//物料咨询-质检	无用
        public string cinvdefine2 { get; set; }	//无用
        public string cinvdefine3 { get; set; }	//无用
        public string cinvdefine4 { get; set; }	//无用
        public string cinvdefine5 { get; set; }	//无用
        public string cinvdefine6 { get; set; }	//无用
        public string cinvdefine7 { get; set; }	//无用
        public string cinvdefine8 { get; set; }	//无用
        public string cinvdefine9 { get; set; }	//无用
        public string cinvdefine10 { get; set; }	//无用
        public int cinvdefine11 { get; set; } //无用
        public int cinvdefine12 { get; set; } //无用
        public double cinvdefine13 { get; set; } //无用
        public double cinvdefine14 { get; set; }//无用
        public DateTime? cinvdefine15 { get; set; }//无用
        public DateTime? cinvdefine16 { get; set; }//无用
        public bool rejectsource { get; set; }//无用
        public int bgsp { get; set; }//无用
        public int cinvauthid { get; set; }//无用
        public bool btaxcost { get; set; }//无用
        public int binspect { get; set; }//无用
        public string contractrowguid { get; set; }//无用
        public decimal iinvmpcost { get; set; }//无用
        /// <summary>
        /// Row number within the document, separate from autoid and id.
        /// </summary>
        public int irowno { get; set; }//行号
        public int sotype { get; set; }	//无用
        public string csocode { get; set; }//无用
        public string cdemandmemo { get; set; }//无用
        public int iordertype { get; set; }//无用
        public string csoordercode { get; set; }	//无用
        public int iorderseq { get; set; }	//无用
        public int iorderdid { get; set; }//无用
        public int ippartid { get; set; }	//无用
        public decimal ipquantity { get; set; }//无用
        public int iptoseq { get; set; }	//无用
        public string cveninvcode { get; set; }//无用
        public string cveninvname { get; set; }//无用
        public string sodid { get; set; }//无用	
        public string cordercode { get; set; }//无用	
        public int bexigency { get; set; }//无用
        public string contractcode { get; set; }//无用	
        public string contractrowno { get; set; }	//无用
        public decimal fretnum { get; set; }	//无用
        public decimal fsumrefusequantity { get; set; }//无用	
        public decimal fsumrefusenum { get; set; }//无用
        public decimal fdtquantity { get; set; }//无用
        public decimal finvalidinnum { get; set; }//无用	
        public decimal finspectquantity { get; set; }//无用	
        public decimal finspectnum { get; set; }//无用
        public int vouchstate { get; set; }//行状态	无用
        public decimal fininquantity { get; set; }//无用
        public decimal fininnum { get; set; }//无用	
        /// <summary>
        /// dValidateDate is a string, not a DateTime, so no date parsing happens on this property.
        /// </summary>
        public string dValidateDate { get; set; }//无用
        public decimal inspecexchrate { get; set; }//无用
        public int irejectautoid { get; set; }//无用
        public int iexpiratdatecalcu { get; set; }	//无用
        public string cexpirationdate { get; set; }//无用	
        public DateTime? dexpirationdate { get; set; }//无用	
        public string carrivalcode { get; set; }//无用	
        public decimal cbatchproperty1 { get; set; }//无用
        public decimal cbatchproperty2 { get; set; }//无用
        public decimal cbatchproperty3 { get; set; }//无用
        public decimal cbatchproperty4 { get; set; }//无用
        public decimal cbatchproperty5 { get; set; }//无用
        public string cbatchproperty6 { get; set; }//无用	
        public string cbatchproperty7 { get; set; }//无用	
        public string cbatchproperty8 { get; set; }//无用	
        public string cbatchproperty9 { get; set; }//无用	
        public DateTime? cbatchproperty10 { get; set; }//无用	
        public string cupsocode { get; set; }//无用	
        public int ivouchrowno { get; set; }//无用
        public string cbmemo { get; set; }//无用	
        public string cbsysbarcode { get; set; }//无用	
        public int iproducttype { get; set; }//无用
        public string cmaininvcode { get; set; }//无用	
        public int imainmodetailsid { get; set; }//无用
        public string isourcemocode { get; set; }//无用	
        public int isourcemodetailsid { get; set; }//无用
        public decimal freworkquantity { get; set; }//无用
        public decimal freworknum { get; set; }	//无用
        public decimal fsumreworkquantity { get; set; }//无用
        public decimal fsumreworknum { get; set; }//无用	
        /// <summary>
        /// Year batch and manufacturer code and name are among the few fields commented as in use
        /// near the end of the class.
        /// </summary>
        public string planlotnumber { get; set; }//年份批次	
        public int bgift { get; set; }//无用	
        public string cfactorycode { get; set; }//厂家编码	
        public string cfactoryname { get; set; }//厂家名称	
    }
}

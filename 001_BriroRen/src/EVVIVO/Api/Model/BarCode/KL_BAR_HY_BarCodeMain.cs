using System;

namespace EVVIVO.Api.Model.BarCode
{
    /// <summary>
    /// One label record. Nearly every column is nullable, so a row loaded from the database may
    /// leave any field null.
    /// </summary>
    public class KL_BAR_HY_BarCodeMain
    {
        /// <summary>
        /// Explicit parameterless constructor, which lets serializers and mappers create empty
        /// instances.
        /// </summary>
        public KL_BAR_HY_BarCodeMain()
        {

        }

        /// <summary>
        ///条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        ///条码规则
        /// </summary>
        public string BarCodeRule { get; set; }

        /// <summary>
        /// 存货编码
        /// </summary>
        public string cInvCode { get; set; }

        /// <summary>
        ///客户供应商编码
        /// </summary>
        public string cVenCode { get; set; }

        /// <summary>
        ///仓库编码
        /// </summary>
        public string cWhCode { get; set; }

        /// <summary>
        ///货位编码
        /// </summary>
        public string cPosCode { get; set; }

        /// <summary>
        /// 参考成本
        /// </summary>
        public double? iInvSaleCost { get; set; }

        /// <summary>
        ///生产日期
        /// </summary>
        public DateTime? dMdate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public DateTime? dVdate { get; set; }

        /// <summary>
        ///保质期
        /// </summary>
        public int? iMassdate { get; set; }

        /// <summary>
        ///保质期单位：0-年,1-季,2-月,3-周,4-日
        /// </summary>
        public short? cMassUnit { get; set; }

        /// <summary>
        /// 检验号
        /// </summary>
        public string cChkItemCode { get; set; }

        /// <summary>
        ///其它
        /// </summary>
        public string cOther { get; set; }

        /// <summary>
        ///保留件
        /// </summary>
        public string cHoldItem { get; set; }

        /// <summary>
        /// 保税件
        /// </summary>
        public string cSHoldItem { get; set; }

        /// <summary>
        ///库存件
        /// </summary>
        public string cSilvItem { get; set; }

        /// <summary>
        /// 自由项 
        /// </summary>
        public string cFree1 { get; set; }
        /// <summary>
        /// 自由项2
        /// </summary>
        public string cFree2 { get; set; }
        /// <summary>
        ///自由项3 
        /// </summary>
        public string cFree3 { get; set; }
        /// <summary>
        ///自由项4 
        /// </summary>
        public string cFree4 { get; set; }
        /// <summary>
        ///自由项5 
        /// </summary>
        public string cFree5 { get; set; }
        /// <summary>
        ///自由项6 
        /// </summary>
        public string cFree6 { get; set; }
        /// <summary>
        ///自由项7 
        /// </summary>
        public string cFree7 { get; set; }
        /// <summary>
        ///自由项8 
        /// </summary>
        public string cFree8 { get; set; }
        /// <summary>
        ///自由项9 
        /// </summary>
        public string cFree9 { get; set; }
        /// <summary>
        ///自由项10
        /// </summary>
        public string cFree10 { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public double? qty { get; set; }

        /// <summary>
        ///件数
        /// </summary>
        public decimal? iNum { get; set; }

        /// <summary>
        ///批号
        /// </summary>
        public string pLot { get; set; }

        /// <summary>
        ///换算率
        /// </summary>
        public decimal? ichangerate { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string cInvSN { get; set; }

        /// <summary>
        ///自定义1
        /// </summary>
        public string cDefine1 { get; set; }

        /// <summary>
        ///自定义2
        /// </summary>
        public string cDefine2 { get; set; }

        /// <summary>
        /// 自定义3
        /// </summary>
        public string cDefine3 { get; set; }

        /// <summary>
        ///自定义4
        /// </summary>
        public DateTime? cDefine4 { get; set; }

        /// <summary>
        /// 自定义5
        /// </summary>
        public int? cDefine5 { get; set; }

        /// <summary>
        /// 自定义6
        /// </summary>
        public DateTime? cDefine6 { get; set; }

        /// <summary>
        ///自定义7
        /// </summary>
        public double? cDefine7 { get; set; }

        /// <summary>
        /// 自定义8
        /// </summary>
        public string cDefine8 { get; set; }

        /// <summary>
        ///自定义9
        /// </summary>
        public string cDefine9 { get; set; }

        /// <summary>
        /// 自定义10
        /// </summary>
        public string cDefine10 { get; set; }

        /// <summary>
        ///自定义11
        /// </summary>
        public string cDefine11 { get; set; }

        /// <summary>
        ///自定义12
        /// </summary>
        public string cDefine12 { get; set; }

        /// <summary>
        /// 自定义13 
        /// </summary>
        public string cDefine13 { get; set; }

        /// <summary>
        /// 自定义14 
        /// </summary>
        public string cDefine14 { get; set; }

        /// <summary>
        ///自定义15
        /// </summary>
        public int? cDefine15 { get; set; }

        /// <summary>
        ///自定义16
        /// </summary>
        public double? cDefine16 { get; set; }

        /// <summary>
        ///自定义22
        /// </summary>
        public string cDefine22 { get; set; }

        /// <summary>
        /// 自定义23
        /// </summary>
        public string cDefine23 { get; set; }

        /// <summary>
        /// 自定义24
        /// </summary>
        public string cDefine24 { get; set; }

        /// <summary>
        ///自定义25
        /// </summary>
        public string cDefine25 { get; set; }

        /// <summary>
        /// 自定义26
        /// </summary>
        public double? cDefine26 { get; set; }

        /// <summary>
        /// 自定义27
        /// </summary>
        public double? cDefine27 { get; set; }

        /// <summary>
        /// 自定义28
        /// </summary>
        public string cDefine28 { get; set; }

        /// <summary>
        ///自定义29
        /// </summary>
        public string cDefine29 { get; set; }

        /// <summary>
        ///自定义30
        /// </summary>
        public string cDefine30 { get; set; }

        /// <summary>
        ///自定义31
        /// </summary>
        public string cDefine31 { get; set; }

        /// <summary>
        /// 自定义32
        /// </summary>
        public string cDefine32 { get; set; }

        /// <summary>
        /// 自定义33 
        /// </summary>
        public string cDefine33 { get; set; }

        /// <summary>
        /// 自定义34 
        /// </summary>
        public int? cDefine34 { get; set; }

        /// <summary>
        ///自定义35
        /// </summary>
        public int? cDefine35 { get; set; }

        /// <summary>
        ///自定义36
        /// </summary>
        public DateTime? cDefine36 { get; set; }

        /// <summary>
        ///自定义37
        /// </summary>
        public DateTime? cDefine37 { get; set; }

        /// <summary>
        /// 生成日期 
        /// </summary>
        public DateTime? CreateDate { get; set; }


        /// <summary>
        /// 生成时间 
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        ///修改日期
        /// </summary>
        public DateTime? dBusDate { get; set; }

        /// <summary>
        /// 条码自定义10个字段从左向右摆放（目前10个字段内容为综合的附加信息）
        /// </summary>
        public string cBarcodeDefine1 { get; set; }

        /// <summary>
        ///条码自定义2
        /// </summary>
        public string cBarcodeDefine2 { get; set; }

        /// <summary>
        /// 条码自定义3
        /// </summary>
        public string cBarcodeDefine3 { get; set; }

        /// <summary>
        /// 条码自定义4
        /// </summary>
        public string cBarcodeDefine4 { get; set; }

        /// <summary>
        ///条码自定义5
        /// </summary>
        public string cBarcodeDefine5 { get; set; }

        /// <summary>
        ///条码自定义6
        /// </summary>
        public string cBarcodeDefine6 { get; set; }

        /// <summary>
        /// 条码自定义7
        /// </summary>
        public string cBarcodeDefine7 { get; set; }

        /// <summary>
        /// 条码自定义8
        /// </summary>
        public string cBarcodeDefine8 { get; set; }

        /// <summary>
        /// 条码自定义9
        /// </summary>
        public string cBarcodeDefine9 { get; set; }

        /// <summary>
        /// 条码自定义10 
        /// </summary>
        public string cBarcodeDefine10 { get; set; }

        /// <summary>
        ///计量单位编码
        /// </summary>
        public string cComUnitCode { get; set; }

        /// <summary>
        ///辅助单位编码，单位编码包含主计量单位和辅计量单位
        /// </summary>
        public string cComAddUnitCode { get; set; }

        /// <summary>
        ///源单据编码
        /// </summary>
        public string cSrcCode { get; set; }

        /// <summary>
        ///源单据类型
        /// </summary>
        public string cSrcVouchType { get; set; }

        /// <summary>
        /// 源单据子表ID
        /// </summary>
        public int? cSrcSubID { get; set; }

        /// <summary>
        ///条码主表ID
        /// </summary>
        public int? cBarMainID { get; set; }

        /// <summary>
        ///条码主表自增ID
        /// </summary>
        public int? cBarMainAutoID { get; set; }

        /// <summary>
        ///操作人员编码
        /// </summary>
        public string cMaker { get; set; }

        /// <summary>
        ///说明：条码配置的过程中,用其进行唯一性关联。用户不能修改并更新
        /// </summary>
        public string cGuid { get; set; }

        /// <summary>
        /// 生成条码时详细信息中MemoryTable数据包中的条码生成规则标示号。
        /// 
        /// </summary>
        public string cLabelCode { get; set; }

        /// <summary>
        /// 如果存在供应商条码，先将其存放此字段（目前还存在BarCode字段)
        /// </summary>
        public string supBarCode { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public int? iPrtCount { get; set; }

        /// <summary>
        ///取消还是作废的标示（0正常，1 取消 2修改包含整箱）
        /// </summary>
        public string iBarCodeState { get; set; }

        /// <summary>
        /// 整箱 
        /// </summary>
        public int? bExpSub { get; set; }

        /// <summary>
        ///作废人
        /// </summary>
        public string cNoUseMaker { get; set; }

        /// <summary>
        ///作废时间
        /// </summary>
        public DateTime? dNoUseTime { get; set; }

        /// <summary>
        /// Short flag column. It is nullable like the other flags.
        /// </summary>
        public short? bUseLs { get; set; }

        /// <summary>
        ///原始条码
        /// </summary>
        public string cInvBarCode { get; set; }

        /// <summary>
        /// 存货条码 
        /// </summary>
        public string cinvcBarCode { get; set; }

        /// <summary>
        ///仓库条码
        /// </summary>
        public string cWhBarCode { get; set; }

        /// <summary>
        ///货位条码
        /// </summary>
        public string cPosBarCode { get; set; }

        /// <summary>
        ///客户供货商条码
        /// </summary>
        public string cVenBarCode { get; set; }

        /// <summary>
        /// 单位换算条码主计量单位编码
        /// </summary>
        public string cSaleUnitCode { get; set; }
        /// <summary>
        /// 销售数量 
        /// </summary>
        public decimal? iSaleQty { get; set; }
        /// <summary>
        ///销售价格
        /// </summary>
        public decimal? iSalePrice { get; set; }

        /// <summary>
        ///有效期类型
        /// </summary>
        public short? iExpiratDateCalcu { get; set; }

        /// <summary>
        ///有效期推算方向
        /// </summary>
        public string cExpirationdate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public DateTime? dExpirationdate { get; set; }

        /// <summary>
        /// 系统预留1
        /// </summary>
        public decimal? cBatchProperty1 { get; set; }

        /// <summary>
        ///系统预留2
        /// </summary>
        public decimal? cBatchProperty2 { get; set; }

        /// <summary>
        ///系统预留3
        /// </summary>
        public decimal? cBatchProperty3 { get; set; }

        /// <summary>
        ///系统预留4
        /// </summary>
        public decimal? cBatchProperty4 { get; set; }

        /// <summary>
        ///系统预留5
        /// </summary>
        public decimal? cBatchProperty5 { get; set; }

        /// <summary>
        /// 系统预留6 
        /// </summary>
        public string cBatchProperty6 { get; set; }

        /// <summary>
        /// 系统预留7 
        /// </summary>
        public string cBatchProperty7 { get; set; }

        /// <summary>
        ///系统预留8
        /// </summary>
        public string cBatchProperty8 { get; set; }

        /// <summary>
        ///系统预留9
        /// </summary>
        public string cBatchProperty9 { get; set; }

        /// <summary>
        ///系统预留10
        /// </summary>
        public DateTime? cBatchProperty10 { get; set; }

        /// <summary>
        ///行号，无特殊状态默认为0
        /// </summary>
        public int? irowno { get; set; }

        /// <summary>
        ///关联条码ID
        /// </summary>
        public int? iRelAutoid { get; set; }

        /// <summary>
        ///客户编码 供应商+客户的组合
        /// </summary>
        public string cCusCode { get; set; }

        /// <summary>
        ///需求类型，参照单据无此项
        /// </summary>
        public byte? idemandtype { get; set; }

        /// <summary>
        ///需求跟踪号
        /// </summary>
        public string cdemandcode { get; set; }

        /// <summary>
        ///需求跟踪行号
        /// </summary>
        public int? idemandseq { get; set; }

        /// <summary>
        ///项目号
        /// </summary>
        public string cdemandid { get; set; }

        /// <summary>
        ///半成品处理
        /// </summary>
        public string clastscantype { get; set; }

        /// <summary>
        /// 供需分单的VT_ID
        /// </summary>
        public int? vt_id { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string cSN { get; set; }
    }
}

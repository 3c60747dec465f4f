using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 生产领料表
    /// moallocateid	int	
    /// dmodid	int	
    /// isortseq	int	
    /// ioperationseq	nvarchar(100)	
    /// icomponentid	int	
    /// ifvflag	tinyint	
    /// ibaseqtyn	decimal	
    /// ibaseqtyd	decimal	
    /// iparentscrap	decimal	
    /// iscrap	decimal	
    /// iqty	decimal	
    /// iissqty	decimal	
    /// ideclaredqty	decimal	
    /// dstartdemdate	datetime	
    /// denddemdate	datetime	
    /// cwhcode	nvarchar(30)	
    /// clotno	nvarchar(40)	
    /// bytWIPType	tinyint	
    /// bbyproductflag	bit	
    /// bqcflag	bit	
    /// intOffset	int	
    /// cinvcode	nvarchar(60)	
    /// cfree1	nvarchar(30)	
    /// cfree2	nvarchar(30)	
    /// cfree3	nvarchar(30)	
    /// cfree4	nvarchar(30)	
    /// cfree5	nvarchar(30)	
    /// cfree6	nvarchar(50)	
    /// cfree7	nvarchar(50)	
    /// cfree8	nvarchar(50)	
    /// cfree9	nvarchar(30)	
    /// cfree10	nvarchar(30)	
    /// iopcomponentid	int	
    /// cdefine22	nvarchar(60)	
    /// cdefine23	nvarchar(60)	
    /// cdefine24	nvarchar(60)	
    /// cdefine25	nvarchar(60)	
    /// cdefine26	float	
    /// cdefine27	float	
    /// cdefine28	nvarchar(60)	
    /// cdefine29	nvarchar(60)	
    /// cdefine30	nvarchar(60)	
    /// cdefine31	nvarchar(60)	
    /// cdefine32	nvarchar(60)	
    /// cdefine33	nvarchar(255)	
    /// cdefine34	int	
    /// cdefine35	int	
    /// cdefine36	datetime	
    /// cdefine37	datetime	
    /// ufts	varbinary(16)	
    /// cauxunitcode	nvarchar(60)	
    /// ichangrate	decimal	
    /// iauxbaseqtyn	decimal	
    /// iauxqty	decimal	
    /// iReplenishQty	decimal	原字段用于100%供应补送数量，已不用,物料大类(1外协，2物资)
    /// cRemark	nvarchar(255)	按批次车间派工的备注
    /// itransqty	decimal	车间派产线计划用来存储车间派工数量，其他发料单没用，转储到派出数量中；
    /// cinvcode 外协用为供应商编码
    /// 月计划改造支持增量拆解 使用以下null	null
    /// iqualifiedqty	float	null
    /// bOrdered 是否下单	bit	null
    /// iProductType	int	null
    /// iAgentType	int	null
    /// iSoType 生产订单类型	int
    /// cSoDId 销售订单子表ID	nvarchar(30)
    /// cSoCode 销售订单编号	nvarchar(30)
    /// iSoSeq 销售订单子表行号
    /// cDemandCode 需求跟踪编号
    /// bQMFlag 是否质量控制
    /// iOrgQty 原需求量(主辅计量同换算率)
    /// iOrgAuxQty 原需求辅助量
    /// cCostItemCode 存储支出/成本项目编码
    /// cCostItemName 存储支出/成本项目名称
    /// bRequisitionFlag
    /// iRequisitionQty 已请购量(主计量)
    /// iRequisitionIssQty 已出库量(主计量)
    /// bCostWipRel 是否成本在制品暂估并生成工序汇报
    /// moallocatesubid	uniqueidentifier	null
    /// </summary>
    public class mom_moallocate
    {
        /// <summary>
        /// Name and spec strings are not virtual and are not among the allocation columns listed in
        /// the summary. They are carried alongside the mapped fields.
        /// </summary>
        public string cInvName { get; set; }

        public string cInvAddCode { get; set; }

        /// <summary>
        /// Property names are shortened forms of the columns in the summary, such as AllocateId for
        /// moallocateid and CompScrap for iscrap, so mapping needs configuration beyond name
        /// matching.
        /// </summary>
        public virtual int AllocateId { get; set; }
        public virtual int MoDId { get; set; }
        public virtual int SortSeq { get; set; }
        public virtual string OpSeq { get; set; }
        public virtual int? ComponentId { get; set; }
        /// <summary>
        /// byte matches the tinyint column. The same holds for WIPType.
        /// </summary>
        public virtual byte FVFlag { get; set; }
        public virtual decimal? BaseQtyN { get; set; }
        public virtual decimal? BaseQtyD { get; set; }
        public virtual decimal? ParentScrap { get; set; }
        public virtual decimal? CompScrap { get; set; }
        public virtual decimal? Qty { get; set; }
        public virtual decimal? IssQty { get; set; }
        public virtual decimal? DeclaredQty { get; set; }
        public virtual DateTime? StartDemDate { get; set; }
        public virtual DateTime? EndDemDate { get; set; }
        public virtual string WhCode { get; set; }
        public virtual string LotNo { get; set; }
        public virtual byte WIPType { get; set; }
        public virtual bool ByproductFlag { get; set; }
        public virtual bool QcFlag { get; set; }
        /// <summary>
        /// Offset is the one mapped-style property that is not virtual.
        /// </summary>
        public int Offset { get; set; }
        public virtual string InvCode { get; set; }
        public virtual string Free1 { get; set; }
        public virtual string Free2 { get; set; }
        public virtual string Free3 { get; set; }
        public virtual string Free4 { get; set; }
        public virtual string Free5 { get; set; }
        public virtual string Free6 { get; set; }
        public virtual string Free7 { get; set; }
        public virtual string Free8 { get; set; }
        public virtual string Free9 { get; set; }
        public virtual string Free10 { get; set; }
        public virtual int? OpComponentId { get; set; }

        public virtual string Define22 { get; set; }
        public virtual string Define23 { get; set; }
        public virtual string Define24 { get; set; }
        public virtual string Define25 { get; set; }
        public virtual decimal? Define26 { get; set; }
        public virtual decimal? Define27 { get; set; }
        public virtual string Define28 { get; set; }
        public virtual string Define29 { get; set; }
        public virtual string Define30 { get; set; }
        public virtual string Define31 { get; set; }
        public virtual string Define32 { get; set; }
        public virtual string Define33 { get; set; }
        public virtual int? Define34 { get; set; }
        public virtual int? Define35 { get; set; }
        public virtual DateTime? Define36 { get; set; }
        public virtual DateTime? Define37 { get; set; }
        /// <summary>
        /// Ufts is a byte array for the varbinary(16) column.
        /// </summary>
        public virtual byte[] Ufts { get; set; }


        public virtual string AuxUnitCode { get; set; }
        public virtual decimal? ChangeRate { get; set; }
        public virtual decimal? AuxBaseQtyN { get; set; }
        public virtual decimal? AuxQty { get; set; }
        /// <summary>
        /// Per the summary, this column is now used for a material category, 1 or 2, rather than a
        /// replenish quantity.
        /// </summary>
        public virtual decimal? ReplenishQty { get; set; }
        public virtual string Remark { get; set; }
        /// <summary>
        /// Per the summary, this holds the workshop dispatch quantity for line plans and is unused
        /// by other issue documents.
        /// </summary>
        public virtual decimal? TransQty { get; set; }
        public virtual byte ProductType { get; set; }
        public virtual byte SoType { get; set; }
        public virtual string SoDId { get; set; }
        public virtual string SoCode { get; set; }
        public virtual int? SoSeq { get; set; }
        public virtual string DemandCode { get; set; }
        public virtual bool QmFlag { get; set; }
        public virtual decimal? OrgQty { get; set; }
        public virtual decimal? OrgAuxQty { get; set; }
        public virtual string CostItemCode { get; set; }
        public virtual string CostItemName { get; set; }
        public virtual bool RequisitionFlag { get; set; }
        public virtual decimal? RequisitionQty { get; set; }
        public virtual decimal? RequisitionIssQty { get; set; }
        public virtual bool CostWIPRel { get; set; }
        /// <summary>
        /// Non-nullable Guid, while the summary marks the column as allowing null. A missing value
        /// cannot be shown as null here.
        /// </summary>
        public virtual Guid MoallocateSubId { get; set; }

    }
}

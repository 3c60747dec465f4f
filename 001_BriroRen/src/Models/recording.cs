using System;
using SqlSugar;

namespace BriroRen.Models
{
    /// <summary>
    ///工序计划记录表 id
    /// </summary>
    public class recording
    {
        /// <summary>
        /// id
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 收发标志
        /// </summary>
        public int brdflag { get; set; }
        /// <summary>
        /// 单据类型 固定值
        /// </summary>
        public string cvouchtype { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string cwhcode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime ddate { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string ccode { get; set; }
        /// <summary>
        /// 收发类别编码 固定领料103
        /// </summary>
        public string crdcode { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string cdepcode { get; set; }
        /// <summary>
        /// 工号
        /// </summary>
        public string cpersoncode { get; set; }
        /// <summary>
        /// 整单批次
        /// </summary>
        public string cprobatch { get; set; }
        /// <summary>
        /// 变更人
        /// </summary>
        public string chandler { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string cmemo { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public string caccounter { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string cmaker { get; set; }
        /// <summary>
        /// 生产订单号
        /// </summary>
        public string cdefine1 { get; set; }
        /// <summary>
        /// 生产工序计划单ID
        /// </summary>
        public string cdefine2 { get; set; }
        /// <summary>
        /// 生产工序计划单号
        /// </summary>
        public string cdefine3 { get; set; }
        /// <summary>
        /// 计划开始时间
        /// </summary>
        public DateTime cdefine4 { get; set; }
        /// <summary>
        /// 是否封箱: 0 未封箱  1封箱
        /// </summary>
        public int cdefine5 { get; set; }
        /// <summary>
        /// 计划推送时间
        /// </summary>
        public DateTime cdefine6 { get; set; }
        /// <summary>
        /// 超领数量
        /// </summary>
        public decimal cdefine7 { get; set; }
        /// <summary>
        /// 关联工序单号列表 
        /// </summary>
        public string cdefine8 { get; set; }
        /// <summary>
        /// 无用
        /// </summary>
        public string cdefine9 { get; set; }
        /// <summary>
        /// 无用
        /// </summary>
        public string cdefine10 { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string cwhname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string cdepname { get; set; }
        /// <summary>
        /// 人员姓名
        /// </summary>
        public string cpersonname { get; set; }
        /// <summary>
        /// 收发类别
        /// </summary>
        public string crdname { get; set; }
        /// <summary>
        /// 单据来源
        /// </summary>
        public string csource { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string cbustype { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        public DateTime dveridate { get; set; }
        /// <summary>
        /// 业务流水号
        /// </summary>
        public string cbuscode { get; set; }
        /// <summary>
        /// 采购类型
        /// </summary>
        public string cptcode { get; set; }
        /// <summary>
        /// 出库类别
        /// </summary>
        public string cstcode { get; set; }
        /// <summary>
        /// 客户
        /// </summary>
        public string ccuscode { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string cvencode { get; set; }
        /// <summary>
        /// 编号系统用单据号
        /// </summary>
        public string cordercode { get; set; }
        /// <summary>
        /// 工序计划单号
        /// </summary>
        public string carvcode { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        public long cbillcode { get; set; }
        /// <summary>
        /// 计划单号
        /// </summary>
        public long cdlcode { get; set; }
        /// <summary>
        /// 计划日期
        /// </summary>
        public DateTime darvdate { get; set; }
        /// <summary>
        /// 商检标志(无用）
        /// </summary>
        public string cchkcode { get; set; }
        /// <summary>
        /// 商检时间(无用）
        /// </summary>
        public DateTime dchkdate { get; set; }
        /// <summary>
        /// 商检员(无用）
        /// </summary>
        public string cchkperson { get; set; }
        /// <summary>
        /// 首次取值自动编码
        /// </summary>
        public int vt_id { get; set; }
        /// <summary>
        /// 表体存在此物料类型数量(无用）
        /// </summary>
        public bool bisstqc { get; set; }
        /// <summary>
        /// 备用单据-工序英文代码
        /// </summary>
        public string cdefine11 { get; set; }
        /// <summary>
        /// 报检数量
        /// </summary>
        public string cdefine12 { get; set; }
        /// <summary>
        /// 工序来源 自身/转单
        /// </summary>
        public string cdefine13 { get; set; }
        /// <summary>
        /// 领用类型 生产10/返修RJ10
        /// </summary>
        public string cdefine14 { get; set; }
        /// <summary>
        /// 是否拒绝 0/1
        /// </summary>
        public int cdefine15 { get; set; }
        /// <summary>
        /// 备用单据列20
        /// </summary>
        public decimal cdefine16 { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double imquantity { get; set; }
        /// <summary>
        /// 来源单据号拆分索引 
        /// </summary>
        public string cmpocode { get; set; }
        /// <summary>
        /// 是否由本单据开始首工序
        /// </summary>
        public bool bpufirst { get; set; }
        /// <summary>
        /// 是否由本单据开始首工序
        /// </summary>
        public bool biafirst { get; set; }
        /// <summary>
        /// 生产订单id
        /// </summary>
        public long ipurorderid { get; set; }
        /// <summary>
        /// 生产订单分录id
        /// </summary>
        public long iproorderid { get; set; }
        /// <summary>
        /// 退回次数
        /// </summary>
        public int ireturncount { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int iverifystate { get; set; }
        /// <summary>
        /// 是否启用工作流(0/1固定0)
        /// </summary>
        public int iswfcontrolled { get; set; }
        /// <summary>
        /// 来自代下账前产生 1自身工序   0 上道工序
        /// </summary>
        public string ufts { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string cmodifyperson { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime dmodifydate { get; set; }
        /// <summary>
        /// 系统时间(无用）
        /// </summary>
        public DateTime dnmaketime { get; set; }
        /// <summary>
        /// 系统时间(无用）
        /// </summary>
        public DateTime dnmodifytime { get; set; }
        /// <summary>
        /// 系统时间(无用）
        /// </summary>
        public DateTime dnverifytime { get; set; }
        /// <summary>
        /// 是否由BOM产生的首工序
        /// </summary>
        public int bomfirst { get; set; }
        /// <summary>
        /// 无用
        /// </summary>
        public string chinvsn { get; set; }
        /// <summary>
        /// 审核流Id
        /// </summary>
        public int iflowid { get; set; }
        /// <summary>
        /// 审核流单据物料类型
        /// </summary>
        public string cflowname { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int iPrintCount { get; set; }

    }
}

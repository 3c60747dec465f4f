/*
 * Holds one team's voucher against a procedure plan as a plain mutable record in which every
 * property passes straight to a private field, with no validation or derived values. It carries
 * the team plan number, production order and material, plan and procedure identifiers, a time
 * span, a state code with audit details, and three quantities. Its fields match
 * Proc_Procedure_PersonVoucher except that it has no person voucher number or person code, so a
 * team-level record does not identify an individual.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 小组工序计划凭据表
    /// </summary>
    public class Proc_Procedure_TeamVoucher
    {
        /// <summary>
        /// The empty constructor leaves strings and nullable members null, id and the decimal
        /// quantities at 0, and StartTime and EndTime at DateTime.MinValue.
        /// </summary>
        public Proc_Procedure_TeamVoucher()
        { }
        #region Model
        private int _id;
        /// <summary>
        /// The property of the same name on Proc_Procedure_PersonVoucher carries a different doc
        /// comment, so values should not be assumed interchangeable between the two classes.
        /// Neither class checks the format of the string.
        /// </summary>
        private string _idNo;
        private string _teamplanno;
        private string _mocode;
        private string _morowno;
        private string _invcode;
        private string _invname;
        private string _invstd;
        private string _docno_plan;
        private string _plandtlid;
        private string _processcardid;
        private DateTime? _createtime;
        /// <summary>
        /// _starttime and _endtime are not nullable, so an unset value is DateTime.MinValue rather
        /// than null.
        /// </summary>
        private DateTime _starttime;
        private DateTime _endtime;
        private string _depcode;
        private string _weektime;
        private int? _state;
        private DateTime? _vertifytime;
        private string _vertifyperson;
        private string _planrowno;
        private decimal? _procedureid;
        private string _procedurecode;
        private string _procedurename;
        private string _proceduredesc;
        private string _orgcode;
        private string _cdepcode;
        private string _cdepname;
        private decimal _qty_receive;
        private decimal _overqty;
        private decimal _unoverqty;

        /// <summary>
        /// id
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 登记批号
        /// </summary>
        public string idNo
        {
            set { _idNo = value; }
            get { return _idNo; }
        }

        /// <summary>
        /// 小组工序计划单号
        /// </summary>
        public string TeamPlanNo
        {
            // TeamPlanNo is also stored on each Proc_Procedure_PersonVoucher, but this class keeps
            // no list of those person records.
            set { _teamplanno = value; }
            get { return _teamplanno; }
        }
        /// <summary>
        /// 生产订单号
        /// </summary>
        public string MoCode
        {
            set { _mocode = value; }
            get { return _mocode; }
        }
        /// <summary>
        /// 生产订单行号
        /// </summary>
        public string MoRowNo
        {
            set { _morowno = value; }
            get { return _morowno; }
        }
        /// <summary>
        /// 生产物料编码
        /// </summary>
        public string Invcode
        {
            set { _invcode = value; }
            get { return _invcode; }
        }
        /// <summary>
        /// 生产物料名称
        /// </summary>
        public string InvName
        {
            set { _invname = value; }
            get { return _invname; }
        }
        /// <summary>
        /// 生产物料规格型号
        /// </summary>
        public string Invstd
        {
            set { _invstd = value; }
            get { return _invstd; }
        }
        /// <summary>
        /// 计划单号
        /// </summary>
        public string DocNO_Plan
        {
            // DocNO_Plan matches the string field of the same name on Proc_ProcedurePlanHdr and
            // Proc_Procedure_StockVoucher, and it is the key text these records have in common.
            set { _docno_plan = value; }
            get { return _docno_plan; }
        }
        /// <summary>
        /// 计划单分录主键
        /// </summary>
        public string PlanDtlID
        {
            set { _plandtlid = value; }
            get { return _plandtlid; }
        }
        /// <summary>
        /// 工序流转卡号
        /// </summary>
        public string ProcessCardID
        {
            set { _processcardid = value; }
            get { return _processcardid; }
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateTime
        {
            set { _createtime = value; }
            get { return _createtime; }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            set { _starttime = value; }
            get { return _starttime; }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            set { _endtime = value; }
            get { return _endtime; }
        }
        /// <summary>
        /// 班组编码
        /// </summary>
        public string DepCode
        {
            set { _depcode = value; }
            get { return _depcode; }
        }
        /// <summary>
        /// 星期天
        /// </summary>
        public string WeekTime
        {
            set { _weektime = value; }
            get { return _weektime; }
        }
        /// <summary>
        /// 状态0 编辑状态 1 审核状态 2执行状态
        /// </summary>
        public int? State
        {
            // Any int or null is stored, and the documented codes 0, 1 and 2 are not enforced.
            // Moving between them does not touch VertifyTime or VertifyPerson.
            set { _state = value; }
            get { return _state; }
        }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? VertifyTime
        {
            set { _vertifytime = value; }
            get { return _vertifytime; }
        }
        /// <summary>
        /// 审核人
        /// </summary>
        public string VertifyPerson
        {
            set { _vertifyperson = value; }
            get { return _vertifyperson; }
        }
        /// <summary>
        /// 工序计划单行号
        /// </summary>
        public string PlanRowNo
        {
            set { _planrowno = value; }
            get { return _planrowno; }
        }
        /// <summary>
        /// ProcedureID is a nullable decimal, so a team voucher may carry only the procedure code
        /// and name.
        /// </summary>
        public decimal? ProcedureID
        {
            set { _procedureid = value; }
            get { return _procedureid; }
        }
        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureCode
        {
            set { _procedurecode = value; }
            get { return _procedurecode; }
        }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string ProcedureName
        {
            set { _procedurename = value; }
            get { return _procedurename; }
        }
        public string ProcedureDesc
        {
            set { _proceduredesc = value; }
            get { return _proceduredesc; }
        }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string OrgCode
        {
            // OrgCode and cDepCode share a doc comment but are separate, so setting one does not
            // change the other.
            set { _orgcode = value; }
            get { return _orgcode; }
        }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string cDepCode
        {
            set { _cdepcode = value; }
            get { return _cdepcode; }
        }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string cDepName
        {
            set { _cdepname = value; }
            get { return _cdepname; }
        }
        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal Qty_Receive
        {
            // Qty_Receive, OverQty and UnOverQty default to 0 and are never recomputed. For
            // example, setting Qty_Receive to 20 and OverQty to 5 leaves UnOverQty unchanged
            // rather than 15.
            set { _qty_receive = value; }
            get { return _qty_receive; }
        }
        /// <summary>
        /// 报检数量
        /// </summary>
        public decimal OverQty
        {
            set { _overqty = value; }
            get { return _overqty; }
        }
        /// <summary>
        /// 未派工数量
        /// </summary>
        public decimal UnOverQty
        {
            set { _unoverqty = value; }
            get { return _unoverqty; }
        }
        #endregion Model

    }
}

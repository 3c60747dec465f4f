/*
 * Holds one person's work voucher against a procedure plan as a plain mutable record. Every
 * property reads and writes its own private field with no checks, so whatever a caller assigns is
 * stored as is. The record carries the production order, material, plan and procedure identifiers,
 * a state code, audit details and three quantities. It repeats the fields of
 * Proc_Procedure_TeamVoucher and adds a voucher number and a person code. Nothing is computed or
 * kept in step between properties, so any link between quantities, times or state is left to the
 * code that fills the object.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 工序计划个人工作凭据表
    /// </summary>
    public class Proc_Procedure_PersonVoucher
    {
        /// <summary>
        /// The constructor sets nothing, so a new instance starts with null strings and nullable
        /// members, zero for id and the three decimal quantities, and DateTime.MinValue for
        /// StartTime and EndTime.
        /// </summary>
        public Proc_Procedure_PersonVoucher()
        { }
        #region Model
        private int _id;
        private string _idNo;
        private string _personvoucherno;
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
        /// Unlike _createtime and _vertifytime, _starttime and _endtime are not nullable, so an
        /// unset start or end reads back as DateTime.MinValue instead of null. Code that needs to
        /// tell "not set" apart must compare against default(DateTime).
        /// </summary>
        private DateTime _starttime;
        private DateTime _endtime;
        private string _depcode;
        private string _personcode;
        private string _weektime;
        /// <summary>
        /// _state is nullable, so null is a further possible value beside the codes listed on
        /// State.
        /// </summary>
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
            // The setter stores any int, including zero or negatives, and nothing here assigns the
            // id or enforces that it is unique.
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 身份证号码
        /// </summary>
        public string idNo
        {
            set { _idNo = value; }
            get { return _idNo; }
        }
        /// <summary>
        /// 个人工作凭证号
        /// </summary>
        public string PersonVoucherNo
        {
            set { _personvoucherno = value; }
            get { return _personvoucherno; }
        }
        /// <summary>
        /// 小组工序计划单号
        /// </summary>
        public string TeamPlanNo
        {
            // TeamPlanNo is also present on Proc_Procedure_TeamVoucher, which makes it the field
            // the two voucher shapes share for the team plan number. Nothing here checks that the
            // two agree.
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
            // DocNO_Plan is a string here and on Proc_ProcedurePlanHdr, whose own ID is decimal,
            // while PlanDtlID below is kept as a string. Comparing these with numeric plan keys
            // therefore needs a conversion by the caller.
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
            // StartTime and EndTime accept any pair of values, and nothing checks that EndTime
            // falls after StartTime.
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
        /// 员工工号
        /// </summary>
        public string PersonCode
        {
            set { _personcode = value; }
            get { return _personcode; }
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
            // The setter accepts any int or null, and values outside 0, 1 and 2 are stored without
            // complaint, so callers that branch on State must handle them.
            set { _state = value; }
            get { return _state; }
        }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? VertifyTime
        {
            // VertifyTime and VertifyPerson are independent of State. Setting State to 1 does not
            // fill them, and clearing them does not change State.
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
        /// ProcedureID is a nullable decimal while ProcedureCode and ProcedureName are strings, so
        /// a record can name a procedure without carrying its numeric ID.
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
            set { _orgcode = value; }
            get { return _orgcode; }
        }
        /// <summary>
        /// 部门编码
        /// </summary>
        public string cDepCode
        {
            // OrgCode and cDepCode carry the same doc comment but are separate fields, so
            // assigning one leaves the other unchanged.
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
            // The three quantities default to 0 and are not linked by any calculation here. For
            // example, setting Qty_Receive to 10 and OverQty to 4 leaves UnOverQty at whatever was
            // last set, not 6.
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

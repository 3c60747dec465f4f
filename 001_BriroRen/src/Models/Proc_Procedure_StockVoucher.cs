/*
 * Records one material-picking registration against a procedure plan as a plain mutable record
 * whose properties pass values straight to private fields without checks. It links the entry to a
 * production order and its detail line, a plan number, a picking procedure, a warehouse and a
 * dispatch number. It also holds one quantity, a print count and a status value.
 */
using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 工序计划单领料记录登记
    /// </summary>
    public class Proc_Procedure_StockVoucher
    {
        #region Model
        /// <summary>
        /// Fields without a ? default to zero, so id, DQty and PrintCount read 0 until assigned.
        /// Every date is nullable and reads null, so a missing date and a zero quantity look
        /// different to callers.
        /// </summary>
        private int _id;
        private string _vouchid;
        private DateTime? _voucherdate;
        private string _mocode;
        private string _modid;
        private DateTime? _startdate;
        private DateTime? _enddate;
        private string _docno_plan;
        private string _cpspcode;
        private string _cpspname;
        private decimal _dqty;
        private string _uwhcode;
        private DateTime? _createtime;
        private string _maker;
        private int _printcount;
        private string _dispatchno;
        /// <summary>
        /// id
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 登记批次
        /// </summary>
        public string VouchID
        {
            set { _vouchid = value; }
            get { return _vouchid; }
        }
        /// <summary>
        /// 凭证日期
        /// </summary>
        public DateTime? VoucherDate
        {
            set { _voucherdate = value; }
            get { return _voucherdate; }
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
        /// 生产订单分录ID
        /// </summary>
        public string MoDId
        {
            // MoDId is kept as a string even though mom_moallocate.MoDId is an int, so matching
            // the two needs a conversion.
            set { _modid = value; }
            get { return _modid; }
        }
        /// <summary>
        /// 开工日期
        /// </summary>
        public DateTime? StartDate
        {
            set { _startdate = value; }
            get { return _startdate; }
        }
        /// <summary>
        /// 完工日期
        /// </summary>
        public DateTime? EndDate
        {
            // StartDate and EndDate are both optional and unordered, so an EndDate earlier than
            // StartDate is stored as given.
            set { _enddate = value; }
            get { return _enddate; }
        }
        /// <summary>
        /// 计划单号
        /// </summary>
        public string DocNO_Plan
        {
            set { _docno_plan = value; }
            get { return _docno_plan; }
        }
        /// <summary>
        /// 领料工序编号
        /// </summary>
        public string cpspcode
        {
            set { _cpspcode = value; }
            get { return _cpspcode; }
        }
        /// <summary>
        /// 领料工序名称
        /// </summary>
        public string cpspname
        {
            set { _cpspname = value; }
            get { return _cpspname; }
        }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal DQty
        {
            // DQty accepts any decimal, including zero and negatives, and nothing here compares it
            // with an order or plan quantity.
            set { _dqty = value; }
            get { return _dqty; }
        }
        /// <summary>
        /// 出库仓库
        /// </summary>
        public string UWhCode
        {
            set { _uwhcode = value; }
            get { return _uwhcode; }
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
        /// 制单人
        /// </summary>
        public string Maker
        {
            set { _maker = value; }
            get { return _maker; }
        }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int PrintCount
        {
            // PrintCount is a plain int with no increment method, so any counting is done by
            // whoever sets it.
            set { _printcount = value; }
            get { return _printcount; }
        }
        /// <summary>
        /// 调度令号
        /// </summary>
        public string DispatchNo
        {
            set { _dispatchno = value; }
            get { return _dispatchno; }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public int StatusType { get; set; }
        #endregion Model
    }
}

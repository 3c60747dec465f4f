/*
 * Describes one material line of a stock picking record: material code, name, category and spec,
 * two quantities, batch, warehouse and location, and a state value. Each is kept in a private
 * field that its property reads and writes with no checks.
 */
namespace BriroRen.Models
{
    /// <summary>
    /// The class declares no constructor, so the default one leaves strings null and id, UQty, SQty
    /// and StateType at 0.
    /// </summary>
    public class Proc_Procedure_StockVouchers
    {
        #region Model
        private int _id;
        private string _invcode;
        private string _invname;
        private string _cinvccode;
        private string _cinvaddcode;
        private decimal _uqty;
        /// <summary>
        /// _uqty and _sqty are independent decimals, and nothing here derives one from the other or
        /// checks that they agree.
        /// </summary>
        private decimal _sqty;
        private string _batch;
        private string _whcode;
        private string _whname;
        private string _position;
        private string _positionname;
        private int _statetype;
        /// <summary>
        /// id
        /// </summary>
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string InvCode
        {
            set { _invcode = value; }
            get { return _invcode; }
        }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string InvName
        {
            set { _invname = value; }
            get { return _invname; }
        }
        /// <summary>
        /// 物料类别
        /// </summary>
        public string cInvCCode
        {
            set { _cinvccode = value; }
            get { return _cinvccode; }
        }
        /// <summary>
        /// 物料规格
        /// </summary>
        public string cInvAddCode
        {
            set { _cinvaddcode = value; }
            get { return _cinvaddcode; }
        }
        /// <summary>
        /// 领料数量
        /// </summary>
        public decimal UQty
        {
            set { _uqty = value; }
            get { return _uqty; }
        }
        /// <summary>
        /// 供应商数量
        /// </summary>
        public decimal SQty
        {
            set { _sqty = value; }
            get { return _sqty; }
        }
        /// <summary>
        /// 批号
        /// </summary>
        public string Batch
        {
            set { _batch = value; }
            get { return _batch; }
        }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WhCode
        {
            // WhCode and WhName are stored separately, as are Position and PositionName, so
            // changing a code does not update its name.
            set { _whcode = value; }
            get { return _whcode; }
        }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WhName
        {
            set { _whname = value; }
            get { return _whname; }
        }
        /// <summary>
        /// 货位编码
        /// </summary>
        public string Position
        {
            set { _position = value; }
            get { return _position; }
        }
        /// <summary>
        /// 货位名称
        /// </summary>
        public string PositionName
        {
            set { _positionname = value; }
            get { return _positionname; }
        }
        /// <summary>
        /// StateType has no listed codes. It is an int that defaults to 0, and any value is
        /// accepted.
        /// </summary>
        public int StateType
        {
            set { _statetype = value; }
            get { return _statetype; }
        }
        #endregion Model

    }
}

using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 获取条码信息对象
    /// </summary>
    public class GetBarCodeInfo
    {
        /// <summary>
        /// 生成的条码
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// 物料code
        /// </summary>
        public string cInvCode { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string cInvAddCode { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string cInvName { get; set; }
        /// <summary>
        /// 成品的话，是客户Code
        /// </summary>
        public string cVenCode { get; set; }
        /// <summary>
        /// 仓库Code
        /// </summary>
        public string cWhCode { get; set; }
        /// <summary>
        /// 货位Code
        /// </summary>
        public string cPosCode { get; set; }
        /// <summary>
        /// 项目code
        /// </summary>
        public string cFree1 { get; set; }

        /// <summary>
        /// 自由项2
        /// </summary>
        public string cFree2 { get; set; }

        /// <summary>
        /// 自由项3
        /// </summary>
        public string cFree3 { get; set; }

        /// <summary>
        /// 自由项4
        /// </summary>
        public string cFree4 { get; set; }

        /// <summary>
        /// 自由项5
        /// </summary>
        public string cFree5 { get; set; }

        /// <summary>
        /// 自由项6
        /// </summary>
        public string cFree6 { get; set; }

        /// <summary>
        /// 自由项7
        /// </summary>
        public string cFree7 { get; set; }

        /// <summary>
        /// 自由项8
        /// </summary>
        public string cFree8 { get; set; }

        /// <summary>
        /// 自由项9
        /// </summary>
        public string cFree9 { get; set; }

        /// <summary>
        /// 自由项10
        /// </summary>
        public string cFree10 { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double qty { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        public double iNum { get; set; }

        /// <summary>
        /// 物料批号
        /// </summary>
        public string pLot { get; set; }


        /// <summary>
        /// 计量单位编码
        /// </summary>
        public string cComUnitCode { get; set; }

        /// <summary>
        /// 辅计量单位编码
        /// </summary>
        public string cComAddUnitCode { get; set; }
        /// <summary>
        /// 当前库存数量
        /// </summary>
        public double CurrentStockQty { get; set; }
        /// <summary>
        /// 条码盘点数量
        /// </summary>
        public double fAvaQuantity { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string cInvStd { get; set; }

        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string cComUnitName { get; set; }
    }
}

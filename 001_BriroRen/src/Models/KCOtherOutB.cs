using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 存货数据记录-生成单据用 其他出库单子表 (view KCOtherOutB: the same columns as KCOtherInB)
    /// </summary>
    public class KCOtherOutB : KCOtherInB
    {
    }
}

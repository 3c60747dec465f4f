using System;

namespace BriroRen.Models
{
    /// <summary>
    /// 存货数据记录-生成单据用 其他出库单抬头 (view KCOtherOutH: the same columns as KCOtherInH)
    /// </summary>
    public class KCOtherOutH : KCOtherInH
    {
    }
}

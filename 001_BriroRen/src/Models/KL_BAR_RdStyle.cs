/*
 * Holds one category row as plain properties with no logic.
 */
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    public class KL_BAR_RdStyle
    {
        public string cRdCode { get; set; }//类别编码
        public string cRdName { get; set; }//类别名称
        public int iRdGrade { get; set; }//级次
        /// <summary>
        /// An int, unlike the bool bRdEnd, so it is not limited to two values.
        /// </summary>
        public int bRdFlag { get; set; }//标识
        public bool bRdEnd { get; set; }//是否末级 
    }
}

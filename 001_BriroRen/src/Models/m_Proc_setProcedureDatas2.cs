using System;
using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// 工序完成返回
    /// </summary>
    public class m_Proc_setProcedureDatas2
    {
        /// <summary>
        /// 执行标志(1成功,0失败)
        /// </summary>
        public string MSG { get; set; }

        /// <summary>
        /// 返回消息(失败原因)
        /// </summary>
        public string EM { get; set; }

        /// <summary>
        /// 返回消息(工序完成单据ID)
        /// </summary>
        public Int64 MoDId { get; set; }

        /// <summary>
        /// 返回消息-工序完成单号(工序完成单ID)
        /// </summary>
        public string MoId { get; set; }
        
    }
}

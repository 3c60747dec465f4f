using System.Web;
using SqlSugar;
namespace BriroRen.Models
{
    /// <summary>
    /// 仓库
    /// </summary>
    public class Position
    {
        /// <summary>
        /// 仓位编码
        /// </summary>
        public string cPosCode { get; set; }
        /// <summary>
        /// 仓位名称
        /// </summary>
        public string cPosName { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string cWhCode { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string cWhName { get; set; }
        /// <summary>
        /// 仓库地址
        /// </summary>
        public string cWhAddress { get; set; }
    }
}

using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// Inventory master record used for item lookups.
    /// </summary>
    public class m_InvenStory
    {
        /// <summary>
        ///存货分类编码
        /// </summary>
        public string cInvCCode { get; set; }

        /// <summary>
        ///存货编码
        /// </summary>
        public string cInvCode { get; set; }

        /// <summary>
        ///存货名称
        /// </summary>
        public string cInvName { get; set; }

        /// <summary>
        ///批次标识
        /// </summary>
        public bool bInvBatch { get; set; }

        /// <summary>
        ///计划价/售价档次
        /// </summary>
        public string cInvAddCode { get; set; }

        /// <summary>
        ///计量单位
        /// </summary>
        public string cComUnitName { get; set; }
    }
}

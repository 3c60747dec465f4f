using System.Web;

namespace BriroRen.Models
{
    /// <summary>
    /// Equipment code and name pair returned for device selection.
    /// </summary>
    public class EquipArchive
    {
        /// <summary>
        /// 设备Code
        /// </summary>
        public string EquipcCode { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string EquipName { get; set; }
    }
}

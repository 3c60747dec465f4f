/*
 * Carries three strings for a voucher code, id and type; VouchId is text here, not a number.
 */
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    public class KL_BAR_result
    {
        public KL_BAR_result()
        { }
        public string VouchCode { get; set; }
        public string VouchId { get; set; }
        public string VouuchType { get; set; }
    }
}

/*
 * Holds one row of plain values: a long autoid, int VouchId and iRowNo, decimal iQuantity and two
 * strings.
 */
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    public class MP_VerifyByPDA
    {
        public long autoid { get; set; }
        public string cposcode { get; set; }
        public int VouchId { get; set; }
        public string cBarCode { get; set; }
        public decimal iQuantity { get; set; }
        public int iRowNo { get; set; }
    }
}

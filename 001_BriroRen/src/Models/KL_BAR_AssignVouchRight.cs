/*
 * Holds four settable values with no behaviour. iRowNo and dCreateDate are nullable, so null marks
 * a missing value rather than 0 or the minimum date.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class KL_BAR_AssignVouchRight
    {
        public string cUserID { get; set; }

        public string cVouchName { get; set; }

        public int? iRowNo { get; set; }

        public DateTime? dCreateDate { get; set; }
    }
}

/*
 * Holds two strings and a flag as plain settable properties. The explicit empty constructor adds
 * nothing to the default one.
 */
using System.Web;

namespace BriroRen.Models
{
    public class KL_BAR_Warehouse
    {
        public KL_BAR_Warehouse()
        {
        }

        public string cWhCode { get; set; }

        public string cWhName { get; set; }

        public bool bWhPos { get; set; }
    }
}

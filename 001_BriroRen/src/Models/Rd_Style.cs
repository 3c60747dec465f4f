/*
 * Pairs two strings, cRdCode and cRdName, with no validation or behaviour.
 */
using System.Web;

namespace BriroRen.Models
{
    public class Rd_Style
    {
        public string cRdCode { get; set; }

        public string cRdName { get; set; }
    }
}

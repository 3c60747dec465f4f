/*
 * Pairs a department code and name as two strings, both null until set.
 */
using System.Web;
using SqlSugar;

namespace BriroRen.Models
{
    public class KL_BAR_Department
    {
        public string cDepCode { get; set; }
        public string cDepName { get; set; }
    }
}

/*
 * Describes one update entry as plain properties. VersionCode is a double, so versions compare
 * numerically. VersionDate is free text that is never parsed here, and IfForceUpdate is an int
 * rather than a bool.
 */
using System.Web;

namespace BriroRen.Models
{
    public class M_UpdateVersion
    {
        public double VersionCode { get; set; }

        public string AppFileName { get; set; }

        public string AppFileUrl { get; set; }

        public string VersionDate { get; set; }

        public string UpdateContent { get; set; }

        public string UpdateFilesBy { get; set; }

        public int IfForceUpdate { get; set; }
    }
}

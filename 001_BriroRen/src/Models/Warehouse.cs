/*
 * Holds two strings and a bool matching KL_BAR_Warehouse, plus three more strings and a nullable
 * end date. The two classes share no base type, so values move between them field by field.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class Warehouse
    {
        public string cWhCode { get; set; }

        public string cWhName { get; set; }

        public string cWhAddress { get; set; }

        public string cDepCode { get; set; }

        public string cDepName { get; set; }

        public bool bWhPos { get; set; }

        public DateTime? dWhEndDate { get; set; }
    }
}

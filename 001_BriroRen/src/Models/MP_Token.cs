/*
 * Holds a token string, two count-and-time pairs and two user strings. No code ties ExpiresIn to
 * ExpiresDateTime or AuthorizeIn to AuthorizeDateTime, so callers must keep each pair consistent
 * themselves.
 */
using System;
using System.Web;

namespace BriroRen.Models
{
    public class MP_Token
    {
        public int ExpiresIn { get; set; }
        public DateTime ExpiresDateTime { get; set; }
        public String Token { get; set; }

        public int AuthorizeIn { get; set; }
        public DateTime AuthorizeDateTime { get; set; }
        public String sUserId { get; set; }
        public String sUserName { get; set; }
    }
}

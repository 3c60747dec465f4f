// Stand-in for Microsoft.AspNet.WebApi.Cors: the CORS policy (allowed origins, headers, methods) that config.EnableCors applies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute
    {
        /// <param name="origins">Comma-separated origins, or "*".</param>
        /// <param name="headers">Comma-separated request headers, or "*".</param>
        /// <param name="methods">Comma-separated HTTP methods, or "*".</param>
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = Split(origins);
            Headers = Split(headers);
            Methods = Split(methods);
        }

        public IList<string> Origins { get; private set; }
        public IList<string> Headers { get; private set; }
        public IList<string> Methods { get; private set; }

        static IList<string> Split(string list)
        {
            return (list ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }
    }
}

// Stand-in for the label print service (SOAP 1.1, namespace http://www.tempuri.org/): answers Test and PrintWithData
// and records each print job (printer, template, data) as one tab-separated line in a file instead of printing.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Xml.Linq;

namespace PrintServiceStandIn
{
    /// <summary>
    /// Serves requests one at a time: Answer takes the first element of the SOAP body as the
    /// operation and writes the reply envelope, and Main closes every response.
    /// </summary>
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Ns = "http://www.tempuri.org/";

        /// <summary>PrintServiceStandIn.exe &lt;listen prefix, e.g. http://127.0.0.1:8095/&gt; &lt;record file&gt;</summary>
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, args[1]);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    // The error goes back as an empty HTTP 500 with no soap:Fault body, unlike a
                    // SOAP 1.1 service, which reports errors as a Fault envelope.
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Answer(HttpListenerContext context, string recordFile)
        {
            XElement request;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                request = XDocument.Parse(reader.ReadToEnd()).Root.Element(Soap + "Body").Elements().First();
            string operation = request.Name.LocalName;
            string result;
            if (operation == "Test")
                result = "OK;" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            else if (operation == "PrintWithData")
            {
                string printer = (string)request.Element(Ns + "strPrinterIP"), template = (string)request.Element(Ns + "strTemplateName");
                string data = (string)request.Element(Ns + "strXmlOrJsonData");
                if (string.IsNullOrEmpty(printer) || string.IsNullOrEmpty(template) || string.IsNullOrEmpty(data))
                    result = "NG;打印机、模板或数据为空";
                else
                {
                    File.AppendAllText(recordFile, printer + "\t" + template + "\t" + data.Replace("\n", "\\n") + "\n");
                    result = "OK;";
                }
            }
            else
                throw new InvalidOperationException("unknown operation " + operation);

            var envelope = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                new XElement(Ns + (operation + "Response"), new XElement(Ns + (operation + "Result"), result)))));
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}

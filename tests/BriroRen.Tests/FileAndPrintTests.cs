/*
 * Exercises the file endpoints over HTTP with no login token. The app-update pair reads a version
 * record and a package from UpdateAPP under Service.Root. An uploaded file is fetched back by the
 * stored name the server returns. A print request is checked through the last line of
 * .run/prints.txt. The update tests delete or create that folder themselves, and the one that
 * creates it removes it in finally.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace BriroRen.Tests
{
    /// <summary>App update files, uploads and label printing.</summary>
    public class FileAndPrintTests
    {
        private static readonly string UpdateFolder = Path.Combine(Service.Root, "001_BriroRen", "UpdateAPP");

        [Fact]
        public void Without_the_version_record_both_update_jobs_say_so()
        {
            // With the folder gone the version record is missing, and both update endpoints answer
            // with the same message.
            if (Directory.Exists(UpdateFolder))
                Directory.Delete(UpdateFolder, true);
            Assert.Equal("更新文件不存在!", (string)Service.Get("api/BarCode/CheckAppVersion")["Msg"]);
            Assert.Equal("更新文件不存在!", (string)Service.Get("api/BarCode/GetUpdateFile")["Msg"]);
        }

        [Fact]
        public void CheckAppVersion_and_GetUpdateFile_serve_the_operators_files()
        {
            Directory.CreateDirectory(UpdateFolder);
            File.WriteAllText(Path.Combine(UpdateFolder, "AndroidBarCodeVersion.json"),
                "{\"VersionCode\":2.5,\"AppFileName\":\"scanner.apk\",\"VersionDate\":\"2020-06-01\",\"UpdateContent\":\"fixes\",\"UpdateFilesBy\":\"ops\",\"IfForceUpdate\":1}");
            // Arbitrary bytes, 0 and 255 among them, so any text handling on the way would show in
            // the byte comparison.
            byte[] package = { 80, 75, 3, 4, 0, 255, 10 };
            File.WriteAllBytes(Path.Combine(UpdateFolder, "scanner.apk"), package);
            try
            {
                JObject version = Service.Get("api/BarCode/CheckAppVersion");
                Assert.Equal(2.5, (double)version["Data"]["VersionCode"]);
                // AppFileUrl is the fixed route of GetUpdateFile, not the file's name. That route
                // serves the file named by AppFileName, under that name.
                Assert.Equal("api/BarCode/GetUpdateFile", (string)version["Data"]["AppFileUrl"]);

                HttpResponseMessage file = Service.Send(HttpMethod.Get, "api/BarCode/GetUpdateFile");
                Assert.Equal("scanner.apk", file.Content.Headers.ContentDisposition.FileName);
                Assert.Equal(package, file.Content.ReadAsByteArrayAsync().Result);
            }
            finally
            {
                Directory.Delete(UpdateFolder, true);
            }
        }

        [Fact]
        public void An_uploaded_file_downloads_byte_for_byte()
        {
            // The bytes include 0 and 200, so the download must match byte for byte.
            byte[] pdf = { 37, 80, 68, 70, 0, 1, 2, 200, 13, 10 };
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(pdf), "file", "label.pdf");
            JObject uploaded = Service.Parse(new HttpClient().PostAsync(Service.Url + "api/BarCode/PostUpLoadFiles", form).Result);
            Assert.Equal("OK", (string)uploaded["Flag"]);
            // The server answers with the stored name, which starts with the uploaded base name;
            // the download has to use that name.
            string name = (string)uploaded["Data"].Single();
            Assert.StartsWith("label", name);

            HttpResponseMessage download = Service.Send(HttpMethod.Get, "api/BarCode/GetUploadFile?strFileName=" + name);
            Assert.Equal(pdf, download.Content.ReadAsByteArrayAsync().Result);

            // A plain JSON post is refused. A name that climbs out of the upload folder is
            // answered as a missing file.
            Assert.Equal("传输方式不正确", (string)Service.Post("api/BarCode/PostUpLoadFiles", new { })["Msg"]);
            Assert.Equal("文件不存在", (string)Service.Get("api/BarCode/GetUploadFile?strFileName=..%2FWeb.config")["Msg"]);
        }

        [Fact]
        public void PrintByXmlOrJsonData_hands_the_label_to_the_print_service()
        {
            // A fresh cInvCode makes this job's line distinct from those of earlier runs.
            string data = "{\"cInvCode\":\"I-" + System.Guid.NewGuid().ToString("N") + "\"}";
            JObject printed = Service.Post("api/BarCode/PrintByXmlOrJsonData", new { PrinterIP = "printer-7", TemplateName = "any", XmlOrJsonData = data });
            Assert.Equal("OK", (string)printed["Flag"]);
            string[] job = File.ReadAllLines(Path.Combine(Service.Root, ".run", "prints.txt")).Last().Split('\t');
            Assert.Equal("printer-7", job[0]);
            // The template logged is 半成品库存标签打印, whatever TemplateName says.
            Assert.Equal("半成品库存标签打印", job[1]);
            // The data is logged as a JSON string literal of the text sent.
            Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(data), job[2]);

            JObject noPrinter = Service.Post("api/BarCode/PrintByXmlOrJsonData", new { TemplateName = "any", XmlOrJsonData = data });
            Assert.Equal("打印失败:打印机IP没有传入", (string)noPrinter["Msg"]);
        }
    }
}

/*
 * Web API endpoints serve a barcode client: app update checks and package downloads, PDF upload
 * and download under UpLoad/WebApiFiles, lookups against the user's account database, barcode
 * creation and lookup through stored procedures, and label printing through a SOAP print service.
 * Actions without AllowAnonymous read the caller's data from the request through
 * ControllerHelper.GetCurrentUserData. They build a connection string from that data and the
 * decrypted password. Each database action opens its own ADODB connection and closes it in a
 * finally block. Results are wrapped in MP_ApiResult, with Flag "OK" or "NG" and a message.
 * Department and warehouse lookups are cached in Redis for ten seconds per account database and
 * menu name.
 */
using BriroRen.PrintData;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;
using ADODB;
using Model = BriroRen.Models;
using EVVIVO.Api.Model;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Util;
using Newtonsoft.Json.Converters;
using BriroRen.DAL;
using BriroRen.Models;
using System.Web.Http.Cors;
using System.Security.Cryptography;
using System.Web.Http.Filters;

namespace BriroRen.Controllers
{
    /// <summary>
    /// 条码接口类
    /// </summary>
    public class BarCodeController :ApiController
    {
        /// <summary>
        /// 连接测试方法(无Token)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [AllowAnonymous]
        public MP_ApiResult TestConnect()
        {
            // Needs no token and touches no database; it only echoes the server time in Msg, so a
            // client can test reachability before it logs in.
            MP_ApiResult result = new MP_ApiResult()
            {
                Flag = "OK",
                Msg ="TestConnect连接成功:"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            return result;
        }

        /// <summary>
        /// 根据主键获取数据方法(有Token)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public MP_ApiResult TestWithToken()
        {
            // The connection string is UfDbName with the decrypted password appended directly, so
            // UfDbName has to supply every other key and end with a separator. Every database
            // action below builds the string the same way.
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            MP_U8CommonParms commonParms = baseHelper.GetCurrentUserData(this.Request);

            string connectionString = commonParms.UfDbName + "password=" + baseHelper.Decrypt(commonParms.UfDbPwd) +";";
            // Only this action removes the OLE DB provider entry, because the string goes to
            // DbContext rather than to an ADODB connection. The ADODB actions below pass the
            // string unchanged.
            connectionString = connectionString.Replace("PROVIDER=SQLOLEDB;", "");
           
            MP_ApiResult result = new MP_ApiResult()
            {
                Flag = "OK",
                Msg = "TestWithToken连接成功:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            // Writes one log row with fixed test values, which exercises the path from token to
            // account database from end to end. An exception from the insert is not caught here
            // and leaves the action.
            DbContext<KL_BAR_WebApiLogs> dbContext = new DbContext<KL_BAR_WebApiLogs>(connectionString);
            KL_BAR_WebApiLogs entity = new KL_BAR_WebApiLogs()
            {
                Controller = "BarCode",
                Action = "TestWithToken",
                BusCode = "test",
                BusName = "test",
                CreateDateTime = DateTime.Now,
                UserID = "demo"
            };
            bool bFlag = dbContext.CurrentDb.Insert(entity);
            return result;
        }
    
        /// <summary>
        /// 获取更新文件
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [AllowAnonymous]
        public object GetUpdateFile()
        {
            // The return type is object so the action can return either a raw HttpResponseMessage
            // carrying the package bytes or an MP_ApiResult that Web API serializes as JSON when
            // the version file is missing.
            MP_ApiResult apiResult = new MP_ApiResult();
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            // CheckAppVersion reads the same version file. The AppFileName inside it chooses which
            // package in UpdateAPP is streamed, so replacing the package means updating this JSON
            // as well.
            string jsonPath = Path.Combine(appPath, "UpdateAPP", "AndroidBarCodeVersion.json");
            
            if(File.Exists(jsonPath))
            {
               //获取下载更新包的参数
                using (StreamReader file = File.OpenText(jsonPath))
                {
                    using (JsonTextReader reader = new JsonTextReader(file))
                    {
                        M_UpdateVersion mModel = new M_UpdateVersion();
                        JObject o2 = (JObject)JToken.ReadFrom(reader);
                        mModel.VersionCode = Convert.ToDouble(o2["VersionCode"]);
                        mModel.AppFileName = o2["AppFileName"].ToString();
                        mModel.AppFileUrl = "api/BarCode/GetUpdateFile";
                        mModel.VersionDate = o2["VersionDate"].ToString();
                        mModel.UpdateContent = o2["UpdateContent"].ToString();
                        mModel.UpdateFilesBy = o2["UpdateFilesBy"].ToString();
                        mModel.IfForceUpdate = Convert.ToInt32(o2["IfForceUpdate"]);

                        //获取下载的文件路径
                        string filePath = Path.Combine(appPath, "UpdateAPP", mModel.AppFileName);
                        // FileShare.ReadWrite lets the package be opened while another process
                        // holds it open for writing. The stream is not in a using block because
                        // StreamContent reads it after the action returns, and disposing the
                        // response content disposes the stream.
                        FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                        result.Content = new StreamContent(fileStream);
                        result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                        result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = mModel.AppFileName
                        };
                        // Both headers carry only the package name. The FileName header is
                        // URL-encoded with HttpUtility, so "app v2.apk" is sent as "app+v2.apk".
                        result.Headers.Add("Access-Control-Expose-Headers", mModel.AppFileName);
                        result.Headers.Add("FileName", HttpUtility.UrlEncode(mModel.AppFileName));
                        return result;
                    }
                }
            }
            // Reached only when the version JSON does not exist. A missing package file with an
            // existing JSON instead throws from the FileStream constructor.
            apiResult.Flag = "NG";
            apiResult.Msg = "更新文件不存在!";
            return apiResult;
        }

        /// <summary>
        /// 获取上传的打印标签的PDF
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        [HttpGet]
        [AllowAnonymous]
        public object GetUploadFile(string strFileName)
        {
            // Anonymous download of a file saved by PostUpLoadFiles. strFileName is expected to be
            // one of the names that upload returned in Data.
            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "OK",
                Msg = ""
            };
            string appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpLoad", "WebApiFiles");
            string baseDir = appPath;
            // The name is joined by plain concatenation, so it may contain sub folders or "..".
            // IsInsideFolder judges the fully resolved result.
            appPath = appPath + "\\" + strFileName;
            // Example: "..\\Web.config" resolves to the UpLoad folder itself, fails the prefix
            // test and gives NG. A null name yields the folder path plus a separator, which passes
            // the prefix test, but File.Exists is false for a directory, so it also gives NG.
            if (IsInsideFolder(baseDir, appPath) && File.Exists(appPath))
            {
                //获取下载的文件路径
                FileStream fileStream = new FileStream(appPath, FileMode.Open, FileAccess.ReadWrite);
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                result.Content = new StreamContent(fileStream);
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                {
                    FileName = strFileName
                };
                // Unlike GetUpdateFile, both headers here carry the full resolved server path, not
                // just the requested name.
                result.Headers.Add("Access-Control-Expose-Headers", appPath);
                result.Headers.Add("FileName", HttpUtility.UrlEncode(appPath));
                return result;
            }
            apiResult.Flag = "NG";
            apiResult.Msg = "文件不存在";
            return apiResult;
        }

        /// <summary>
        /// Tests whether path, once resolved against the current directory with any ".." segments
        /// collapsed, lies strictly below baseDir. GetUploadFile relies on it to keep downloads
        /// inside the upload folder.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            try
            {
                // Any trailing separators are trimmed and exactly one is added back. Without it,
                // "...\\WebApiFilesOld\\a.pdf" would share the prefix "...\\WebApiFiles" and count
                // as inside.
                string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // The comparison ignores case, matching Windows file names, so "webapifiles" and
                // "WebApiFiles" resolve as the same folder.
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // GetFullPath throws on null or malformed input such as invalid characters. Any
                // such path is reported as outside the folder.
                return false;
            }
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="stream">文件流</param>
        /// <param name="fileType">文件类型后缀</param>
        /// <param name="filePath">成功返回文件路径</param>
        /// <param name="fileName">文件名后缀</param>
        /// <returns></returns>
        public bool SaveFileFromStream(System.IO.Stream stream, string fileType, out string filePath, string fileName)
        {

            // Returns true or throws; it never returns false. On success the out parameter holds
            // only the stored file name, without its folder.
            bool bFlag = true;
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            // filePath starts as the application-relative upload folder, so MapPath can turn it
            // into a physical path. It is then overwritten with the bare stored name.
            filePath ="/UpLoad/WebApiFiles/";
            try
            {
                // Depends on HttpContext.Current, so it only works while an ASP.NET request is
                // being handled. The folder is created on first use.
                string ServerPath = System.Web.HttpContext.Current.Server.MapPath(filePath);
                if (!Directory.Exists(ServerPath))
                {
                    Directory.CreateDirectory(ServerPath);
                }
                // Example: fileName "label" and fileType "pdf" give "label", then twelve digits of
                // yyMMddHHmmss, then ".pdf". The timestamp keeps repeated uploads of one local
                // name apart once a second has passed.
                fileName = fileName + DateTime.Now.ToString("yyMMddHHmmss") + "." + fileType;
                filePath = fileName;
                /* 将Stream转成byte[] */
                byte[] bytes = new byte[stream.Length];
                // The whole upload is held in one array sized from stream.Length, so the stream
                // has to report its length. This holds for HttpPostedFile.InputStream.
                stream.Read(bytes, 0, bytes.Length);
                File.WriteAllBytes(ServerPath + fileName, bytes);
            }
            catch (Exception ex)
            {
                // Rethrows to the caller. In PostUpLoadFiles that is the outer catch, which turns
                // the message into an NG result.
                throw ex;
            }
            return bFlag;
        }

        /// <summary>
        /// 获取安全口令小程序上传Pdf文件
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult PostUpLoadFiles()
        {
            // Anonymous upload for the PDF labels that GetUploadFile later serves. Every posted
            // file is stored, and the stored names come back in Data.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "OK", Msg = "" };
            try
            {
                HttpRequest request = HttpContext.Current.Request;
                // 检查是否是 multipart/form-data 
                if (!request.ContentType.Contains("multipart"))
                {
                    apiResult.Flag = "NG";
                    apiResult.Msg = "传输方式不正确";
                    apiResult.Data = "";
                }
                else
                {
                    NameValueCollection nv = request.Form;
                    HttpFileCollection files = request.Files;                                //上传多文件
                    int fileCount = files.Count;
                    string fileType = "";
                    string fileName = "";
                    List<string> fileServerPathlist = new List<string>();
                    if (fileCount > 0)
                    {
                        for (int i = 0; i < fileCount; i++)
                        {
                            HttpPostedFile file = files[i];
                            string localFileName = file.FileName;
                            var contentType = file.ContentType;
                            // The local name is split on every dot, taking piece 0 as the name and
                            // piece 1 as the extension. "label.pdf" gives "label" and "pdf";
                            // "a.b.pdf" gives "a" and "b". A name with no dot throws
                            // IndexOutOfRangeException, which the outer catch reports as NG.
                            fileType = localFileName.Split('.')[1];
                            fileName = localFileName.Split('.')[0];
                            System.IO.Stream stream = file.InputStream;
                            // Files are saved one at a time. If a later file throws, the earlier
                            // ones stay on disk even though the response reports NG.
                            bool bFlag = SaveFileFromStream(stream, fileType, out string filePath, fileName);
                            if (!bFlag)
                            {
                                
                                apiResult.Flag = "NG";
                                apiResult.Msg = "上传失败";
                                apiResult.Data = "";
                                return apiResult;
                            }
                            fileServerPathlist.Add(filePath);
                        }
                        // Data lists the stored names in upload order. The client passes each name
                        // to GetUploadFile as strFileName.
                        apiResult.Data = fileServerPathlist;
                    }
                    else
                    {
                        // A multipart request with no files leaves Flag "OK" and Data unset.
                        System.IO.Stream stream = request.InputStream;
                    }
                }
            }
            catch (Exception ex)
            {
                // Flag is set to "NG" here because the result starts as "OK". The database actions
                // below follow the opposite pattern.
                apiResult.Msg = ex.Message;
                apiResult.Flag = "NG";
            }
            return apiResult;
        }

        /// <summary>
        /// 检查app版本用于Web端(无Token验证)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [AllowAnonymous]
        public MP_ApiResult CheckAppVersion()
        {
            // Parses the same version file as GetUpdateFile but returns only the metadata. The
            // client compares VersionCode, checks IfForceUpdate, and then fetches the package from
            // AppFileUrl.
            MP_ApiResult apiResult = new MP_ApiResult();
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            string jsonPath = Path.Combine(appPath, "UpdateAPP", "AndroidBarCodeVersion.json");

            if (File.Exists(jsonPath))
            {
                //获取下载更新包的参数
                using (StreamReader file = File.OpenText(jsonPath))
                {
                    using (JsonTextReader reader = new JsonTextReader(file))
                    {
                        M_UpdateVersion mModel = new M_UpdateVersion();
                        JObject o2 = (JObject)JToken.ReadFrom(reader);
                        mModel.VersionCode = Convert.ToDouble(o2["VersionCode"]);
                        mModel.AppFileName = o2["AppFileName"].ToString();
                        // AppFileUrl is a fixed relative route to GetUpdateFile and is not read
                        // from the JSON, so the client always downloads through this controller.
                        mModel.AppFileUrl = "api/BarCode/GetUpdateFile";
                        mModel.VersionDate = o2["VersionDate"].ToString();
                        mModel.UpdateContent = o2["UpdateContent"].ToString();
                        mModel.UpdateFilesBy = o2["UpdateFilesBy"].ToString();
                        mModel.IfForceUpdate = Convert.ToInt32(o2["IfForceUpdate"]);

                        apiResult.Flag = "OK";
                        apiResult.Msg = "";
                        apiResult.Data = mModel;
                    }
                }
            }
            else
            {
                apiResult.Flag = "NG";
                apiResult.Msg = "更新文件不存在!";
            }
            return apiResult;
        }

        /// <summary>
        /// 获取生单作业分配表权限
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UserVouchMenus()
        {
            // The result starts as NG and becomes OK only after the query succeeds. Any exception,
            // including a failed token read or a failed Open, leaves NG with the message prefixed.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            try
            {
                MP_U8CommonParms commonParms = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms.UfDbName + "password=" + baseHelper.Decrypt(commonParms.UfDbPwd) + ";";
                // ConnectionTimeout is the number of seconds Open waits for the server.
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();

                string sql = @"
                SELECT cUserID,dCreateDate,cVouchName,iRowNo FROM dbo.KL_BAR_AssignVouchRight WITH(NOLOCK) WHERE cUserID=@cUserID ORDER BY iRowNo ASC
                ";
                // A null user id becomes an empty string, which matches no user, so the list comes
                // back empty rather than failing. Rows are ordered by iRowNo.
                List<KL_BAR_AssignVouchRight> dt = DBhelper.ExecuteReturnT<KL_BAR_AssignVouchRight>(conn, sql, new SqlParameter[] { new SqlParameter("@cUserID", commonParms.sUserId ?? "") });
                

                apiResult.Data = dt;
                apiResult.Msg = "";
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                // ADODB reports state 1 for an open connection. When Open failed, conn is either
                // null or closed, and nothing is closed.
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 根据菜单获取对应的收发类别
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetRdStyleByVouchName([FromBody] MP_U8CommonParms commonParms)
        {
            // The body parameters supply the filter values, while the token data in commonParms1
            // supplies the connection. A missing body leaves commonParms null, and the resulting
            // NullReferenceException becomes an NG message.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();
                // The menu name is checked after Open, so an empty name still opens a connection.
                // The finally block closes it.
                if (string.IsNullOrEmpty(commonParms.VouchName))
                {
                    throw new Exception("菜单名称不能为空!");
                }

                string sql = @"
                SELECT k.cRdCode,r.cRdName,r.iRdGrade,r.bRdFlag,r.bRdEnd FROM dbo.KL_BAR_RdStyle k WITH(NOLOCK) INNER JOIN dbo.Rd_Style
                r WITH(NOLOCK) ON r.cRdCode = k.cRdCode WHERE r.bRdFlag=@bRdFlag AND r.bRdEnd=1
                AND k.cVouchName=@cVouchName ORDER BY k.cRdCode ASC
                ";
                // A true bRdFlag is sent as 1 and false as 0. The SQL also keeps only Rd_Style
                // rows with bRdEnd = 1 that are assigned to the menu in KL_BAR_RdStyle.
                SqlParameter[] sqlParms ={
                    new SqlParameter("@bRdFlag", commonParms.bRdFlag ? 1 : 0),
                    new SqlParameter("@cVouchName", commonParms.VouchName)
                };
                List<KL_BAR_RdStyle> dt = DBhelper.ExecuteReturnT<KL_BAR_RdStyle>(conn, sql, sqlParms);


                apiResult.Data = dt;
                apiResult.Msg = "";
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetUserInfo()
        {
            // Returns a list with either zero or one SysUser row for the token's user, with every
            // column selected.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();

                string sql = @"
                SELECT TOP 1 * FROM dbo.SysUser WITH(NOLOCK) WHERE UserID=@UserID
                ";
                List<SysUser> dt = DBhelper.ExecuteReturnT<SysUser>(conn, sql, new SqlParameter[] { new SqlParameter("@UserID", commonParms1.sUserId ?? "") });

                apiResult.Data = dt;
                apiResult.Msg = "";
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取出入库类别用于可用量计算
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetRd_Style([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();
                // The only value formatted into the SQL is 1 or 0, taken from the bool. Unlike
                // GetRdStyleByVouchName, it returns every Rd_Style of that direction, with no menu
                // filter and no bRdEnd condition.
                string sql = string.Format(@" SELECT  cRdCode ,cRdName  FROM Rd_Style where bRdFlag={0} ",commonParms.bRdFlag?1:0);

                List<Rd_Style> dt = DBhelper.ExecuteReturnT<Rd_Style>(conn, sql);

                apiResult.Data = dt;
                apiResult.Msg = "";
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 根据菜单获取对应的部门
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetDepByVouchName([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            RedisHelper helper = new EVVIVO.Api.Util.RedisHelper(0);
            try
            {
                // Checked before the cache or the database are touched, so an empty menu name
                // never opens a connection.
                if (string.IsNullOrEmpty(commonParms.VouchName))
                {
                    throw new Exception("菜单名称不能为空!");
                }
                // The key is the token user's account database and the menu name: the callers of
                // one database share one cached list for up to 10 seconds.
                string sKey = "BarCode-GetDepByVouchName-" + baseHelper.GetCurrentUserData(this.Request).U8DbName + "-" + commonParms.VouchName;
                List<KL_BAR_Department> dt = null;
                // On a cache hit the database is never touched, so no connection is opened and the
                // finally block has nothing to close.
                if (helper.KeyExists(sKey))
                {
                    dt = helper.StringGet<List<KL_BAR_Department>>(sKey);
                }
                else
                {
                    // The token data is read a second time here, after it was used for the key, to
                    // build the connection string.
                    MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                    string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                    conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                    conn.Open();
                    string sql = @"
                    SELECT D.cDepCode,D.cDepName FROM dbo.KL_BAR_Department KD WITH(NOLOCK)
                    INNER JOIN dbo.Department D WITH(NOLOCK) ON D.cDepCode = KD.cDepCode
                    WHERE KD.cVouchName=@cVouchName ORDER BY KD.cDepCode ASC
                    ";
                    dt = DBhelper.ExecuteReturnT<KL_BAR_Department>(conn, sql, new SqlParameter[] {  new SqlParameter("@cVouchName", commonParms.VouchName) });
                    //保存redis
                    helper.StringSet<List<KL_BAR_Department>>(sKey, dt, TimeSpan.FromSeconds(10));
                }
                

                apiResult.Data = dt;
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 根据菜单获取对应的仓库
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetWhsByVouchName([FromBody] MP_U8CommonParms commonParms)
        {
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            RedisHelper helper = new EVVIVO.Api.Util.RedisHelper(0);
            try
            {
                // Checked before the cache or the database are touched, so an empty menu name
                // never opens a connection.
                if (string.IsNullOrEmpty(commonParms.VouchName))
                {
                    throw new Exception("菜单名称不能为空!");
                }
                // Same cache rule as the departments: one key per account database and menu name,
                // with a 10 second lifetime.
                string sKey = "BarCode-GetWhsByVouchName-" + baseHelper.GetCurrentUserData(this.Request).U8DbName + "-" + commonParms.VouchName;
                List<KL_BAR_Warehouse> dt = null;
                if (helper.KeyExists(sKey))
                {
                    dt = helper.StringGet<List<KL_BAR_Warehouse>>(sKey);
                }
                else
                {
                    MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                    string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                    conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                    conn.Open();
                    string sql = @"
                    SELECT D.cWhCode,D.cWhName,D.bWhPos FROM dbo.KL_BAR_Warehouse KD  WITH(NOLOCK)
                    INNER JOIN dbo.Warehouse D  WITH(NOLOCK) ON D.cWhCode = KD.cWhCode
                    WHERE KD.cVouchName=@cVouchName ORDER BY KD.cWhCode ASC
                    ";
                    // Besides code and name, each warehouse row includes bWhPos from the Warehouse
                    // table.
                    dt = DBhelper.ExecuteReturnT<KL_BAR_Warehouse>(conn, sql, new SqlParameter[] { new SqlParameter("@cVouchName", commonParms.VouchName) });
                    //保存redis
                    helper.StringSet<List<KL_BAR_Warehouse>>(sKey, dt, TimeSpan.FromSeconds(10));
                }
                

                apiResult.Data = dt;
                apiResult.Flag = "OK";

            }
            catch (Exception ex)
            {
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 打印条码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult PrintInvBarCode([FromBody] MP_U8CommonParms commonParms)
        {
            // Runs dbo.s_g_CreateNewBarCode inside a transaction and returns the first row it
            // produces as the barcode data to print.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();
                conn.BeginTrans();
                //构造调用存储过程参数
                List<ADODB.Parameter> parameters = new List<ADODB.Parameter>();
                // Null codes and batch are sent as empty strings, so the procedure never receives
                // NULL for these inputs.
                ADODB.Parameter parameter1 = new ADODB.Parameter { Name = "@cWhCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cWhCode ?? "" };
                ADODB.Parameter parameter2 = new ADODB.Parameter { Name = "@cInvCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cInvCode ?? "" };
                ADODB.Parameter parameter3 = new ADODB.Parameter { Name = "@cBatch", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cBatch ?? "" };
                // The quantity goes to the procedure as an ADO integer, and the weight as a
                // decimal with precision 38 and scale 6.
                ADODB.Parameter parameter5 = new ADODB.Parameter { Name = "@iQuantity", Type = DataTypeEnum.adInteger, Direction = ParameterDirectionEnum.adParamInput, Size = 8, Value = commonParms.iQuantity, Precision = 38, NumericScale = 6 };
                ADODB.Parameter parameter6 = new ADODB.Parameter { Name = "@dWeight", Type = DataTypeEnum.adDecimal, Direction = ParameterDirectionEnum.adParamInput, Size = 8, Value = commonParms.dWeight, Precision = 38, NumericScale = 6 };
                parameters.Add(parameter1);
                parameters.Add(parameter2);
                parameters.Add(parameter3);
                parameters.Add(parameter5);
                parameters.Add(parameter6);

                //开始调用存储过程
                List<m_CreateNewBarCode> dt = DBhelper.ExecuteProc<m_CreateNewBarCode>(conn, "dbo.s_g_CreateNewBarCode", parameters);
                // With no rows the result stays NG, but the transaction is still committed at the
                // end of the try block.
                if (dt.Count < 1)
                {
                    apiResult.Msg = "无返回打印数据";
                }
                else
                {
                    m_CreateNewBarCode model = dt.FirstOrDefault();
                    // The procedure reports failure in data rather than by raising an error: cFlag
                    // "NG" puts cResult into Msg. The commit below still runs, so whatever the
                    // procedure wrote is kept in this case too. A null cFlag throws and causes a
                    // rollback.
                    if (model.cFlag.Equals("NG"))
                    {
                        apiResult.Msg = model.cResult;
                    }
                    else
                    {
                        apiResult.Data = model;
                        apiResult.Msg = "";
                        apiResult.Flag = "OK";
                    }
                }
                conn.CommitTrans();

            }
            catch (Exception ex)
            {
                // Open is followed by BeginTrans, so an open connection holds the transaction.
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 扫条码获取条码具体信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult BarCodeInfo([FromBody] MP_U8CommonParms commonParms)
        {
            // Looks up one scanned barcode through dbo.s_g_GetThisBarCodeData, optionally narrowed
            // by warehouse and position. It rejects items whose end date has passed.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            NormalDAL bll = new NormalDAL();
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                conn.Open();
                conn.BeginTrans();
                // Validation runs after BeginTrans, so an empty barcode throws into the catch,
                // which rolls back and returns NG.
                if (string.IsNullOrEmpty(commonParms.cBarCode))
                {
                    throw new Exception("条码不能为空!");
                }
                if (string.IsNullOrEmpty(commonParms.cWhCode))
                {
                    // A missing warehouse or position is sent as an empty string rather than NULL.
                    commonParms.cWhCode = "";
                }
                if (string.IsNullOrEmpty(commonParms.cPosCode))
                {
                    commonParms.cPosCode = "";
                }
                //构造调用存储过程参数
                List<ADODB.Parameter> parameters = new List<ADODB.Parameter>();
                ADODB.Parameter parameter1 = new ADODB.Parameter { Name = "@cBarCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 350, Value = commonParms.cBarCode };
                ADODB.Parameter parameter2 = new ADODB.Parameter { Name = "@cWhCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cWhCode };
                ADODB.Parameter parameter3 = new ADODB.Parameter { Name = "@cPosCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cPosCode };
                parameters.Add(parameter1);
                parameters.Add(parameter2);
                parameters.Add(parameter3);

                //开始调用存储过程
                List<M_BarCodeInfo> dt = DBhelper.ExecuteProc<M_BarCodeInfo>(conn, "dbo.s_g_GetThisBarCodeData", parameters);

                // Count is tested first so that dt[0] exists. When edEDate's text differs from the
                // fixed marker and dEDate is earlier than today, the item is refused. An end date
                // of yesterday is refused, while one of today passes, because the comparison is
                // strict.
                if (dt.Count > 0 && dt[0].edEDate.ToString()!= "空" && dt[0].dEDate < System.DateTime.Today)
                {
                    conn.CommitTrans();
                    apiResult.Msg = "物料已经停用，请检查！";
                    apiResult.Flag = "NG";
                }
                else
                {
                    // Zero rows means the procedure did not recognise the barcode. The transaction
                    // is committed and the client is asked for a correct code.
                    if (dt.Count < 1)
                    {
                        conn.CommitTrans();
                        apiResult.Msg = "请输入正确的条码！";
                        apiResult.Flag = "NG";
                    }
                    else
                    {
                        // Only the first row is returned, even if the procedure produced several.
                        apiResult.Data = dt.FirstOrDefault();
                        conn.CommitTrans();
                        apiResult.Msg = "";
                        apiResult.Flag = "OK";
                    }
                }
                

            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }

        /// <summary>
        /// 获取存货档案数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetInvData([FromBody] MP_U8CommonParms commonParms)
        {
            // There is no catch in this action. An exception from the token read, Open or the
            // query leaves the action as an error response instead of an NG result.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            //数据库连接字符串
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
            string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
            //调用语句
            ADODB.Connection conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
            string sql = string.Empty;
            SqlParameter[] sqlParms = null;

            // An empty search text lists every current inventory item whose class code starts with
            // 02 or 03 and whose dEDate is null, ordered by code.
            if (string.IsNullOrEmpty(commonParms.cInvAddCode))
            {
                sql = string.Format(@"SELECT cInvCCode,cInvCode,cInvName,bInvBatch,cInvAddCode,ISNULL(C.cComUnitName,'') cComUnitName  FROM Inventory I
                LEFT JOIN dbo.ComputationUnit C ON C.cComunitCode = I.cComUnitCode
                WHERE (LEFT(cInvCCode,2)='02' OR LEFT(cInvCCode,2)='03') AND dEDate IS NULL
                ORDER BY cInvCode ASC", commonParms.cInvAddCode);
            }
            else
            {
                sql = @"
                SELECT I.cInvCCode,I.cInvCode,I.cInvName,I.bInvBatch,I.cInvAddCode,ISNULL(C.cComUnitName,'') cComUnitName   FROM Inventory I
                LEFT JOIN dbo.ComputationUnit C ON C.cComunitCode = I.cComUnitCode
                WHERE (LEFT(cInvCCode,2)='02' OR LEFT(cInvCCode,2)='03') AND dEDate IS NULL
                AND (cInvCode LIKE '%' + @cInvAddCode + '%' OR cInvAddCode LIKE '%' + @cInvAddCode + '%')
                ORDER BY cInvCode ASC";
                sqlParms = new SqlParameter[] { new SqlParameter("@cInvAddCode", commonParms.cInvAddCode) };
            }
            // Open runs outside the try block, so the finally close only runs once the connection
            // is known to be open.
            conn.Open();
            try
            {
                List<m_InvenStory> dt = DBhelper.ExecuteReturnT<m_InvenStory>(conn, sql, sqlParms);

                apiResult.Data = dt;
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            finally
            {
                conn.Close();
            }
            return apiResult;
        }

        /// <summary>
        /// 完全走Xml数据方式打印
        /// </summary>
        /// <param name="strPrinterIP">打印机IP</param>
        /// <param name="strTemplateName">模板名字(物理模板名字)</param>
        /// <param name="strXmlOrJsonData">Xml或Json格式数据</param>
        /// <param name="PrintMsg">打印消息</param>
        /// <returns></returns>
        private bool PrintWithXmlOrJsonData(string strPrinterIP, string strTemplateName, string strXmlOrJsonData, ref string PrintMsg)
        {
            // Returns true only when the print service reply's first ';'-separated field is "OK".
            // PrintMsg carries a readable message in every case.
            bool returnValue = false;
            try
            {
                BriroRen.PrintService.ServiceSoapClient barCodePrinter = new PrintService.ServiceSoapClient();
                #region 固定写远程服务器上的模板名称
                // The caller's template name is replaced by this fixed server template before the
                // checks. The template check below therefore only sees this fixed value.
                string TempName = "半成品库存标签打印";
                strTemplateName = TempName;
                #endregion
                // Checks run in this order: template, data, printer IP. Only the first failure is
                // reported, and the service is not called.
                if (string.IsNullOrEmpty(strTemplateName))
                    PrintMsg = "模板没有指定";
                else if (string.IsNullOrEmpty(strXmlOrJsonData))
                    PrintMsg = "模板数据没有传入";
                else if (string.IsNullOrEmpty(strPrinterIP))
                    PrintMsg = "打印机IP没有传入";
                else
                {
                    // Serializing a string produces a JSON string literal. For example, {"a":1} is
                    // sent as "{\"a\":1}", quotes and escapes included.
                    string json = JsonConvert.SerializeObject(strXmlOrJsonData);
                    string result = barCodePrinter.PrintWithData("<PRINT_SERVICE_KEY>", strPrinterIP, strTemplateName, json);
                    // A reply such as "NG;reason" puts "reason" into PrintMsg. A reply without ';'
                    // that is not "OK" throws IndexOutOfRangeException, and the catch reports it.
                    string[] Arr = result.Split(';');
                    if (Arr[0].Equals("OK"))
                    {
                        PrintMsg = "打印成功请到:" + strPrinterIP + "拿取!";
                        returnValue = true;
                    }
                    else
                    {
                        PrintMsg = Arr[1];
                    }
                }
            }
            catch (Exception ex)
            {
                returnValue = false;
                PrintMsg = ex.Message;
            }
            return returnValue;
        }

        /// <summary>
        /// xml数据方式打印
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [AllowAnonymous]
        public MP_ApiResult PrintByXmlOrJsonData([FromBody] MP_U8CommonParms commonParms)
        {
            // Anonymous. A false return is turned into an exception so that a single catch builds
            // the failure message with its prefix.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            try
            {
                string PrintMsg = string.Empty;
                bool bFlag = PrintWithXmlOrJsonData(commonParms.PrinterIP, commonParms.TemplateName, commonParms.XmlOrJsonData, ref PrintMsg);
                if (!bFlag)
                {
                    throw new Exception(PrintMsg);
                }
                apiResult.Msg = "";
                apiResult.Flag = "OK";
            }
            catch (Exception ex)
            {
                apiResult.Msg = "打印失败:" + ex.Message;
            }
            return apiResult;
        }

        /// <summary>
        /// 调用检查存货是否在仓库中存在
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetCheckInvStock([FromBody] MP_U8CommonParms commonParms)
        {
            // Runs dbo.s_g_CheckInvStock for a code and an optional warehouse, and returns every
            // row the procedure produces.
            MP_ApiResult apiResult = new MP_ApiResult() { Flag = "NG", Msg = "" };
            BriroRen.ControllerTool.ControllerHelper baseHelper = new ControllerTool.ControllerHelper();
            ADODB.Connection conn = null;
            try
            {
                MP_U8CommonParms commonParms1 = baseHelper.GetCurrentUserData(this.Request);
                string connectionString = commonParms1.UfDbName + "password=" + baseHelper.Decrypt(commonParms1.UfDbPwd) + ";";
                // The connection is created but not opened yet. The early return below therefore
                // leaves it closed, and the finally block skips Close.
                conn = new ADODB.Connection { ConnectionString = connectionString, ConnectionTimeout = 30 };
                if (string.IsNullOrEmpty(commonParms.cBarCode))
                {
                    // The message says this field may hold a barcode, an inventory code or an
                    // inventory additional code. All of them go to the procedure as @cBarCode.
                    apiResult.Msg = "条码/存货编码/存货代码不能为空!";
                    return apiResult;
                }
                if (string.IsNullOrEmpty(commonParms.cWhCode))
                {
                    // A missing warehouse is sent as an empty string rather than NULL.
                    commonParms.cWhCode = "";
                }
                conn.Open();
                conn.BeginTrans();
                //构造调用存储过程参数
                List<ADODB.Parameter> parameters = new List<ADODB.Parameter>();
                ADODB.Parameter parameter1 = new ADODB.Parameter { Name = "@cBarCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 350, Value = commonParms.cBarCode };
                ADODB.Parameter parameter2 = new ADODB.Parameter { Name = "@cWhCode", Type = DataTypeEnum.adVarChar, Direction = ParameterDirectionEnum.adParamInput, Size = 100, Value = commonParms.cWhCode };
                parameters.Add(parameter1);
                parameters.Add(parameter2);
                //开始调用存储过程
                List<M_s_g_CheckInvStock> dt = DBhelper.ExecuteProc<M_s_g_CheckInvStock>(conn, "dbo.s_g_CheckInvStock", parameters);
                // Flag is OK even when the procedure returns no rows. The client has to inspect
                // Data to see whether stock exists.
                apiResult.Flag = "OK";
                apiResult.Data = dt;
                // Committing after setting the result means a failed commit still reaches the
                // catch, which resets Msg. Flag and Data remain as already assigned.
                conn.CommitTrans();
            }
            catch (Exception ex)
            {
                if (conn != null && conn.State == 1)
                {
                    conn.RollbackTrans();
                }
                apiResult.Msg = "获取数据失败:" + ex.Message;
            }
            finally
            {
                if (conn != null && conn.State == 1)
                {
                    conn.Close();
                }
            }
            return apiResult;
        }
    }
}

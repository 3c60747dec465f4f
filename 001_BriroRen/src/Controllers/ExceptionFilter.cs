/*
 * Turns any exception that escapes a Web API action into an MP_ApiResult with Flag "NG" and the
 * exception message, and picks the HTTP status from the exception type. The filter may also write
 * a row to KL_BAR_WebApiLogs with the controller, the action and the raw request body. That
 * happens only when the request has an Authorization header, the error did not come from the OLE
 * DB SQL Server provider, and Redis holds cached parameters for that header. The response is set
 * on the context last, whether or not logging succeeded.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using EVVIVO.Api.Util;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using Newtonsoft.Json;
using ADODB;
using BriroRen.ControllerTool;

namespace BriroRen.Controllers
{
    /// <summary>
    /// api  异常捕获拦截器
    /// </summary>
    public class ExceptionFilter : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            MP_ApiResult retObj = new MP_ApiResult()
            {
                Flag = "NG",
                Msg=actionExecutedContext.Exception.Message
            };

            //返回json
            HttpResponseMessage responseMsg;
            string Controller = actionExecutedContext.ActionContext.ControllerContext.ControllerDescriptor.ControllerName;
            string action = actionExecutedContext.ActionContext.ActionDescriptor.ActionName;
            // The branches below set errType and the status: NotImplementedException gives 501,
            // UnauthorizedAccessException 401, SqlException 500, TimeoutException 408, and
            // anything else 500.
            string errType = string.Empty;
            //未实现异常
            if (actionExecutedContext.Exception is NotImplementedException)
            {
                errType = "NotImplementedException";
                responseMsg = actionExecutedContext.Request.CreateResponse(HttpStatusCode.NotImplemented, retObj);
            }
            //HTTP  未授权
            else if (actionExecutedContext.Exception is UnauthorizedAccessException) {
                errType = "UnauthorizedAccessException";
                responseMsg = actionExecutedContext.Request.CreateResponse(HttpStatusCode.Unauthorized, retObj);
            }
            else if (actionExecutedContext.Exception is SqlException)
            {
                errType = "SqlException";
                responseMsg = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError, retObj);
            }
            // HTTP 请求超时
            else if (actionExecutedContext.Exception is TimeoutException)
            {
                errType = "TimeoutException";
                responseMsg = actionExecutedContext.Request.CreateResponse(HttpStatusCode.RequestTimeout, retObj);
            }
            else
            {
                errType = "InternalServerError";
                //Internal Server Error，内部服务器错误
                responseMsg = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError , retObj);
            }
            
            // Logging needs both conditions: the exception's Source is not the OLE DB SQL Server
            // provider, and an Authorization header is present. Otherwise the response goes out
            // with no log row.
            if (!actionExecutedContext.Exception.Source.Equals("Microsoft OLE DB Provider for SQL Server")
                && actionExecutedContext.Request.Headers.Authorization != null) {
                // The whole header value is used as the token. A header "Authorization: abc123"
                // parses with Scheme "abc123" and no parameter, and that string is the Redis key.
                var token = actionExecutedContext.Request.Headers.Authorization.Scheme;
                RedisHelper redisHelper = new RedisHelper(0);
                // Redis database 0 holds MP_U8CommonParms per token. When the lookup gives null,
                // nothing is logged.
                MP_U8CommonParms u8CommonParms =
                    redisHelper.StringGet<MP_U8CommonParms>(token);
                if (u8CommonParms != null)
                {
                    //加日志表记录
                    string reqData = this.GetRequestValues(actionExecutedContext);
                    // UfDbName must end with a separator so the decrypted password appends as one
                    // more pair, e.g. "Data Source=db;User ID=u;" followed by "password=p;".
                    string dbstr = u8CommonParms.UfDbName + "password=" + new ControllerHelper ().Decrypt(u8CommonParms.UfDbPwd) + ";";
                    ADODB.Connection conn = null;
                    conn = new ADODB.Connection()
                    {
                        ConnectionString = dbstr,
                        ConnectionTimeout = 30
                    };
                    try
                    {
                        conn.Open();
                        // Text values pass through SqlText, which doubles single quotes. The
                        // exception message has its quotes removed instead, and errType is one of
                        // the fixed names set above.
                        String sql = String.Format(@"
                    INSERT INTO dbo.KL_BAR_WebApiLogs
                    ( Controller, Action, ActionParms,CreateDateTime, UserID, ExecFlag,ExceptionMessage, ExceptionType, cMemo )
                    VALUES('{0}','{1}','{2}', GETDATE(),'{3}',0,'{4}','{5}','OnException');
                    SELECT @@ROWCOUNT AS rowcounts;
                    ", SqlText(Controller), SqlText(action), SqlText(reqData), SqlText(u8CommonParms.sUserId),
                         actionExecutedContext.Exception.Message.Replace("'","") , errType);
                        DBhelper.ExecuteReturnDt(conn, sql, null);
                    }
                    catch (Exception)
                    {
                        // The log row is lost; the error answer prepared above still goes out.
                    }
                    finally
                    {
                        if (conn.State == 1)
                        {
                            conn.Close();
                        }
                    }
                }
            }
            //返回重写response
            actionExecutedContext.Response = responseMsg;
        }
        /// <summary>
        /// Reads the request body as UTF-8 text for the log. Position is set to 0 first because
        /// model binding may already have read the stream, and set to 0 again afterwards so a later
        /// reader starts at the beginning. Both assignments need a seekable stream.
        /// </summary>
        public string GetRequestValues(HttpActionExecutedContext actionExecutedContext)
        {
            var stream = actionExecutedContext.Request.Content.ReadAsStreamAsync().Result;
            Encoding encoding = Encoding.UTF8;
            stream.Position = 0;
            StreamReader stream1 = new StreamReader(stream, encoding);
            string strRequestValue = stream1.ReadToEnd();
            stream.Position = 0;//归还
            return strRequestValue;
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a SQL string literal: O'Neil becomes
        /// O''Neil. Null stays null, which String.Format writes as nothing, giving ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }

}

/*
 * Records completed Web API calls as rows in KL_BAR_WebApiLogs. OnActionExecuting stamps the
 * request with its start time. OnActionExecuted reads that stamp back, measures the elapsed time,
 * reads the request and response bodies through the helper readers, and looks up the caller's
 * account data by token. The row is written to the database named in that account data. A call is
 * logged only when it has a response, an Authorization header, a start stamp and a user found for
 * the token, and its action is not one of the three excluded adds.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using BriroRen.DAL;
using BriroRen.Models;
using EVVIVO.Api.Util;
using EVVIVO.Api.Model;
using Newtonsoft.Json;
namespace BriroRen.Controllers
{
    /// <summary>
    /// Filter that runs around controller actions; its two overrides pass data to each other only
    /// through the request's Properties dictionary under the enterTime key.
    /// </summary>
    public class ActionFilter : ActionFilterAttribute
    {

        /// <summary>
        /// 保存某个key的值. key的值为ActionExecuting的时间
        /// </summary>
        private static readonly string key = "enterTime";

        /// <summary>
        /// 在Action运行之前执行
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            //保存当前时间戳
            actionContext.Request.Properties[key] = DateTime.Now.ToBinary();
        }

        /// <summary>
        /// Runs after the action; when any condition below fails, the method simply returns without
        /// logging or throwing.
        /// </summary>
        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            string controller = actionExecutedContext.ActionContext.ControllerContext.ControllerDescriptor.ControllerName;
            // The action name is compared with Equals, so the exclusions below match only the
            // exact case "Add", "MuiltVouchAdd" and "AddByPDA".
            string action = actionExecutedContext.ActionContext.ActionDescriptor.ActionName;
            //保存客户端发送的请求
            if (actionExecutedContext.Response != null)
            {
                if (actionExecutedContext.Request.Headers.Authorization!=null && !action.Equals("Add") && !action.Equals("MuiltVouchAdd") && !action.Equals("AddByPDA"))
                {
                    // The token is taken from the scheme part of the Authorization header, not
                    // from its parameter.
                    string tokenID = actionExecutedContext.Request.Headers.Authorization.Scheme;
                    DateTime enterTime, exitTime;
                    object enterVal = null;
                    // The stamp is missing if OnActionExecuting did not run for this request, and
                    // then nothing is logged.
                    if (actionExecutedContext.Request.Properties.TryGetValue(key, out enterVal))
                    {
                        // ToBinary and FromBinary round-trip the local DateTime, including its
                        // kind. If the action entered at 10:00:00.000 and exits at 10:00:00.250,
                        // timespan is 250.
                        enterTime = DateTime.FromBinary(Convert.ToInt64(enterVal));
                        exitTime = DateTime.Now;
                        HttpRequest request = System.Web.HttpContext.Current.Request;
                        double timespan = (exitTime - enterTime).TotalMilliseconds;
                        string reqIP = request.UserHostAddress;
                        string paramVal = this.GetRequestValues(actionExecutedContext);
                        string resultVal = this.GetResponseValues(actionExecutedContext);
                        RedisHelper redis = new RedisHelper(0);
                        ControllerTool.ControllerHelper ch = new ControllerTool.ControllerHelper();
                        MP_U8CommonParms mp = ch.GetCurrentUserData(tokenID);
                        
                        // A null result means the token did not map to a user, so no row is
                        // written.
                        if (mp != null)
                        {
                            // The response body must be JSON matching MP_ApiResult. Only a Flag of
                            // exactly "OK" counts as success; any other value, or no body, is logged
                            // as a failure.
                            MP_ApiResult resultJson = JsonConvert.DeserializeObject<MP_ApiResult>(resultVal);
                            //执行进度结果:1 成功 0 失败
                            int execFlag = resultJson != null && resultJson.Flag.Equals("OK") ? 1 : 0;
                            //UFDATA_001_2015;DB_Type_ID=MP;
                            string connstring = mp.UfDbName + "password=" + ch.Decrypt(mp.UfDbPwd) + ";";
                            // The password is appended after decrypting it, and the OLE DB
                            // provider clause is then removed so that only the remaining keywords
                            // reach DbContext.
                            connstring=connstring.Replace("PROVIDER=SQLOLEDB;", "");
                            DbContext<KL_BAR_WebApiLogs> BdCn = new DbContext<KL_BAR_WebApiLogs>(connstring);
                            //实体类
                            KL_BAR_WebApiLogs MM = new KL_BAR_WebApiLogs
                            {
                                Controller = controller,
                                Action = action,//方法名称
                                ActionParms = paramVal,//入参
                                CreateDateTime = DateTime.Now,//日志生成时间
                                ExecStartTime = enterTime,//执行开始时间
                                ExecEndTime = exitTime,//执行结束时间
                                ExecCostTime = timespan,//执行耗时
                                UserID = mp.sUserId, //执行账套用户ID
                                ExecFlag = execFlag == 1, //执行进度结果:1 成功 0 失败
                                ExecResult = resultVal,//执行结果
                                DeviceMAC = mp.DeviceMAC,//执行设备
                                cMemo = "ActionFilter"//备注
                            };
                            // Inserts one row for this call into the user's account database.
                            bool result = BdCn.CurrentDb.Insert(MM);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取http请求中的消息体
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        /// <returns></returns>
        public string GetRequestValues(HttpActionExecutedContext actionExecutedContext)
        {
            // Rewinds to 0 before reading because earlier readers may have left the stream at its
            // end. Rewinds again afterwards so that later readers start at the beginning. Setting
            // Position requires a seekable stream.
            Stream stream = actionExecutedContext.Request.Content.ReadAsStreamAsync().Result;
            Encoding encoding = Encoding.UTF8;
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream, encoding);
            string contentBody = sr.ReadToEnd();
            stream.Position = 0;
            return contentBody;
        }

        /// <summary>
        /// Same reader for the context that exists before the action runs, so the body can also be
        /// read from OnActionExecuting.
        /// </summary>
        public string GetRequestValues(HttpActionContext actionContext)
        {
            Stream stream = actionContext.Request.Content.ReadAsStreamAsync().Result;
            Encoding encoding = Encoding.UTF8;
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream, encoding);
            string contentBody = sr.ReadToEnd().ToString();
            stream.Position = 0;
            return contentBody;
        }

        /// <summary>
        /// 获取http响应中的消息体
        /// </summary>
        /// <param name="actionExecutedContext"></param>
        /// <returns></returns>
        public string GetResponseValues(HttpActionExecutedContext actionExecutedContext)
        {
            // An answer with no content (204) has no body to read.
            if (actionExecutedContext.Response.Content == null)
            {
                return string.Empty;
            }
            // Uses the same rewind, read, rewind steps as the request reader. The text becomes
            // ExecResult and is parsed as JSON by OnActionExecuted.
            Stream stream = actionExecutedContext.Response.Content.ReadAsStreamAsync().Result;
            Encoding encoding = Encoding.UTF8;
            stream.Position = 0;
            StreamReader sr = new StreamReader(stream, encoding);
            string contentBody = sr.ReadToEnd();
            stream.Position = 0;
            return contentBody;
        }

    }
}

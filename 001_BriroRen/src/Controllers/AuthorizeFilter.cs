using System;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Security.Principal;
using System.Net.Http.Headers;
using BriroRen.ControllerTool;
using EVVIVO.Api.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EVVIVO.Api.CO.Tool;


namespace BriroRen.Controllers
{
    public class AuthorizeFilter: AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            MP_ApiResult mpResult = new MP_ApiResult
            {
                Flag = "NG",
                Msg = "身份验证失败:无授权令牌或令牌授权时间已到!"
            };

            try
            {
                // [AllowAnonymous] actions (the login, the app update, the PDA jobs that log in with
                // Web.config's DefaultLoginInfo) need no token; every other action needs the token
                // of a live session, sent as the Authorization header's scheme.
                if (actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Count > 0)
                {
                    return;
                }
                if (actionContext.Request.Headers.Authorization == null)
                {
                    throw new Exception(mpResult.Msg);
                }
                new ControllerHelper().GetCurrentUserData(actionContext.Request);
            }
            catch (Exception ex)
            {
                mpResult.Msg = ex.Message;
                var response = actionContext.Request.CreateResponse(HttpStatusCode.Unauthorized, mpResult);
                actionContext.Response = response;
            }
        }
    }

}

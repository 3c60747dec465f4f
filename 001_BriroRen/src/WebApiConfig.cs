/*
 * Builds the Web API configuration: attribute routes, a controller/action/id route, three global
 * filters, and CORS open to any origin, header and method.
 */
using BriroRen.Controllers;
using System.Web.Http;
using System.Web.Http.Cors;

namespace BriroRen
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API 路由
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
            config.Filters.Add(new ActionFilter());
            // Web API runs authorization filters before action filters, whatever order they are
            // registered in.
            config.Filters.Add(new AuthorizeFilter());
            config.Filters.Add(new ExceptionFilter());

            //跨域允许
            config.EnableCors(new EnableCorsAttribute("*", "*", "*"));
        }
    }
}

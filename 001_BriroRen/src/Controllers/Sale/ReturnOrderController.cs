/*
 * Declares a Web API controller for sale return orders that has no actions and holds no state.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.AS;
using EVVIVO.Api.Model.XS;
using BriroRen.ControllerTool;
using BriroRen.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web.Http;

namespace BriroRen.Controllers.Sale
{ 
    public class ReturnOrderController : ApiController
    {
         
    }
}

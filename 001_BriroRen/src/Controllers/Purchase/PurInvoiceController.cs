/*
 * Declares a Web API controller with no actions, so it exposes no endpoints.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.PurModel;
using EVVIVO.Api.Model.SetModel;
using EVVIVO.Api.Util;
using EVVIVO.Api.Util.DataConvert;
using BriroRen.ControllerTool;
using BriroRen.Models;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Web.Http;

namespace BriroRen.Controllers.Purchase
{
    public class PurInvoiceController : ApiController
    {
    }
}

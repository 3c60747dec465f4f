using System.Net.Http;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Web;
using System.Web.Http;
using EVVIVO.Api.CO;
using EVVIVO.Api.Model;
using EVVIVO.Api.Serialize;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.CO.Bus;
using ADODB;
using EVVIVO.Api.Util;
using EVVIVO.Api.Model.PurModel;
using BriroRen.Models;
using Newtonsoft.Json;
using BriroRen.ControllerTool;

namespace BriroRen.Controllers.Purchase
{
    /// <summary>
    /// 请购单
    /// </summary>
    public class PurchaseRequisitionController : ApiController
    {

    }

}

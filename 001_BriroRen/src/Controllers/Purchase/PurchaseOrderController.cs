using System.Net.Http;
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

namespace BriroRen.Controllers.Purchase
{
    /// <summary>
    /// 采购订单
    /// </summary>
    public class PurchaseOrderController : ApiController
    {

    }

}

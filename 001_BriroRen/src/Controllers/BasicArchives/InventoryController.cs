using System.Net.Http;
using System.Web.Http;
using EVVIVO.Api.CO;
using EVVIVO.Api.Model;
using EVVIVO.Api.Serialize;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.CO.Bus;
using ADODB;
using System.Data.SqlClient;
using EVVIVO.Api.Model.BasicArchivesModel;
using EVVIVO.Api.Model.SetModel;
using Newtonsoft.Json;
using EVVIVO.Api.Util;
using BriroRen.ControllerTool;

namespace BriroRen.Controllers.BasicArchives
{
    /// <summary>
    /// 存货控制器
    /// </summary>
    public class InventoryController : ApiController
    {
       
    }
}

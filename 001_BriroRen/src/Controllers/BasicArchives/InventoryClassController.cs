using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.BasicArchivesModel;
using EVVIVO.Api.Model.PurModel;
using EVVIVO.Api.Util;
using BriroRen.ControllerTool;
using BriroRen.Models;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Net.Http;
using System.Web.Http;

namespace BriroRen.Controllers.BasicArchives
{
    /// <summary>
    /// 存货分类控制器
    /// </summary>
    public class InventoryClassController : ApiController
    {
 
    }
}

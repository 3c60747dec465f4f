using System.Net.Http;
using System.Web.Http;
using System.Net.NetworkInformation;
using EVVIVO.Api.CO;
using EVVIVO.Api.Model;
using EVVIVO.Api.Serialize;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.CO.Bus;
using ADODB;
using System.Data.SqlClient;
using EVVIVO.Api.Model.BasicArchivesModel;
using EVVIVO.Api.Model.SetModel;
using EVVIVO.Api.Util;
using Newtonsoft.Json;
using BriroRen.ControllerTool;


namespace BriroRen.Controllers.BasicArchives
{
    /// <summary>
    /// 部门档案控制器
    /// </summary>
    public class DepartmentController : ApiController
    {
    }
}

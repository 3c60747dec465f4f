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
using BriroRen.ControllerTool;
using BriroRen.Models;

namespace BriroRen.Controllers.BasicArchives
{
    /// <summary>
    /// 销售类别档案
    /// </summary>
    public class SaletypeController : ApiController
    {
      
    }
}

/*
 * Shared request parameter bag for the API. Document, stock, user, connection, printing and paging
 * values travel together in one flat object that has no logic or validation. Callers set only the
 * fields an action needs. Value-type members the caller leaves unset stay at their defaults: 0,
 * false or DateTime.MinValue.
 */
using System;
using System.Web;
using System.Web.Http.Routing;

namespace EVVIVO.Api.Model
{
    public class MP_U8CommonParms
    {
        public decimal iQuantity { get; set; }
        public string cBatch { get; set; }
        public string sUserId { get; set; }
        public string sUserName { get; set; }
        public string sPassword { get; set; }
        public int VouchId { get; set; }
        public string VouchCode { get; set; }
        public string VouchName { get; set; }
        public string cDepCode { get; set; }
        public string cInvCode { get; set; }
        public string cInvAddCode { get; set; }
        public string cWhCode { get; set; }

        public string cPosCode { get; set; }

        public string cBarCode { get; set; }

        public string U8ServerUrl { get; set; }
        public string U8DbName { get; set; }
        public string UfDbName { get; set; }
        public string UfDbPwd { get; set; }
        public DateTime LoginDateTime { get; set; }
        /// <summary>
        /// Typed as object, so when the JSON formatter set up in Global.asax binds it, it arrives
        /// as a Json.NET token and must be converted before use.
        /// </summary>
        public object Data { get; set; }
        public string opinion { get; set; }

        public bool bRdFlag { get; set; }
        /// <summary>
        /// Both stay at 0 when the caller omits them.
        /// </summary>
        public int PageSize { get; set; }
        public int PageIndex { get; set; }

        public string PrinterIP { get; set; }     

        public string TemplateName { get; set; }

        public string XmlOrJsonData { get; set; }

        public string DeviceMAC { get; set; }

        public string cFree1 { get; set; }

        public string sProcedureType { get; set; }
        public string sProcedureCompletedType { get; set; }

        public string sProcedureCompletedPerson { get; set; }

        public decimal dWeight { get; set; }

        /// <summary>
        /// 默认仓库
        /// </summary>
        public string cWhCode_Default { get; set; }
        public string cWhName_Default { get; set; }


        public string EquipcCode { get; set; }
        /// <summary>
        /// 检查单单号
        /// </summary>
        public string DocNO_Order { get; set; }

        public string PressNumber { get; set; }
        public string PackingMachineNumber { get; set; }
        public string ProcedureCode { get; set; }

        /// <summary>
        /// Separate from sUserId and sUserName above; nothing links the two pairs, so each must be
        /// filled on its own.
        /// </summary>
        public string UserID { get; set; }

        public string UserName { get; set; }

        public string Free1 { get; set; }

        public string TableName { get; set; }
     
    }
}

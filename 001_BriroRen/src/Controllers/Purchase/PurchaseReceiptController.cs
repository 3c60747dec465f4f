/*
 * Returns an arrival voucher, looked up by voucher code, as a head record plus its body lines.
 * GetArrData builds the ADO connection from the caller's data with the decrypted password and runs
 * two parameterised SELECTs in one batch through DBhelper.ExecuteReturnDs. It maps the two result
 * tables to pu_ArrHead and pu_ArrBody. It opens no transaction and has no catch, so query
 * exceptions reach the caller after the finally block closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using System.Data;
using EVVIVO.Api.Util;
using EVVIVO.Api.Model.PurModel;
using BriroRen.ControllerTool;
using BriroRen.Models;

namespace BriroRen.Controllers.Purchase
{
    /// <summary>
    /// 到货单
    /// </summary>
    public class PurchaseReceiptController : ApiController
    {

        /// <summary>
        /// 获取到货单单据
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult GetArrData([FromBody] MP_U8CommonParms commonParms)
        {


            MP_ApiResult apiResult = new MP_ApiResult()
            {
                Flag = "NG",
                Msg = ""
            };

            ControllerHelper Tool = new ControllerHelper();

            var u8User = Tool.GetCurrentUserData(base.Request);

            //拼接连接字符串
            string u8ConstrSql = u8User.UfDbName + "password=" + Tool.Decrypt(u8User.UfDbPwd) + ";";

            ADODB.Connection con = new ADODB.Connection();
            con.ConnectionString = u8ConstrSql;
            con.ConnectionTimeout = 30;


            ADODB.Connection conn = con;
            // The code is checked before Open, so an empty code returns NG without touching the
            // database.
            if (string.IsNullOrEmpty(commonParms.VouchCode))
            {
                apiResult.Msg = "单据号不能为空!";
                return apiResult;
            }

            // Open sits outside the try. If it throws, the finally block is skipped, and no open
            // connection is left behind.
            conn.Open();
            try
            {

                string sql = @"
            SELECT * FROM dbo.pu_ArrHead WHERE ccode=@cCode;
            SELECT pb.* FROM dbo.pu_ArrBody pb INNER JOIN dbo.PU_ArrivalVouch pa ON pb.id=pa.ID WHERE pa.cCode=@cCode2;
            ";
                // The same voucher code is bound twice under two names, one for each statement in
                // the batch.
                SqlParameter[] parameters = { new SqlParameter("@cCode", commonParms.VouchCode), new SqlParameter("@cCode2", commonParms.VouchCode) };

                DataSet ds = DBhelper.ExecuteReturnDs(conn, sql, parameters);

                // Both result tables must exist and the head must have at least one row. A head
                // with no body lines still succeeds, with an empty body list.
                if (ds.Tables.Count != 2 || ds.Tables[0].Rows.Count<1)
                {
                    apiResult.Msg = "获取数据失败:当前单据不存在请检查!";
                }
                else
                {
                    // Only the first head row is used.
                    pu_ArrHead arrHead = DBhelper.ConvertDtToModel<pu_ArrHead>(ds.Tables[0]).FirstOrDefault();

                    List <pu_ArrBody> arrBodys = DBhelper.ConvertDtToModel<pu_ArrBody>(ds.Tables[1]);

                    apiResult.Data = new { head= arrHead,body= arrBodys };
                    apiResult.Msg = "";
                    apiResult.Flag = "OK";
                }
            }
            finally
            {
                conn.Close();
            }

            return apiResult;

        }

    }
}

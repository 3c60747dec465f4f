/*
 * Checks whether an approval workflow is released for a voucher card number by looking for a
 * matching "Submit" event row with Status 0 in Table_WorkFlowRelease.
 */
using ADODB;
using EVVIVO.Api.Model.Common;
using EVVIVO.Api.CO.Tool;
using MSXML2;
using System;
using System.Data;

namespace EVVIVO.Api.CO.Bus
{
    /// <summary>
    /// WorkFlowDAL
    /// </summary>
    public class WorkFlowDAL
    {
        #region IsFlowEnabled

        /// <summary>
        /// 是否启动工作流
        /// </summary>
        public bool IsFlowEnabled(Connection con, string VouchCardNumber, ref string errMsg)
        {
            bool result = false;
            // The event ID is the card number followed by ".Submit", so card "ABC" becomes
            // "ABC.Submit".
            string bizEvent = VouchCardNumber + ".Submit";
            // Single quotes are doubled so the values fit inside SQL string literals. A null card
            // becomes "" for the object ID, while the event ID is then just ".Submit".
            string safeCardNumber = (VouchCardNumber ?? "").Replace("'", "''");
            string safeBizEvent = bizEvent.Replace("'", "''");

            string sql = string.Format(@"select 1 FROM Table_WorkFlowRelease WITH(NOLOCK) WHERE cBizObjectId = '{0}'
            AND cBizEventId = '{1}' AND Status = 0",safeCardNumber,safeBizEvent);
            DataTable dt = DBhelper.ExecuteReturnDt(con, sql, null);
            // Any returned row makes the result true; errMsg is never written by this method.
            if (dt != null && dt.Rows.Count > 0)
            {
                result = true;
            }
            return result;
        }

        #endregion

        #region  SubmitApplicationMessage

        public bool SubmitApplicationMessage(object u8login, string VouchCardNumber, ref string errMsg, int vouchId)
        {
            bool result = false;
            return result;
        }
        #endregion
    }

}

using System.Configuration;
using System.Data;

namespace EVVIVO.Api.Util
{
    /// <summary>
    /// 配置读取及常用判断
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// 读取 appSettings 配置项,不存在时返回 null
        /// </summary>
        public static string GetAppSettingsValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 读取 connectionStrings 配置项,不存在时返回 null
        /// </summary>
        public static string GetconnectionStringsValue(string key)
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings[key];
            return setting == null ? null : setting.ConnectionString;
        }

        /// <summary>
        /// DataTable 为空或没有行
        /// </summary>
        public static bool DtIsNullOrEmpty(DataTable dt)
        {
            return dt == null || dt.Rows.Count == 0;
        }
    }
}

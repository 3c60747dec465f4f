/*
 * Handles the HTTP endpoints that log a user in to an account database and issue a token, return
 * user details, list the account databases, save a batch of vouchers in one transaction, and
 * encrypt or decrypt text. GetToken checks the login through NormalDAL and stores the caller's
 * parameters in the RedisHelper cache, keyed by a new token; those parameters hold the connection
 * string without its password and the password kept apart. UserInfo and MuiltVouchAdd get the
 * current user's parameters from the request through ControllerHelper, open an ADODB connection
 * and close it in a finally block. GetU8Account caches its account list and its connection details
 * for one day. GetU8CommonParms builds the same kind of parameters from configuration alone.
 */
using ADODB;
using EVVIVO.Api.CO.Bus;
using EVVIVO.Api.CO.Tool;
using EVVIVO.Api.Model;
using EVVIVO.Api.Model.AS;
using EVVIVO.Api.Model.MP_Models;
using EVVIVO.Api.Model.ST;
using EVVIVO.Api.Util;
using KL.Model.AS;
using BriroRen.ControllerTool;
using BriroRen.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace BriroRen.Controllers.AS

{
    /// <summary>
    /// 系统级数据获取api
    /// </summary>
    public class SystemController : ApiController
    {
        /// <summary>
        /// One instance is shared by all requests, and MuiltVouchAdd locks on it, so only one
        /// voucher batch is saved at a time within the process.
        /// </summary>
        public static readonly VouchSaveCore vouchSaveCore = new VouchSaveCore();

        /// <summary>
        /// Used both for the cached parameter JSON and for the logged request JSON; null members
        /// are left out and dates are written like 2020-01-31 14:05:00.
        /// </summary>
        private static readonly JsonSerializerSettings jSetting = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, DateFormatString = "yyyy'-'MM'-'dd' 'HH':'mm':'ss" };

        /// <summary>
        /// 获取用户Token
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost, AllowAnonymous]
        public MP_ApiResult GetToken([FromBody]MP_U8CommonParms commonParms)
        {
            // Starts as a failure; only the final success branch sets OK, so every early return
            // and every exception reports NG.
            var result = new MP_ApiResult { Flag = "NG", Msg = "" };
            var dal = new NormalDAL();
            try
            {
              
                //这里开始解析账套信息

                //本地账套必定是  UFDATA_999_2020 这种格式
                String[] dbNameParms = commonParms.U8DbName.Trim().Split('_');
                // The database name must split into exactly three parts on underscores;
                // UFDATA_001_2020 gives UFDATA, 001 and 2020, and the second and third parts are
                // passed to GetU8Login.
                if (dbNameParms.Length != 3)
                {
                    throw new Exception("U8账套数据库名称错误,应如:UFDATA_001_2020");
                }

                string logindate = "";
                object u8ModelObj = null;

                var ss = commonParms.LoginDateTime;

                // A DateTime that was never supplied stays DateTime.MinValue, whose year is 1, so
                // year 1 is treated as a missing login date.
                if (commonParms.LoginDateTime.Year == 1) //为空
                {
                    result.Flag = "NG";
                    result.Msg = "登陆日期不能为空!";
                    return result;
                }

                // Formatting to yyyy-MM-dd and parsing it back drops the time of day, so the
                // cached parameters carry a midnight login date; GetU8Login receives the string
                // form.
                logindate = commonParms.LoginDateTime.ToString("yyyy-MM-dd");
                commonParms.LoginDateTime = Convert.ToDateTime(logindate);

                //check账套信息
                #region 检查账套信息


                if (string.IsNullOrEmpty(commonParms.sPassword))
                {
                    result.Flag = "NG";
                    result.Msg = "系统登录用户密码不能为空!";
                    return result;
                }


                // The server address is always taken from configuration, overriding any value the
                // caller sent.
                commonParms.U8ServerUrl = CommonHelper.GetconnectionStringsValue("U8ServerUrl");

                // Any exception from the login is reported through the catch as an NG message; the
                // returned object is read below for the user name.
                u8ModelObj = dal.GetU8Login("ST", dbNameParms[1], dbNameParms[2], commonParms.sUserId, commonParms.sPassword, logindate, commonParms.U8ServerUrl, "");

                #endregion

                //数据库连接字符串
                string ufdbname = string.Format(@"PROVIDER=SQLOLEDB;data source={0};user id={1};initial catalog={2};Connect Timeout = 30; Persist Security Info = True; Current Language = Simplified Chinese;", commonParms.U8ServerUrl, CommonHelper.GetAppSettingsValue("DefaultConStringUserId"), commonParms.U8DbName.Trim());
                // InvokeProperty reads the cUserName property from the login object by name.
                string sUserName = dal.InvokeProperty(u8ModelObj, "cUserName");
                string oldToken = string.Empty;
                var redis = new RedisHelper(0);
                var controllerHelper = new ControllerHelper();
                //缓存中重加一条记录此连接信息(还需要加一条记录对应相应的token),这样每次调用时根据token反解出账号信息,然后去redis中取连接信息jsonstring转成为modelu8commonparm
                commonParms.UfDbName = ufdbname;
                // The stored connection string has no password; the configured password is kept
                // here separately, and UserInfo decrypts it before appending it, so configuration
                // holds it in encrypted form.
                commonParms.UfDbPwd = CommonHelper.GetAppSettingsValue("DefaultConStringUserPwd");

                //->加密
                commonParms.sPassword = controllerHelper.Encrypt(commonParms.sPassword);
                commonParms.sUserName = sUserName;

                var sCacheTime = CommonHelper.GetAppSettingsValue("CacheTime");
                // Token lifetime in hours; CacheTime replaces the default of 4, and a non-numeric
                // value makes Convert.ToInt32 throw, which ends as an NG result.
                int RedisExprie = 4;  //默认四个小时
                if (!string.IsNullOrEmpty(sCacheTime))
                {
                    RedisExprie = Convert.ToInt32(sCacheTime);
                }

                string SSO = CommonHelper.GetAppSettingsValue("SSO");
                // When SSO is "1", the user's previous token is read from the User hash and
                // deleted together with its cached parameters, so only the newest login's token
                // stays valid in the cache.
                if (!string.IsNullOrEmpty(SSO) && SSO.Equals("1"))
                {
                    oldToken = redis.HashGet("User", commonParms.sUserId);
                    if (!string.IsNullOrEmpty(oldToken))
                    {
                        redis.KeyDelete(oldToken);
                        redis.HashDelete("User", commonParms.sUserId);
                    }
                }

                //sso方式比较特别,本次登录会剔除上次登录,用法是每次登录时都把缓存中的该userid的token删掉了,实际上没有剔除上次登录的缓存,当调用接口时都要check token,这样就行了
                var token = System.Guid.NewGuid().ToString().Replace("-", "");
                // Hours become seconds: the default 4 gives 4 * 60 * 60 = 14400 seconds, used both
                // for ExpiresIn and for the cache entry's lifetime.
                var tokenModel = new MP_Token() { ExpiresIn = RedisExprie * 60 * 60, ExpiresDateTime = DateTime.Now.AddSeconds(RedisExprie * 60 * 60), Token = token, sUserId = commonParms.sUserId, sUserName = commonParms.sUserName };
                DateTime authorizeDate = DateTime.Now;
                string msg = "";
                //获取授权信息
                var nowauthorizeCount = new AuthorizeHelper().GetAuthorize(ref authorizeDate, ref msg);
                if (!string.IsNullOrEmpty(msg))
                {
                    result.Flag = "NG";
                    result.Msg = msg;
                    return result;
                }
                else
                {
                    tokenModel.AuthorizeDateTime = authorizeDate;
                    tokenModel.AuthorizeIn = nowauthorizeCount;
                    result.Flag = "OK";
                    result.Data = tokenModel;
                    // The token itself is the cache key, and the value is the serialized
                    // parameters, including the encrypted login password and the connection
                    // string; the entry expires together with the token.
                    redis.StringSet(token, Newtonsoft.Json.JsonConvert.SerializeObject(commonParms, jSetting), TimeSpan.FromSeconds(tokenModel.ExpiresIn));
                    // The User hash maps each user id to its latest token, which the SSO branch
                    // reads on that user's next login.
                    redis.HashSet("User", commonParms.sUserId, token);

                }
      
            }
            catch (Exception ex)
            {
                // Any failure, whether in parsing, login or caching, returns NG with the exception
                // text and no token.
                result.Msg = ex.Message;
                result.Flag = "NG";
            }


            return result;
        }




        /// <summary>
        /// 获取用户基本信息
        /// </summary>
        /// <param name="commonParms"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult UserInfo([FromBody]MP_U8CommonParms commonParms)
        {
            var result = new MP_ApiResult { Flag = "NG", Msg = "" };
            var dal = new NormalDAL();
            ADODB.Connection conn = null;
            ControllerHelper controller = new ControllerHelper();

            try
            {
                // Connection details come from the caller's stored parameters, not from the
                // request body; the body only supplies the user id to look up.
                var currentParms = controller.GetCurrentUserData(this.Request); //先取得当前用户信息(账套数据)

                // UfDbName ends with a semicolon-terminated list that has no password, so the
                // decrypted password is appended as the last key.
                string connstring = currentParms.UfDbName + "password=" + controller.Decrypt(currentParms.UfDbPwd) + ";";
                conn = new ADODB.ConnectionClass { ConnectionString = connstring, ConnectionTimeout = 30 };
                conn.Open();

                // The connection is already open at this point; the finally block closes it on
                // this error path as well.
                if (string.IsNullOrEmpty(commonParms.sUserId))
                {
                    throw new Exception("用户ID不能为空!");
                }

                // Quotes in the user id are doubled before it is placed inside the SQL string
                // literal; top 1 limits the result to a single row, joined to SysUser for the
                // default department and warehouse.
                var sql = string.Format(@"
              SELECT top 1 u.cUser_Id,u.cUser_Name,s.cDepCode_Default cDepCode,s.cDepName_Default cDepName,cWhCode_Default,cWhName_Default FROM UFSystem.dbo.UA_User u LEFT JOIN dbo.Department d ON u.cDept=d.cDepName 
                   left join SysUser s on u.cUser_Id=s.userid
                   WHERE u.cUser_Id='{0}'
                ", commonParms.sUserId.Replace("'", "''"));

                // FirstOrDefault leaves Data null when no user matches, and the result is still
                // OK.
                var model = DBhelper.ExecuteReturnT<UA_User>(conn, sql).FirstOrDefault();
                result.Data = model;
                result.Flag = "OK";
                result.Msg = "";


            }
            catch (Exception ex)
            {
                // Flag stays NG from the initializer, so only the message changes here.
                result.Msg = "获取数据失败:" + ex.Message;

            }
            finally
            {
                // Closes the connection only when it is open, because Open may have failed and
                // left it closed or null.
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }

            }


            return result;
        }



        /// <summary>
        /// 获取U8账套
        /// </summary>
        /// <returns></returns>
        [HttpGet, AllowAnonymous]
        public object GetU8Account()
        {
            var result = new MP_ApiResult { Flag = "NG", Msg = "" };
            // Matches each database whose first ten characters equal UFDATA_ plus an account id;
            // for UFDATA_001_2020, LEFT gives UFDATA_001, and RIGHT(name,8) gives 001_2020, which
            // is prefixed to the account name for display.
            string sql = @"
            SELECT S.name AS DbName,RIGHT(S.name,8)+'-'+ cAcc_Name  as cAcc_Name,U.iYear,U.iMonth,U.cAcc_Id,U.cUnitName,U.cUnitAbbre
            FROM Master..SysDatabases S WITH(NOLOCK) INNER JOIN  UFSystem..UA_Account U  WITH(NOLOCK) ON LEFT(s.name,10)=('UFDATA_'+U.cAcc_Id) ORDER BY cAcc_Id ASC
            ";

            // The cache keys for the account list, the connection string without password and the
            // encrypted password are all derived from this base key.
            string cacheKey = "System-GetU8Account";
            string cacheKeyConnstring = cacheKey + "-DefaultConString";
            string cacheKeyUserId = cacheKey + "-DefaultConStringUserId";
            string cacheKeyUserPwd = cacheKey + "-DefaultConStringUserPwd";

            string connString = string.Empty;
            string userId = string.Empty;
            string userPwd = string.Empty;
            List<UA_Account> u8Dbs;


            var redis = new RedisHelper(0);
            ControllerHelper controller = new ControllerHelper();

            //如果redis中有,就从redis中取出来
            if (redis.KeyExists(cacheKey))
            {
                result.Data = redis.StringGet<List<UA_Account>>(cacheKey);
                result.Flag = "OK";
            }
            else
            {
                //从缓存中取出来加上密码再去取
                if (redis.KeyExists(cacheKeyConnstring) && redis.KeyExists(cacheKeyUserPwd))
                {
                    connString = redis.StringGet(cacheKeyConnstring);

                    userPwd = controller.Decrypt(redis.StringGet(cacheKeyUserPwd));
                }
                else
                {
                    connString = CommonHelper.GetconnectionStringsValue("DefaultConString");
                    userId = CommonHelper.GetAppSettingsValue("DefaultConStringUserId");

                    // The user id is added now and the password later, so the cached connection
                    // string never holds the password, and the password is cached only in its
                    // configured encrypted form.
                    connString = connString + "user id=" + userId + ";";

                    redis.StringSet(cacheKeyConnstring, connString, TimeSpan.FromDays(1));

                    userPwd = CommonHelper.GetAppSettingsValue("DefaultConStringUserPwd");

                    redis.StringSet(cacheKeyUserPwd, userPwd, TimeSpan.FromDays(1));

                    userPwd = controller.Decrypt(userPwd);

                }

                // Both branches reach this point with the decrypted password, which is appended
                // only to the local string.
                connString = connString + "password =" + userPwd + ";";

                var conn = new ADODB.ConnectionClass { ConnectionString = connString, ConnectionTimeout = 30 };
                conn.Open();
                // Only the query is wrapped, and the finally block closes the connection whether
                // or not the query throws.
                try
                {


                    u8Dbs = DBhelper.ExecuteReturnT<UA_Account>(conn, sql);
                    // With no rows, Data stays null and only a message is set, yet Flag is still
                    // set to OK below; the empty list is not cached, so the next call queries
                    // again.
                    if (u8Dbs.Count == 0)
                    {
                        result.Msg = "当前数据库没有安装U8系统,无法获取U8账套!";
                    }
                    else
                    {
                        //存到REDIS--> 超时1天
                        redis.KeyDelete(cacheKey);
                        // Stored as a list so that the KeyExists branch can read it back with
                        // StringGet<List<UA_Account>>.
                        redis.StringSet(cacheKey, u8Dbs, TimeSpan.FromDays(1));

                        result.Data = u8Dbs;
                    }

                }
                finally
                {
                    conn.Close();
                }
                result.Flag = "OK";
            }
            return result;
        }




        /// <summary>
        /// 支持单据类型:其他入库,其他出库,调整单
        /// </summary>
        /// <param name="listVouchDatas"></param>
        /// <returns></returns>
        [HttpPost]
        public MP_ApiResult MuiltVouchAdd([FromBody]List<MP_SaveVouchDatas<object>> listVouchDatas)
        {
            MP_ApiResult result = new MP_ApiResult { Flag = "NG", Msg = "" };
            ADODB.Connection conn = null;
            object ufObj = null;
            ControllerHelper controller = new ControllerHelper();

            DateTime dtStart = DateTime.Now;
            DateTime dtEnd;

            MP_U8CommonParms commonParms = null;
            NormalDAL dal = new NormalDAL();

            // The whole request is serialized once up front; the same JSON is passed to every save
            // call and written to the error log.
            var sJson = JsonConvert.SerializeObject(listVouchDatas, Formatting.Indented, jSetting);
            try
            {
                commonParms = controller.GetCurrentUserData(this.Request); //先取得当前用户信息(账套数据)
                // The login object built here for ST supplies the connection string and is shut
                // down in the finally block.
                ufObj = controller.GetCurrentU8Object(commonParms, "ST");

                // One connection and one transaction, taken from the login object rather than from
                // the cached parameters, are shared by every voucher in the batch.
                string sDbName = dal.InvokeProperty(ufObj, "UfDbName");
                conn = new ADODB.ConnectionClass { ConnectionString = sDbName, ConnectionTimeout = 30 };
                conn.Open();
                conn.BeginTrans();

                List<MP_SaveVouchResult> lstResult = new List<MP_SaveVouchResult>();

                // Batch saves from concurrent requests run one after another, through the shared
                // static vouchSaveCore.
                lock(vouchSaveCore)
                {
                    foreach (var begin in listVouchDatas)
                    {
                        string inum = begin.Inum;
                        // Inum selects the save method; a value that matches no case is skipped
                        // without a result, so lstResult can be shorter than the input list.
                        switch (inum)
                        {
                            case "OtherIn":


                                // Data arrives as an untyped object, so it is serialized back to
                                // JSON and deserialized into the voucher type that this save
                                // method expects.
                                MP_SaveVouchResult result1 = vouchSaveCore.OtherInAdd(ufObj, conn, JsonConvert.DeserializeObject<OtherIn>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result1);

                                break;
                            case "OtherOut":

                                MP_SaveVouchResult result2 = vouchSaveCore.OtherOutAdd(ufObj, conn, JsonConvert.DeserializeObject<OtherOut>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result2);
                                break;
                            case "PosAdjust":

                                MP_SaveVouchResult result3 = vouchSaveCore.AdjustAdd(ufObj, conn, JsonConvert.DeserializeObject<PosAdjust>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result3);

                                break;
                            case "TransVouch":
                                MP_SaveVouchResult result4 = vouchSaveCore.TransVouchAdd(ufObj, conn, JsonConvert.DeserializeObject<WhTrans>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result4);

                                break;
                            case "MaterialOut":
                                MP_SaveVouchResult result5 = vouchSaveCore.MaterialOutAdd(ufObj, conn, JsonConvert.DeserializeObject<MaterialOut>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result5);

                                break;

                            case "ProductIn":
                                MP_SaveVouchResult result6 = vouchSaveCore.ProductInAdd(ufObj, conn, JsonConvert.DeserializeObject<ProductIn>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result6);

                                break;

                            case "PurchaseIn":
                                MP_SaveVouchResult result7 = vouchSaveCore.PurchaseInAdd(ufObj, conn, JsonConvert.DeserializeObject<PurchaseIn>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result7);

                                break;
                            case "SaleOut":
                                MP_SaveVouchResult result8 = vouchSaveCore.SaleOutAdd(ufObj, conn, JsonConvert.DeserializeObject<SaleOut>(JsonConvert.SerializeObject(begin.Data)), commonParms, "System", "MuiltVouchAdd", sJson);
                                lstResult.Add(result8);
                                break;

                        }


                        //循环单据进行依次保存
                    }

                }

                // The commit happens only after every entry has been saved; an exception from any
                // save jumps to the catch, which rolls all of them back.
                conn.CommitTrans();

                result.Msg = "";
                result.Data = lstResult;
                result.Flag = "OK";
            }
            catch (Exception ex)
            {
                // Rolls back only if the connection opened; a failure before that, such as in
                // GetCurrentUserData, leaves commonParms null, which the log entry allows for.
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.RollbackTrans();//回滚事务
                }

                result.Msg = "新增单据失败:" + ex.Message;

                dtEnd = DateTime.Now;

                #region 记录执行报错情况信息

                // The failure log entry records the time from dtStart, taken before serialization,
                // to dtEnd, along with the full request JSON.
                var m = new KL_BAR_WebApiLogs()
                {
                    Action = "MuiltVouchAdd",
                    ActionParms = sJson,
                    BusCode = "MuiltVouchAdd",
                    BusName = "多单据生成",
                    Controller = "System",
                    CreateDateTime = DateTime.Now,

                    ExecCostTime = (dtEnd - dtStart).TotalMilliseconds,
                    ExecStartTime = dtStart,
                    ExecEndTime = dtEnd,

                    ExecFlag = false,
                    ExecResult = result.Msg,

                    UserID = commonParms != null ? commonParms.sUserId : null,

                    VouchCode = string.Empty,
                    VouchID = 0,
                    ExceptionType = string.Empty,
                    ExceptionMessage = string.Empty,

                    cMemo = "保存多单错误",
                };

                // Called after RollbackTrans, so anything written through conn here falls outside
                // the transaction that was rolled back.
                controller.SaveLogs(conn, m);

                #endregion




            }
            finally
            {
                if (conn != null && conn.State == (int)ObjectStateEnum.adStateOpen)
                {
                    conn.Close();
                }

                if (ufObj != null)
                {
                    // ShutDown is invoked by name on the login object whether the batch succeeded
                    // or failed.
                    dal.InvokeMethod(ufObj, "ShutDown", null);
                }

            }

            return result;
        }


        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        [HttpGet, AllowAnonymous]
        public object EncryptData(string sText)
        {
            // The encrypted text is returned in Msg, not in Data.
            var result = new MP_ApiResult { Flag = "OK", Msg = "" };

            if (string.IsNullOrEmpty(sText))
            {
                result.Flag = "NG";
                result.Msg = "要加密的数据不能为空!";
            }
            else
            {
                AuthorizeHelper au = new AuthorizeHelper();
                // Uses AuthorizeHelper.Encrypt, a different helper from the ControllerHelper that
                // encrypts the cached login password.
                result.Msg = au.Encrypt(sText);
            }

            return result;
        }


        //解密
        [HttpGet, AllowAnonymous]
        public object DecryptData(string sText)
        {
            // Mirrors EncryptData: the decrypted text comes back in Msg, and an empty input gives
            // NG.
            var result = new MP_ApiResult { Flag = "OK", Msg = "" };

            if (string.IsNullOrEmpty(sText))
            {
                result.Flag = "NG";
                result.Msg = "要解密的数据不能为空!";
            }
            else
            {
                AuthorizeHelper au = new AuthorizeHelper();
                result.Msg = au.Decrypt(sText);
            }

            return result;
        }





        /// <summary>
        /// 获取常用公用数据
        /// </summary>
        /// <returns></returns>
        public static MP_U8CommonParms GetU8CommonParms()
        {
            MP_U8CommonParms commonParms = null;
            string login = CommonHelper.GetAppSettingsValue("DefaultLoginInfo");
            // DefaultLoginInfo must hold MP_U8CommonParms as JSON; the lines below fill in the
            // connection fields it does not carry.
            commonParms = JsonConvert.DeserializeObject<MP_U8CommonParms>(login);

            // Unlike GetToken, the login time keeps its time of day, and no login check,
            // authorization or token is involved.
            commonParms.LoginDateTime = DateTime.Now;
            commonParms.U8ServerUrl = CommonHelper.GetconnectionStringsValue("U8ServerUrl");
            
            commonParms.UfDbPwd = CommonHelper.GetAppSettingsValue("DefaultConStringUserPwd");
            // Builds the same password-free connection string as GetToken, so the configured JSON
            // must include U8DbName.
            commonParms.UfDbName = string.Format(@"PROVIDER=SQLOLEDB;data source={0};user id={1};initial catalog={2};Connect Timeout = 30; Persist Security Info = True;Current Language = Simplified Chinese;", commonParms.U8ServerUrl, CommonHelper.GetAppSettingsValue("DefaultConStringUserId"), commonParms.U8DbName.Trim());
            return commonParms;

        }
    }
}

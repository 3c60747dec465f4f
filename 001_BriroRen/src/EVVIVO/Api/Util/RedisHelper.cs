/*
 * Thin wrappers over a StackExchange.Redis database for string, key and hash operations, plus
 * typed get and set that go through Json.NET. Every instance shares one static, lazily built
 * ConnectionMultiplexer. The first constructor call opens it, and each instance then keeps the
 * logical database chosen by its dbNum.
 */
using Newtonsoft.Json;
using StackExchange.Redis;
using System;

namespace EVVIVO.Api.Util
{
    /// <summary>
    /// Redis 缓存操作:会话(token)、账套列表和各类基础数据缓存。
    /// 连接串取自 appSettings 的 Redis 项,所有实例共用一个连接。
    /// </summary>
    public class RedisHelper
    {
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first constructions still connect only
        /// once.
        /// </summary>
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(CommonHelper.GetAppSettingsValue("Redis")));

        private readonly IDatabase db;

        public RedisHelper(int dbNum)
        {
            db = connection.Value.GetDatabase(dbNum);
        }

        public string StringGet(string key)
        {
            return db.StringGet(key);
        }

        /// <summary>
        /// 取出JSON并反序列化,键不存在时返回默认值
        /// </summary>
        public T StringGet<T>(string key)
        {
            string value = db.StringGet(key);
            // A missing key reads as a null string, so it and an empty value both give default(T)
            // without parsing.
            return string.IsNullOrEmpty(value) ? default(T) : JsonConvert.DeserializeObject<T>(value);
        }

        public bool StringSet(string key, string value, TimeSpan expiry)
        {
            return db.StringSet(key, value, expiry);
        }

        public bool StringSet<T>(string key, T value, TimeSpan expiry)
        {
            // A null value is stored as the text null, which StringGet<T> reads back as default.
            return db.StringSet(key, JsonConvert.SerializeObject(value), expiry);
        }

        public bool KeyExists(string key)
        {
            return db.KeyExists(key);
        }

        public bool KeyDelete(string key)
        {
            return db.KeyDelete(key);
        }

        public string HashGet(string key, string field)
        {
            return db.HashGet(key, field);
        }

        public bool HashSet(string key, string field, string value)
        {
            return db.HashSet(key, field, value);
        }

        public bool HashDelete(string key, string field)
        {
            return db.HashDelete(key, field);
        }
    }
}

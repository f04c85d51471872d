/*
 * Persists a user name and password as JSON in config.json under the application base directory.
 * LoadConfig deserializes that file and SaveConfig writes the current instance back to the same
 * path. Both swallow every exception, so a missing or malformed file yields an empty config and a
 * failed save goes unreported.
 */
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace TMOS_BLL
{
    /// <summary>
    /// 设置实体类, BLL层
    /// </summary>
    public class AppConfig
    {
        public static string AllavoPlatFormHost = "203.0.113.10:8080";////用户填写默认地址

        /// <summary>
        /// 配置文件名称
        /// </summary>
        public const string ConfigFileName = "config.json";

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 密码：明文
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <returns></returns>
        public static AppConfig LoadConfig()
        {
            try
            {
                var json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName));
                var serializer = new JavaScriptSerializer();
                return serializer.Deserialize<AppConfig>(json);
            }
            catch
            {
                // Any read or parse failure lands here and returns a config whose UserName and
                // Password are null.
                return new AppConfig();
            }
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                var serializer = new JavaScriptSerializer();
                var json = serializer.Serialize(this);
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName), json);
            }
            catch
            {
            }
        }
    }
}

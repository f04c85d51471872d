/*
 * Reads and writes appSettings entries, either in the application's own config file or in a config
 * file at a given path. Initial<T> makes an instance of T, then visits its properties one by one.
 * A property is loaded from the file when its key is there. Otherwise the property's current value
 * is written to the file as the new entry. Every method except GetAppSetting(key) catches all
 * exceptions and reports failure as false or null instead of throwing.
 */
using QuariLor;
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace AlveTix.OtherModel
{
    public class ConfigurationTool : IConfigurationTool
    {
        /// <summary>
        /// 从指定的配置文件中初始化，配置中不存在的属性以初值写入配置
        /// </summary>
        /// <param name="configFile"></param>
        public static void Initial<T>(string configFile)
        {
            // CreateInstance by full name needs a public parameterless constructor on T.
            var obj = typeof(T).Assembly.CreateInstance(typeof(T).FullName);
            PropertyInfo[] props = obj.GetType().GetProperties();
            var tool = new ConfigurationTool();
            foreach (PropertyInfo prop in props)
            {
                // Array properties are neither read from nor written to the file.
                if (prop.PropertyType.IsArray)//不初始化数组型
                {
                    continue;

                }
                if (IsAppSettingExist(prop.Name, configFile))//如果存在配置
                {
                    var val = GetAppSetting(prop.Name, configFile);//取得配置值
                    if (prop.PropertyType.IsEnum)
                    {
                        // Enums are stored as their integer text. For example, "2" is converted to
                        // 2 before it is assigned.
                        prop.SetValue(obj, Convert.ToInt32(val));
                    }
                    else
                    {
                        // Convert.ChangeType turns the text into the property type and throws if
                        // the text cannot be parsed.
                        prop.SetValue(obj, Convert.ChangeType(val, prop.PropertyType));
                    }
                }
                else//如果不存在配置文件，那么就赋予初值，再加入到配置中
                {
                    var defaultVal = prop.GetValue(obj, null);//初值
                    if (prop.PropertyType.IsEnum)
                    {
                        // A default enum value is written as its number, so the file holds the
                        // same form that is read back.
                        tool.SetConfigValue(prop.Name, Convert.ToInt32(defaultVal).ToString(), configFile);
                    }
                    else
                    {
                        // A property whose default is null is passed on as a null value.
                        tool.SetConfigValue(prop.Name, defaultVal?.ToString(), configFile);
                    }
                }
            }
        }
        public static bool SetConfigValue(string key, string value)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (config.AppSettings.Settings[key] != null)
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                config.Save(ConfigurationSaveMode.Modified);
                // Refreshing appSettings makes the next GetAppSetting(key) see the saved value
                // rather than the cached one.
                ConfigurationManager.RefreshSection("appSettings");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 相应Key是否存在
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsAppSettingExist(string key)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            return config.AppSettings.Settings[key] != null;
        }

        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 根据应用程序配置文件路径得到设置值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="FileName"></param>
        /// <returns>配置内容，若没有返回null</returns>
        public static string GetAppSetting(string key, string FileName)
        {
            var map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = FileName;
            try
            {
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                // A missing key makes the indexer return null, and the .Value access then fails.
                // That is caught, so a missing key and an unreadable file both give null.
                return configuration.AppSettings.Settings[key].Value;
            }
            catch
            {
                return null;
            }
        }
        public static bool IsAppSettingExist(string key, string FileName)
        {
            var map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = FileName;
            try
            {
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                // Matches keys exactly, case included.
                return configuration.AppSettings.Settings.AllKeys.Contains(key);
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Writes to the mapped file without a section refresh. The path-based reads reopen the
        /// file on each call, so they see the saved value.
        /// </summary>
        public bool SetConfigValue(string key, string value, string FileName)
        {
            var map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = FileName;
            try
            {
                Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                if (config.AppSettings.Settings[key] != null)
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                config.Save(ConfigurationSaveMode.Modified);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

/*
 * Loads a settings type from the app settings by property name. Initial<T> makes an instance of T
 * through its assembly. For each public property it reads the setting of the same name into the
 * instance; when that setting is absent, it writes the property's current value out as a new
 * setting. Enums travel as their integer text both ways.
 */
using System;

namespace AlveTix.OtherModel.APPTool
{
    /// <summary>
    /// appsetting封装工具类
    /// </summary>
    public class BaseConfig
    {
        public static void Initial<T>()
        {
            var instance = typeof(T).Assembly.CreateInstance(typeof(T).FullName);

            var properties = instance.GetType().GetProperties();
            foreach (var property in properties)
            {
                if (ConfigurationTool.IsAppSettingExist(property.Name))
                {
                    var content = ConfigurationTool.GetAppSetting(property.Name);
                    
                    if (property.PropertyType.IsEnum)
                    {
                        // Enum settings are kept as numbers, so "1" is read as the integer 1
                        // rather than as a member name.
                        property.SetValue(instance, Convert.ToInt32(content), null);
                    }
                    else
                    {
                        property.SetValue(instance, Convert.ChangeType(content, property.PropertyType), null);

                    }
                }
                else
                {
                    // The value here is whatever T's constructor or initializers gave the
                    // property.
                    var content = property.GetValue(instance, null);
                    if (property.PropertyType.IsEnum)
                    {
                        ConfigurationTool.SetConfigValue(property.Name, Convert.ToInt32(content).ToString());
                    }
                    else
                    {
                        ConfigurationTool.SetConfigValue(property.Name, content.ToString());
                    }
                    
                }
            }

        }
    }
}

using System;

namespace AlveTix.OtherModel.APPTool
{
    /// <summary>
    /// appsetting封装工具类
    /// </summary>
    public class BaseConfig
    {
        /// <summary>
        /// Syncs the public properties of T with appSettings keyed by property name. An existing
        /// setting is converted and assigned. A missing one is written back from the property's
        /// current value, so the first run seeds the config with defaults.
        /// </summary>
        public static void Initial<T>()
        {
            var ob = typeof(T).Assembly.CreateInstance(typeof(T).FullName);

            var pys = ob.GetType().GetProperties();
            foreach (var py in pys)
            {
                if (ConfigurationTool.IsAppSettingExist(py.Name))
                {
                    var content = ConfigurationTool.GetAppSetting(py.Name);
                    
                    // Enums are stored as their integer value; for example, a member with value 2
                    // is kept as "2".
                    if (py.PropertyType.IsEnum)
                    {
                        py.SetValue(ob, Convert.ToInt32(content), null);
                    }
                    else
                    {
                        py.SetValue(ob, Convert.ChangeType(content, py.PropertyType), null);

                    }
                }
                else
                {
                    var content = py.GetValue(ob, null);
                    if (py.PropertyType.IsEnum)
                    {
                        ConfigurationTool.SetConfigValue(py.Name, Convert.ToInt32(content).ToString());
                    }
                    else
                    {
                        ConfigurationTool.SetConfigValue(py.Name, content.ToString());
                    }
                    
                }
            }

        }
    }
}

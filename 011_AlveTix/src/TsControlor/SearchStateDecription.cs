/*
 * Builds a map from each PrismSearchAction value to its DescriptionAttribute text once, in the
 * static constructor; GetDescription returns that text, or an empty string for values with no
 * description.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TsControlor
{
    public static class SearchStateDecription
    {
        static Dictionary<PrismSearchAction, string> Descriptions { get; } = new Dictionary<PrismSearchAction, string>();
        static SearchStateDecription()
        {
            Type type = typeof(PrismSearchAction);
            object obj = Activator.CreateInstance(type);
            // GetFields also returns the enum's instance value__ field, which has no
            // DescriptionAttribute, so only enum members with a description are added.
            foreach (FieldInfo field in type.GetFields())
            {
                if (field.IsDefined(typeof(DescriptionAttribute), true))//是否定义了特性
                {
                    // 类型转换
                    DescriptionAttribute attr = (DescriptionAttribute)field.GetCustomAttribute(typeof(DescriptionAttribute), true);
                    //获取特性指定的常量数值
                    PrismSearchAction value = (PrismSearchAction)field.GetRawConstantValue();
                    //获取属性的名字
                    var name = field.Name;
                    //这是特性和属性的完整类型
                    var tl = field.ToString();
                    // If two described members share one value, Add throws inside the static
                    // constructor, and the class cannot be used at all.
                    Descriptions.Add(value, attr.Description);
                }
            }
        }
        public static string GetDescription(PrismSearchAction execute)
        {
            if (Descriptions.ContainsKey(execute))
                return Descriptions[execute];
            // Actions without a description yield an empty string, so formatted messages show a
            // blank where the action name would be.
            return string.Empty;
        }
    }
}

/*
 * Reads attributes of type D, which is DescriptionAttribute or a subclass, from the members of
 * enum T through reflection. GetDescriptionAttribute maps each enum value that carries such an
 * attribute to that attribute. GetDescription also fills two collections supplied by the caller
 * with the description text passed through GetWord.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using QuariLor;

namespace AlveTix.OtherModel.APPTool
{
    public static class DescriptionHelper
    {

        /// <summary>
        /// 获取描述枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="D"></typeparam>
        /// <param name="descriptionValues">字典传出 枚举-描述</param>
        /// <param name="descriptions">描述之类表传出</param>
        /// <returns>枚举-描述特性枚举类型</returns>
        public static Dictionary<T, D> GetDescription<T, D>(Dictionary<T, string> descriptionValues, List<string> descriptions)
            where T : Enum
            where D : DescriptionAttribute
        {
            var dic = GetDescriptionAttribute<T, D>();

            // Dictionary.Add throws ArgumentException when descriptionValues already holds one of
            // the enum values. The caller should pass an empty dictionary or one with no
            // overlapping keys. The list gets the texts in the same order as the dictionary is
            // enumerated.
            foreach (var item in dic)
            {
                descriptionValues.Add(item.Key, item.Value.Description.GetWord());
                descriptions.Add(item.Value.Description.GetWord());
            }
            return dic;
        }

        

        /// <summary>
        /// 获取字段的描述特性值，用于枚举
        /// </summary>
        /// <typeparam name="T"> 枚举类型 </typeparam>
        /// <typeparam name="D"> D一定要是DescriptionAttribute，名字尽量暂时 </typeparam>
        /// <returns> 字段-描述特性值 </returns>
        public static Dictionary<T, D> GetDescriptionAttribute<T, D>() 
            where T : System.Enum
            where D : System.ComponentModel.DescriptionAttribute

        {
            Dictionary<T, D> dic = new Dictionary<T, D>();

            Type type = typeof(T);
            // GetFields returns the public enum members plus the instance field value__. That
            // field has no attribute, so the IsDefined test skips it.
            FieldInfo[] fieldInfos = type.GetFields();
            foreach (var fieldInfo in fieldInfos)
            {
                if (fieldInfo.IsDefined(typeof(D), true))
                {
                    D attribute = (D)fieldInfo.GetCustomAttribute(typeof(D), true);
                    // GetRawConstantValue returns the boxed underlying value, and the cast unboxes
                    // it to T. Two members with the same value make Add throw ArgumentException.
                    dic.Add((T)fieldInfo.GetRawConstantValue(), attribute);
                }
            }
            return dic;
        }
    }
}

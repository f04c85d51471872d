/*
 * Field attribute carrying a description and a display Name, whose Clone copies both from another
 * instance.
 */
using System;
using System.ComponentModel;

namespace QuariLor
{
    /// <summary>
    /// 描述
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class LQSFDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="description">描述</param>
        public LQSFDescriptionAttribute(string description) : base(description)
        {
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="value">被复制的描述</param>
        public void Clone(object value)
        {
            // Both casts use as, so a value that is not an LQSFDescriptionAttribute ends in a
            // NullReferenceException; DescriptionValue is the settable backing of Description.
            this.Name = (value as LQSFDescriptionAttribute).Name;
            this.DescriptionValue = (value as LQSFDescriptionAttribute).Description;
        }
    }
}

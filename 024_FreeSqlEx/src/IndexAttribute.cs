using System;

namespace FreeSqlEx
{
    /// <summary>
    /// 索引类
    /// </summary>
    [AttributeUsage( AttributeTargets.Class,AllowMultiple =true, Inherited =true)]
    public class IndexAttribute: Attribute
    {
        /// <summary>
        /// One attribute per index; the attribute allows several on one class and is inherited by
        /// subclasses.
        /// </summary>
        public IndexAttribute(string name, string fields)
        {
            Name=name;
            Fields=fields;
        }

        /// <summary>
        /// ( [UNIQUE | FULLTEXT] )索引的名字
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 要建索引的列，以逗号分隔多个列名
        /// </summary>
        public string Fields { get; set; }

    }
}

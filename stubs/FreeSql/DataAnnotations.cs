// FreeSql stand-in (see IFreeSql.cs): the mapping attributes the models use.
using System;

namespace FreeSql.DataAnnotations
{
    /// <summary>
    /// The table a class maps to; without it the class name is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// How a property maps to a column. Also the ModifyResult of the ConfigEntityProperty event, where MapType sets
    /// the type the value is stored as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ColumnAttribute : Attribute
    {
        public bool IsIgnore { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimary { get; set; }
        /// <summary>
        /// Column type as written in the CREATE TABLE, e.g. "datetime" or "varchar(1000)".
        /// </summary>
        public string DbType { get; set; }
        public bool IsNullable { get; set; }
        public Type MapType { get; set; }
    }
}

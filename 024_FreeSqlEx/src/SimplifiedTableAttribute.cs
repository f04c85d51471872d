using System;

namespace FreeSqlEx
{
    /// <summary>
    /// Indicates flat table to other database. Put this attribute on the model class.
    /// </summary>
    public class SimplifiedTableAttribute : Attribute { }
}

using System;

namespace FreeSqlEx
{
    /// <summary>
    /// 特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IsNotMVVMModelAtrribute : Attribute
    {
    }
}

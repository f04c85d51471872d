using System;

namespace FreeSqlEx
{    /// <summary>
     /// 特性
     /// </summary>
    public class ModifyAtrribute : Attribute
    {
        /// <summary>
        /// 修改日期
        /// </summary>
        public string ModifyDate { get; set; }
        /// <summary>
        /// 修改备注
        /// </summary>
        public string Tips { get; set; }
    }
}

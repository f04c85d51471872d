/*
 * Holds one rename request: the source point name, the name it becomes, and the owning task; names
 * start empty and TaskId starts at -1.
 */
using System.ComponentModel;
using TsControlor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 点名重置类
    /// </summary>
    public class BasePointNameResetSetting 
    {
        /// <summary>
        /// 源点名
        /// </summary>
        [Description("源点名")]
        public string SourcePointName { get; set; } = string.Empty;
        [Description("改为点名")]
        public string TargetPointName { get; set; } = string.Empty;

        public long TaskId { get; set; } = -1;
    }
}

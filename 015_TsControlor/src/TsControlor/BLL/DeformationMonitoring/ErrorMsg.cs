/*
 * Pairs a message text with the measure point it refers to.
 */
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// 错误消息
    /// </summary>
    public class ErrorMsg
    {
        public string Msg { get; set; }

        public ITMOSMeasurePoint Target { get; set; }
    }
}

using QuariLor;
using System;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace VELVIVIK.Page
{
    /// <summary>
    /// 报警处理类的接口
    /// </summary>
    public interface IAlarmHandler
    {
        /// <summary>
        /// 报警类型
        /// </summary>
        int AlarmType { get; }

        /// <summary>
        /// A display name for this handler, separate from the numeric AlarmType.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 返回Base64编码的字符串
        /// 返回的的格式形如<br></br>
        /// <br></br>
        /// <report AlarmType="0"  ArgKey="AlarmDaltaVFormat" ArgName="A33-B33"></report>
        /// </summary>
        /// <returns></returns>
        string GetArgs();

        /// <summary>
        /// 参数是否已经正确？返回错误信息
        /// </summary>
        /// <returns></returns>
        CommonExecuteResult IsArgsCorrect();

        /// <summary>
        /// 返回一个报警处理设置的UI
        /// </summary>
        /// <returns></returns>
        object GetSettingView(string base64StringArgs, TMOSProject project, TMOSTask task);

        /// <summary>
        /// 用于报警
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        Task<CommonExecuteResult> Alarm(string base64StringArgs, DataCollection dataCollection, System.Threading.CancellationToken token);

        /// <summary>
        /// 报警时向外界广播的事件
        /// </summary>
        Action<string> MsgBroadCast { get; set; }
    }
}

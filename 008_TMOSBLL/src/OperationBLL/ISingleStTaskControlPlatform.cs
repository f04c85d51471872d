/*
 * Adds status upload to the task control platform: GetStatusJson builds a string from a
 * UIMeasureMessage and its SingleStStateManager sender, UpLoadStatus takes a JSON string, and
 * IsEnableUpLoadState reports whether status upload is switched on.
 */
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 基本平台，用于和值系统连接并测量
    /// </summary>
    public interface ISingleStTaskControlPlatform : ITaskControlPlatform, IBasePlatFrom
    {
        /// <summary>
        /// 上传状态
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        QuariLor.CommonExecuteResult UpLoadStatus(string json);

         /// <summary>
         /// The async result pairs an int channel with a text result.
         /// </summary>
         System.Threading.Tasks.Task< QuataLor.Async.TSExecuteResult<(int ch, string result)>> GetMeasureChAsync();

        string GetStatusJson(MsBLL.UIMeasureMessage message, MsBLL.SingleStStateManager sender);

        /// <summary>
        /// 是否启用上传状态
        /// </summary>
        bool IsEnableUpLoadState { get; }
    }
}

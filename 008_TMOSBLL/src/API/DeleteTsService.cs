/*
 * Handles a request to delete an instrument. It parses the project and instrument name, then looks
 * up the live connection. If a running task is using the instrument, it refuses. Otherwise it
 * removes the connection and deletes the stored instrument.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System.Threading.Tasks;

namespace TMOS_BLL.API
{
    public class DeleteTsService : API.BaseService, IService
    {
        public string URL { get; } = "/Device/DeleteTemp";

        public int ServiceId => 28;

        private class Args : ProjectInfoArgs
        {
            public string TsName { get; set; }
        }

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content, out var existProject);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }

            var tsName = getModelRes.Content.TsName;
            // A failed lookup means there is no usable connection object. The stored instrument is
            // still deleted, so a device that cannot be connected can be removed, and the request
            // reports success.
            var tsRes = await ((TMOS_BLL.OperationBLL.ITMOSTsProvider)TsConnController).ProviderTs(existProject, tsName, false);
            if (!tsRes.IsSuccess)
            {
                TsConnController.DeleteInstrument(existProject, tsName);
                return new CommonHttpResponseData().SetContent(string.Empty);
            }
            var ts = tsRes.Content;

            // 如果全站仪正在使用
            if (TaskRunningController.IsTsUsing(ts))
            {
                var strMsg = FormatHelper.GetWord("Device_in_use_deletion_failed");
                return new CommonHttpResponseData().SetErrorMsg(strMsg);
            }

            //删除连接
            await TsConnController.RemoveTs(ts);
            // The record is deleted only after the connection has been removed.
            TsConnController.DeleteInstrument(existProject, tsName);

            return new CommonHttpResponseData().SetContent(string.Empty);
        }
    }
}

/*
 * Buffers downloaded data collections and passes them, one at a time, to a handler that saves
 * them, then tells the sender that each save succeeded. Subclasses feed parsed collections in
 * through AddCollectionToProcessQueue. Once StartDownLoad has started the process loop,
 * handleCollections forwards each item to DownLoadDataHandler with returnSaveSuccessMsg as its
 * callback, and that callback calls the abstract ReturnSuccessMsg. IsStop is checked at both entry
 * points, so after StopDownLoad sets it, new items are dropped and queued ones are skipped.
 * StopDownLoad also clears the handler and the broadcast callback and disposes the loop.
 */
using AlveTix.OtherModel.APPTool;
using QuariLor;
using System;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 下载数据平台
    /// </summary>
    public abstract class BaseDownLoadDataPlatform : BasePlatFormOperator
    {
        #region  ---下发下来的历史数据解析器

        /// <summary>
        /// 需要局域网络ip
        /// </summary>
        public bool IsNeedLocalIp { get; set; } = false;
        public string LocalIp { get; set; } = string.Empty;
        /// <summary>
        /// 历史数据监控器
        /// </summary>
        private CommonProcessLoop<BaseDataCollection> CommonProcessLoop { get; set; } = new CommonProcessLoop<BaseDataCollection>();
        /// <summary>
        /// 数据保存到数据处理器
        /// </summary>
        private IDataCollectionHandler downLoadDataHandler;
        /// <summary>
        /// DownLoadDataHandler
        /// </summary>
        public IDataCollectionHandler DownLoadDataHandler
        {
            get { return this.downLoadDataHandler; }
            set { this.downLoadDataHandler = value; }
        }
        /// <summary>
        /// 消息广播
        /// </summary>
        public Action<IAutoDownLoadFromPlatForm, string> OnMsgBroadCast { get; set; }
        /// <summary>
        /// LocalPort
        /// </summary>
        public int LocalPort { get; set; }

        /// <summary>
        /// Copies the common platform settings through SetPlatformSetting, then keeps the local IP
        /// and port from the same settings object, so PlatformInfo must not be null.
        /// </summary>
        public void SetDownLoadSetting(IDownLoadPlatformSettting PlatformInfo)
        {
            this.SetPlatformSetting(PlatformInfo);
            this.LocalIp = PlatformInfo.LocalIp;
            this.LocalPort = PlatformInfo.LocalPort;
        }
        /// <summary>
        /// 停止数据下载
        /// </summary>
        public virtual void StopDownLoad()
        {
            // IsStop is set first so that items arriving while or after the handler is cleared are
            // dropped by the IsStop checks.
            IsStop = true;
            this.DownLoadDataHandler = null;
            this.OnMsgBroadCast = null;
            CommonProcessLoop.Dispose();
        }
        /// <summary>
        /// 开始下载数据
        /// </summary>
        /// <returns></returns>
        public virtual CommonExecuteResult StartDownLoad()
        {
            // Repeat calls return Success without starting the process loop a second time.
            if(this.isStarted)
            {
                return CommonExecuteResult.Success;
            }
            isStarted = true;
            this.CommonProcessLoop.Start(handleCollections);
            return CommonExecuteResult.Success;
        }

        private void handleCollections(BaseDataCollection data)
        {
            if (IsStop == true)
            {
                return;
            }
            // With a missing or closed handler the collection is discarded, so no success message
            // goes back to the sender.
            if (this.DownLoadDataHandler == null || this.DownLoadDataHandler.IsClosed)
            {
                return;
            }
            this.DownLoadDataHandler.AddCollectionToProcessQueue(data, returnSaveSuccessMsg);
        }
        protected void AddCollectionToProcessQueue(BaseDataCollection data)
        {
            if (IsStop == true)
            {
                return;
            }
            CommonProcessLoop.AddItemToProcessQueue(data);
        }
        /// <summary>
        /// The guid of the saved collection is not used, so every successful save sends the same
        /// acknowledgment.
        /// </summary>
        private void returnSaveSuccessMsg(string guid)
        {
            this.ReturnSuccessMsg();
        }
        /// <summary>
        /// 返回给客户端保存成功消息
        /// </summary>
        protected abstract void ReturnSuccessMsg();
        /// <summary>
        /// 是否停止
        /// </summary>
        public bool IsStop { get; protected set; } = false;
        /// <summary>
        /// 控制数据下载是否已经开始
        /// </summary>
        private bool isStarted = false;
        #endregion 
    }
}

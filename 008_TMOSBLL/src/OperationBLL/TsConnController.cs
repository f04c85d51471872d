using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using InTheHand.Net.Sockets;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 仪器展示者
    /// </summary>
    public interface ITsConnController:IInstrumentProvider,ITMOSTsProvider
    {


        /// <summary>
        /// 添加仪器的时候有其他事件
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="newInstru"></param>
        void NotifyAddIntrument(TMOSProject TMOSProject,Instrument newInstru);

 
        /// <summary>
        /// 删除一个仪器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="instrumentName"></param>
        void DeleteInstrument(TMOSProject project, string instrumentName);

        /// <summary>
        /// 获取一个连接好的仪器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="tsName"></param>
        /// <param name="checkLock"></param>
        /// <returns></returns>
        Task<CommonExecuteResult<TMOSTS>> GetTs(TMOSProject project, string tsName, bool checkLock = true);

 

        /// <summary>
        /// 锁定仪器，无论当前界面是否有连接都需要投锁定
        /// 如果锁住就直接返回true
        ///  如果没有锁住
        ///      如果有连接，就返回false
        ///      如果没有连接，就调用action返回true
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="unLockAction"></param>
        void LockTs(TMOSTS ts, Action unLockAction);

    
        /// <summary>
        /// 解除仪器锁，这个方法如果有界面操作，需要处理界面
        /// 如果没有界面，自动呼叫无界面的方法断开连接
        /// </summary>
        /// <param name="ts"></param>
        void UnLockTs(TMOSTS ts);

        /// <summary>
        /// 移除项目下的仪器
        /// </summary>
        /// <param name="project"></param>
        void RemoveTs(TMOSProject project);

        /// <summary>
        /// 创建一个连接的仪器
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="BluetoothDeviceInfo"></param>
        /// <returns></returns>
        Task<CommonExecuteResult<TSComunicationManager>> CreateOrActiveTsAsync(BaseInstrument instrument, BluetoothDeviceInfo BluetoothDeviceInfo);

        /// <summary>
        /// Removes the given connected instrument manager; this overload goes with connections
        /// created by CreateOrActiveTsAsync.
        /// </summary>
        Task RemoveTs(TSComunicationManager Ts);
    }

    /// <summary>
    /// 仪器提供者
    /// </summary>
    public interface ITMOSTsProvider
    {
       
        /// <summary>
        /// 获取该项目所有的可用TMOSTS
        /// </summary>
        /// <returns></returns>
        List<TMOSTS> ProviderTs(TMOSProject project);

        /// <summary>
        /// 获取可用的TMOSTS
        /// </summary>
        /// <returns></returns>
        Task<CommonExecuteResult<TMOSTS>> ProviderTs(TMOSProject project,string instrumentName, bool isForcecConnect=true);

        /// <summary>
        /// 断开指定仪器
        /// </summary>
        /// <param name="project"></param>
        /// <param name="instrument"></param>
        void DisConnectTs(TMOSProject project, Instrument instrument);


        /// <summary>
        /// 获取一个连接上的TSComunicationManager，如果没有连接就返回null
        /// </summary>
        /// <param name="baseInstrument"></param>
        /// <returns></returns>
        CommonExecuteResult< TsControlor.Manager.TSComunicationManager> GetConnectedTs(BaseInstrument baseInstrument);

        /// <summary>
        /// 获取所有连接的TSComunicationManager
        /// </summary>
        /// <returns></returns>
        CommonExecuteResult<TsControlor.Manager.TSComunicationManager> GetConnectedTs();

    }

}

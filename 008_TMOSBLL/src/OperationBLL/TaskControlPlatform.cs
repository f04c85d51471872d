using System;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 任务平台插件
    /// </summary>
    public interface ITaskControlPlatform : Model.IBasePlatFrom
    {
        /// <summary>
        /// 类型
        /// 如果是基于测站的需要设置循环次数
        /// 如果是基于点的需要设置循环时间
        /// 知道兲的gnss需要基于循环时间的方式操作
        /// </summary>
        TaskType SupportType { get;  }

        /// <summary>
        /// 任务之间访问间隔
        /// </summary>
        int AccessInterval { get; set; }

        /// <summary>
        /// 是否可以手动设置访问间隔
        /// </summary>
        bool IsAllowSetAccessInterval { get; }

        /// <summary>
        /// 最小的访问间隔
        /// </summary>
        int MinAccessInterval { get; }

        /// <summary>
        /// 是否需要Ip地址
        /// </summary>
        bool IsNeedIP { get;  }

        /// <summary>
        /// 返回一个界面
        /// </summary>
        /// <returns></returns>
        ISetTaskControlPlatformArgsView GetSetArgsView();

      

        /// <summary>
        /// 是否可用
        /// </summary>
        /// <returns></returns>
        Task<QuataLor.Async.TSExecuteResult<string>> Test();

     

        /// <summary>
        /// 开启连接
        /// </summary>
        /// <returns></returns>
        QuariLor.CommonExecuteResult Start();

        /// <summary>
        /// Gives the platform its connection details; this should be called before Start.
        /// </summary>
        void SetPlatformInfo(TaskControlPlatformInfo PlatformInfo);

      

        /// <summary>
        /// Releases the platform's connection.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Sends the platform's messages back to the caller for display.
        /// </summary>
        Action<string> OnMsgBroadCast { get; set; }
        /// <summary>
        /// Measurement operator the platform drives.
        /// </summary>
        IMsOperator MsOperator { get; set; }

        #region 用于主界面

        /// <summary>
        /// 返回用户自定义数据，并输出显示在主界面上
        /// </summary>
        /// <returns></returns>
        string GetBase64UserData();

        #endregion
    }

    /// <summary>
    /// 任务平台参数设置界面
    /// </summary>
    public interface ISetTaskControlPlatformArgsView
    {
        /// <summary>
        /// Controller that the settings view reads values from and writes values to.
        /// </summary>
        TMOSTaskControlPlatformBLL Controller { get; set; }
    }


}

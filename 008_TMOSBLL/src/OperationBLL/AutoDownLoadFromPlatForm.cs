using QuariLor;
using System;
using System.ComponentModel;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 数据自动下载平台
    /// </summary>
    public interface IAutoDownLoadFromPlatForm: Model.IBasePlatFrom
    {
        /// <summary>
        /// 是否需要设置本地的服务器的ip
        /// </summary>
        bool IsNeedLocalIp { get;   }

        /// <summary>
        /// 本地服务器的ip,如果没有实现isneedlocalip的接口，可以为空
        /// </summary>
        string LocalIp { get;   }

        /// <summary>
        /// 本地服务器的端口
        /// </summary>
        int LocalPort { get;  }

        /// <summary>
        /// 接收到数据如何处理,这个不能放在设置参数里
        /// </summary>
        [Description("下载数据后的处理动作")]
        MsBLL.IDataCollectionHandler DownLoadDataHandler { get; set; }

        /// <summary>
        /// 设置连接信息
        /// </summary>
        /// <param name="PlatformInfo"></param>
        void SetDownLoadSetting(IDownLoadPlatformSettting PlatformInfo);

        /// <summary>
        /// 开始下载
        /// </summary>
        /// <returns></returns>
        [Description("开始自动下载最新一期数据")]
        CommonExecuteResult StartDownLoad();

        /// <summary>
        /// Name of the raw data format that is used when no other format is chosen.
        /// </summary>
        [Description(" 默认原始数据格式")]
        string DefaultOrglDFormat { get; }

       /// <summary>
       /// 获取描述
       /// </summary>
       /// <param name="PlatformInfo"></param>
       /// <returns></returns>
        [Description("结合设置，获取简单的描述信息")]
        string GetDescription(IDownLoadPlatformSettting PlatformInfo);
        /// <summary>
        /// 消息广播
        /// </summary>
        Action<IAutoDownLoadFromPlatForm, string> OnMsgBroadCast { get; set; }

        /// <summary>
        /// 暂停服务
        /// </summary>
        [Description("停止自动下载最新一期数据")]
        void StopDownLoad();
    }

    /// <summary>
    /// Turns a platform's raw text into the shared data collection model; Name tells parsers apart.
    /// </summary>
    public interface IDownLoadDataParser
    {
        /// <summary>
        /// 转换原始数据为自定义的类
        /// </summary>
        /// <param name="orglDataString">原始数据</param>
        /// <returns></returns>
        [Description("数据解析器")]
         Model.BaseDataCollection ParserOrglData(string orglDataString);


         /// <summary>
         /// Name used to identify this parser.
         /// </summary>
         string Name { get; }
    }

}

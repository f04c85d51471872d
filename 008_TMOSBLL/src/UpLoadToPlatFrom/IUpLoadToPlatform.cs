/*
 * Declares the contract for an automatic upload platform and its settings view. Setters supply the
 * selected project and task, an IUpLoadPlatformSetting and an IUpLoadDataFilter, and
 * UpLoadToPlatform sends an UpLoadDataCollection and returns a status string, while Logs keeps the
 * returned messages. User data round-trips as a base64 string, which GetSetArgsView loads into a
 * view and GetBase64UserData reads back out. TMOSFileType lists file categories.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 自动化上传平台接口
    /// </summary>
    [Description("自动化上传平台接口")]
    public interface IUpLoadToPlatform:Model.IPlatForm,IBasePlatFrom
    {
        /// <summary>
        /// api提供的
        /// </summary>
        TMOSProject SelectProject { get; set; }
 
        /// <summary>
        /// api提供的
        /// </summary>
        DateTime PlatFormBuildDate { get; set; }
  
        /// <summary>
        /// api提供的
        /// </summary>
        TMOSTask SelectTask { get; set; }
        /// <summary>
        ///  平台的设置参数
        /// </summary>
        void SetUpLoadSetting(IUpLoadPlatformSetting setting);

 
        /// <summary>
        /// 设置原始数据过滤器
        /// </summary>
        /// <param name="filter"></param>
        void SetFilter(IUpLoadDataFilter filter);

        /// <summary>
        ///  用户配置的用户数据格式是否正确
        /// </summary>
        /// <param name="UserData"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        [Description(" 用户配置的用户数据格式是否正确")]
        CommonExecuteResult IsUserDataStringCorrect(string UserData,IUpLoadPlatformSetting setting);
     
        /// <summary>
        /// 上传原始数据后的返回日志
        /// </summary>
        List<string> Logs { get;  }

        /// <summary>
        /// Each default format is a format name given as a string, and IAutoDownLoadFromPlatForm
        /// has a property with the same name.
        /// </summary>
        string DefaultOrglDFormat { get;  }

        string DefaultResultDFormat { get; }

        /// <summary>
        /// These four flags tell callers which upload features a platform offers: original data,
        /// result data, choosing which data to upload, and applying an IUpLoadDataFilter.
        /// </summary>
        bool IsEnableUpLoadOrglD { get; }

        bool IsEnableUpLoadResultD { get; }

        bool IsEnableChooseUpLoadData { get; }

    
        bool IsEnableUseUpLoadFilter { get; }

        #region 按理来说，基于循环的上传应该单独写一个接口，但上传的类型太多了，最后还是写在一起吧
        string CycDataUrl { get; }

        /// <summary>
        /// 上传数据 返回上传状态
        /// </summary>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        Task<QuariLor.CommonExecuteResult<string>> UpLoadToPlatform(UpLoadDataCollection dataCollection);

        #endregion
        #region 用于UI显示上传的信息

        /// <summary>
        /// 根据base64字符串设置界面显示的用户数据
        /// 逻辑是，无UI先创建一个UI，然后加载进行数据设置，设置后直接保存为字符串到数据库
        /// 则界面只是为了生成base64字符串
        /// </summary>
        /// <param name="userDataBase64String"></param>
        ISetArgsView GetSetArgsView(string userDataBase64String);

        /// <summary>
        /// 获取界面配置的参数并转为为base64字符串
        /// </summary>
        /// <returns></returns>
        string GetBase64UserData();

        #endregion
    }

    /// <summary>
    /// 平台参数设置界面
    /// </summary>
    public interface ISetArgsView
    {
        /// <summary>
        /// This view holds a SetPlatformInfoBLL controller, whereas ISetTaskControlPlatformArgsView
        /// holds a TMOSTaskControlPlatformBLL.
        /// </summary>
        OperationBLL.SetPlatformInfoBLL Controller { get; set; }
    }

    /// <summary>
    /// Members are numbered implicitly from CycData = 0 to Instrument = 7, so reordering them
    /// changes their numeric values.
    /// </summary>
    public enum TMOSFileType
    {
        CycData,
        OriginalData,
        StudyPoint,
        Station,
        Team,
        Setting,
        Time,
        Instrument
    }
}

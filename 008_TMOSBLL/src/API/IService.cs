/*
 * Contract for an HTTP-style service: URL and ServiceId identify it, and Action takes the raw
 * request body and returns the response asynchronously. The controllers are settable so they can
 * be supplied before Action runs. DeleteStationService, for example, uses ProjectController and
 * StudyPointController.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Threading.Tasks;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.API
{
    /// <summary>
    /// 基础的服务类
    /// </summary>
    public interface IService
    {
        string URL { get; }

        int ServiceId { get; }

        Task<CommonHttpResponseData> Action(string content);


        IProjectController ProjectController { set; get; }
        ITsConnController TsConnController { set; get; }
        ITaskRunningController TaskRunningController { set; get; }
        IStudyPointController StudyPointController { set; get; }
        IReflectorController ReflectorController { set; get; }
        ITaskController TaskController { set; get; }
        IMsTimeController MsTimeController { set; get; }
        ISettingController SettingController { set; get; }
        ITeamController TeamController { set; get; }
    }
}

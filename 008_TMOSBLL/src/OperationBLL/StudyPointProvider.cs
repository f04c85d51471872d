using System;
using System.Collections.Generic;
using AlveTix;
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 点的提供者
    /// </summary>
    public interface IStudyPointProvider
    {

        /// <summary>
        /// 提供控制点和碎部点
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        List<StudyPoint> ProvideStudyPoints(TMOSProject project,bool forceQueryDb=false);

    
        /// <summary>
        /// 数据库删除了控制点，需要更新选择器列表
        /// </summary>
        event Action<TMOSProject,long> StudyPointDeletedEvent;

        #region 点参增加修改操作

        /// <summary>
        /// 更新测站
        /// </summary>
        /// <param name="project"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        CommonExecuteResult UpdateSt(TMOSProject project, StudyPoint st);
        /// <summary>
        /// 更新点
        /// </summary>
        /// <param name="project"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        CommonExecuteResult UpdateSp(TMOSProject project, StudyPoint sp);

 

        /// <summary>
        /// 新建测站，这个方法在测量之前会进行检验，如果该测站已存在返回错误消息
        /// </summary>
        /// <param name="project"></param>
        /// <param name="st"></param>
        /// <returns></returns>
        CommonExecuteResult<long> AddNewSt(TMOSProject project,StudyPoint st);

        /// <summary>
        /// 新建控制点，这个方法在测量之前会进行检验，如果该测站已存在返回错误消息
        /// </summary>
        /// <param name="project"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        CommonExecuteResult AddNewSP(TMOSProject project,StudyPoint sp);

        /// <summary>
        /// 删除测站
        /// </summary>
        /// <param name="project"></param>
        /// <param name="st"></param>
        /// <param name="isDelete"></param>
        /// <returns></returns>
        bool RemoveSt(TMOSProject project, StudyPoint st,bool isDelete=false);



        /// <summary>
        /// 删除测站
        /// </summary>
        /// <param name="db"></param>
        /// <param name="stationName"></param>
        /// <param name="isDelete"></param>
        void DeleteStation(string db,string stationName,bool isDelete);

        /// <summary>
        /// 更新测站名字
        /// </summary>
        /// <param name="project"></param>
        /// <param name="id"></param>
        /// <param name="newName"></param>
        void UpdateStName(TMOSProject project, long id,string newName);
        #endregion
    }

    /// <summary>
    /// 保存者
    /// </summary>
    public interface IStudySaver
    {
        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="station"></param>
        /// <param name="angledata"></param>
        /// <returns></returns>
        TMOS_DAL.MODEL.StudyPoint AddNew(TMOSProject project, TMOS_DAL.MODEL.StudyPoint station, TsControlor.AngleData angledata);

        /// <summary>
        /// 更新测站
        /// </summary>
        /// <param name="station"></param>
        /// <param name="avgSdData"></param>
        /// <returns></returns>
        bool Update(TMOSProject project, TMOS_DAL.MODEL.StudyPoint station, TsControlor.Model.AvgSdData avgSdData);
    }
}

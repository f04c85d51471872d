/*
 * Extends IStudyPointProvider with edits addressed by a database name string instead of a project:
 * stations and study points are added or updated from raw coordinate and observation values.
 * Points can also be listed, deleted asynchronously, or inserted through AddSpWithOutCheck without
 * the checks that the other add methods make.
 */
using QuariLor;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    public interface IStudyPointController : IStudyPointProvider
    {
        CommonExecuteResult<StudyPoint> AddOrUpdateStation(string db, string stName, double stN, double stE, double stZ, double stH, string tsName, DirMethod dirMethod = DirMethod.Resection);

        List<StudyPoint> GetStations(TMOSProject project);

        /// <summary>
        /// Takes both a new and an old point name, along with N, E and Z coordinates, target
        /// height, the har, va and sd values, a control-point flag and a ReflectorDefine.
        /// </summary>
        CommonExecuteResult<StudyPoint> AddOrUpdateStudyPoint(string db, string newPointName, string oldPointName,
             double n, double e, double z, double targetHeight, double har, double va, double sd, bool isControlPoint,ReflectorDefine reflectorDefine);

        /// <summary>
        /// 删除点的异步的方法
        /// </summary>
        /// <param name="project"></param>
        /// <param name="spName"></param>
        /// <returns></returns>
        System.Threading.Tasks.Task DeleteStudyPointAsync(TMOSProject project, string spName);



        /// <summary>
        /// Looks points up by database name, whereas the inherited ProvideStudyPoints takes a
        /// TMOSProject and a forceQueryDb flag.
        /// </summary>
        List<StudyPoint> GetStudyPoints(string dbName);

        /// <summary>
        /// 强制插入
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="sp"></param>
        /// <returns></returns>
        CommonExecuteResult AddSpWithOutCheck(TMOSProject TMOSProject, StudyPoint sp);
    }
}

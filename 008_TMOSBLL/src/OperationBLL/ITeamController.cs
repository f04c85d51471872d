using System.Collections.Generic;
using TsControlor.BLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using System.ComponentModel;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 小组控制者
    /// </summary>
    public interface ITeamController :ITeamProvider
    { 

        /// <summary>
        /// 增加一个小组
        /// </summary>
        /// <param name="db"></param>
        /// <param name="teamName"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        QuariLor.CommonExecuteResult<TMOS_DAL.MODEL.Team> AddOrUpdate(string db, string teamName, List<string> points);


    }

    /// <summary>
    /// 小组提供者
    /// </summary>
    public interface ITeamProvider
    {

        /// <summary>
        /// 查询所有的小组
        /// </summary>
        /// <returns></returns>
        List<Team> ProvideTeams(TMOSProject TMOSProject);

  
        /// <summary>
        /// 给目前小组增加一个成员
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="PointId"></param>
        /// <returns></returns>
        bool AddPointMember(TMOSProject TMOSProject,string TeamName,long PointId, string PointName);

 
        /// <summary>
        /// 删除一个点
        /// </summary>
        /// <param name="PointId"></param>
        /// <returns></returns>
        bool RemovePointMember(TMOSProject TMOSProject, long PointId);

        /// <summary>
        /// 更新小组设置，只会更新小组名字和点
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        QuariLor.CommonExecuteResult UpdateTeam(TMOSProject TMOSProject,Team team);

    
        /// <summary>
        /// 按名字增加一个测量小组
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="teamName"></param>
        /// <returns></returns>
        QuariLor.CommonExecuteResult<TMOS_DAL.MODEL.Team> AddTeam(TMOSProject TMOSProject, string teamName);

      
        /// <summary>
        /// 增加小组时添加的默认的小组
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="team"></param>
        /// <returns></returns>
        [Description("添加任务的时候添加默认的")]
        QuariLor.CommonExecuteResult AddTeam(TMOSProject TMOSProject, Team team);

       
        /// <summary>
        /// 删除时查杀默认的小组
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="team"></param>
        [Description("删除任务的时候删除默认的")]
        void RemoveTeam(TMOSProject TMOSProject, Team team);
    }

}

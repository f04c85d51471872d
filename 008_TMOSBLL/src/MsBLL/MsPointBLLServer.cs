/*
 * Adapts generic data-access base classes to the service interfaces used by the measurement layer.
 * Each class passes its connection string straight to its base. Where needed, a class adds methods
 * that turn task, cycle, station or point keys into a predicate for a base query. Several classes
 * add nothing beyond the constructor and only pair a base class with its interface. Lookups return
 * a success flag with an out value, except the team lookup, which wraps the model or the base's
 * last exception in a CommonExecuteResult.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// StudyPointbLL的接口,提供测量点组成外延化访问服务
    /// </summary>
    public class studyPointbBLL : StudyPointBLL, IStudyPointBLL
    {
        public studyPointbBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// Hides the base GetModel so callers can look a point up by its ID alone; the predicate
        /// matches on ID and the base supplies the success flag and the model.
        /// </summary>
        public new bool GetModel(long PointId, out StudyPoint Sp)
        {
            return base.GetModel(p=>p.ID == PointId, out Sp);
        }
    }
    public class reflectorDefine_BLL : TMOSReflectorDefineBLL, IReflectorDefine_BLL
    {
        public reflectorDefine_BLL(string db) : base(db)
        {
        }
    }


    /// <summary>
    /// originalDataBLL的接口,提供外延化访问服务
    /// </summary>
    public class originalDataBLL : OriginalDataBLL, IOriginalDataBLL
    {
        public originalDataBLL(string DB) : base(DB)
        {
        }
        /// <summary>
        /// Explicit interface member that forwards the base's most recent exception, so callers
        /// holding only the interface can learn why a call returned false.
        /// </summary>
        Exception IOriginalDataBLL.LastException => base.LastException;
        public bool getMaxCYC(long TaskId, out int maxCyc)
        {
            // Takes the highest cycle number over all rows of the task; the bool says whether the
            // query ran, and maxCyc comes from the base.
            return base.Max(p => p.CYC, p => p.TaskId == TaskId, out maxCyc);
        }
        public bool ListDistinctSt(long TaskId, int Cyc, out List<long> Sts)
        {
            if (base.SelectDistinct(d => d.StationId, d => d.TaskId == TaskId && d.CYC == Cyc, out Sts))
            {
                return true;
            }
            // On a failed query Sts is replaced by an empty list, so a false result never hands
            // callers a null list.
            Sts = new List<long>();
            return false;
        }
#pragma warning disable IDE0060 // 删除未使用的参数
        public bool Delete(long TaskId, int Cyc)
        {
            // Removes the original-data rows of the given task and cycle through the base's
            // predicate overload.
            return Delete(p => p.CYC == Cyc && p.TaskId == TaskId);
        }
        public bool getMaxCh(long TaskId, int Cyc, long stId, out int MaxCh)
        {
            // Highest channel number recorded for one station within one task and cycle.
            return base.Max(c => c.CH, p => p.TaskId == TaskId && p.CYC == Cyc && p.StationId == stId, out MaxCh);
        }
#pragma warning restore IDE0060 // 删除未使用的参数
    }
    /// <summary>
    /// CycInfoBLL的接口,提供外延化访问服务
    /// </summary>
    internal class CYCInfoBLL : CycInfoBLL, ICycInfoBLL
    {
        public CYCInfoBLL(string DB) : base(DB)
        {
        }

        public bool Exist(long TaskId, int Cyc, long StationId)
        {
            // True only when the query succeeds and a matching row exists, so a failed query reads
            // the same as "not found". StationId is compared against the PointId column.
            return base.Exists(t => t.TaskId == TaskId && t.CYC == Cyc && t.PointId == StationId, out bool res) && res;
        }

        public bool Update(long TaskId, int Cyc, long PointId, CycInfo st)
        {
            // Writes st over the rows matched by task, cycle and point.
            return Update(st, t => t.TaskId == TaskId && t.CYC == Cyc && t.PointId == PointId);
        }
    }
    /// <summary>
    /// errorPointBLL的接口,提供外延化访问服务
    /// </summary>
    internal class errorPoint_BLL : ErrorPointBLL, IErrorPoint_BLL
    {
        public errorPoint_BLL(string DB) : base(DB)
        {
        }
    }
    /// <summary>
    /// warnDataBLL的接口,提供外延化访问服务
    /// </summary>
    internal class warmData_BLL : WarmDataBLL, IWarmData_BLL
    {
        public warmData_BLL(string DB) : base(DB)
        {
        }


    }
    /// <summary>
    /// teamBLL的接口,提供外延化访问服务
    /// </summary>
    internal class team_BLL : TeamBLL, ITeam_BLL
    {
        public team_BLL(string DB) : base(DB)
        {
        }

        public new CommonExecuteResult<Team> GetModel(string TeamName)
        {
            if (!base.GetModel(TeamName, out Team tm))
            {
                // On a failed lookup the result carries no model and holds the base's last
                // exception, so callers test the result instead of an out value.
                return new CommonExecuteResult<Team>()
                {
                    InnerException = base.LastException
                };
            }
            return new CommonExecuteResult<Team>(tm);
        }
    }
    /// <summary>
    /// TMOSSettingBLL的接口,提供外延化访问服务
    /// </summary>
    internal class TMOSSettingBLL_ : TMOSSettingBLL, ITMOSSettingBLL
    {
        public TMOSSettingBLL_(string DB) : base(DB)
        {
        }


    }
    /// <summary>
    /// dateTaskBLL_的接口,提供外延化访问服务
    /// </summary>
    internal class dateTask_BLL : DateTaskBLL, IDateTask_BLL
    {
        public dateTask_BLL(string DB) : base(DB)
        {
        }
    }
}

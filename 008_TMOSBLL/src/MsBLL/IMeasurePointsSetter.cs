/*
 * Setup contracts for measurement runs: choose instruments for a fixed multi-station task, set up
 * a multi-station flow task, select a BC cycle for a station, and initialize measure points.
 */
using QuariLor;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IMulStFixTaskOwner
    {
        Task<CommonExecuteResult<List<TaskInstrument>>> SetMulStFixTaskInstru(TMOSProject Project, TMOSTask Task);
    }

    public interface IMutStFlowTaskOwner
    {
        Task<CommonExecuteResult> SetMulStFlowTask(TMOSProject TMOSProject, TMOSTask Task);
    }

    public interface ISigleStBcOwner
    {
        /// <summary>
        /// The chosen cycle number comes back as an int inside the result, so a failure carries no
        /// cycle.
        /// </summary>
        Task<CommonExecuteResult<int>> SelectBCCyc(TMOSProject Project, TMOSTask Task, StudyPoint station);
    }

    public interface IMeasurePointsSetter
    {
        CommonExecuteResult InitialMeasurePoints();
    }
}

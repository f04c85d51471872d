/*
 * Read-only callbacks for per-cycle outcomes, each given the project, task and cycle number. They
 * cover a failed send of the newest cycle, a failed cycle calculation, abnormal control points
 * checked and excluded, and important messages.
 */
using System;
using System.Collections.Generic;
using QuariLor;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
namespace TMOS_BLL.MsBLL
{
    public interface IOneCycHandleNoticefyListener
    {
        Action<TMOSProject, TMOSTask, int, CommonExecuteResult> ListenNewestCycSendFail { get; }

        Action<TMOSProject, TMOSTask, int, CommonExecuteResult> ListenCycCulFail { get; }

        Action<TMOSProject, TMOSTask, int, List<HandleAfterMsOneCyc.AbNormalCpInfo>> ListenCheckAndExcludeCp { get; }

        Action<TMOSProject, TMOSTask, int, string> ListenImportanceMsg { get; }
    }
}

/*
 * View-model state for one station member: progress, task name, display name and state text. It
 * also holds the operator it controls, a method that raises change notifications for every
 * property, and log text selected by type.
 */
using System;
using System.Windows.Threading;
using TMOS_BLL.MsBLL;
using TsControlor.Model;
using TsControlor;
using TMOS_BLL.Model.ViewModel;
using MathNet.Numerics.Distributions;


namespace TMOS_BLL.Model.ViewModel
{
    public interface IOneStMemberState
    {
        int ProgressPrecentage { get;  }
                        
        String TaskName { get; }

        string Name { set; get; }

        string State { set; get; }

        IMsOperator Operator { set; get; }

        void RisAllPropertiesChanged();

        string GetLogBuffer(TsControlor.BLL.DeformationMonitoring.LogType logType);
    }
}

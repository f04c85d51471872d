/*
 * Holds one station's or task's displayed status, a progress percentage and a status text, each
 * raising a property-change notification when set. ProjectName and TaskName are read through
 * Operator on every access, so they need an operator with a current project and task.
 */
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class BaseOneStMemberState : TMOSMsgBroadcaster
    {
        private string stateMsg;

        public BaseOneStMemberState(IMsOperator op)
        {
            this.Operator = op;
        }

        private int progressPrecentage = 0;

        public int ProgressPrecentage
        {
            get { return progressPrecentage; }
            set
            {
                progressPrecentage = value;
                risPropertyChanged(nameof(ProgressPrecentage));
            }
        }

        public string Name { get; set; }

        public IMsOperator Operator { get; set; }

        public string State
        {
            get { return stateMsg; }
            set
            {
                stateMsg = value;
                risPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// A full refresh names only State; OneStMemberState adds ProgressPrecentage.
        /// </summary>
        public override void RisAllPropertiesChanged() => risPropertiesChanged(nameof(State));

        public string ProjectName => Operator.CurrentProject.ProjectName;

        public string TaskName => Operator.Task.TaskName;
    }
}

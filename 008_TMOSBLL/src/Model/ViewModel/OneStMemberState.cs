/*
 * Presents a single-station manager as a display state whose Name is the instrument name, the key
 * BaseMulStState uses to route measurement events. Lines from the manager's logger are re-raised
 * through OnLogAddEvent with this state as sender, and that subscription is removed when the
 * manager raises OnClosing.
 */
using System;
using TMOS_BLL.MsBLL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class OneStMemberState:BaseOneStMemberState, IOneStMemberState
    {
        private readonly SingleStStateManager Op;

        public OneStMemberState(SingleStStateManager op):base(op)
        {
            this.Op = op;
            Name = op.SingleStAutoManager.GetInstrumentName();
            op.MsLogger.LogAppendEvent += LogAddEvent;
            op.OnClosing += Op_OnClosing;
        }

        private void Op_OnClosing(SingleStStateManager obj)
        {
            obj.OnClosing -= Op_OnClosing;
            if (obj.MsLogger != null)
            {
                obj.MsLogger.LogAppendEvent-=LogAddEvent;
            }
        }

        public event Action<IOneStMemberState, string, LogType> OnLogAddEvent;

        protected void LogAddEvent(IMsLogger sender, string msg, LogType logType)
        {
            OnLogAddEvent?.Invoke(this, msg, logType);
        }

        public override void RisAllPropertiesChanged()
        {
            base.RisAllPropertiesChanged();
            risPropertyChanged(nameof(ProgressPrecentage));
        }

        public string GetLogBuffer(LogType logType)
        {
            // Reads the logger's current buffer, as replayed when this station becomes selected.
            return Op.MsLogger.GetBufferString(logType);
        }
    }
}

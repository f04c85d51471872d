/*
 * Adds a short history of completed point observations to the multi-station state. After the base
 * handling of each measurement message, a point-finished message fetches that station's latest
 * observation, stores it in Dt and passes it with the station to AddOriginalData. Dt is emptied
 * once it holds more than 30 entries, so at most 31 are kept.
 */
using System;
using System.Collections.Generic;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using TsControlor.BLL.DeformationMonitoring;

namespace TMOS_BLL.Model.ViewModel
{
    public class MulStState : BaseMulStState
    {
        public Action<MulStState, IOneStMemberState, OriginalData> AddOriginalData { get; set; }
        public List<OriginalData> Dt { get; } = new List<OriginalData>();

         public MulStState(MulStFixOperator op) : base(op)
        {
          
        }

        /// <summary>
        /// 显示当前的观测状态
        /// </summary>
        protected override void DisplayMeasureMessage(BaseSingleStManager arg1, (UIMeasureMessage, string) arg2)
        {
            // The base method handles its own codes, so the state is looked up again here by
            // instrument name.
            base.DisplayMeasureMessage(arg1, arg2);
            //额外处理
            SingleStAutoManager singleStAutoManager = (SingleStAutoManager)arg1;
            string Name = singleStAutoManager.GetInstrumentName();
            foreach (IOneStMemberState state in StationStates)
            {
                if (state.Name != Name)
                {
                    continue;
                }

                UIMeasureMessage MSG = arg2.Item1;
                switch (MSG)
                {
                    case UIMeasureMessage.OnePointMsFinish:
                        if (Dt.Count > 30)
                        {
                            Dt.Clear();
                        }
                        OriginalData OriginalData=singleStAutoManager.GetLastestOrglData();
                        // A null observation is neither stored nor forwarded.
                        if(OriginalData!= null)
                        {
                            Dt.Add(OriginalData);
                            // The observation is sent with the station that measured it.
                            AddOriginalData?.Invoke(this, state, OriginalData);

                        }
                        return;
                    default:
                        return;
                }
              
            }
        }

        protected override void OnClose()
        {
            base.OnClose();
            // Dropped after the base cleanup, so the view stops receiving observations once the
            // operator closes.
            AddOriginalData = null;
        }
    }
}

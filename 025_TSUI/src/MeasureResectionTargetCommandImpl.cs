/*
 * Wraps the measurement of one resection target as a WPF command. Execute takes a ResectionTarget,
 * asks the BLL to measure it with TotalStation, then turns the instrument to the chosen target's
 * approximate angles. TotalStation must be assigned before execution, otherwise Execute does
 * nothing. Measurement or turn errors go to MsgBroadCaster.
 */
using System;
using System.Linq;
using System.Windows.Input;
using TMOS_TsControl.BLL.Resection;
using QuariLor;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using QuariLor.TraverseNet;
using TsControlor.Manager;
using QuataLor.Async;
using TsControlor.CMD;

namespace TSUI
{
    /// <summary>
    /// 测量后方交会目标Command实现
    /// </summary>
    public class MeasureResectionTargetCommandImpl : ICommand
    {
        public TSComunicationManager TotalStation { get; set; }
        BaseResectionBLL<BaseCsPoint> BLL { get; set; }
        public Action<string> MsgBroadCaster { get; set; }
        public MeasureResectionTargetCommandImpl(BaseResectionBLL<BaseCsPoint> bLL, Action<string> msgBroadCaster)
        {
            BLL = bLL;
            MsgBroadCaster = msgBroadCaster;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The command is always enabled. Execute itself ignores calls that have no instrument
            // or a non-ResectionTarget parameter.
            return true;
        }
        public async void Execute(object parameter)
        {
            if (TotalStation == null) return;
            var target = parameter as ResectionTarget;
            if (target == null)
            {
                return;
            }
            var res = await BLL.MeasureResectionTarget(TotalStation, target, target.Reflector);
            if (!res.IsSuccess)
            {
                MsgBroadCaster?.Invoke(res.ErrorMessage);
                return;
            }
            BLL.SelectHjTargetPoint = res.Content;
            // If the measured point is missing or not chosen, this falls back to the first
            // SearchDates entry that has dAvgVar <= 0, a non-zero ApproVarPosition and IsChoosed
            // set.
            if (BLL.SelectHjTargetPoint == null || !BLL.SelectHjTargetPoint.IsChoosed)
            {
                BLL.SelectHjTargetPoint = BLL.SearchDates.FirstOrDefault(s => s.dAvgVar <= 0 && s.ApproVarPosition != 0 && s.IsChoosed);
            }
            if (BLL.SelectHjTargetPoint == null) return;
            // The turn operation is disposed once its awaited result is checked, whether it
            // succeeded or failed.
            using (var opt = TotalStation.TurnPositionAsync(BLL.SelectHjTargetPoint.ApproHarPosition, BLL.SelectHjTargetPoint.ApproVarPosition, 10000))
            {
                var turnRes = await opt.Start();
                if (!turnRes.IsSuccess)
                {
                    MsgBroadCaster?.Invoke(turnRes.ErrorMessage);
                    return;
                }
            }
        }
    }
}

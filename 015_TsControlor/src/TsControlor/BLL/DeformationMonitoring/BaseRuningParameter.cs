/*
 * Holds the mutable state of one total-station monitoring run: consecutive failure and overflow
 * counters, buffers of measured values and points, the current target and point, the channel and
 * reflector in use, and a pause flag. The settings object comes in through the constructor.
 * Changes can be announced through risPropertyChanged to any PropertyChanged subscribers. Dispose
 * empties the buffers and nulls the references so the object holds no data afterwards.
 */
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TsControlor.BLL.DeformationMonitoring;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    public class BaseRuningParameter : INotifyPropertyChanged
    {
        /// <summary>
        /// 全站仪工作状态（正常、发生故障等）
        /// </summary>
        public const string MS_STATE = "MsState";

        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(String Prop)
        {
            // The null-conditional call makes this a no-op when nobody subscribes, which is also
            // the case after Dispose has cleared the event.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Prop));
        }

        /// <summary>
        /// 置空成员变量
        /// </summary>
        public void Dispose()
        {
            // The lists are get-only, so they are cleared in place rather than replaced; the same
            // instances stay usable after Dispose.
            SdDataBuffer.Clear();

            MeasurePointBuf.Clear();
            MeasurePoints.Clear();

            Target = null;
            MeasuringPoint = null;

            TMOSSetting = null;

            // Assigning null to the event field drops every attached handler at once.
            PropertyChanged = null;

            // After Dispose this is null, not the reflectorless default, so code reading it
            // afterwards must handle null.
            CurrentReflector = null;
        }

        /// <summary>
        /// 仪器未捕获到目标连续计数
        /// </summary>
        public int TargetNotFoundTimes { get; set; }
        /// <summary>
        /// 仪器无应答连续计数
        /// </summary>
        public int InstrumentNoResponseTimes { get; set; }
        
        public double Var { get; set; }
        public double Har { get; set; }

        /// <summary>
        /// 测量标志值的缓存
        /// </summary>
        public List<SDdata> SdDataBuffer { get; } = new List<SDdata>();

        /// <summary>
        /// 测量原始点或者测量点（如坐标）的缓存
        /// </summary>
        public List<IOriginalData> MeasurePointBuf { get; } = new List<IOriginalData>();
        /// <summary>
        /// 测量过程中使用的测量点
        /// </summary>
        public List<ITMOSMeasurePoint> MeasurePoints { get; } = new List<ITMOSMeasurePoint>();

        /// <summary>
        /// 当前正在使用的频道 0-49
        /// </summary>
        public int MeasuringCH { get; set; } = 0;

        /// <summary>
        /// Starts as reflectorless until another reflector is assigned.
        /// </summary>
        public ReflectorDefine CurrentReflector { get; set; } = new ReflectorDefine() { RefressType = ReflectorType.REFLECTORLESS };

        /// <summary>
        /// 测量过程是否暂停，已完成初始化待用户确认、设定垂直角范围超限、扫码失败、读码失败；
        /// 如果为True，则大测量循环不执行其它代码，一直到用户更改为False为止
        /// </summary>
        public bool IsPausingAndWaitForGoon { get; set; } = false;

        public bool ForceSetReflectorOneTime { get; set; } = false;

        public int SetPositionTimes { get; set; } = 0;

        public BaseRuningParameter(BaseTsMsSetting TMOSSetting)
        {
            // Only the settings are taken here; every other member starts from its initializer or
            // type default.
            this.TMOSSetting = TMOSSetting;
        }

        /// <summary>
        /// 全站仪参数变量
        /// </summary>
        public BaseTsMsSetting TMOSSetting { get; set; }

        public int _2COverFlowTimes { get; set; }
        public int LRdSdOverFlowTimes { get; set; }

        public int SdOverFlowTimes { get; set; }

        /// <summary>
        /// 半测回测量中出现2C超限并且MS_OverFlowStrategy=Ignore 的次数
        /// </summary>
        public int HalfChRegZeroOverFlowTimes { get; set; }

        /// <summary>
        /// 半测回中的超限数据重测次数，以防出现死循环
        /// </summary>
        public int ReMsHalfChTimes { get; set; }

        public int RDifOverFlowTimes { get; set; }
        /// <summary>
        /// 当前正在测量的目标点。在Target为空时，说明当前所有的目标点测量完成，如果MsTimesPerCircle>1，则可以转到测量起始点
        /// </summary>
        public ITMOSMeasurePoint Target { get; set; }

        /// <summary>
        /// 当前正在测量的目标点。在MeasuringPoint为空时，说明当前的目标点测量完成，可以转到下一个目标点，并指定MeasuringPoint
        /// </summary>
        public IOriginalData MeasuringPoint { get; set; }  

    }
}

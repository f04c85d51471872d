/*
 * Edits the power-controller settings of one instrument during station setup and writes them back
 * to it. Assigning PowerControlor copies the instrument's values into the notifying properties and
 * picks the matching plug-in from PowerControls by name. Callers then change those properties, and
 * Save copies them back onto the same Instrument object. PowerControls is filled once in the
 * constructor, so the plug-in lookup in the PowerControlor setter always runs against the loaded
 * list.
 */
using QuariLor;
using AlveTix.OtherModel;
using System.Linq;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    ///  设站期间的电源控制器使用情况
    /// </summary>
    public class SetPowerControlBLL : MsgBroadcaster
    {
        /// <summary>
        /// The instrument whose settings are being edited. Save writes into this object, so it must
        /// be assigned before Save is called.
        /// </summary>
        private Instrument powerControlor;
        /// <summary>
        /// 要进行电源控制的仪器
        /// </summary>
        public Instrument PowerControlor
        {
            get { return powerControlor; }
            set
            {
                // The values go through the property setters, so a notification is raised only for
                // values that differ from the current ones. MaxTrySetPoonTime and PoonWhileConnect
                // are the exception: their setters always notify.
                powerControlor = value;
                //重新设定了电源控制器应该同时修改里面的状态
                PONTimesEach = value.PONTimesEach;
                PONInterval = value.PONInterval;
                PONTimes = value.PONTimes;
                PowerControl = value.PowerControl;
                ReceiveTimeOut = value.ReceiveTimeOut;
                MaxTrySetPoonTime = value.MaxTrySetPoonTime;
                PoonWhileConnect = value.PoonWhileConnect;
                // FirstOrDefault gives null when no loaded plug-in has the instrument's
                // PowerControlName. SelectPowerControl is then null, and Save leaves the stored
                // name unchanged.
                SelectPowerControl = PowerControls.FirstOrDefault(t => t.Name == value.PowerControlName);
            }
        }

        /// <summary>
        /// This default and the ones below apply only until PowerControlor is assigned, because the
        /// setter then overwrites them.
        /// </summary>
        private int receiveTimeOut = 45;
        /// <summary>
        /// 接收超时毫秒
        /// </summary>
        public int ReceiveTimeOut
        {
            get { return receiveTimeOut; }
            set
            {
                if (receiveTimeOut != value)
                {
                    receiveTimeOut = value;
                    risPropertyChanged("ReceiveTimeOut");
                }
            }
        }

        private bool powerControl;
        /// <summary>
        /// 是否使用电源控制器
        /// </summary>
        public bool PowerControl
        {
            get { return powerControl; }
            set
            {
                if (powerControl != value)
                {
                    powerControl = value;
                    risPropertyChanged("PowerControl");
                }
            }
        }

        private int pONTimesEach = 3;
        /// <summary>
        /// 每次开关机测试次数
        /// </summary>
        public int PONTimesEach
        {
            get { return pONTimesEach; }
            set
            {
                if (pONTimesEach != value)
                {
                    pONTimesEach = value;
                    risPropertyChanged("PONTimesEach");
                }
            }
        }

        /// <summary>
        /// 开关机间隔
        /// </summary>
        private int pONInterval = 300;
        public int PONInterval
        {
            get { return pONInterval; }
            set
            {
                if (pONInterval != value)
                {
                    pONInterval = value;
                    risPropertyChanged("PONInterval");
                }
            }
        }




        private int pONTimes = 3;
        /// <summary>
        /// 开关机次数
        /// </summary>
        public int PONTimes {
            get { return pONTimes; }
            set {  if(pONTimes!=value)
                {
                    pONTimes = value;
                    risPropertyChanged("PONTimes");
                }
            }
        }

        private int maxTrySetPoonTime = 10;
        /// <summary>
        /// 最大开机尝试次数
        /// </summary>
        public int MaxTrySetPoonTime
        {
            get { return maxTrySetPoonTime; }
            // This setter has no equality check, so assigning the current value still raises a
            // notification. The PoonWhileConnect setter behaves the same way.
            set
            {
                maxTrySetPoonTime = value;
                risPropertyChanged("MaxTrySetPoonTime");
            }
        }

        private bool poonWhileConnect = true;
        /// <summary>
        /// 是否启用电源控制器打开仪器等待超时后尝试连接
        /// </summary>
        public bool PoonWhileConnect
        {
            get { return poonWhileConnect; }
            set
            {
                poonWhileConnect = value;
                risPropertyChanged("PoonWhileConnect");
            }
        }

        /// <summary>
        /// 是否使用电源计控制器对话框
        /// </summary>
        public bool IsEnableShowSettingUI { get; set; } = false;

        /// <summary>
        /// Private field set only at construction and exposed read-only, so bindings to
        /// PowerControls keep seeing the same list.
        /// </summary>
        private System.Collections.Generic.List<IPowerControl> powerControls = new System.Collections.Generic.List<IPowerControl>();
        public System.Collections.Generic.List<IPowerControl> PowerControls
        {
            get { return powerControls; }
        }

        private IPowerControl selectPowerControl;

        public IPowerControl SelectPowerControl
        {
            get { return selectPowerControl; }
            set
            {
                selectPowerControl = value;
                risPropertyChanged("SelectPowerControl");
                // A null selection leaves IsEnableShowSettingUI at its previous value. The
                // notification is raised by hand because the auto-property does not raise one
                // itself.
                if (value != null)
                {
                    IsEnableShowSettingUI = value.IsEnableShowSettingUI;
                    risPropertyChanged("IsEnableShowSettingUI");
                }
            }
        }


        public SetPowerControlBLL()
        {
            // Collects the IPowerControl instances that PlugInTool finds under the application
            // base directory, using the file patterns in Config.CoreDllPatterns.
            var powers = PlugInTool.GetInstances<IPowerControl>(System.AppDomain.CurrentDomain.BaseDirectory, Config.CoreDllPatterns);
            powerControls.AddRange(powers);
        }

        /// <summary>
        /// 保存仪器的电源控制设定
        /// </summary>
        /// <returns>保存结果</returns>
        public bool Save()
        {
            // Copies each edited value back onto the Instrument object. Nothing is stored
            // elsewhere here, and the method returns true in every case.
            PowerControlor.PONTimesEach = PONTimesEach;
            PowerControlor.PONInterval = PONInterval;
            PowerControlor.PONTimes = PONTimes;
            PowerControlor.PowerControl = PowerControl;
            PowerControlor.PoonWhileConnect = PoonWhileConnect;
            PowerControlor.ReceiveTimeOut = ReceiveTimeOut;
            PowerControlor.MaxTrySetPoonTime = MaxTrySetPoonTime;

            // When no plug-in is selected, the instrument keeps the PowerControlName it already
            // had.
            if (SelectPowerControl!=null)
            {
                PowerControlor.PowerControlName = SelectPowerControl.Name;
            }

            return true;
        }

    }
}

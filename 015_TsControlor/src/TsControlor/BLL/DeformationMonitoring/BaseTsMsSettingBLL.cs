/*
 * Holds an editable working copy of one measurement settings record for UI binding. Each threshold
 * and option is a notifying property over a backing field that has a default value. Selecting a
 * record through SelectedSetting copies its values into these properties, and SetValue writes them
 * back into a record. Derived classes supply the built-in records through GetDefaultSettings, and
 * those records decide whether editing is allowed. Setting Grade fills a group of thresholds from
 * a preset chosen by its position in Grades, and changing dN, dE or dZ recomputes dSD.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    /// <summary>
    /// 全站仪监测设置
    /// </summary>
    public abstract class BaseTsMsSettingBLL<T> : MsgBroadcaster where T : BaseTsMsSetting, new()
    {
        /// <summary>
        /// Called on every non-null selection. Records are matched only by Name, so a user record
        /// that shares a default's name is treated as read-only.
        /// </summary>
        protected abstract List<T> GetDefaultSettings();

        /// <summary>
        /// Available records; nothing in this class adds to or removes from it.
        /// </summary>
        public ObservableRangeCollection<T> SettingLists { get; } = new ObservableRangeCollection<T>();

        private bool autoPause = false;
        public bool AutoPause
        {
            get
            {
                return autoPause;
            }
            set { base.Set(ref autoPause, value); }
        }

        private int hdReadingDiff = 1;
        public int HdReadingDiff
        {
            get { return hdReadingDiff; }
            set { base.Set(ref hdReadingDiff, value); }
        }

        /// <summary>
        /// The three components each start at 10, which agrees with the initial value of dsD.
        /// </summary>
        int dn = 10;
        /// <summary>
        /// A change recomputes dSD as the truncated length of the vector (dN, dE, dZ) before dN's
        /// own notification is raised. For example, 3, 4, 12 gives sqrt(169) = 13, and 1, 1, 1
        /// gives 1.73, stored as 1. Assigning the current value does nothing.
        /// </summary>
        public int dN
        {
            get { return dn; }
            set
            {
                if (this.dn != value)
                {
                    this.dn = value;
                    this.dSD = (int)Math.Sqrt((this.dN * this.dN + this.dE * this.dE + this.dZ * this.dZ));
                    this.risPropertyChanged("dN");
                }
            }
        }

        int de = 10;
        /// <summary>
        /// Same recalculation as dN, so any dSD entered by hand is overwritten whenever this
        /// component changes.
        /// </summary>
        public int dE
        {
            get { return de; }
            set
            {
                if (this.de != value)
                {
                    this.de = value;
                    this.dSD = (int)Math.Sqrt((this.dN * this.dN + this.de * this.de + this.dZ * this.dZ));
                    this.risPropertyChanged("dE");
                }
            }
        }

        int dz = 10;
        /// <summary>
        /// Same recalculation as dN and dE; every component change replaces dSD.
        /// </summary>
        public int dZ
        {
            get { return dz; }
            set
            {
                if (this.dz != value)
                {
                    this.dz = value;
                    this.dSD = (int)Math.Sqrt((this.dN * this.dN + this.dE * this.dE + this.dz * this.dz));
                    this.risPropertyChanged("dZ");
                }
            }
        }

        private bool isOnlyCheckSd = false;
        public bool IsOnlyCheckSd
        {
            get { return isOnlyCheckSd; }
            set
            {
                base.Set(ref isOnlyCheckSd, value);
            }
        }

        /// <summary>
        /// Starts as (int)sqrt(300) = 17, the length the three default components of 10 produce.
        /// </summary>
        int dsD = (int)Math.Sqrt(10.0 * 10 + 10.0 * 10 + 10.0 * 10);
        /// <summary>
        /// Can be set directly, but the next change to dN, dE or dZ replaces it with the computed
        /// length.
        /// </summary>
        public int dSD
        {
            get { return this.dsD; }
            set { base.Set(ref dsD, value); }
        }

        private bool enableEdit = false;
        /// <summary>
        /// Recomputed on each non-null selection: it is true only when the record's Name is absent
        /// from the default records.
        /// </summary>
        public bool EnableEdit
        {
            get { return enableEdit; }
            set { base.Set(ref enableEdit, value); }
        }

        T selectedSsetting = null;
        public T SelectedSetting
        {
            get { return selectedSsetting; }
            set
            {
                this.selectedSsetting = value;
                // Raised before the null check, so bindings are notified even when the selection
                // is cleared.
                this.risPropertyChanged("SelectedSetting");
                // With null, every other property keeps its previous value.
                if (value == null)
                { return; }
                // The components are assigned first, and each change recomputes dSD; the record's
                // stored dSD is applied further down and wins.
                this.dN = value.dN;
                this.dE = value.dE;
                this.dZ = value.dZ;

                // The record's DoubleC maps to _2C here and back again in SetValue.
                this._2C = value.DoubleC;

                this.AutoPause = value.AutoPause;

                this.HarReadingDiff = value.HarReadingDiff;

                this.VarReadingDiff = value.VarReadingDiff;

                this.SdReadingDiff = value.SdReadingDiff;

                this.IndexError = value.IndexError;

                this.HalfChRegZeroDiff = value.HalfChRegZeroDiff;

                this.BetweenCh2CDiff = value.BetweenCh2CDiff;

                this.BetweenChRegZeroDiff = value.BetweenChRegZeroDiff;

                this.BetweenChIndexErrorDiff = value.BetweenChIndexErrorDiff;

                this.BetweenChSdDiff = value.BetweenChSdDiff;

                this.GetSdTimes = value.GetSdTimes;

                // CheckPOON is loaded before RestartCycAndInstruWhileNoResponse and
                // CloseInstrument. Their setters force it true, so a record with either flag on
                // always ends up with CheckPOON true here, even if the record stored false.
                this.CheckPOON = value.CheckPOON;

                this.IsGrossErrorCheck = value.IsGrossErrorCheck;

                this.MaxGrossErrorOverFlowTimes = value.MaxGrossErrorOverFlowTimes;

                // Restores the record's dSD after the component setters recomputed it. It is
                // assigned again below with the same value.
                this.dSD = value.dSD;

                this.HdReadingDiff = value.HdReadingDiff;
                // Built-in records stay locked, while user records open for editing.
                EnableEdit = !GetDefaultSettings().Exists(v => v.Name == value.Name);
                this.AutoPause = value.AutoPause;

                this.ReSearchTime = value.ReSearchTime;

                this.dSD = value.dSD;

                this.RestrictCycMsTime = value.RestrictCycMsTime;

                this.MaxCycMsTime = value.MaxCycMsTime;

                this.TurningAngleRegis = value.TurningAngleRegis;

                this.PowerOffAllowInterval = value.PowerOffAllowInterval;

                this.RestartCycAndInstruWhileNoResponse = value.RestartCycAndInstruWhileNoResponse;

                this.InstruMaxNoResponseTime = value.InstruMaxNoResponseTime;

                this.CpExtraReSearchTime = value.CpExtraReSearchTime;

                this.CpExtraMsTime = value.CpExtraMsTime;

                this.IsHdGrossErrorCheck = value.IsHdGrossErrorCheck;

                this.ReSearchInterval = value.ReSearchInterval;

                this.IgnoreSomeTsWarning = value.IgnoreSomeTsWarning;

                this.CloseInstrument = value.CloseInstrument;

                this.AlwaysCW = value.AlwaysCW;

                this.AutoUpdateStudyPoint = value.AutoUpdateStudyPoint;

                this.PowerOffIntervalWhileNoResponse = value.PowerOffIntervalWhileNoResponse;

                this.IsOnlyCheckSd = value.IsOnlyCheckSd;

                this.AutoShutDowATRMode = value.AutoShutDowATRMode;

                // PauseWhileOverFlow is neither loaded here nor written by SetValue, so it keeps
                // whatever value was last set on this object.
                this.LRdSd = value.LRdSd;
                // IsSkipAtFirstError is an auto-property with no notification, so its change is
                // raised by hand right after.
                this.IsSkipAtFirstError = value.IsSkipAtFirstError;
                risPropertyChanged(nameof(IsSkipAtFirstError));

            }
        }

        /// <summary>
        /// The backing defaults below are what a new instance shows until a record is selected.
        /// </summary>
        int cpExtraReSearchTime = 3;
        /// <summary>
        /// 测量超限重新搜索时间
        /// </summary>
        public int CpExtraReSearchTime
        {
            get
            {
                return cpExtraReSearchTime;
            }
            set { base.Set(ref cpExtraReSearchTime, value); }
        }

        /// <summary>
        /// Plain auto-property: assigning it anywhere outside SelectedSetting raises no change
        /// notification.
        /// </summary>
        public bool IsSkipAtFirstError { get; set; } = false;

        int powerOffIntervalWhileNoResponse = 1;
        /// <summary>
        /// 无响应情况下 开关机间隔时间
        /// </summary>
        public int PowerOffIntervalWhileNoResponse
        {
            get { return this.powerOffIntervalWhileNoResponse; }
            set { base.Set(ref powerOffIntervalWhileNoResponse, value, nameof(PowerOffIntervalWhileNoResponse)); }
        }

        int instruMaxNoResponseTime = 10;

        /// <summary>
        /// 仪器无响应时重新开机开始监测 时间
        /// </summary>
        public int InstruMaxNoResponseTime
        {
            get { return this.instruMaxNoResponseTime; }
            set { base.Set(ref instruMaxNoResponseTime, value, nameof(InstruMaxNoResponseTime)); }
        }

        bool restartCycAndInstruWhileNoResponse = false;
        /// <summary>
        /// 仪器没响应时自动重新开始监测过程
        /// </summary>
        public bool RestartCycAndInstruWhileNoResponse
        {
            get
            {
                return restartCycAndInstruWhileNoResponse;
            }
            // Turning this on also turns CheckPOON on; turning it off leaves CheckPOON unchanged.
            set
            {
                base.Set(ref restartCycAndInstruWhileNoResponse, value);
                if (value)
                {
                    this.CheckPOON = true;
                }
            }
        }

        bool ignoreSomeTsWarning = true;
        public bool IgnoreSomeTsWarning
        {
            get { return ignoreSomeTsWarning; }
            set { base.Set(ref ignoreSomeTsWarning, value); }
        }

        int cpExtraMsTime = 1;
        /// <summary>
        /// 测量超限后额外的复测次数
        /// </summary>
        public int CpExtraMsTime
        {
            get { return cpExtraMsTime; }
            set { base.Set(ref cpExtraMsTime, value); }
        }

        bool isHdGrossErrorCheck = true;
        public bool IsHdGrossErrorCheck
        {
            get { return isHdGrossErrorCheck; }
            set { base.Set(ref isHdGrossErrorCheck, value); }
        }

        bool chaoXianPause = false;
        /// <summary>
        /// The backing field has a different name from the property. Neither SelectedSetting nor
        /// SetValue touches it.
        /// </summary>
        public bool PauseWhileOverFlow
        {
            get { return chaoXianPause; }
            set { base.Set(ref chaoXianPause, value); }
        }

        bool closeInstrument = false;
        public bool CloseInstrument
        {
            get { return closeInstrument; }
            // As with RestartCycAndInstruWhileNoResponse, true forces CheckPOON true and false
            // leaves it alone.
            set
            {
                base.Set(ref closeInstrument, value);
                if (value)
                {
                    this.CheckPOON = true;
                }
            }
        }

        bool alwaysCW = false;
        public bool AlwaysCW
        {
            get { return alwaysCW; }
            set { base.Set(ref alwaysCW, value); }
        }

        bool autoUpdateStudyPoint = false;
        public bool AutoUpdateStudyPoint
        {
            get { return autoUpdateStudyPoint; }
            set { base.Set(ref autoUpdateStudyPoint, value); }
        }

        int powerOffAllowInterval = 30;
        /// <summary>
        /// 开关机时间
        /// </summary>
        public int PowerOffAllowInterval
        {
            get { return powerOffAllowInterval; }
            set { base.Set(ref powerOffAllowInterval, value); }
        }

        double turningAngleRegis = 1;
        /// <summary>
        /// 重搜结束条件
        /// </summary>
        public double TurningAngleRegis
        {
            get { return turningAngleRegis; }
            set { base.Set(ref turningAngleRegis, value); }
        }

        int maxCycMsTime = 30;
        public int MaxCycMsTime
        {
            get { return maxCycMsTime; }
            set { base.Set(ref maxCycMsTime, value); }
        }

        bool restrictCycMsTime = false;
        /// <summary>
        /// 测量超时
        /// </summary>
        public bool RestrictCycMsTime
        {
            get { return restrictCycMsTime; }
            set { base.Set(ref restrictCycMsTime, value); }
        }

        int reSearchInterval = 6;
        public int ReSearchInterval
        {
            get { return reSearchInterval; }
            set { base.Set(ref reSearchInterval, value); }
        }

        int reSearchTime = 3;
        public int ReSearchTime
        {
            get { return reSearchTime; }
            set { base.Set(ref reSearchTime, value); }
        }

        private bool isGrossErrorCheck = true;
        public bool IsGrossErrorCheck
        {
            get { return isGrossErrorCheck; }
            set { base.Set(ref isGrossErrorCheck, value); }
        }


        int maxGrossErrorOverFlowTimes = 3;

        public int MaxGrossErrorOverFlowTimes
        {
            get { return maxGrossErrorOverFlowTimes; }
            set { base.Set(ref maxGrossErrorOverFlowTimes, value); }
        }

        //2c较差阈值
        int _2c = 15;
        public int _2C
        {
            get
            {
                return _2c;
            }
            set { base.Set(ref _2c, value); }
        }

        //指标差较差阈值
        int indexError = 15;
        public int IndexError
        {
            get { return indexError; }
            set { base.Set(ref indexError, value); }
        }

        double lRdSd = 1;
        public double LRdSd
        {
            get { return lRdSd; }
            set { base.Set(ref lRdSd, value); }
        }

        //单测回水平方向较差阈值
        int halfChRegZeroDiff = 5;
        public int HalfChRegZeroDiff
        {
            get { return halfChRegZeroDiff; }
            set { base.Set(ref halfChRegZeroDiff, value); }
        }

        //测回间水平方向较差阈值
        int betweenChRegZeroDiff = 5;
        public int BetweenChRegZeroDiff
        {
            get { return betweenChRegZeroDiff; }
            set { base.Set(ref betweenChRegZeroDiff, value); }
        }

        //测回间两倍较差阈值
        int betweenCh2CDiff = 9;
        public int BetweenCh2CDiff
        {
            get { return betweenCh2CDiff; }
            set { base.Set(ref betweenCh2CDiff, value); }
        }

        //天顶距 (垂直角)读数较差阈值
        int harReadingDiff = 1;
        public int HarReadingDiff
        {
            get { return harReadingDiff; }
            set { base.Set(ref harReadingDiff, value); }
        }

        //垂直角指标差较差阈值
        int varReadingDiff = 1;
        public int VarReadingDiff
        {
            get { return varReadingDiff; }
            set { base.Set(ref varReadingDiff, value); }
        }

        //斜距读数较差阈值
        int sdReadingDiff = 1;
        public int SdReadingDiff
        {
            get { return sdReadingDiff; }
            set { base.Set(ref sdReadingDiff, value); }
        }

        //测回间垂直角(天顶距)较差阈值
        int betweenChIndexErrorDiff = 9;
        public int BetweenChIndexErrorDiff
        {
            get { return betweenChIndexErrorDiff; }
            set { base.Set(ref betweenChIndexErrorDiff, value); }
        }

        //测回间平距较差阈值
        int betweenChSdDiff = 2;
        public int BetweenChSdDiff
        {
            get { return betweenChSdDiff; }
            set { base.Set(ref betweenChSdDiff, value); }
        }

        int getSdTimes = 1;
        public int GetSdTimes
        {
            get { return getSdTimes; }
            set { base.Set(ref getSdTimes, value); }
        }

        bool autoShutDowATRMode = false;
        /// <summary>
        /// 测站完成后自动关闭ATR模式
        /// </summary>
        public virtual bool AutoShutDowATRMode
        {
            // Virtual, so a derived class can change how this flag is stored or what setting it
            // triggers.
            get => autoShutDowATRMode;
            set => base.Set(ref autoShutDowATRMode, value);
        }



        bool checkPOON = true;
        /// <summary>
        /// Defaults to true and is forced true by the setters of RestartCycAndInstruWhileNoResponse
        /// and CloseInstrument.
        /// </summary>
        public bool CheckPOON
        {
            get { return this.checkPOON; }
            set { base.Set(ref checkPOON, value); }
        }

        /// <summary>
        /// Copies every editable value into st and always returns Success; PauseWhileOverFlow is
        /// not copied.
        /// </summary>
        protected virtual CommonExecuteResult SetValue(T st)
        {
            // Mirrors the loading in SelectedSetting. A property added to the record needs a line
            // in both places to round-trip, and the _2C and DoubleC names differ between the two
            // sides.
            st.dN = this.dN;
            st.dE = this.dE;
            st.dZ = this.dZ;
            st.dSD = this.dSD;
            st.DoubleC = this._2C;
            st.CheckPOON = this.CheckPOON;
            st.GetSdTimes = this.GetSdTimes;
            st.HarReadingDiff = this.HarReadingDiff;
            st.VarReadingDiff = this.VarReadingDiff;
            st.SdReadingDiff = this.SdReadingDiff;
            st.HalfChRegZeroDiff = this.HalfChRegZeroDiff;
            st.BetweenChRegZeroDiff = this.BetweenChRegZeroDiff;
            st.BetweenChIndexErrorDiff = this.BetweenChIndexErrorDiff;
            st.BetweenCh2CDiff = this.BetweenCh2CDiff;
            st.BetweenChSdDiff = this.BetweenChSdDiff;
            st.IndexError = this.IndexError;
            st.HdReadingDiff = this.HdReadingDiff;
            st.IsGrossErrorCheck = this.IsGrossErrorCheck;
            st.MaxGrossErrorOverFlowTimes = this.MaxGrossErrorOverFlowTimes;
            st.AutoPause = this.AutoPause;
            st.TurningAngleRegis = this.TurningAngleRegis;
            st.PowerOffAllowInterval = this.PowerOffAllowInterval;
            st.RestrictCycMsTime = this.RestrictCycMsTime;
            st.MaxCycMsTime = this.MaxCycMsTime;
            st.InstruMaxNoResponseTime = this.InstruMaxNoResponseTime;
            st.RestartCycAndInstruWhileNoResponse = this.RestartCycAndInstruWhileNoResponse;
            st.CpExtraReSearchTime = this.CpExtraReSearchTime;
            st.CpExtraMsTime = this.CpExtraMsTime;
            st.IsHdGrossErrorCheck = this.IsHdGrossErrorCheck;
            st.ReSearchTime = this.ReSearchTime;
            st.ReSearchInterval = this.ReSearchInterval;
            st.AlwaysCW = this.AlwaysCW;
            st.AutoUpdateStudyPoint = this.AutoUpdateStudyPoint;
            st.IgnoreSomeTsWarning = this.IgnoreSomeTsWarning;
            st.CloseInstrument = this.CloseInstrument;
            st.PowerOffIntervalWhileNoResponse = this.PowerOffIntervalWhileNoResponse;
            st.IsOnlyCheckSd = this.IsOnlyCheckSd;
            st.AutoShutDowATRMode = this.AutoShutDowATRMode;
            st.LRdSd = this.LRdSd;
            st.IsSkipAtFirstError = this.IsSkipAtFirstError;
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 等级
        /// </summary>
        [Description("导线等级")]
        public List<string> Grades { get; } = new List<string>() { FormatHelper.GetWord("Grade3"),
       FormatHelper.GetWord("Grade4"),
       FormatHelper.GetWord("Level1"),
       FormatHelper.GetWord("Secondary"),
       FormatHelper.GetWord("Level3")
    };

        /// <summary>
        /// A plain field: assigning Grade raises no notification for Grade itself, and SetValue
        /// does not store it in the record. Only the thresholds it sets notify.
        /// </summary>
        string grade;
        public string Grade
        {
            get
            { return grade; }
            set
            {
                grade = value;
                // The position in Grades selects the preset, so the list order defines the cases.
                // A null or unlisted value gives -1, which matches no case, so the text is stored
                // but no threshold changes.
                var indexGrade = this.Grades.IndexOf(value);
                switch (indexGrade)
                {
                    // Each preset overwrites only the thresholds it lists. BetweenChSdDiff is set
                    // only here, so choosing the second grade after the first leaves it at 7.
                    case 0:
                        //三等网
                        this.HarReadingDiff = 1;
                        this.HalfChRegZeroDiff = 6;
                        this.HdReadingDiff = 5;
                        this.BetweenChSdDiff = 7;
                        this.BetweenChIndexErrorDiff = 7;
                        break;
                    case 1:
                        //四等网
                        this.HarReadingDiff = 1;
                        this.HalfChRegZeroDiff = 6;
                        this.HdReadingDiff = 5;
                        this.BetweenChIndexErrorDiff = 7;
                        break;
                    // The last three presets assign identical values.
                    case 2:
                        //一级网
                        this.HarReadingDiff = 3;
                        this.HalfChRegZeroDiff = 12;
                        this.HdReadingDiff = 10;
                        this.BetweenChIndexErrorDiff = 7;
                        break;
                    case 3:
                        //二级网
                        this.HarReadingDiff = 3;
                        this.HalfChRegZeroDiff = 12;
                        this.HdReadingDiff = 10;
                        this.BetweenChIndexErrorDiff = 7;
                        break;
                    case 4:
                        //三级网
                        this.HarReadingDiff = 3;
                        this.HalfChRegZeroDiff = 12;
                        this.HdReadingDiff = 10;
                        this.BetweenChIndexErrorDiff = 7;
                        break;
                }
            }
        }

    }
}

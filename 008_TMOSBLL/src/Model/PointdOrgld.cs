/*
 * Extends PointDvd for display. It adds two change-notifying flags, one for whether the point is
 * left out of calculation and one for selection, plus a remark built from the point's status flags
 * and angle strings formatted by FormatHelper. Only IsNotAddToCul and IsChoosed raise
 * PropertyChanged. The remark and angle strings raise no notifications.
 */
namespace TMOS_BLL.Model
{
    using System.ComponentModel;
    using QuariLor;
    using TMOS_DAL.MODEL;

    public class PointdOrgld : PointDvd,INotifyPropertyChanged
    {
        private bool isNotAddToCul = false;

        private string remark = string.Empty;

        private bool isChoosed = false;

        public bool IsNotAddToCul
        {
            get
            {
                return this.isNotAddToCul;
            }

            set
            {
                this.isNotAddToCul = value;
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsNotAddToCul"));
            }
        }

        /// <summary>
        /// Built lazily on the first read that finds the field empty, then cached. For example, a
        /// control point that is suspected of moving reads "控制点、疑似移动". Later flag changes are not
        /// reflected once a non-empty remark is cached. With no flags set, the remark stays empty
        /// and is rebuilt on every read.
        /// </summary>
        [ProAttribute(DisplayName = "备注")]
        public string Remark
        {
            get
            {
                if (string.IsNullOrEmpty(this.remark))
                {
                    this.remark = string.Empty;
                    if (base.IsControlPoint)
                    {
                        // The "、" separator is prepended only when text is already present, so the
                        // first label has no leading separator.
                        this.remark += (string.IsNullOrEmpty(this.remark) ? string.Empty : "、") + "控制点";
                    }

                    if (base.IsPublicPoint)
                    {
                        this.remark += (string.IsNullOrEmpty(this.remark) ? string.Empty : "、") + "公共点";
                    }

                    if (base.IsSuspectedMove)
                    {
                        this.remark += (string.IsNullOrEmpty(this.remark) ? string.Empty : "、") + "疑似移动";
                    }
                }

                return this.remark;
            }
        }

        [ProAttribute(DisplayName = "本期Har")]
        public string ThisHarDMS => FormatHelper.DegreeAngToStringAng(base.ThisHar, 1, AngleStrFormat.NORMAL_ANGLE);

        [ProAttribute(DisplayName = "本期基准方向Har")]
        public string ThisCycBaseDirAngleDMS => FormatHelper.DegreeAngToStringAng(base.ThisCycBaseDirAngle, 1, AngleStrFormat.NORMAL_ANGLE);

        [ProAttribute(DisplayName = "基准周期Har")]
        public string BaseHarDMS => FormatHelper.DegreeAngToStringAng(base.BaseHar, 1, AngleStrFormat.NORMAL_ANGLE);

        [ProAttribute(DisplayName = "基准周期基准方向Har")]
        public string BaseCycBaseDirAngleDMS => FormatHelper.DegreeAngToStringAng(base.BaseCycBaseDirAngle, 1, AngleStrFormat.NORMAL_ANGLE);

        /// <summary>
        /// Shallow copy. MemberwiseClone also copies the PropertyChanged delegate, so the clone
        /// notifies the same subscribers as the original.
        /// </summary>
        public PointdOrgld Clone()
        {
            return (PointdOrgld)this.MemberwiseClone();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChoosed
        {
            get { return isChoosed; }
            set
            {
                isChoosed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChoosed)));
            }
        }
    }
}

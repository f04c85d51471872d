/*
 * Ties a point to the names of its three alarm levels in fmos_pointalarmvalue and holds six
 * unmapped limits: one per axis for the current-cycle change and one per axis for the accumulated
 * change. Both IsCycOverFlow overloads test a cycle's six change values against those limits. One
 * overload reads the columns of a DataRow, and the other reads the properties of a Cyc. The limits
 * start at double.MaxValue and are not stored, so until they are filled no finite value can trip
 * them. RisPropertyChanged sends change events for all public properties at once.
 */
using System;
using QuariLor;
using System.ComponentModel;
using System.Data;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_pointalarmvalue")]
    public class PointAlarmValue : IDentity, INotifyPropertyChanged
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        private bool isChoosed = false;

        /// <summary>
        /// 绑定的点名
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get
            {
                return isChoosed;
            }
            // No change event is raised here. Call RisPropertyChanged when a bound view must
            // update.
            set
            {
                isChoosed = value;
            }
        }
        /// <summary>
        /// 一级警报的名称
        /// </summary>
        public string FirstAlarmName { get; set; } = string.Empty;
        /// <summary>
        /// 二级警报的名称
        /// </summary>
        public string SecondAlarmName { get; set; } = string.Empty;
        /// <summary>
        /// 三级警报的名称
        /// </summary>
        public string ThirdAlarmName { get; set; } = string.Empty;
        /// <summary>
        /// 获取或者设置本周期三维值两次测站测量的视线水平方法N为值较大
        /// </summary>

        [Column(IsIgnore = true)]
        public double This_rN { get; set; } = double.MaxValue;
        /// <summary>
        /// 获取或者设置本周期三维值两次测站测量的视线水平方法E为值较大
        /// </summary>
        [Column(IsIgnore = true)]
        public double This_rE { get; set; } = double.MaxValue;
        /// <summary>
        /// 获取或者设置本周期三维值两次测站测量的视线Z轴方向为值较大
        /// </summary>
        [Column(IsIgnore = true)]
        public double This_rZ { get; set; } = double.MaxValue;

        /// <summary>
        /// 获取或者设置基准周期平差值沿N轴的累积变形量与上周期变形量较差的绝对值
        /// </summary>
        [Column(IsIgnore = true)]
        public double Ac_rN { get; set; } = double.MaxValue;
        /// <summary>
        /// 获取或者设置基准周期平差值沿E轴的累积变形量与上周期变形量较差的绝对值
        /// </summary>
        [Column(IsIgnore = true)]
        public double Ac_rE { get; set; } = double.MaxValue;
        /// <summary>
        /// 获取或者设置基准周期平差值沿Z轴的累积变形量与上周期变形量较差的绝对值
        /// </summary>
        [Column(IsIgnore = true)]
        public double Ac_rZ { get; set; } = double.MaxValue;

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for a single property name. If there are no subscribers, it does
        /// nothing.
        /// </summary>
        protected void risPropertyChanged(string pro)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pro));
            }
        }
        /// <summary>
        /// 通知值改变了
        /// </summary>
        public void RisPropertyChanged()
        {

            // Reflection returns every public property, including IsChoosed and AlarmLeval, so one
            // call refreshes every binding even though the setters raise nothing.
            System.Reflection.PropertyInfo[] pArray = this.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo p in pArray)
            {
                risPropertyChanged(p.Name);
            }
        }


        #endregion

        /// <summary>
        /// 指定周期是否超过了一级预警值
        /// </summary>
        public bool IsCycOverFlow(DataRow row)
        {
            // The named columns must be present: a missing column name throws ArgumentException,
            // and a DBNull cell throws when it is converted to double.
            double AC_N = Convert.ToDouble(row["Ac_dN"]);
            double Ac_E = Convert.ToDouble(row["Ac_dE"]);
            double Ac_Z = Convert.ToDouble(row["Ac_dZ"]);

            double This_N = Convert.ToDouble(row["This_dN"]);
            double This_E = Convert.ToDouble(row["This_dE"]);
            double This_Z = Convert.ToDouble(row["This_dZ"]);

            // Any one of the six absolute values strictly above its limit gives true. For example,
            // This_dZ of 3.5 against a This_rZ of 3 trips the check, but 3.0 does not.
            return Math.Abs(AC_N) > this.Ac_rN || Math.Abs(Ac_E) > this.Ac_rE || Math.Abs(Ac_Z) > this.Ac_rZ
                || Math.Abs(This_N) > this.This_rN || Math.Abs(This_E) > this.This_rE || Math.Abs(This_Z) > this.This_rZ;
        }
        /// <summary>
        /// 指定周期是否超过了一级预警值
        /// </summary>
        public bool IsCycOverFlow(Cyc row)
        {
            // Runs the same test as the DataRow overload, but reads typed properties, so there is
            // no column lookup or conversion that could throw.
            double AC_N = row.Ac_dN;
            double Ac_E = row.Ac_dE;
            double Ac_Z = row.Ac_dZ;

            double This_N = row.This_dN;
            double This_E = row.This_dE;
            double This_Z = row.This_dZ;

            return Math.Abs(AC_N) > this.Ac_rN || Math.Abs(Ac_E) > this.Ac_rE || Math.Abs(Ac_Z) > this.Ac_rZ
                || Math.Abs(This_N) > this.This_rN || Math.Abs(This_E) > this.This_rE || Math.Abs(This_Z) > this.This_rZ;
        }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 点的Id
        /// </summary>
        public long PointId { get; set; } = -1;

        /// <summary>
        /// This property is unmapped, and nothing in this class assigns it, so it keeps the enum
        /// default until a caller sets it.
        /// </summary>
        [Column(IsIgnore = true)]
        public AlarmLeval AlarmLeval { get; set; }

    }
}

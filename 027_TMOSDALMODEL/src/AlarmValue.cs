/*
 * Stores one named set of alarm limits in fmos_alarmvalue, with a per-axis limit for the
 * current-cycle change and another for the accumulated change. IsCycOverFlow checks a Cyc row's
 * six change values against these limits and reports whether any one of them goes past its bound.
 */
using System;
using System.ComponentModel;
using QuariLor;
using FreeSql.DataAnnotations;
using FreeSql;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_alarmvalue")]
    public class AlarmValue : IDentity
    {


        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 警报等级描述
        /// </summary>
        public string ALarmValueName { get; set; } = "";
        /// <summary>
        /// 本次N较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "N限差\r\n(本次)")]
        public double This_rN { get; set; } = 999;
        /// <summary>
        /// 本次E较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "E限差\r\n(本次)")]
        public double This_rE { get; set; } = 999;
        /// <summary>
        /// 本次Z较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "Z限差\r\n(本次)")]
        public double This_rZ { get; set; } = 999;
        /// <summary>
        /// 一级累积N较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "N限差\r\n(累积)")]
        public double Ac_rN { get; set; } = 999;
        /// <summary>
        /// 一级累积E较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "E限差\r\n(累积)")]
        public double Ac_rE { get; set; } = 999;
        /// <summary>
        /// 一级累积Z较差（mm）
        /// </summary>
        [ProAttribute(DisplayName = "Z限差\r\n(累积)")]
        public double Ac_rZ { get; set; } = 999;



        /// <summary>
        /// 指定周期是否超过了一级预警值
        /// </summary>
        public bool IsCycOverFlow(Cyc row)
        {
            double AC_N = row.Ac_dN;
            double Ac_E = row.Ac_dE;
            double Ac_Z = row.Ac_dZ;

            double This_N = row.This_dN;
            double This_E = row.This_dE;
            double This_Z = row.This_dZ;

            // Each value is compared by its absolute size, and a single axis over its limit is
            // enough to return true. With the default limit of 999, an Ac_dN of -1000 gives true,
            // but a value exactly equal to its limit does not, because the test is strictly
            // greater. A NaN value never trips the check.
            return Math.Abs(AC_N) > this.Ac_rN || Math.Abs(Ac_E) > this.Ac_rE || Math.Abs(Ac_Z) > this.Ac_rZ
                || Math.Abs(This_N) > this.This_rN || Math.Abs(This_E) > this.This_rE || Math.Abs(This_Z) > this.This_rZ;
        }
    }
}

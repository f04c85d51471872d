/*
 * Calculation settings for a task. They extend the base adjustment parameters with options for
 * automatic learning-point updates, spare control points, append constraints, observation
 * corrections, centering correction and replacement with historical data.
 */
using QuariLor.TraverseNet.Adjust;
using FreeSql.DataAnnotations;
using QuariLor;
using System.ComponentModel;



namespace TMOS_DAL.MODEL
{
    public class CalParam : BaseCalParam
    {
        /// <summary>
        /// Overridden only to keep it out of the table.
        /// </summary>
        [Column(IsIgnore = true)]
        public override PrioriAccuracyCulMethod PrioriAccuracyCulMethod { get => base.PrioriAccuracyCulMethod; set => base.PrioriAccuracyCulMethod = value; }
        /// <summary>
        /// Derived from SelectQsPointMode and not stored: it is true only when the mode is
        /// JustControlPoint.
        /// </summary>
        [Column(IsIgnore = true)]
        public override bool IsOnlyUseControlPointAsQsp => this.SelectQsPointMode== SelectQsPointMode.JustControlPoint;

        [Description("自动更新学习点的时候，当本次变化量大于阈值占超过50%时不更新")]
        public double AcceptDisToSp { get; set; } = 1.5;
        [Description("自动更新学习点是否使用固定阈值")]
        public bool  IsAcceptDisToSpFix { get; set; } = false;

        /// <summary>
        /// Uses reflection to raise a change notification, through the base's risPropertyChanged,
        /// for every public property by name.
        /// </summary>
        public void RisPropertyChanged()
        {
            var infos= this.GetType().GetProperties();
            foreach (var item in infos)
            {
                risPropertyChanged(item.Name);
            }
        }

        [Description("控制点个数不足使用候选控制点")]
        public bool IsUseSpareCpWhileCpNoEnough { get; set; } = false;

        [Description("是否使用附加约束条件")]
        public bool IsUseAppendConstrain { get; set;} = false;

        [Description("平差时，水平角、HD、VD是否加入改正数")]
        public bool IsAdjObsdataAppCorrValue { get; set; } = false;


        [Description("是否使用归心改正")]
        public bool IsUseCentralCorrection { get; set; } = false;

        [Description("是否使用历史数据替换计算周期的数据")]
        public bool IsUseOrglDReplacement { get; set; } = false;

        [Description("无论是否测量到数据，都用历史数据替换")]
        public bool IsAlwaysUseOrglDReplacement { get; set; } = false;

        public SelectQsPointMode SelectQsPointMode { get; set; } = SelectQsPointMode.ConsiderLastCycQsPointFirst;

        [Description("高差差 - avg高差差大于2倍中误差，且大于N毫米，认为点位疑似移动")]
        public double DVdToAvgdVdLimit { get; set; } = 2;
        /// <summary>
        /// Shallow copy, so any reference-typed members are shared with the original.
        /// </summary>
        public CalParam Clone()
        {
            return (CalParam)this.MemberwiseClone();
        }
    }
}

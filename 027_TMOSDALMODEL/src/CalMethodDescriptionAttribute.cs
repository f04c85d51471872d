/*
 * Attribute placed on a calculation method. It carries the method's description plus switches and
 * counts stating what input the method needs, such as last, base or inherited cycle data,
 * reference coordinates and a minimum number of control points, and which options it allows.
 * Callers read these values off the attribute. The class only stores them, apart from the two
 * computed name properties.
 */
using QuariLor;
using System;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    public class CalMethodDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Defaults to int.MaxValue when not set, so under an ascending sort the methods without an
        /// explicit Index come after those with one.
        /// </summary>
        public int Index { get; set; } = int.MaxValue;
        public bool IsCalAcVerNeedLastCycAdjustData { get; set; } = false;
        public bool IsCalAcVerNeedBaseCycAdjustData { get; set; } = false;
        public bool IsCalAcVerNeedInheritedCycAdjustData { get; set; } = false;
        /// <summary>
        /// Defaults to true, whereas most of the neighbouring flags default to false.
        /// </summary>
        public bool IsUseLSAdjust { get; set; } = true;

        public bool IsEnableCulVerByCoordDirectly { get; set; } = false;

        public bool IsNeedLastCycOrglData { get; set; } = false;
        public bool IsNeedBaseCycOrglData { get; set; } = false;
        public bool IsNeedLastCycAjustedData { get; set; } = false;
        public bool IsNeedBaseCycAjustedData { get; set; } = false;


        /// <summary>
        /// 是否使用平差计算生成变化量
        /// </summary>

        public bool IsCalVerByAdjustor { get; set; } = false;

        /// <summary>
        /// 最少控制点数量
        /// </summary>
        public int MinControlPointCount { get; set; } = 2;



        /// <summary>
        /// 是否检查测站个数
        /// </summary>
        public bool IsNeedCheckStCount { get; set; } = true;

        /// <summary>
        /// 是否启用候补控制点
        /// </summary>
        public bool IsEnableUseSpareCpWhileCpNoEnough { get; set; } = true;

        /// <summary>
        /// 是否允许覆盖
        /// </summary>
        public bool IsAllowUseOrglDReplacement { get; set; } = true;
        /// <summary>
        /// 是否用合角来计算
        /// </summary>
        public bool IsNeedDvd { get; set; } = false;
        /// <summary>
        /// 是会否需要使用基准周期的参考坐标
        /// </summary>
        public bool IsNeedBaseCycReferCoord { get; set; } = false;
        /// <summary>
        /// 会否需要使用上周期的参考坐标
        /// </summary>
        public bool IsNeedLastCycReferCoord { get; set; } = false;

        /// <summary>
        /// 是否需要使用坐标基准
        /// </summary>
        public bool IsNeedUseCoordinateBase { get; set; } = false;
        /// <summary>
        /// 是否能使用多线程
        /// </summary>
        public bool IsCanUseMulThread { get; set; } = false;

        /// <summary>
        /// 是否需要叠加本期数据
        /// </summary>
        public bool IsNeedSumThisVer { get; set; } = false;
        /// <summary>
        /// 是否启用自动设定基准
        /// </summary>
        public bool IsEnableAutoSetBaseCyc { get; set; } = false;

        /// <summary>
        /// 是否启用误差椭圆计算
        /// </summary>
        public bool IsEnableCalErrorEllipse { get; set; } = true;

        /// <summary>
        /// 是否启用基于变形量重新计算近似坐标，基于预估的变形量，基于变形监测物理规律来重新计算近似坐标（需要计算环内有控制点）
        /// </summary>
        public bool IsEnableReCalApproCoord { get; set; } = true;

        /// <summary>
        /// 是否需要截面差
        /// </summary>
        public bool IsNeedSection { get; set; } = false;


        /// <summary>
        /// Has no initializer, unlike its neighbours, so it defaults to false.
        /// </summary>
        public bool IsEnableAutoUpdateSp { get; set; }

        /// <summary>
        /// Only the description goes through the constructor to DescriptionAttribute; every other
        /// setting is given as a named argument where the attribute is applied.
        /// </summary>
        public CalMethodDescriptionAttribute(string description) : base(description)
        {
        }

        /// <summary>
        /// Computed anew on each read, from Description through FormatHelper.GetWord.
        /// </summary>
        public string Alias => FormatHelper.GetWord(Description);

        /// <summary>
        /// Adjustor type for the method; it has no default.
        /// </summary>
        public Type AjdustorClass { get;  set; }
        /// <summary>
        /// Reads Name without a null check, so it throws while AjdustorClass is unset.
        /// </summary>
        public string AdjustorClassName => AjdustorClass.Name;


        /// <summary>
        /// 允许使用跨周期学习点取得截面差
        /// </summary>
        public bool IsEnableUseSectionCalVar { get; set; } = true;
    }
}

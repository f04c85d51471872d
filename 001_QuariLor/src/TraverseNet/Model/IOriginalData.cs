using System;

namespace QuariLor.TraverseNet.Model
{
    /// <summary>
    /// 原始数据，最原始的数据格式，未经过平差过程的任何处理的数据，其中包括坐标差数据
    /// </summary>
    public interface IOriginalData : ICoordinate, INE
    {

        /// <summary>
        /// 观测测回数
        /// </summary>
        int CH { get; set; }

        /// <summary>
        /// N轴方向的坐标差值
        /// </summary>
        double dN { get; set; }

        /// <summary>
        ///  E轴方向坐标差
        /// </summary>
        double dE { get; set; }
        /// <summary>
        /// Z轴方向坐标差
        /// </summary>
        double dZ { get; set; }


        /// <summary>
        /// 观测平距
        /// </summary>
        double dSD { get; set; }

        /// <summary>
        /// 点名
        /// </summary>
        string POINT_NAME { get; set; }

        /// <summary>
        /// 水平方向值
        /// </summary>
        double Har { get; set; }

        /// <summary>
        /// 垂直方向值
        /// </summary>
        double Var { get; set; }

        /// <summary>
        /// 2倍视准差
        /// </summary>
        double DoubleC { get; set; }

        /// <summary>
        /// 指标差
        /// </summary>
        double IndexError { get; set; }

        /// <summary>
        /// 对向观测改化后斜距；改正后的斜距
        /// </summary>
        double LRdSd { get; set; }
        /// <summary>
        /// 对向观测高差；高差改化数据
        /// </summary>
        double SD { get; set; }

        /// <summary>
        /// 水平方向值精度
        /// </summary>
        double HarAcc { get; set; }

        /// <summary>
        /// 垂直角精度（角度值）
        /// </summary>
        double VarAcc { get; set; }

        /// <summary>
        /// 精度  不是角度值
        /// </summary>
        double SdAcc { get; set; }

        /// <summary>
        /// 横向偏离检查
        /// </summary>
        double CrossIncl { get; set; }

        /// <summary>
        /// 视准轴长向偏离检查
        /// </summary>
        double LenIncl { get; set; }

        /// <summary>
        /// 时间记录
        /// </summary>
        DateTime SEARCH_TIME { get; set; }

        /// <summary>
        /// 测站名
        /// </summary>
        string StationName { get; set; }

        /// <summary>
        /// 目标高
        /// </summary>
        double TargetHeight { get; set; }

        /// <summary>
        /// 水平方向限差
        /// </summary>
        string POINT_HAR { get; set; }

        /// <summary>
        /// 垂直角
        /// </summary>
        string POINT_VAR { get; set; }

        /// <summary>
        /// 水平方向限差，各测回观测值互差
        /// </summary>
        double MaxHarDiff { get; set; }

        /// <summary>
        /// 垂直方向限差，各测回观测值互差
        /// </summary>
        double MaxVarDiff { get; set; }

        /// <summary>
        /// 平距的限差
        /// </summary>
        double MaxSdDiff { get; set; }


        /// <summary>
        /// 时间消耗，单位(ms)
        /// </summary>
        [System.ComponentModel.Description("时间消耗，单位(ms)")]
        double TimeSpent { get; set; }

    }
}

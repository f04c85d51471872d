/*
 * Decides whether a cycle's closure is abnormal. It compares the cycle's own measured displacement
 * (This_dN/dE/dZ) with a displacement rebuilt from its mean angle and distance observations,
 * before and after removing this cycle's changes, each projected to coordinates. The horizontal
 * and vertical differences are then tested against a caller-supplied threshold, or against limits
 * derived from the instrument precision covariance.
 */
using System;
using TMOS_DAL.MODEL;
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using TsControl.Model;
using MathNet.Numerics.LinearAlgebra;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public static class CycExtend
    {
        /// <summary>
        /// 计算闭合差是否异常
        /// </summary>
        /// <returns></returns>
        public static bool IsCalAccAbornomal( this Cyc cyc, float? threshold = 
            null )
        {
            double hThreshold, vThreshold;// 水平和垂直异常阈值

            // A non-positive mean slope distance cannot be projected meaningfully, so the cycle is
            // reported as normal without further checks.
            if( cyc.dAvgSD <= 0 ) 
                return false;

            double rawHD = Math.Sqrt(
                cyc.This_dN * cyc.This_dN +
                cyc.This_dE * cyc.This_dE
            );

            double rawVD = cyc.This_dZ;

            // Rebuilds the previous observation by subtracting this cycle's changes, scaled by
            // 1/3600 for angles and 1/1000 for distance; CastAzimuth keeps the horizontal angle
            // within its azimuth range.
            double calAvgHar = AngCoordCaculater.CastAzimuth(
                cyc.dAvgHar - cyc.This_dAvgHar / 3600.0 );
            double calAvgVar = cyc.dAvgVar - cyc.This_dAvgVar / 3600.0;
            double calAvgSd = cyc.dAvgSD - cyc.This_dAvgSd / 1000.0;

            var p0 = AngCoordCaculater.GetCoordinate(
                0, calAvgSd, calAvgHar, calAvgVar );
            var p1 = AngCoordCaculater.GetCoordinate(
                0, cyc.dAvgSD, cyc.dAvgHar, cyc.dAvgVar );

            // The coordinate differences are scaled by 1000 so they share units with
            // This_dN/dE/dZ.
            double calDN = (p1.N - p0.N) * 1000.0;
            double calDE = (p1.E - p0.E) * 1000.0;
            double calDZ = (p1.Z - p0.Z) * 1000.0;
            double calHD = Math.Sqrt( calDN * calDN + calDE * calDE );
            double calVD = calDZ;

            if( threshold != null )
            {
                hThreshold = (float) threshold;
                vThreshold = (float) threshold;
            }
            else
            {
                // Uses a fixed instrument type, so the derived limits do not depend on the cycle's
                // actual instrument.
                var cov = BaseAdjustor.GetDnez( 
                  InstrumentPrecisionTool.GetInstrumentPrecision( InstrumentType.SouthNTS ),
                  cyc.dAvgHar, cyc.dAvgVar, cyc.dAvgSD );

                hThreshold = Math.Sqrt( cov[0, 0] + cov[1, 1] );
                vThreshold = Math.Sqrt( cov[2, 2] );
            }

            #region 判断

            double hAcc = rawHD - calHD;
            double vAcc = Math.Abs( rawVD - calVD );

            // The horizontal test fires only when the measured displacement exceeds the rebuilt
            // one. Both differences are truncated before comparison, e.g. hAcc 2.9 against a
            // threshold of 2.5 gives 2, which is not abnormal.
            bool result = ( hAcc > 0 
                        && (int) hAcc > hThreshold )
                       || (int) vAcc > vThreshold;

            #endregion

            return result;
        }
    }
}

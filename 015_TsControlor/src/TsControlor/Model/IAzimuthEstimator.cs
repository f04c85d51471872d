/*
 * Fits a heading to a point trace: Initial starts from two points, AppendSample and
 * LoadHistoryTrace add more, and GetFittingYaw reports a yaw and a direction point.
 */
using QuariLor;
using System.Collections.Generic;

namespace TsControlor.Model
{
    public interface IAzimuthEstimator
    {
        string Name { get; }

        List<XY> GetPointTrace();

        double Initial(double p1x, double p1y, double p2x, double p2y);

        void AppendSample(double x, double y);

        void LoadHistoryTrace(List<IXY> traces);

        bool GetFittingYaw(double x, double y, out double yawRad, out double dirPointX, out double dirPointY);
    }
}

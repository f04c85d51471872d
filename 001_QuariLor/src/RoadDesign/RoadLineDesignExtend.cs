/*
 * Extension methods that convert between survey coordinates and road chainage and offset on a
 * RoadLineDesign. Coordinate-to-chainage goes through RoadDesignAPI.GetMileageBias over HorLines,
 * and chainage-to-coordinate goes through RoadDesignAPI.GetXYZPoint on the whole design. The
 * combined overloads chain the two: they find the chainage of a point, then compute a design point
 * at that chainage. Each failure is wrapped in a new exception whose message carries the inputs to
 * three decimals and the inner message.
 */
using QuariLor.RoadDesign;
using System;

namespace QuariLor.RoadDesign
{
   public static class RoadLineDesignExtend
    {


        #region 坐标系转化
        /// <summary>
        /// 根据坐标计算里程
        /// </summary>
        /// <param name="roadLine"></param>
        /// <param name="N"></param>
        /// <param name="E"></param>
        /// <returns></returns>
        public static CommonExecuteResult<double> GetMilliage(this RoadLineDesign roadLine, double N, double E)
        {
            // Only a null HorLines is rejected here; an empty list is handed on to GetMileageBias.
            if (roadLine.HorLines == null)
            {
                return new CommonExecuteResult<double>(new Exception("未加载平曲线设计参数"));
            }
            var getMileageResult = RoadDesignAPI.GetMileageBias(new NE(N, E), roadLine.HorLines);
            if (!getMileageResult.IsSuccess)
            {
                return new CommonExecuteResult<double>(new Exception($"计算里程时发生错误，输入坐标(N/E)(m)：{N.ToString("F3")},{E.ToString("F3")}。\r\n内部错误：{getMileageResult.InnerException.Message}"));
            }
            // Only the chainage is kept; the offset GetMileageBias found is dropped.
            return new CommonExecuteResult<double>(getMileageResult.Content.Mileage);

        }



        /// <summary>
        /// 根据坐标计算里程及偏距
        /// </summary>
        /// <param name="roadLine"></param>
        /// <param name="N"></param>
        /// <param name="E"></param>
        /// <param name="bias">偏距，偏右为正，偏左为负，取绝对值</param>
        /// <returns></returns>
        public static CommonExecuteResult<(Coordinate coord, double tangentAzimuth, MileageBias mileageBias)> GetPt(this RoadLineDesign roadLine, double N, double E, double bias)
        {
            if (roadLine.HorLines == null)
            {
                return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth, MileageBias mileageBias)>(new Exception("未加载平曲线设计参数"));
            }
            var getMileageResult = RoadDesignAPI.GetMileageBias(new NE(N, E), roadLine.HorLines);
            if (!getMileageResult.IsSuccess)
            {
                return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth, MileageBias mileageBias)>(new Exception($"计算里程时发生错误，输入坐标(N/E)(m)：{N.ToString("F3")},{E.ToString("F3")}。\r\n内部错误：{getMileageResult.InnerException.Message}"));
            }
            // The caller's bias gives the size and the computed offset gives the side. Example:
            // bias -1.2 for a point found at offset +3.4 yields +1.2. A point exactly on the line
            // (offset 0) yields offset 0, whatever bias is passed.
            var getResult = roadLine.GetPt(getMileageResult.Content.Mileage, Math.Sign(getMileageResult.Content.Bias) * Math.Abs(bias));
            if (!getResult.IsSuccess)
            {
                return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth, MileageBias mileageBias)>().SetInnerExecption(getResult);
            }
            // Pairs the recomputed design point and tangent with the original mileage-and-offset
            // result rather than a recomputed one.
            return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth, MileageBias mileageBias)>((getResult.Content.coord, getResult.Content.tangentAzimuth, getMileageResult.Content));
        }

        /// <summary>
        /// 根据里程偏距计算到影响
        /// </summary>
        /// <param name="roadLine"></param>
        /// <param name="milliage"></param>
        /// <param name="bias"></param>
        /// <returns></returns>
        public static CommonExecuteResult<(Coordinate coord, double tangentAzimuth)> GetPt(this RoadLineDesign roadLine, double milliage, double bias)
        {
            // The design point at the given chainage and offset, including height, comes entirely
            // from GetXYZPoint.
            var getResult = RoadDesignAPI.GetXYZPoint(milliage, bias, roadLine);
            if (!getResult.IsSuccess)
            {
                return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth)>(new Exception($"计算坐标时发生错误，输入(里程/偏距)(m)：{milliage.ToString("F3")},{bias.ToString("F3")}。\r\n内部错误：{getResult.InnerException.Message}"));
            }
            // X maps to N, Y to E and H to Z.
            return new CommonExecuteResult<(Coordinate coord, double tangentAzimuth)>((new Coordinate()
            {
                N = getResult.Content.X,
                E = getResult.Content.Y,
                Z = getResult.Content.H
            }, getResult.Content.TangentAzimuth));//输出三维坐标

        }

        /// <summary>
        /// 根据里程偏距计算中线
        /// </summary>
        public static CommonExecuteResult<RoadCenter> GetCenterPt(this RoadLineDesign roadLine, double milliage, double bias)
        {
            // Milliage in the result is the input chainage itself, not a value read back from the
            // computed point.
            var getResult = RoadDesignAPI.GetXYZPoint(milliage, bias, roadLine);
            if (!getResult.IsSuccess)
            {
                return new CommonExecuteResult<RoadCenter>(new Exception($"计算坐标时发生错误，输入(里程/偏距)(m)：{milliage.ToString("F3")},{bias.ToString("F3")}，\r\n内部错误：{getResult.InnerException.Message}"));
            }
            return new CommonExecuteResult<RoadCenter>(new RoadCenter()
            {
                N = getResult.Content.X,
                E = getResult.Content.Y,
                Z = getResult.Content.H,
                TangentAzimuth = getResult.Content.TangentAzimuth,
                Milliage = milliage
            });//输出三维坐标
        }

        public static CommonExecuteResult<RoadCenter> GetCenterPt(this RoadLineDesign roadLine, Coordinate coord, double bias)
        {
            // Only N and E are used, so coord.Z has no effect. bias is passed on as given, unlike
            // the (N, E, bias) GetPt overload, which takes its sign from the point's side.
            var x = coord.N;
            var y = coord.E;
            var milliageResult = roadLine.GetMilliage(x, y);
            if (!milliageResult.IsSuccess)
            {
                return new CommonExecuteResult<RoadCenter>(milliageResult.InnerException);
            }
            double milliage = milliageResult.Content;
            return roadLine.GetCenterPt(milliage, bias);
        }
        #endregion
    }
}

/*
 * Fits and applies a four-parameter plane transform (shifts a and b, plus a combined
 * scale-and-rotation pair c and d) and uses it to fit a map extent into a square screen area.
 * GetFourParmeties solves the parameters by least squares from matched point lists, and CulCoord
 * applies them. GetScreenParmeties squares the map extent and fits both a map-to-screen and a
 * screen-to-map set from its four corners. ConvertToScreenPoint and ConvertToMapPoint wrap
 * CulCoord with a screen offset and a Y flip, and each undoes the other step by step.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;
using System.Collections.Generic;

namespace QuariLor.CoorConvert
{
    /// <summary>
    /// Parameters of the model X' = a + c·X − d·Y, Y' = b + c·Y + d·X as CulCoord applies it; a and
    /// b are shifts, and c and d are the scale times the cosine and sine of the rotation.
    /// </summary>
    public class FourParmeties
    {
        public double a { get; set; }
        public double b { get; set; }
        public double c { get; set; }
        public double d { get; set; }
    }

    /// <summary>
    /// Result of GetScreenParmeties: the side of the square screen area, its offset inside the
    /// window, and the transform in each direction.
    /// </summary>
    public class MapToScreenParmeties
    {
        public double ScreenMapWidth { get; set; }
        public double ScreenMapPositionX { get; set; }
        public double ScreenMapPositionY { get; set; }
        public FourParmeties MapToScreenFourParmeties { get; set; }
        public FourParmeties ScreenToMapFourParmeties { get; set; }
    }



    public static class FourParmeterTool
    {
        public static List<IXY> ConvertToPoint(this IEnumerable<ICoordinate> coordinates)
        {
            List<IXY> r = new List<IXY>();
            foreach (var p in coordinates)
            {
                r.Add(ConvertToPoint(p));
            }
            return r;
        }

        /// <summary>
        /// Easting E becomes X and northing N becomes Y.
        /// </summary>
        public static IXY ConvertToPoint(this ICoordinate p)
        {
            return new XY
            {
                X = p.E,
                Y = p.N,
            };
        }

        public static IXY Sub(this IXY point1,IXY point2)
        {
            return new XY()
            {
                X = point1.X - point2.X,
                Y = point1.Y - point2.Y,
            };
        }

        /// <summary>
        /// 求两点间的距离
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static double GetDistance(this IXY point1, IXY point2)
        {
            var dx = point1.X - point2.X;
            var dy = point1.Y - point2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 根据两坐标系中的公共点(至少两个点) 计算变换参数
        /// </summary>
        /// <param name="source">源点序列</param>
        /// <param name="target">目标点序列</param>
        /// <returns></returns>
        public static FourParmeties GetFourParmeties(List<IXY> source, List<IXY> target)
        {
            // Each source point adds two observation rows, one for X and one for Y, giving 2n rows
            // against the four unknowns a, b, c and d. target[i] must exist for every source
            // index, and any extra target points are ignored.
            var vecL = Matrix<double>.Build.Sparse(2 * source.Count, 1);
            var matB = Matrix<double>.Build.Sparse(2 * source.Count, 4);
            for (int i = 0; i < source.Count; i++)
            {
                matB[i * 2, 0] = 1;
                matB[i * 2, 1] = 0;
                matB[i * 2, 2] = source[i].X;
                matB[i * 2, 3] = -1 * source[i].Y;

                matB[i * 2 + 1, 0] = 0;
                matB[i * 2 + 1, 1] = 1;
                matB[i * 2 + 1, 2] = source[i].Y;
                matB[i * 2 + 1, 3] = source[i].X;

                vecL[i * 2, 0] = target[i].X;
                vecL[i * 2 + 1, 0] = target[i].Y;
            }

            // The normal equations (BᵀB)·p = BᵀL give the least-squares parameters. Two distinct
            // points fit exactly, while a single point or coincident points leave BᵀB singular.
            var matBT = matB.Transpose();
            matB = matBT * matB;
            vecL = matBT * vecL;
            var pars = matB.Solve(vecL);
            return new FourParmeties { a = pars[0, 0], b = pars[1, 0], c = pars[2, 0], d = pars[3, 0] };
        }

        public static double[] CulCoord(double srcX, double srcY, FourParmeties par)
        {
            // Example: a = 100, b = 50, c = 1/3 and d = 0 map (300, 150) to (200, 100).
            return new[]{
                par.a + srcX * par.c - srcY * par.d,
                par.b + srcY * par.c + srcX * par.d
            };
        }

        public static MapToScreenParmeties GetScreenParmeties(double screenWidth, double screenHeight, IEnumerable<IXY> mapPoints)
        {
            // mapPoints is enumerated four times, and an empty sequence makes Min throw
            // InvalidOperationException.
            var mapMinPotionX = mapPoints.Min(s => s.X);
            var mapMinPotionY = mapPoints.Min(s => s.Y);
            var mapMaxPotionX = mapPoints.Max(s => s.X);
            var mapMaxPotionY = mapPoints.Max(s => s.Y);

            return GetScreenParmeties(screenWidth, screenHeight, mapMinPotionX, mapMinPotionY, mapMaxPotionX, mapMaxPotionY);
        }

        public static MapToScreenParmeties GetScreenParmeties(double screenWidth, double screenHeight, double minMapX, double minMapY, double maxMapX, double maxMapY)
        {
            // A zero span in either direction throws, so a single point or points on one
            // horizontal or vertical line are rejected.
            var x = maxMapX - minMapX;
            var y = maxMapY - minMapY;
            if (x == 0 || y == 0)
            {
                throw new Exception("地图范围错误");
            }
            // The longer span becomes the side of the square, which is anchored at the min corner
            // and extends the shorter axis up or to the right.
            var mapNewWidth = y > x ? y : x;

            //实际要显示的地图的范围，（扩充为正方形）
            List<IXY> mapPoints = new List<IXY>()
            {
                new XY { X= minMapX ,Y= minMapY+mapNewWidth   },
                new XY { X = minMapX + mapNewWidth ,Y = minMapY+mapNewWidth} ,

                new XY { X = minMapX + mapNewWidth ,Y = minMapY } ,
                new XY { X = minMapX               ,Y = minMapY },
            };

            //要显示的窗口较小的一方的长度
            var screenMapWidth = screenWidth > screenHeight ? screenHeight : screenWidth;
            // The screen corners are listed in the same order as the map corners, so each pair
            // matches and the fit is a pure scale plus shift. Example: a map box with x from 100
            // to 300 and y from 50 to 150 gives side 200. An 800×600 window gives side 600, so
            // MapToScreen comes out as c = 3, d = 0, a = −300, b = −150, and ScreenToMap as c =
            // 1/3, a = 100, b = 50.
            List<IXY> screenPoints = new List<IXY>()
            {
                new XY { X = 0             ,Y = screenMapWidth  },
                new XY { X = screenMapWidth ,Y = screenMapWidth },

                new XY { X = screenMapWidth ,Y = 0   } ,
                new XY { X = 0             ,Y = 0             },
            };

            // Centres the square along the longer window side; 800×600 gives the position (100,
            // 0).
            var screenMapPositionX = screenWidth > screenHeight ? (screenWidth - screenMapWidth) / 2.0 : 0;
            var screenMapPositionY = screenWidth > screenHeight ? 0 : (screenHeight - screenMapWidth) / 2.0;

            var r = new MapToScreenParmeties()
            {
                ScreenMapWidth = screenMapWidth,
                ScreenMapPositionX = screenMapPositionX,
                ScreenMapPositionY = screenMapPositionY,
                MapToScreenFourParmeties = GetFourParmeties(mapPoints, screenPoints),
                ScreenToMapFourParmeties = GetFourParmeties(screenPoints, mapPoints),
            };
            return r;
        }

        public static double[] ConvertToScreenPoint(double mapPointX, double mapPointY, double screenWidth,
            double startX, double startY,
            FourParmeties toMapPars)
        {
            // The parameters are applied first, then the offset is added in a Y-up frame, and only
            // then is Y mirrored about screenWidth, so screen Y grows downward and a value of 0
            // becomes screenWidth.
            var r = FourParmeterTool.CulCoord(mapPointX, mapPointY, toMapPars);

            r[0] += startX;
            r[1] += startY;

            //转换为屏幕坐标系
            r[1] = screenWidth - r[1];

            return r;
        }

        public static double[] ConvertToMapPoint(double screenPointX, double screenPointY, double screenWidth, double startX, double startY, FourParmeties toScreenPars)
        {
            // Reverses ConvertToScreenPoint: Y is mirrored back, the offset is subtracted, and the
            // parameters are applied last. Given the same width and offsets with the inverse
            // parameter set, it returns the original point.
            var x = screenPointX;
            var y = screenPointY;
            //转换为直角坐标系
            y = screenWidth - y;
            x = x - startX;
            y = y - startY;
            return FourParmeterTool.CulCoord(x, y, toScreenPars);
        }


    }
}

/*
 * Provides helpers for scan areas. CompleteWallDefine gives every border point's N/E position a
 * point at the overall lowest Z and one at the overall highest Z. ToList filters a coordinate list
 * down to a single type.
 */
using System.Collections.Generic;
using System.Linq;
namespace QuariLor.TsScan
{
    public static class SurfaceTool
    {
        /// <summary>
        /// 补全墙面扫描点要求的最外边界点，以最大最小值取出数据
        /// </summary>
        /// <param name="BorderPoints"></param>
        public static void CompleteWallDefine<T>(IList<T> BorderPoints) where T : ICoordinate,new()
        {
            // An empty list makes Min throw InvalidOperationException.
            double Z1 = BorderPoints.Select(p => p.Z).Min();
            double Z2 = BorderPoints.Select(p => p.Z).Max();

            // New points are gathered here and appended after the loop, because adding to a
            // List<T> while enumerating it throws.
            List<T> AddCoords = new List<T>();
            foreach (var coord in BorderPoints)
            {
                bool IsExistZ1 = false;
                bool IsExistZ2 = false;

                foreach (var tmp in BorderPoints)
                {
                    // Matching uses exact equality on all three values. Example: points (0,0,5),
                    // (1,0,8) and (1,0,2) give Z1 = 2 and Z2 = 8. The point (0,0,5) adds (0,0,2)
                    // and (0,0,8), while (1,0,8) and (1,0,2) add nothing.
                    if (tmp.N == coord.N && tmp.E == coord.E && tmp.Z == Z1)
                    {
                        IsExistZ1 = true;
                        break;
                    }
                }

                foreach (var tmp in BorderPoints)
                {
                    if (tmp.N == coord.N && tmp.E == coord.E && tmp.Z == Z2)
                    {
                        IsExistZ2 = true;
                        break;
                    }
                }

                // Two points that share N and E and both lack an extreme each add their own copy,
                // so the same coordinate can be appended twice.
                if (!IsExistZ1)
                {
                    var coordnew = new T();
                    coordnew.N = coord.N;
                    coordnew.E = coord.E;
                    coordnew.Z = Z1;
                    AddCoords.Add(coordnew);
                }

                if (!IsExistZ2)
                {
                    var coordnew = new T();
                    coordnew.N = coord.N;
                    coordnew.E = coord.E;
                    coordnew.Z = Z2;
                    AddCoords.Add(coordnew);
                }
            }

            foreach (var v in AddCoords)
            {
                BorderPoints.Add(v);
            }
        }
        /// <summary>
        /// 将存储库中的特定类型数据转换成泛型集合
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Coordinates"></param>
        /// <returns></returns>
        public static List<T> ToList<T>(this List<ICoordinate> Coordinates)
        {
            var tList = new List<T>();
            foreach (var coo in Coordinates)
            {
                // Elements that are not T, including null, are skipped, and the order is kept.
                if (coo is T)
                {
                    tList.Add((T)coo);
                }
            }
            return tList;
        }
    }
}

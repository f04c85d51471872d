/*
 * Orders measurement points by expected horizontal angle and rotates the result so a chosen
 * base-direction point comes first, returning a new list and leaving the input untouched.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TsControlor.Model
{
    /// <summary>
    /// This base class is for studyPointService and measureService.
    /// If there is any special requirement, cerating a sub class to inherit the modification.
    /// </summary>
    public class BaseMsPointList
    {
        [Description("进行角度升序排序")]
        public static List<P> SetPointIndex<P>(List<P> measurePoints, P baseDir) where P : ITMOSMeasurePoint
        {
            // orderby is a stable sort, so points with equal ExpectedLHar keep their input order.
            var p = PointHarAscToList(measurePoints);

            if (baseDir != null)
            {
                // baseDir is matched with Equals; if it is null or absent, the plain ascending
                // list is returned. Example: angles 10, 50, 200, 300 with baseDir at 200 give 200,
                // 300, 10, 50.
                int index = -1;
                for (int i = 0; i < p.Count; i++)
                {
                    if (baseDir.Equals(p[i]))
                    {
                        index = i;
                        break;
                    }
                }
                if (index != -1)
                {
                    List<P> sortPoint = new List<P>();
                    for (int i = index; i < p.Count; i++)
                    {
                        sortPoint.Add(p[i]);
                    }
                    for (int i = 0; i < index; i++)
                    {
                        sortPoint.Add(p[i]);
                    }
                    return sortPoint;
                }
            }
            return p;
        }
        
        static List<A> PointHarAscToList<A>(List<A> measurePoints) where A : ITMOSMeasurePoint
        {
            var list = from p in measurePoints
                       orderby p.ExpectedLHar
                       select p;
            return list.ToList();
        }
    }
}

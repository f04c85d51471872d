/*
 * Two extension methods narrow each element of an IOriginalData or ITMOSMeasurePoint list to a
 * class type T, keeping the order and the count.
 */
using QuariLor.TraverseNet.Model;
using System.Collections.Generic;
using TsControlor.Model;

namespace TsControlor.BLL.DeformationMonitoring
{
    public static class DataListTool
    {
        public static List<T> ToList<T>(this List<IOriginalData> MeasurePointBuf) where T : class, IOriginalData
        {
            var back = new List<T>();
            foreach (IOriginalData item in MeasurePointBuf)
            {
                // "as" yields null for an item that is not a T, so a mismatch becomes a null entry
                // rather than an exception. A null list throws at the foreach.
                back.Add(item as T);
            }
            return back;
        }


        public static List<T> ToList<T>(this List<ITMOSMeasurePoint> MeasurePoints) where T : class, ITMOSMeasurePoint
        {
            var back = new List<T>();
            foreach (ITMOSMeasurePoint item in MeasurePoints)
            {
                back.Add(item as T);
            }
            return back;
        }
    }
}

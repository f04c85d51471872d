/*
 * Reads per-point alarm settings and fills in their threshold values from the AlarmValue table.
 * Each point names up to three alarm values, one per level. GetPointAlarmValue picks the name for
 * the requested level, finds the AlarmValue with that name, and copies its six this-time and
 * accumulated N, E, Z limits onto the point. The two overloads differ only in which points are
 * loaded: those of one task, or every point whose ID is positive. List also turns the point's four
 * name fields from null into empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class PointAlarmValueBLL : TMOSDbManager<PointAlarmValue>
    {
        public PointAlarmValueBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount) { }
        public PointAlarmValueBLL(string db) : base(db) { }

        private void SetPropertiesNotNull(List<PointAlarmValue> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.FirstAlarmName = item.FirstAlarmName ?? string.Empty;
                item.SecondAlarmName = item.SecondAlarmName ?? string.Empty;
                item.ThirdAlarmName = item.ThirdAlarmName ?? string.Empty;
            }
        }
        public override bool List(Expression<Func<PointAlarmValue, bool>> wherelumbda, out List<PointAlarmValue> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Points whose chosen alarm name matches no AlarmValue are left out of the result.
        /// Example: with level Second, a point whose SecondAlarmName matches an AlarmValue gets
        /// that record's six limits, while one whose name matches nothing is dropped. If listing
        /// the points fails, an empty list is returned.
        /// </summary>
        public List<PointAlarmValue> GetPointAlarmValue(long taskId,AlarmLeval filterLeval)
        {
            AlarmValueBLL aBll = new AlarmValueBLL(Db);
            aBll.ListAll(out List<AlarmValue> avalut);
            PointAlarmValueBLL pBLL = new PointAlarmValueBLL(Db);
            if (!pBLL.List(t => t.TaskId == taskId, out List<PointAlarmValue> points))
            {
                return new List<PointAlarmValue>();
            }
            List<PointAlarmValue> tepoint = new List<PointAlarmValue>();
            foreach (var item in points)
            {
                AlarmValue tav = null;
                // First and Second select their own names; any other level, not only Third, uses
                // ThirdAlarmName.
                switch (filterLeval)
                {
                    case AlarmLeval.First:
                        // Find returns the first record with an equal name, so duplicate names
                        // resolve to the earliest one in the loaded list.
                        tav = avalut.Find(s => s.ALarmValueName == item.FirstAlarmName);
                        break;
                    case AlarmLeval.Second:
                        tav = avalut.Find(s => s.ALarmValueName == item.SecondAlarmName);
                        break;
               
                    default:
                        tav = avalut.Find(s => s.ALarmValueName == item.ThirdAlarmName);
                        break;
                }
              
                if (tav == null)
                {
                    tepoint.Add(item);
                    continue;
                }
                item.This_rN = tav.This_rN;
                item.This_rE = tav.This_rE;
                item.This_rZ = tav.This_rZ;
                item.Ac_rN = tav.Ac_rN;
                item.Ac_rE = tav.Ac_rE;
                item.Ac_rZ = tav.Ac_rZ;
            }
            // Unmatched points are removed after the loop, because removing from points inside its
            // own foreach would throw.
            foreach (var item in tepoint)
            {
                points.Remove(item);
            }
            return points;
        }
        /// <summary>
        /// Uses the same matching as the per-task overload, applied to every point whose ID is
        /// greater than zero.
        /// </summary>
        public List<PointAlarmValue> GetPointAlarmValue(AlarmLeval filterLeval)
        {
            AlarmValueBLL aBll = new AlarmValueBLL(Db);
            aBll.ListAll(out List<AlarmValue> avalut);
            PointAlarmValueBLL pBLL = new PointAlarmValueBLL(Db);
            if (!pBLL.List(t => t.ID > 0, out List<PointAlarmValue> points))
            {
                return new List<PointAlarmValue>();
            }
            List<PointAlarmValue> tepoint = new List<PointAlarmValue>();
            foreach (var item in points)
            {
                AlarmValue tav = null;
                switch (filterLeval)
                {
                    case AlarmLeval.First:
                        tav = avalut.Find(s => s.ALarmValueName == item.FirstAlarmName);
                        break;
                    case AlarmLeval.Second:
                        tav = avalut.Find(s => s.ALarmValueName == item.SecondAlarmName);
                        break;

                    default:
                        tav = avalut.Find(s => s.ALarmValueName == item.ThirdAlarmName);
                        break;
                }

                if (tav == null)
                {
                    tepoint.Add(item);
                    continue;
                }
                item.This_rN = tav.This_rN;
                item.This_rE = tav.This_rE;
                item.This_rZ = tav.This_rZ;
                item.Ac_rN = tav.Ac_rN;
                item.Ac_rE = tav.Ac_rE;
                item.Ac_rZ = tav.Ac_rZ;
            }
            foreach (var item in tepoint)
            {
                points.Remove(item);
            }
            return points;
        }
    }
}

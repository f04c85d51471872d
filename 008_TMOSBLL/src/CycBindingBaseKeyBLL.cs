/*
 * Resolves which base key each point of a task is bound to for a given cycle, using the latest
 * stored cycle at or before it. ListALL loads the bindings of that stored cycle, adds default
 * bindings for points not yet bound and drops duplicate point entries. When it had to add any, it
 * rewrites the whole set under the requested cycle in a background task. GetClosestCyc supplies
 * the cycle lookup for both ListALL and GetMostLikelyBaseCyc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class CycBindingBaseKeyBLL : TMOS_DAL.TMOSDbManager<CycBindingBaseKey>
    {
        /// <summary>
        /// Example: bindings exist for cycles 1 and 3 and cyc is 5. The bindings of cycle 3 are
        /// loaded, a bound point shows DisplayCyc "5(3)", and an unbound point gets a new binding
        /// with CYC 5 and BaseKey "5". Returns false with an empty list when the task has no cycle
        /// at or below cyc.
        /// </summary>
        public bool ListALL(int cyc, long taskId, IEnumerable<PointId> existPointIds, out List<CycBindingBaseKey> cycBindingBaseKeys)
        {
            if (!GetClosestCyc(cyc, taskId, out int closelyCyc))
            {
                cycBindingBaseKeys = new List<CycBindingBaseKey>();
                return false;
            }

            if (!List(t => t.CYC == closelyCyc && t.TaskId == taskId, out cycBindingBaseKeys))
                return false;

            List<CycBindingBaseKey> newpointIdBindings = new List<CycBindingBaseKey>(1000);
            List<CycBindingBaseKey> repeats = new List<CycBindingBaseKey>(1000);

            foreach (var pointId in existPointIds)
            {
                var pointIdVal = pointId.ID;
                var theBinding = cycBindingBaseKeys.FirstOrDefault(t => t.PointId == pointIdVal);

                if (theBinding != null)
                {
                    // The stored cycle is shown in brackets only when it differs from the
                    // requested one.
                    theBinding.DisplayCyc = cyc == theBinding.CYC ? cyc.ToString() : $"{cyc}({theBinding.CYC})";
                    theBinding.POINT_NAME = pointId.POINT_NAME;
                }
                else
                {
                    var newCycBinding = new CycBindingBaseKey
                    {
                        POINT_NAME = pointId.POINT_NAME,
                        PointId = pointIdVal,
                        TaskId = taskId,
                        CYC = cyc,
                        BaseKey = cyc.ToString(),
                        DisplayCyc = cyc.ToString()
                    };

                    cycBindingBaseKeys.Add(newCycBinding);
                    newpointIdBindings.Add(newCycBinding);
                }
            }

            #region 清除PointID重复的绑定数据
            // Keeps the first binding of each point and moves later ones to repeats so they can be
            // deleted from the table. The index stays put after a removal because the following
            // items shift down.
            List<long> PointIds = new List<long>(2000);
            for (int i = 0; i < cycBindingBaseKeys.Count;)
            {
                if (!PointIds.Contains(cycBindingBaseKeys[i].PointId))
                {
                    PointIds.Add(cycBindingBaseKeys[i].PointId);
                    i++;
                }
                else
                {
                    repeats.Add(cycBindingBaseKeys[i]);
                    cycBindingBaseKeys.RemoveAt(i);
                }
            }
            #endregion
            cycBindingBaseKeys.ForEach(it =>
            {
                // BaseKey and InheritCyc are text; values that parse as int are copied into
                // BaseCyc and InheritCYC, and other values leave those fields unchanged.
                if (int.TryParse(it.BaseKey, out int re))
                {
                    it.BaseCyc = re;
                }
                if (int.TryParse(it.InheritCyc, out int inheritCyc))
                    it.InheritCYC = inheritCyc;
            });

            // When no point was new, nothing is written, and the returned entries keep the CYC of
            // the stored cycle they were loaded from.
            if (newpointIdBindings.Count == 0)
                return true;

            // The copied list holds the same objects, so setting CYC and DisplayCyc here also
            // changes the entries returned to the caller.
            var newBindings = new List<CycBindingBaseKey>(cycBindingBaseKeys);
            newBindings.ForEach(it =>
            {
                it.CYC = cyc;
                it.DisplayCyc = cyc.ToString();
            });

            // The write is not awaited: true is returned before the rows for cyc are replaced and
            // the duplicate rows are deleted, and the outcome of the write does not affect the
            // result.
            Task.Run(() =>
            {
                Delete(t => t.TaskId == taskId && t.CYC == cyc);
                AddRange(newBindings);
                foreach (var item in repeats)
                {
                    Delete(item);
                }
            });

            return true;
        }

        public bool GetClosestCyc(int cyc, long taskId, out int closelyCyc)
        {
            // Takes the largest stored CYC not above cyc for the task. For example, stored cycles
            // 1, 3 and 7 with cyc 5 give 3. Returns false when no cycle qualifies.
            if (Max<int>(t => t.CYC, t => t.CYC <= cyc && t.TaskId == taskId, out closelyCyc))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns 1 when no cycle qualifies, when no rows load, or when the most frequent key is
        /// not an integer. Example: keys "2", "2", "4" give 2.
        /// </summary>
        public int GetMostLikelyBaseCyc(int cyc, long taskId)
        {
            if (!GetClosestCyc(cyc, taskId, out int closelyCyc))
                return 1;
            // Every binding at the closest cycle is loaded so each key is counted by its
            // occurrences; ties go to the first key returned.
            if (!List(t => t.CYC == closelyCyc && t.TaskId == taskId, out List<CycBindingBaseKey> bindings)
                || bindings.Count == 0)
                return 1;

            string baseKey = bindings.GroupBy(t => t.BaseKey).OrderByDescending(t => t.Count()).ElementAt(0).Key;
            int result = 1;
            if (int.TryParse(baseKey, out result))
                return result;
            else return 1;
        }

        public CycBindingBaseKeyBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public CycBindingBaseKeyBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// Null text fields become empty strings, so BaseKey and InheritCyc are never null when
        /// ListALL parses them.
        /// </summary>
        private void SetPropertiesNotNull(List<CycBindingBaseKey> list)
        {
            foreach (var item in list)
            {
                item.POINT_NAME = item.POINT_NAME ?? string.Empty;
                item.BaseKey = item.BaseKey ?? string.Empty;
                item.InheritCyc = item.InheritCyc ?? string.Empty;
                item.InheritPoint = item.InheritPoint ?? string.Empty;
            }
        }

        public override bool List(Expression<Func<CycBindingBaseKey, bool>> wherelumbda, out List<CycBindingBaseKey> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
                return false;
        }
    }
}

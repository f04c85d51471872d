/*
 * Builds one Summy row for a given cycle and task from the raw rows of the fmos_orgldata table,
 * read through the nested TaskOrglData mapping. CheckSumery skips the work when a summary is
 * already found or no rows exist. Otherwise it counts distinct CH values, points, stations, points
 * shared by station pairs, mutually observing station pairs, listed control points and
 * supplemented points, flags a short control-point set, and adds the row. CheckSumeryAsyn runs the
 * same work on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class SummyBLL : TMOSDbManager<Summy>
    {
        public SummyBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public SummyBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<Summy> list)
        {
            foreach (var item in list)
            {
               
            }
        }
        public override bool List(System.Linq.Expressions.Expression<Func<Summy, bool>> wherelumbda, out List<Summy> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }


        public async Task CheckSumeryAsyn(int CYC , long TaskId, List<long> cpIds)
        {
            await Task.Run(() => CheckSumery(CYC,TaskId,cpIds));
        }
        public void CheckSumery(int CYC , long TaskId, List<long> cpIds)
        {
            TMOSDbManager<TaskOrglData> tmosDbManager = new TMOSDbManager<TaskOrglData>(base.Db);
            StudyPointBLL studyPointBLL = new StudyPointBLL(base.Db);
            // Returns early only when the existence check succeeds and finds a row. A failed check
            // falls through, and the summary is built anyway.
            if (this.Exists(p => p.CYC == CYC && p.TaskId == TaskId, out bool exist) && exist)
            {
                return;             
            }
            List<TaskOrglData> list;
            if (!tmosDbManager.List(p => p.CYC == CYC && p.TaskId == TaskId, out list) || list.Count < 1)
            {
                return;
            }
            var pids = list.Select(s => s.PointId).Distinct();
            Summy item=new Summy
            {
                CYC = CYC,
               TaskId  = TaskId,                
               CH =list.Select(s=>s.CH).Distinct().Count(),
               pCount = pids.Count(),
               count =list.Count,
               Time = list.Max(t=>t.SEARCH_TIME),
            };
            List<long> stids = list.Select(t => t.StationId).Distinct().ToList();
            item.StationCount = stids.Count();
            // Maps each station id to the distinct point ids observed from it. These values are
            // lazy LINQ queries over list, so they are re-evaluated on every Contains call.
            Dictionary<long,IEnumerable<long>>dict=new Dictionary<long, IEnumerable<long>>();
            foreach (var stid in stids)
            {
                dict.Add(stid, list.Where(s => s.StationId == stid).Select(s=>s.PointId).Distinct());
            }
            // For each unordered station pair, counts the points seen from both stations, skipping
            // point ids that are also station ids. A point seen from three stations adds 3, once
            // for each pair.
            for (int i = 0; i < stids.Count-1; i++)
            {
                long s1 = stids[i];
                for (int j = i+1; j < stids.Count; j++)
                {
                    long s2 = stids[j];
                    foreach(var p in dict[s1])
                    {
                        if (stids.Contains(p)) continue;
                        if (dict[s2].Contains(p))
                        {
                            item.PublicPointCount+=1;
                        }
                    }
                }
            }
            // A station pair counts once when each station's point set holds the other station's
            // id.
            for (int i = 0; i < stids.Count - 1; i++)
            {
                var s1 = dict[stids[i]];
                for (int j = i + 1; j < stids.Count; j++)
                {
                    var s2 = dict[stids[j]];
                    if(s1.Contains(stids[j]) && s2.Contains(stids[i]))
                    {
                        item.OppObsStationCount += 1;
                    }
                }
            }
            foreach(var p in pids)
            {
                if (cpIds.Contains(p))
                {
                    item.CpCount++;
                }
            }
            // The flag is set when fewer than 3 control points were observed, or when under 80% of
            // cpIds was seen. For example, with 10 ids and 7 found, 7 / 10 = 0.7 < 0.8, so the
            // flag is set. An empty cpIds gives CpCount 0, which is below 3 and also sets the
            // flag.
            if (item.CpCount<3
                ||(cpIds.Count>0&& ((item.CpCount*1d)/cpIds.Count) < 0.8))
            {
                item.IsCpCountNotExpected = true;
            }
            // Counts distinct points that have at least one row whose SuppleFromId is not -1.
            item.SupplePointCount = list.Where(s => s.SuppleFromId != -1).Select(s => s.PointId).Distinct().Count();
            this.Add(item);
           
        }
        /// <summary>
        /// Row type for the observation table, with ID as the identity primary key. SEARCH_TIME
        /// defaults to the time the object is constructed.
        /// </summary>
        [FreeSqlEx.SimplifiedTable]
        [FreeSql.DataAnnotations.Table(Name = "fmos_orgldata")]
        class TaskOrglData : IDentity
        {
            [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
            public long ID { get; set; }
            public long PointId { get; set; }
            public int CYC { get; set; }
            public int CH { get; set; }
            public long StationId { get; set; }
            public long TaskId { get; set; }

            [FreeSql.DataAnnotations.Column( DbType = "datetime")]
            public DateTime SEARCH_TIME { get; set; }=DateTime.Now;
            public long SuppleFromId { get; set; }
        }

    }

}

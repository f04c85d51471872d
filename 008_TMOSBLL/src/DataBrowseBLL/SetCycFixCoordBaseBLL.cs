/*
 * Maintains named sets of fixed reference coordinates for one monitoring task, each set holding
 * records per point (and per station) copied from computed period results. Setting Task loads the
 * project's points, the task's stored records grouped by Name into CycFixCoordBase sets, the
 * highest period for the search range, and the calculation method. It then fills each set with
 * placeholder records for points the set lacks. AddCycFixCoordBase builds and saves a new set from
 * the earliest results in the search range, UpdateAsync refills chosen records from those results,
 * and Delete removes the selected set. TMOSProject must be set before Task, and Task before the
 * other operations, because they read its database name and ID.
 */
using Newtonsoft.Json;
using AlveTix.OtherModel;
using QuariLor;
using AlveTix;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// Messages and progress go out through the inherited risMsgBroadCast and risDisProcess, and
    /// property changes through risPropertyChanged, so listeners see the collections and range
    /// values change.
    /// </summary>
    public class SetCycFixCoordBaseBLL : MsgBroadcaster
    {
        /// <summary>
        /// Its AdjustorClassName picks which store of period results CycBLL reads in
        /// AddCycFixCoordBase and UpdateAsync, so it must be non-null before either runs.
        /// </summary>
        private CalMethodDescriptionAttribute selectedCalMethod;
        private CycFixCoordBase selectCycFixCoordBase;
        private CycFixCoordinateBaseBLL cycFixCoordinateBaseBLL;
        private TMOSTask task;
        /// <summary>
        /// Copied into each new set, and from the set into each record it creates.
        /// </summary>
        private int startUseCyc;

        public ObservableRangeCollection<CalMethodDescriptionAttribute> CalculationMethodDescriptions { get; } = new ObservableRangeCollection<CalMethodDescriptionAttribute>();
        public ObservableCollection<CycFixCoordBase> CycFixCoordBases { get; } = new ObservableCollection<CycFixCoordBase>();
        /// <summary>
        /// Holds only the records of the selected set and is rebuilt each time
        /// SelectCycFixCoordBase is assigned.
        /// </summary>
        public ObservableRangeCollection<CycFixCoordinateBase> CycFixCoordinateBases { get; } = new ObservableRangeCollection<CycFixCoordinateBase>();
        /// <summary>
        /// Filled in the background by the Task setter; AddCycFixCoordBase returns null without a
        /// message while it is empty.
        /// </summary>
        List<PointId> pns = new List<PointId>();
        private int theMaxCyc;
        /// <summary>
        /// SearchStartCyc and SearchEndCyc bound the period queries, both ends inclusive.
        /// </summary>
        private int searchStartCyc=0;
        private int searchEndCyc=0;

        public SetCycFixCoordBaseBLL()
        {
            CalculationMethodDescriptions.AddRange(TaskExtend.GetCalDescripitons());
            theMaxCyc = 1;
        }
        public CalMethodDescriptionAttribute SelectedCalMethod
        {
            get => selectedCalMethod;
            set
            {
                selectedCalMethod = value;
                this.risPropertyChanged(nameof(this.SelectedCalMethod));
            }
        }

        public TMOSProject TMOSProject { get; set; }

        public CycFixCoordBase SelectCycFixCoordBase
        {
            get => selectCycFixCoordBase;
            set
            {
                // Assigning the same set again is how callers refresh CycFixCoordinateBases after
                // the set's records change.
                selectCycFixCoordBase = value;               
                this.risPropertyChanged(nameof(this.SelectCycFixCoordBase));
                CycFixCoordinateBases.Clear();
                if(value==null)
                {
                    return;
                }
                CycFixCoordinateBases.AddRange(value.CycFixCoordinateBases);
            }
        }

        public TMOSTask Task
        {
            get => task;
            set
            {
                task = value;
                if (task == null)
                {
                    return;
                }
                // The point list and sets are cleared only for a non-null task; assigning null
                // keeps the previous data.
                this.pns.Clear();
                CycFixCoordBases.Clear();
                //加载所有测站点
                var tk1 = System.Threading.Tasks.Task.Run(() =>
                {
                    var pnBll = new PointIdBLL(TMOSProject.DBName);
                    pnBll.ListAll(out var pns);
                    this.pns.AddRange(pns);
                });
                // Recreated for each task so it uses the current project's database; Delete, the
                // placeholder fill and saving all go through it.
                cycFixCoordinateBaseBLL = new CycFixCoordinateBaseBLL(TMOSProject.DBName)
                {
                    MsgBroadCast = risMsgBroadCast
                };
                //加载自由测站坐标库基准集
                long taskId = value.ID;
                cycFixCoordinateBaseBLL.List(t => t.TaskId == taskId, out var fcs);
                // Stored records carry their set's Name, so grouping by Name rebuilds each set; a
                // set takes StartUseCyc from its first record.
                foreach (var fc in fcs.GroupBy(t => t.Name))
                {
                    var cbase = new CycFixCoordBase
                    {
                        Name = fc.Key,
                        StartUseCyc = fc.FirstOrDefault().StartUseCyc
                    };
                    cbase.CycFixCoordinateBases.AddRange(fc);
                    CycFixCoordBases.Add(cbase);
                }
                var cycBll = new CycInfoBLL(TMOSProject.DBName)
                {
                    MsgBroadCast = risMsgBroadCast
                };
                // When the task has results, the range narrows to the latest period, e.g. a
                // maximum of 12 gives search range 12..12 and StartUseCyc 12; otherwise the
                // previous values stay.
                if (cycBll.Max(t => t.CYC, t => t.TaskId == taskId, out var mCyc))
                {
                    SearchEndCyc = TheMaxCyc = mCyc;
                    SearchStartCyc = StartUseCyc = mCyc;
                }
                SelectedCalMethod = TaskExtend.GetCalDescription(value);
                // The placeholder loop below iterates pns, so the background point load must
                // finish first.
                tk1.Wait();
                // For every set and every point without a record, a placeholder with SourceCyc -1
                // is saved and added; the Wait makes the setter return only after all are stored.
                System.Threading.Tasks.Task.Run(() =>
                {
                    foreach (var coordBase in CycFixCoordBases)
                    {
                        foreach (var p in pns)
                        {
                            if (coordBase.CycFixCoordinateBases.FirstOrDefault(t => t.PointId == p.ID) != null)
                            {
                                continue;
                            }
                            var cd = new CycFixCoordinateBase(coordBase.Name)
                            {
                                StartUseCyc = coordBase.StartUseCyc,
                                SourceCyc = -1,
                                PointId = p.ID,
                                Name = coordBase.Name,
                                TaskId = value.ID,
                                POINT_NAME=p.POINT_NAME
                            };
                            cycFixCoordinateBaseBLL.Add(cd);
                            coordBase.CycFixCoordinateBases.Add(cd);
                        }
                    }
                }).Wait();
            }
        }

        public int TheMaxCyc
        {
            get => theMaxCyc;
            set
            {
                theMaxCyc = value;
                this.risPropertyChanged(nameof(this.TheMaxCyc));
            }
        }

        public int SearchStartCyc
        {
            get => searchStartCyc;
            set
            {
                searchStartCyc = value;
                this.risPropertyChanged(nameof(this.SearchStartCyc));
            }
        }
        public int SearchEndCyc
        {
            get => searchEndCyc;
            set
            {
                searchEndCyc = value;
                this.risPropertyChanged(nameof(this.SearchEndCyc));
            }
        }
        public int StartUseCyc
        {
            get => startUseCyc;
            set
            {
                startUseCyc = value;
                this.risPropertyChanged(nameof(this.StartUseCyc));
            }
        }
        public string Name { get; set; }

        public async Task<CycFixCoordBase> AddCycFixCoordBase()
        {
            // Returns null for an empty or already used name, no loaded points, a failed period
            // query or no results in the range; only the first two and the last post a message.
            if (string.IsNullOrEmpty(Name))
            {
                this.risMsgBroadCast(FormatHelper.GetWord("NameCannotBeEmpty"));
                return null;
            }
            if (CycFixCoordBases.FirstOrDefault(t => t.Name == Name) != null)
            {
                this.risMsgBroadCast(FormatHelper.GetFormatString("NameAlreadyExistFormat", Name));
                return null;
            }
            if (pns.Count == 0)
            {
                return null;
            }
            var cycBll = new CycBLL(SelectedCalMethod.AdjustorClassName, TMOSProject.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            long taskid = Task.ID;
            // A point with several results in the range gets its record from the lowest period
            // below.
            if (!cycBll.List(t => t.TaskId == taskid
              && t.CYC >= SearchStartCyc && t.CYC <= SearchEndCyc, out var cycs))
            {
                return null;
            }
            if (cycs.Count == 0)
            {
                this.risMsgBroadCast(FormatHelper.GetWord("PeroidDataMustBeCalFirst"));
                return null;
            }
            var cycbase = new CycFixCoordBase
            {
                Name = Name,
                StartUseCyc = StartUseCyc
            };
            // The set joins CycFixCoordBases before its records are built and saved.
            CycFixCoordBases.Add(cycbase);
            await System.Threading.Tasks.Task.Run(() =>
            {
               
                foreach (var pn in pns)
                {
                    // A point with no result in the range still gets a record, left with SourceCyc
                    // -1 and only name, point and task data.
                    var pcycs = cycs.Where(t => t.PointId == pn.ID);
                    CycFixCoordinateBase cbase = new CycFixCoordinateBase(cycbase.Name)
                    {
                        POINT_NAME=pn.POINT_NAME,
                        StartUseCyc = cycbase.StartUseCyc,
                        SourceCyc = -1,
                        PointId = pn.ID,
                        TaskId = taskid
                    };
                    if (pcycs.Count() > 0)
                    {
                        int minCyc = pcycs.Min(t => t.CYC);
                        SetValues(pcycs.FirstOrDefault(t => t.CYC == minCyc), cbase, cycbase.Name);
                    }
                    cycbase.CycFixCoordinateBases.Add(cbase);
                }
                List<long> ids = new List<long>();
                // Walks results by ascending period and takes the first row per point; for points
                // in pns the first pass already made a record with the same station and point, so
                // a point found in the results but absent from pns gets its record here.
                foreach (var cycp in cycs.OrderBy(t => t.CYC))
                {
                    if (ids.Contains(cycp.PointId))
                    {
                        continue;
                    }
                    ids.Add(cycp.PointId);
                   
                    if (cycbase.CycFixCoordinateBases.FirstOrDefault(t => t.StationId == cycp.StationId
                    && t.PointId == cycp.PointId) != null)
                    {
                        continue;
                    }
                    CycFixCoordinateBase cbase = new CycFixCoordinateBase(cycbase.Name)
                    {
                        StartUseCyc = StartUseCyc,
                        SourceCyc = -1,
                        PointId = cycp.PointId,
                        TaskId = taskid
                    };
                    SetValues(cycp, cbase, cycbase.Name);
                    cycbase.CycFixCoordinateBases.Add(cbase);
                }
                //保存到数据库
                for (int i = 0; i < cycbase.CycFixCoordinateBases.Count; i++)
                {
                    // Each record is saved one by one with progress reported as index over total;
                    // the final call marks completion.
                    cycFixCoordinateBaseBLL.Add(cycbase.CycFixCoordinateBases[i]);
                    this.risDisProcess(cycbase.CycFixCoordinateBases.Count, i, FormatHelper.GetWord("ExecutingSave") + "...");
                }
                this.risDisProcess(1, 1);                    
                }
            );
            // Selecting the set loads its records into CycFixCoordinateBases.
            SelectCycFixCoordBase = cycbase;
            return cycbase;
        }

        public void Delete()
        {
            if(SelectCycFixCoordBase==null)
            {
                return;
            }
            string name = SelectCycFixCoordBase.Name;
            long taskid = Task.ID;
            // Removes every stored record with this set's name in the task; the lists change only
            // if the database delete reports success.
            if (cycFixCoordinateBaseBLL.Delete(t=>t.Name==name&&t.TaskId==taskid))
            {
                CycFixCoordBases.Remove(SelectCycFixCoordBase);
                CycFixCoordinateBases.Clear();
            }
        }
        /// <summary>
        /// Copies coordinates, averaged observations, time and station from a period row and sets
        /// SourceCyc to that row's period, which marks the record as no longer a placeholder.
        /// </summary>
        void SetValues(Cyc cycp, CycFixCoordinateBase cycFixCoordinateBase, string name)
        {           
            cycFixCoordinateBase.Name = name;
            cycFixCoordinateBase.POINT_NAME = cycp.POINT_NAME;
            cycFixCoordinateBase.StationName = cycp.StationName;
            cycFixCoordinateBase.N = cycp.N;
            cycFixCoordinateBase.E = cycp.E;
            cycFixCoordinateBase.Z = cycp.Z;
            cycFixCoordinateBase.dAvgHar = cycp.dAvgHar;
            cycFixCoordinateBase.dAvgVar = cycp.dAvgVar;
            cycFixCoordinateBase.dAvgSD = cycp.dAvgSD;
            cycFixCoordinateBase.Time = cycp.Time;
            cycFixCoordinateBase.StationId = cycp.StationId;
            cycFixCoordinateBase.SourceCyc = cycp.CYC;
        }


        /// <summary>
        /// Runs fire-and-forget; the caller cannot await it, and results are reported only through
        /// messages and progress.
        /// </summary>
        public async void UpdateAsync()
        {
            if (SelectCycFixCoordBase == null)
            {
                return;
            }
            // The range may span at most 100 periods, e.g. 1..101 is accepted and 1..102 is
            // refused.
            if (SearchEndCyc - SearchStartCyc > 100)
            {
                this.risMsgBroadCast(FormatHelper.GetFormatString("MaxQueryPeriodsFormat", 100));
                return;
            }
            var coordFBase = SelectCycFixCoordBase;
            // Works on a snapshot so records created below can be looked up without touching the
            // bound collection.
            List<CycFixCoordinateBase> list = new List<CycFixCoordinateBase>(CycFixCoordinateBases);

            await System.Threading.Tasks.Task.Run(() =>
            {
                var cycBll = new CycBLL(SelectedCalMethod.AdjustorClassName, TMOSProject.DBName)
                {
                    MsgBroadCast = risMsgBroadCast
                };
                long taskid = Task.ID;
                // Only records whose IsChoosed is set are refreshed; SelectUnSetedPoint can mark
                // the placeholders.
                var chkList = list.Where(t => t.IsChoosed).ToList();//先计算选中的
                int count = chkList.Count;
                int i = 0, updatecount = 0;
                if (!cycBll.List(t => t.CYC >= SearchStartCyc && t.CYC <= SearchEndCyc
                 && t.TaskId == taskid, out var cycs))
                {
                    return;
                }
                foreach (var fp in chkList)
                {
                    var pid = fp.PointId;
                    this.risDisProcess(count, i++, FormatHelper.GetWord("ExecutingQuery") + "...");

                    List<long> ids = new List<long>();
                    // Results for the point are taken in ascending period, and the ids check keeps
                    // only the earliest row per station.
                    foreach (var p in cycs.Where(t => t.PointId == pid).OrderBy(t => t.CYC))
                    {
                        if (ids.Contains(p.StationId))
                        {
                            continue;
                        }

                        {
                            ids.Add(p.StationId);
                            // A record with StationId -1 takes the first station found; SetValues
                            // then gives it that station, so rows from later stations fall to the
                            // else branch, e.g. stations 3 then 7 fill this record from 3 and a
                            // separate record for 7.
                            if (p.StationId == fp.StationId || fp.StationId == -1)
                            {
                                SetValues(p, fp, coordFBase.Name);
                                updatecount++;
                                cycFixCoordinateBaseBLL.Update(fp);
                                fp.RisPropertyChanged();
                            }
                            else
                            {
                                // Each further station gets its own record for the point, reused
                                // if the snapshot already holds one.
                                CycFixCoordinateBase cd = list.FirstOrDefault(t => t.PointId == pid && t.StationId == p.StationId);
                                if (cd == null)
                                {
                                    cd = new CycFixCoordinateBase(coordFBase.Name)
                                    {
                                        StartUseCyc = fp.StartUseCyc,
                                        SourceCyc = -1,
                                        PointId = pid,
                                        TaskId = taskid,
                                        Name = coordFBase.Name
                                    };
                                    // A new record joins the snapshot and the set only if the
                                    // database add succeeds.
                                    if (cycFixCoordinateBaseBLL.Add(cd))
                                    {
                                        list.Add(cd);
                                        coordFBase.CycFixCoordinateBases.Add(cd);
                                    }
                                }
                                updatecount++;
                                SetValues(p, cd, coordFBase.Name);
                                cycFixCoordinateBaseBLL.Update(cd);
                                cd.RisPropertyChanged();
                            }
                        }
                    }
                }
                // Progress is closed and the count of records written is reported once all chosen
                // records are done.
                this.risDisProcess(1, 1);
                this.risMsgBroadCast(FormatHelper.GetFormatString("UpdatePointCountFormat", updatecount));
            });
            // Reassigning the set reloads CycFixCoordinateBases so records created above appear.
            SelectCycFixCoordBase = coordFBase;
        }

        /// <summary>
        /// Marks each record still at SourceCyc -1, i.e. never filled from a period result, so the
        /// next UpdateAsync processes them.
        /// </summary>
        public void SelectUnSetedPoint()
        {
            foreach(var p in CycFixCoordinateBases.Where(t=>t.SourceCyc==-1))
            {
                p.IsChoosed = true;
            }
        }
       
    }
}

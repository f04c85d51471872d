/*
 * Edits the sections of one task and records which study point belongs to which section. Assigning
 * Task builds the three data-access objects from CurrentProject, loads points, stations, sections
 * and point-to-section records, creates a record for each point lacking one and rebuilds each
 * section's point lists, so CurrentProject must be set first and Task before any other operation.
 * Sections come from the editor's coordinate fields through Add, or automatically from a start and
 * direction point, point clusters, a grid of cells or the outline of the points. A point's binding
 * lives in its PointSection's SectionName; SetBinding, CancelBind and UpdateSectionBind change and
 * persist it, with each section's StudyPoints list updated alongside in memory.
 */
using QuariLor;
using QuariLor.TraverseNet;
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// View-facing state of a section editor: bindable fields raise PropertyChanged through
    /// risPropertyChanged, and user messages go to risMsgBroadCast, which is also handed to each
    /// data-access object as its MsgBroadCast.
    /// </summary>
    public class SetSectionBLL : MsgBroadcaster,System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Read only by the Task setter, so it has to be assigned before Task; when present, its
        /// points replace the database listing and keep the provider's order instead of being
        /// sorted by name. The two-argument constructor assigns Task at once, so with that
        /// constructor the provider only takes effect if Task is assigned again.
        /// </summary>
        public IStudyPointProvider StudyPointProvider { get; set; }
        /// <summary>
        /// Data-access objects for points, sections and point-to-section records; all three are
        /// created in the Task setter and stay null until a non-null Task has been assigned.
        /// </summary>
        private StudyPointBLL sbll;
        private SectionBLL secbll;
        private PointSectionBLL psbll;

        /// <summary>
        /// Choosing a start point also makes it the base point, so a base chosen earlier is
        /// overwritten; to keep a different base, set SelectBasePoint afterwards. Assigning null
        /// keeps the previous coordinates.
        /// </summary>
        public StudyPoint SelectStartPoint
        {
            get { return selectStartPoint; }
            set
            {
                selectStartPoint = value;
                if (value != null)
                {
                    StartN = value.N;
                    StartE = value.E;
                    SelectBasePoint = value;
                }
            }
        }

        /// <summary>
        /// Only copies the end coordinates; unlike the start point it leaves the base untouched.
        /// </summary>
        public StudyPoint SelectEndPoint
        {
            get { return selectEndPoint; }
            set
            {
                selectEndPoint = value;
                if (value != null)
                {
                    EndN = value.N;
                    EndE = value.E;
                }
            }
        }

        /// <summary>
        /// Notifies even when null is assigned, while BaseN and BaseE keep their previous values in
        /// that case.
        /// </summary>
        public StudyPoint SelectBasePoint
        {
            get { return selectBasePoint; }
            set
            {
                selectBasePoint = value;
                if (value != null)
                {
                    BaseN = value.N;
                    BaseE = value.E;
                }
                risPropertyChanged("SelectBasePoint");
            }
        }

        /// <summary>
        /// Fills the editable fields from the chosen section, which is also the one Flip,
        /// MoveSection and Delete act on; null clears the selection but leaves the fields as they
        /// were.
        /// </summary>
        public Section SelectSection
        {
            get { return selectSection; }
            set
            {
                selectSection = value;
                risPropertyChanged("SelectSection");
                if (value != null)
                    SetControllerProperties(value);
            }
        }

        /// <summary>
        /// Copies the name and coordinates only; StartName, EndName and EDirPointName are not
        /// loaded back from the section.
        /// </summary>
        public void SetControllerProperties(Section section)
        {
            SectionName = section.NAME;
            StartN = section.BeginN;
            StartE = section.BeginE;
            EndN = section.EndN;
            EndE = section.EndE;
            BaseN = section.BaseN;
            BaseE = section.BaseE;
        }
        /// <summary>
        /// 绑定的断面
        /// </summary>
        public Section BindSection { get; set; }

        /// <summary>
        /// StartName and EndName raise no change notification; Add copies them into the new
        /// section's beginName and EndName.
        /// </summary>
        public string StartName { get; set; }

        public string EndName { get; set; }

        /// <summary>
        /// Assigning a task reloads all four collections for it; null is ignored and keeps the
        /// current task and data.
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                if (value == null)
                    return;
                task = value;
                long taskId = value.ID;
                // CurrentProject must already be set, since its DBName selects the database every
                // data-access object below uses; the two-argument constructor assigns it before
                // Task for this reason.
                string dbname = CurrentProject.DBName;
                sbll = new StudyPointBLL(dbname)
                { MsgBroadCast = risMsgBroadCast };
                secbll = new SectionBLL(dbname) { MsgBroadCast = risMsgBroadCast };
                psbll = new PointSectionBLL(dbname) { MsgBroadCast = risMsgBroadCast };
                // Clearing first lets a second Task assignment replace, rather than append to, the
                // previously loaded data.
                Stations.Clear();
                StudyPoints.Clear();
                SectionList.Clear();
                P_sec_List.Clear();
                if (StudyPointProvider != null)
                {
                    var providedPoints = StudyPointProvider.ProvideStudyPoints(this.CurrentProject, false);
                    Stations.AddRange(providedPoints.Where(t => t.IsStation));
                    this.StudyPoints.AddRange(providedPoints);
                }
                else
                {
                    // Without a provider, all points are read from the database and sorted by
                    // POINT_NAME; stations are the subset flagged IsStation.
                    if (sbll.ListAll(out var l))
                    {
                        StudyPoints.AddRange(l.OrderBy(C => C.POINT_NAME));
                        Stations.AddRange(l.Where(t => t.IsStation));
                    }
                }
                if (secbll.List(s => s.TaskId == taskId, out var sections))
                {
                    SectionList.AddRange(sections);
                }
                // Loads this task's point-to-section records; each carries its binding as a
                // SectionName string.
                psbll.List(t => t.TaskId == taskId, out var point_section);

                // Gives every loaded point a record: a point without one gets a new unbound
                // record. It is written to the database only when the task ID is above zero; with
                // ID 0 the record exists in memory only.
                foreach (var sp in StudyPoints)
                {
                    if (point_section.FirstOrDefault(t => t.PointId == sp.ID) != null)
                        continue;
                    var modelpsC = new PointSection
                    {
                        POINT_NAME = sp.POINT_NAME,
                        PointId = sp.ID,
                        TaskId = Task.ID
                    };
                    if (taskId > 0)
                        psbll.Add(modelpsC);
                    point_section.Add(modelpsC);
                }
                // P_sec_List is shown ordered by point name, while point_section keeps the load
                // order for the loop below.
                this.P_sec_List.AddRange(point_section.OrderBy(s => s.POINT_NAME));
                // Rebuilds each section's StudyPoints and PointIds from the records by matching
                // SectionName to the section NAME; the Contains check stops a point being listed
                // twice when two records name the same section.
                foreach (PointSection p in point_section)
                {
                    Section sec = sections.Find(s => s.NAME == p.SectionName);
                    StudyPoint sp = StudyPoints.Find(s => s.ID == p.PointId);
                    if (sec != null && sp != null && !sec.StudyPoints.Contains(sp))
                    {
                        sec.StudyPoints.Add(sp);
                        sec.PointIds.Add(sp.ID);
                    }
                }
                // The task's station becomes the default base point; if no loaded point has that
                // ID the base becomes null and BaseN/BaseE keep their values.
                SelectBasePoint = StudyPoints.FirstOrDefault(t => t.ID == task.StationId);
                // Proposes a name for the next section, derived by
                // StringHelper.SetNameIncreaseAndNotRepeat from the current name and the names
                // already used in this task.
                SectionName= StringHelper.SetNameIncreaseAndNotRepeat(SectionName,sections.Select(t=>t.NAME));
            }
        }

        string sectionName = "section1";
        public string SectionName { get => sectionName; set { sectionName = value; risPropertyChanged(nameof(SectionName)); } }

        string fangWeiJiao;

        public string FangWeiJiao { get => fangWeiJiao; set { fangWeiJiao = value; risPropertyChanged(nameof(FangWeiJiao)); } }

        double startN = 0;

        public double StartN { get => startN; set { startN = value; risPropertyChanged(nameof(StartN)); } }

        double startE;

        public double StartE { get => startE; set { startE = value; risPropertyChanged(nameof(StartE)); } }

        double endN;

        public double EndN { get => endN; set { endN = value; risPropertyChanged(nameof(EndN)); } }

        double endE;

        public double EndE { get => endE; set { endE = value; risPropertyChanged(nameof(EndE)); } }

        double baseN;

        public double BaseN { get => baseN; set { baseN = value; risPropertyChanged(nameof(BaseN)); } }

        double baseE;

        public double BaseE { get => baseE; set { baseE = value; risPropertyChanged(nameof(BaseE)); } }

        /// <summary>
        /// When false, Add stores the base as 0,0, and Flip reads a zero BaseN as having no base.
        /// </summary>
        bool useBasePoint = true;

        public bool UseBasePoint { get => useBasePoint; set { useBasePoint = value; risPropertyChanged(nameof(UseBasePoint)); } }

        /// <summary>
        /// Used by the four-argument Add: when true, points near the new section are collected by
        /// MatchPoint and bound to it after it is saved.
        /// </summary>
        bool autoMatchSp = true;

        public bool AutoMatchSp { get => autoMatchSp; set { autoMatchSp = value; risPropertyChanged(nameof(AutoMatchSp)); } }

        /// <summary>
        /// When true and at least two points were matched, the four-argument Add moves start, end
        /// and base onto the line fitted through those points.
        /// </summary>
        bool leastSqrtFit = true;

        public bool LeastSqrtFit { get => leastSqrtFit; set { leastSqrtFit = value; risPropertyChanged(nameof(LeastSqrtFit)); } }

        /// <summary>
        /// Threshold for MatchPoint's point-to-line and point-to-base distances; the comparison is
        /// strict, so a point exactly MatchDis away is not matched.
        /// </summary>
        double matchDis = 1;

        public double MatchDis { get => matchDis; set { matchDis = value; risPropertyChanged(nameof(MatchDis)); } }
        public TMOSProject CurrentProject { get; set; }
        /// <summary>
        /// Defaults to the localized word for Empty from FormatHelper; Add copies it into the
        /// section unchanged.
        /// </summary>
        string eDirPointName = FormatHelper.GetWord("Empty");

        public string EDirPointName { get => eDirPointName; set { eDirPointName = value; risPropertyChanged(nameof(EDirPointName)); } }

        /// <summary>
        /// When true, the four-argument Add replaces the end point with the perpendicular point
        /// from GetNpiAsix.
        /// </summary>
        bool pickXAxis = true;

        public bool PickXAxis { get => pickXAxis; set { pickXAxis = value; risPropertyChanged(nameof(PickXAxis)); } }

        /// <summary>
        /// Sections of the current task; Add and the automatic routines append to it only after the
        /// database insert succeeds.
        /// </summary>
        public ObservableRangeCollection<Section> SectionList { get; } = new ObservableRangeCollection<Section>();

        /// <summary>
        /// Point-to-section records of the current task, holding each point's section by name;
        /// IsChoosed marks the rows that the parameterless Bind and CancelBind act on.
        /// </summary>
        public ObservableRangeCollection<PointSection> P_sec_List { get; } = new ObservableRangeCollection<PointSection>();

        public ObservableRangeCollection<StudyPoint> StudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        public ObservableRangeCollection<StudyPoint> Stations { get; } = new ObservableRangeCollection<StudyPoint>();

        StudyPoint selectStartPoint;
        StudyPoint selectEndPoint;
        StudyPoint selectBasePoint;
        Section selectSection;
        TMOSTask task;

        /// <summary>
        /// Leaves everything unloaded; assign CurrentProject, then Task, before calling anything
        /// that touches the database.
        /// </summary>
        public SetSectionBLL() { }

        /// <summary>
        /// Sets the project before the task because the Task setter reads CurrentProject.DBName.
        /// </summary>
        public SetSectionBLL(TMOSProject project, TMOSTask task)
        {
            CurrentProject = project;
            Task = task;
        }

        public async Task<bool> Delete()
        {
            // With nothing selected it returns false without touching the database.
            if (SelectSection == null)
                return false;
            return await Delete(SelectSection);
        }


        /// <summary>
        /// Deletes by name and task ID rather than by object, then unbinds every record naming the
        /// section and finally removes it from SectionList; if the database delete fails nothing in
        /// memory changes and false is returned.
        /// </summary>
        public async Task<bool> Delete(Section selectSection)
        {
            string sectionName = selectSection.NAME;
            long taskId = Task.ID;
            if (secbll.Delete(P => P.NAME == sectionName && P.TaskId == taskId))
            {
                // The unbinding writes each record through psbll, so it runs on a pool thread and
                // is awaited before the list is changed.
                await System.Threading.Tasks.Task.Run(() =>
                     {
                         CancelBind(this.P_sec_List.Where(p => p.SectionName == sectionName));
                     });

                SectionList.Remove(selectSection);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a section from the current field values. An empty name or one already in
        /// SectionList is refused with a broadcast message; a failed insert returns
        /// secbll.LastException and leaves SectionList unchanged.
        /// </summary>
        public CommonExecuteResult<Section> Add()
        {
            if (string.IsNullOrEmpty(SectionName))
            {
                var res = FormatHelper.GetWord("NameCannotBeEmpty");
                risMsgBroadCast(res);
                return new CommonExecuteResult<Section>(new System.Exception(res));
            }
            if (SectionList.Exists(s => s.NAME == SectionName))
            {
                var res = FormatHelper.GetFormatString("NameAlreadyExistFormat", SectionName);
                risMsgBroadCast(res);
                return new CommonExecuteResult<Section>(new System.Exception(res));
            }
            Section section = new Section { NAME = this.SectionName, TaskId = Task.ID };
            SetSectionProperties(section);
            if (!secbll.Add(section))
            {
                return new CommonExecuteResult<Section>(secbll.LastException);
            }
            SectionList.Add(section);
            // After success the name field advances to an unused name so repeated Add calls do not
            // collide.
            SectionName = StringHelper.SetNameIncreaseAndNotRepeat(SectionName, SectionList.Select(t => t.NAME));
            return new CommonExecuteResult<Section>(section);
        }

        /// <summary>
        /// Copies the editor fields onto a section; the base is stored as 0,0 when UseBasePoint is
        /// false.
        /// </summary>
        private void SetSectionProperties(Section section)
        {
            section.beginName = StartName;
            section.BeginN = StartN;
            section.BeginE = StartE;
            section.EndName = EndName;
            section.EndN = EndN;
            section.EndE = EndE;
            section.BaseN = UseBasePoint ? BaseN : 0;
            section.BaseE = UseBasePoint ? BaseE : 0;
            section.EDirPointName = EDirPointName;
        }

        /// <summary>
        /// Moves the selected section to a mirrored position and reverses its direction while
        /// keeping its length. With length L and begin-to-end azimuth a, the new begin lies 2L from
        /// the old begin at azimuth a+90, and the new end lies L from there at a+180. Example: L =
        /// 10, a = 30 gives the new begin 20 units along 120, then azimuths 300 and 210, so the end
        /// is 10 units along 210 from the new begin.
        /// </summary>
        public bool Flip()
        {
            if (SelectSection == null)
                return false;
            var start = new QuariLor.Coordinate
            {
                N = SelectSection.BeginN,
                E = SelectSection.BeginE,
            };
            var end = new QuariLor.Coordinate
            {
                N = SelectSection.EndN,
                E = SelectSection.EndE,
            };
            var length= MathTool.GetDistanceBetweenTwoPoint(start, end);
            var fwjo = QuariLor.AngCoordCaculater.GetAzimuth(start.N, start.E, end.N, end.E);
            var fwjn = QuariLor.AngCoordCaculater.CastAzimuth(fwjo + 90);
            var middle = new QuariLor.Coordinate
            {
                N = start.N + AngCoordCaculater.CaldN(fwjn, length * 2),
                E = start.E + AngCoordCaculater.CaldE(fwjn, length * 2)
            };
            var fwjoo= QuariLor.AngCoordCaculater.CastAzimuth(fwjn+180);
            var fwjnn= QuariLor.AngCoordCaculater.CastAzimuth(fwjoo-90);
            SelectSection.BeginN = middle.N;
            SelectSection.BeginE = middle.E;
            SelectSection.EndN = middle.N + AngCoordCaculater.CaldN(fwjnn, length);
            SelectSection.EndE = middle.E + AngCoordCaculater.CaldE(fwjnn, length);
            // A zero BaseN is read as no base point, the value SetSectionProperties stores when
            // UseBasePoint is false; otherwise the base follows the new begin.
            if (SelectSection.BaseN != 0)
            {
                SelectSection.BaseN = middle.N;
                SelectSection.BaseE = middle.E;
            }
            // Returns the result of the database update; the coordinates above are already changed
            // in memory either way.
            return secbll.Update(SelectSection);
        }



        /// <summary>
        /// Reads all points again and adds only those whose ID is not yet in StudyPoints, returning
        /// just the added ones; an empty list comes back when the listing fails. No
        /// point-to-section records are created here, unlike AddAllPointSection.
        /// </summary>
        public List<StudyPoint> AppendMoreStudyPoint()
        {
            var res = new List<StudyPoint>();
            if (this.sbll.ListAll(out var l))
            {
                foreach (var sp in l)
                {
                    if (StudyPoints.FirstOrDefault(p => p.ID == sp.ID) == null)
                        res.Add(sp);
                }
                StudyPoints.AddRange(res);
            }
            return res;

        }

        /// <summary>
        /// Binds the given records to BindSection, reducing the detailed result to a success flag.
        /// </summary>
        public async Task<bool> Bind(List<PointSection> selectPointSection)
        {
            var res = await SetBinding(BindSection, selectPointSection);
            return res.IsSuccess;
        }

        /// <summary>
        /// Makes the given records the only ones bound to section. First every record naming this
        /// section but not in the list is unbound, then each listed record gets the section's name;
        /// records with a negative ID are inserted and others updated. The first database failure
        /// ends the work with psbll.LastException, leaving earlier writes in place, and the
        /// section's notification is then skipped.
        /// </summary>
        public async Task<CommonExecuteResult> SetBinding(Section section, List<PointSection> selectPointSection)
        {
            if (section == null)
            {
                string msg = FormatHelper.GetWord("MustSelectOneSection");
                this.risMsgBroadCast(msg);
                return new CommonExecuteResult(new System.Exception(msg));
            }
            var res = CommonExecuteResult.Success;
            // All record writes and the rebuild of the section's lists run on a pool thread; the
            // section notifies only after this has been awaited.
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Materialized before the loop so the filter on SectionName is not re-run while
                // names are being cleared.
                var temp = this.P_sec_List.Where(t => t.SectionName == section.NAME && !selectPointSection.Contains(t)).ToList();
                //选择的点断面都置为当前断面,其他点断面均置为无断面
                foreach (var p in temp)
                {
                    p.SectionName = string.Empty;
                    if (p.ID < 0)
                    {
                        if (!this.psbll.Add(p))
                        {
                            res = new CommonExecuteResult(psbll.LastException);
                            return;
                        }
                    }
                    else
                    {
                        if (!this.psbll.Update(p))
                        {
                            res = new CommonExecuteResult(psbll.LastException);
                            return;
                        }
                    }
                    p.RisPropertyChanged();
                }
                foreach (var p in selectPointSection)
                {
                    p.SectionName = section.NAME;
                    if (p.ID < 0)
                    {
                        if (!this.psbll.Add(p))
                        {
                            res = new CommonExecuteResult(psbll.LastException);
                            return;
                        }
                    }
                    else
                    {
                        if (!this.psbll.Update(p))
                        {
                            res = new CommonExecuteResult(psbll.LastException);
                            return;
                        }
                    }
                    p.RisPropertyChanged();
                }
                // The section's point lists are rebuilt from the selection alone by looking up
                // each record's PointId in StudyPoints; records whose point is not loaded are
                // skipped.
                section.StudyPoints.Clear();
                section.PointIds.Clear();
                foreach (var p in selectPointSection)
                {
                    var spCur = this.StudyPoints.Find(s => s.ID == p.PointId);
                    if (spCur != null)
                    {
                        section.StudyPoints.Add(spCur);
                        section.PointIds.Add(spCur.ID);
                    }
                }
            });
            if (!res.IsSuccess)
                return res;
            section.RisPropertyChanged();
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Binds every record ticked through IsChoosed to BindSection.
        /// </summary>
        public async Task Bind()
        {
            await Bind(this.P_sec_List.Where(p => p.IsChoosed).ToList());
        }

        public void CancelBind()
        {
            CancelBind(this.P_sec_List.Where(p => p.IsChoosed).ToList());
        }
        /// <summary>
        /// Ticks or unticks every record and notifies each so the view updates.
        /// </summary>
        public void SelectAll(bool isChoosed)
        {
            for (int i = 0; i < P_sec_List.Count; i++)
            {
                P_sec_List[i].IsChoosed = isChoosed;
                P_sec_List[i].RisPropertyChanged();
            }
        }
        /// <summary>
        /// Unbinds each record: its point is removed from the section it named, and its SectionName
        /// is cleared in memory even when the database update fails; only a successful update
        /// raises the record's notification. The sequence is copied first so a lazy filter on
        /// SectionName, such as the one Delete passes, is read before any name is cleared.
        /// </summary>
        public void CancelBind(IEnumerable<PointSection> selectPointSection)
        {
            var s = selectPointSection.ToList();
            foreach (var p in s)
            {
                Section cur = SectionList.Find(n => n.NAME == p.SectionName);
                if (cur != null)
                {
                    cur.StudyPoints.RemoveAll(sp => sp.ID == p.PointId);
                }
                p.SectionName = string.Empty;
                if (this.psbll.Update(p))
                {
                    p.RisPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 自动添加断面
        /// </summary>
        /// <returns></returns>
        public bool Add(double startN, double startE, double dirN, double dirE)
        {
            // Auto-adds one section from a start point and a direction point. Example: start at N
            // 0, E 0 and direction at N 1, E 10; points within MatchDis of that line or of the
            // start are matched, two or more give a fitted line N = a·E + b, and since the E span
            // 10 exceeds the N span 1, start, end and base keep their E and take N from the line.
            // PickXAxis then swaps in the perpendicular end and Add saves the section.
            List<StudyPoint> matchStudyPoints=new List<StudyPoint>();
            EndN = dirN;
            EndE = dirE;
            // The base is set to the start before matching because MatchPoint measures from BaseN
            // and BaseE.
            StartN = BaseN=startN;
            StartE = BaseE= startE;
            if (AutoMatchSp)
            {
                MatchPoint(dirN, dirE, out matchStudyPoints);
            }
            // MathTool.GetKb receives E as the x values and N as the y values, so ea and eb
            // describe N = ea·E + eb, as the assignments below use.
            if (LeastSqrtFit&&matchStudyPoints.Count>=2&&MathTool.GetKb(matchStudyPoints.Select(c=>c.E).ToArray(), matchStudyPoints.Select(c=>c.N).ToArray(), out var ea,out var eb))
            {
                var hxcj = Math.Abs(dirN - StartN);
                var zxcj = Math.Abs(dirE - StartE);
                // The coordinate with the larger span between start and direction point is kept
                // and the other is recomputed from the fitted line.
                if (zxcj > hxcj)
                {
                    BaseN = ea * BaseE + eb;
                    StartN = ea * startE + eb;
                    EndN = ea * EndE + eb;
                }
                else
                {
                    BaseE = (BaseN - eb) / ea;
                    StartE= (startN - eb) / ea;
                    EndE = (EndN - eb) / ea;
                }
            }
            if (PickXAxis)
            {
                var npiAsix= GetNpiAsix(StartN, StartE, EndN, EndE);
                EndN = npiAsix.N;
                EndE = npiAsix.E;
            }
            // Add uses the properties just computed and the current SectionName, so its empty-name
            // and duplicate-name checks apply here too.
            var res = Add();
            if (res.IsSuccess)
            {
                // A successful Add appends the new section, so the last entry of SectionList is
                // the one just saved and the matched points are bound to it.
                if (AutoMatchSp)
                    foreach (var sp in matchStudyPoints)
                    {
                        UpdateSectionBind(sp.ID, SectionList[SectionList.Count - 1].NAME);
                        if (!SectionList[SectionList.Count - 1].StudyPoints.Contains(sp))
                            SectionList[SectionList.Count - 1].StudyPoints.Add(sp);
                    }
            }
            return res.IsSuccess;
        }
        /// <summary>
        /// Collects, without repeats, study points closer than MatchDis to the line through the
        /// base and the direction point, then study points closer than MatchDis to the base itself,
        /// then stations close to that line.
        /// </summary>
        void MatchPoint(double dirN, double dirE, out List<StudyPoint> matchPoints)
        {
            matchPoints = new List<StudyPoint>();
            foreach (var sp in this.StudyPoints)
            {
                var distance = MathTool.GetPointToLineDis(sp.N, sp.E, BaseN, BaseE, dirN, dirE);
                if (distance >= 0 && distance < MatchDis && !matchPoints.Contains(sp))
                {
                    matchPoints.Add(sp);
                }
            }
            foreach (var sp in this.StudyPoints)
            {
                var distance = (new Coordinate(baseN, BaseE, 0) - sp).GetLenght();
                if (distance >= 0 && distance < MatchDis && !matchPoints.Contains(sp))
                {
                    matchPoints.Add(sp);
                }
            }
            foreach (var sp in this.Stations)
            {
                var distance = MathTool.GetPointToLineDis(sp.N, sp.E, BaseN, BaseE, dirN, dirE);
                if (distance >= 0 && distance < MatchDis && !matchPoints.Contains(sp))
                {
                    matchPoints.Add(sp);
                }
            }
        }

        /// <summary>
        /// Returns the point reached from the first point by turning the first-to-second azimuth
        /// back 90 degrees, wrapped into 0 to 360, and going GetHD's value divided by
        /// XAsixLongerThanYTime. Example: GetHD of 10 at azimuth 30 gives the point 5 units from
        /// the first point at azimuth 300.
        /// </summary>
        public static TwoDimCoordinate GetNpiAsix(double XN1, double XE1, double XN2, double XE2)
        {
            var xAsixFwj = AngCoordCaculater.GetAzimuth(XN1, XE1, XN2, XE2);
            var npiAsixAZ = xAsixFwj - 90;
            if (npiAsixAZ < 0)
                npiAsixAZ += 360;
            var numerHalf = AngCoordCaculater.GetHD(XN1, XE1, XN2, XE2) / XAsixLongerThanYTime;
            return new TwoDimCoordinate
            {
                N = XN1 + AngCoordCaculater.CaldN((npiAsixAZ), numerHalf),
                E = XE1 + AngCoordCaculater.CaldE((npiAsixAZ), numerHalf),
            };
        }

        /// <summary>
        /// Counterpart that turns forward 90 degrees and goes XAsixLongerThanYTime times GetHD's
        /// value. Example: GetHD of 10 at azimuth 30 gives the point 20 units away at azimuth 120.
        /// </summary>
        public static TwoDimCoordinate GetEpiAsix(double YN1, double YE1, double YN2, double YE2)
        {
            var xAsixFwj = AngCoordCaculater.GetAzimuth(YN1, YE1, YN2, YE2);
            var npiAsixAZ = xAsixFwj + 90;
            if (npiAsixAZ < 0)
                npiAsixAZ += 360;
            var numerHalf = AngCoordCaculater.GetHD(YN1, YE1, YN2, YE2) * XAsixLongerThanYTime;
            return new TwoDimCoordinate
            {
                N = YN1 + AngCoordCaculater.CaldN((npiAsixAZ), numerHalf),
                E = YE1 + AngCoordCaculater.CaldE((npiAsixAZ), numerHalf),
            };
        }

        /// <summary>
        /// Shifts begin, end and base of the selected section by the same offsets and saves it;
        /// with no selection it returns false without changing anything.
        /// </summary>
        public  bool MoveSection(double dN, double dE)
        {
            if (SelectSection == null)
                return false;
            SelectSection.BeginN += dN;
            SelectSection.BeginE += dE;
            SelectSection.EndN += dN;
            SelectSection.EndE += dE;
            SelectSection.BaseN += dN;
            SelectSection.BaseE += dE;
            return secbll.Update(SelectSection);
        }
        /// <summary>
        /// Binds a point to a section by name through its first record in P_sec_List; nothing
        /// happens if the point has no record, and the record notifies only when the database
        /// update succeeds.
        /// </summary>
        void UpdateSectionBind(long spId, string SectionName)
        {
            var p = this.P_sec_List.Find(ps => ps.PointId == spId);
            if (p != null)
            {
                p.SectionName = SectionName;
                if (psbll.Update(p))
                {
                    p.RisPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Groups the points with SpBLL.Clust using Radius, calls SpBLL.SetMill on the groups and
        /// makes one section per usable group.
        /// </summary>
        public void AutoSetTunnelSection(double Radius=6)
        {
            var clusters=SpBLL.Clust(this.StudyPoints.ToList(), Radius);
            SpBLL.SetMill(clusters, 0);
            addSectionsByGroups(clusters);
        }
        /// <summary>
        /// Groups with Type -2 and groups through which no line can be fitted are skipped. Each
        /// section starts at the fitted line's start, which is also its base, and ends at the
        /// GetNpiAsix point, so it runs across the fitted line at half its length. Its name is the
        /// first point's Mileage, and a clash appends asterisks: an existing K1 makes it K1*, then
        /// K1**. Points are bound only after the insert succeeds.
        /// </summary>
        void addSectionsByGroups(List<QuariLor.Cluster.Group<StudyPoint>> SpClusters)
        {
            foreach (var sg in SpClusters)
            {
                if (sg.Type == -2)
                {
                    continue;
                }
                if (!getSectionLine(sg.List, out var line))
                    continue;
                var epi= GetNpiAsix(line.Start.N, line.Start.E, line.End.N, line.End.E);
                var sec = new Section
                {
                    NAME = sg.List[0].Mileage,
                    beginName=string.Empty,
                    BeginN = line.Start.N,
                    BeginE = line.Start.E,
                    TaskId = Task.ID,
                    EndName=string.Empty,
                    EndN = epi.N,
                    EndE = epi.E,
                    BaseN = line.Start.N,
                    BaseE= line.Start.E,
                  };
                while (this.SectionList.Exists(c => c.NAME == sec.NAME))
                {
                    sec.NAME = sec.NAME + "*";
                }
                if (this.secbll.Add(sec))
                {
                    this.SectionList.Add(sec);
                    foreach (var p in sg.List)
                        UpdateSectionBind(p.ID, sec.NAME);
                    sec.StudyPoints.AddRange(sg.List);
                }
            }
        }

        /// <summary>
        /// Divides the points' bounding box into columnCount by rowCount cells and builds one
        /// section per non-empty cell, beginning at the cell's minimum N and E and ending at its
        /// maximum N on the same E. Example: E from 0 to 100, N from 0 to 50, 4 columns and 2 rows
        /// give 25 by 25 cells, and column 1, row 0 spans E 25 to 50, N 0 to 25. Bounds are
        /// inclusive, so a point on a shared edge goes to every touching cell.
        /// </summary>
        public CommonExecuteResult<List<Tuple<Section, List<PointSection>>>> AutoSetSections(int rowCount, int columnCount)
        {
            // With no points a successful empty list is returned and nothing is changed.
            if (StudyPoints.Count == 0)
                return new CommonExecuteResult<List<Tuple<Section, List<PointSection>>>>(new List<Tuple<Section, List<PointSection>>>());
            List<Tuple<Section, List<PointSection>>> lres = new List<Tuple<Section, List<PointSection>>>(columnCount * rowCount);
            double minE = this.StudyPoints.Min(t => t.E);
            double maxE = this.StudyPoints.Max(t => t.E);
            double minN = this.StudyPoints.Min(t => t.N);
            double maxN = this.StudyPoints.Max(t => t.N);
            double hor = (maxE - minE) / columnCount;
            double ver = (maxN - minN) / rowCount;
            for (int i = 0; i < columnCount; i++)
            {
                for (int j = 0; j < rowCount; j++)
                {
                    double beginE = minE + i * hor;
                    double beginN = minN + j * ver;
                    double endE = beginE + hor;
                    double endN = beginN + ver;
                    List<PointSection> point_sections = new List<PointSection>(10);
                    Section section = new Section
                    {
                        BaseN = beginN,
                        BaseE = beginE,
                        BeginN = beginN,
                        BeginE = beginE,
                        EndN = endN,
                        EndE = beginE,
                    };


                    foreach (var p in StudyPoints)
                    {
                        if (p.E >= beginE && p.E <= endE && p.N >= beginN && p.N <= endN)
                        {
                            // A point's existing record is reused so the rebinding below updates
                            // it; otherwise a new unsaved record is created.
                            PointSection ps = P_sec_List.FirstOrDefault(t => t.PointId == p.ID);
                            if (ps == null)
                                ps = new PointSection { PointId = p.ID, POINT_NAME = p.POINT_NAME, TaskId = task.ID };
                            section.StudyPoints.Add(p);
                            section.PointIds.Add(p.ID);
                            point_sections.Add(ps);
                        }
                    }
                    if (section.StudyPoints.Count > 0)
                        lres.Add(new Tuple<Section, List<PointSection>>(section, point_sections));
                }
            }
            // Every existing section loses its point list before the new sections are saved, as
            // the grid reassigns the points.
            foreach (var s in SectionList)
                s.StudyPoints.Clear();
            var result = new CommonExecuteResult<List<Tuple<Section, List<PointSection>>>>(lres);
            foreach (var tuple in lres)
            {
                var section = tuple.Item1;
                // Each name is derived from section1 against SectionList, which already includes
                // the sections saved for earlier cells in this loop.
                section.NAME = StringHelper.SetNameIncreaseAndNotRepeat("section1",SectionList.Select(t=>t.NAME));
                section.TaskId = Task.ID;
                // The first failed insert returns with secbll.LastException as inner exception;
                // sections saved before it stay saved and listed.
                if (!secbll.Add(section))
                {
                    return result.SetInnerExecption(secbll.LastException);
                }
                SectionList.Add(section);
                foreach (var ps in tuple.Item2)
                {
                    ps.SectionName = section.NAME;
                    // Records with a negative ID are inserted, the others updated.
                    if (ps.ID < 0)
                    {
                        psbll.Add(ps);
                    }
                    else
                    {
                        psbll.Update(ps);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds sections along the outline of the points that are neither control points nor
        /// stations. Outline vertices come from Graham.GetOutLine with Y read as N and X as E; each
        /// consecutive vertex pair forms one edge, and each point is assigned to its closest edge.
        /// Every edge becomes a section starting at one vertex, named after both vertices' points,
        /// with its end offset perpendicular to the edge by half the edge length toward the points'
        /// centre.
        /// </summary>
        public void AutoSetFoundationPitSection()
        {
            var bords = this.StudyPoints.ToList().Where(s => !s.IsControlPoint && !s.IsStation).ToList();
           var pps= Graham.GetOutLine(bords);
            var cN = bords.Average(s => s.N);
            var cE = bords.Average(s => s.E);
            var dict = new Dictionary<int, List<StudyPoint>>();
            // One bucket per edge: vertices i and i+1 form edge i, so the last vertex only closes
            // the previous edge.
            for (int i = 0; i < pps.Count - 1; i++)
            {
                dict.Add(i, new List<StudyPoint>());
            }
            foreach (var p in bords)
            {
                double d = double.MaxValue;
                int index = 0;
                // Strict less-than keeps the first edge found when a point is equally close to two
                // edges.
                foreach (var key in dict)
                {
                    var t1 = pps[key.Key];
                    var t2 = pps[key.Key + 1];
                    var tempD= MathTool.GetPointToLineDis(p.N, p.E, t1.Y, t1.X, t2.Y, t2.X);
                    if (tempD<d)
                    {
                        index = key.Key;
                        d = tempD;
                    }
                }
                dict[index].Add(p);
            }
            foreach (var d in dict)
            {
                var start = pps[d.Key];
                var end = pps[d.Key+1];
                var stdata = new BaseStData
                {
                    N = start.Y,
                    E = start.X
                };
                var v = Math.Sqrt(Math.Pow(start.Y - end.Y, 2) + Math.Pow(start.X - end.X, 2));
                var azs = AngCoordCaculater.GetAzimuth(start.Y, start.X, end.Y, end.X);
                //计算新点坐标
                var cac = azs - 90;
                cac = cac < 0 ? (cac + 360) : cac;
                Coordinate backCoordinate = new Coordinate();
                AngCoordCaculater.CulCoordinate(backCoordinate, 0, v/2, cac, 90, stdata);
                var tn = new Coordinate(backCoordinate.N - start.Y, backCoordinate.E - start.X,0);
                var bn = new Coordinate(cN - start.Y, cE - start.X, 0);
                // A negative dot product means the candidate lies away from the centroid; swapping
                // start and end reverses the azimuth, so the recomputed end falls on the
                // centroid's side.
                if (MathTool.DotProduct(tn, bn)<0)
                {
                    var t = start;
                    start = end;
                    end = t;
                     stdata = new BaseStData
                    {
                        N = start.Y,
                        E = start.X
                    };
                    azs = AngCoordCaculater.GetAzimuth(start.Y, start.X, end.Y, end.X);
                    //计算新点坐标
                    cac = azs - 90;
                    cac = cac < 0 ? (cac + 360) : cac;
                    AngCoordCaculater.CulCoordinate(backCoordinate, 0, v / 2, cac, 90, stdata);
                }
                Section section = new Section
                {
                    NAME=(start.Src as StudyPoint).POINT_NAME+"_"+ (end.Src as StudyPoint).POINT_NAME,
                    beginName= string.Empty,
                    BeginN = start.Y,
                    BeginE = start.X,
                    EndName= string.Empty,
                    EndN=backCoordinate.N,
                    EndE=backCoordinate.E,
                    BaseN = start.Y,
                    BaseE = start.X,
                    TaskId=Task.ID,
                }; 
                section.StudyPoints.AddRange(d.Value);
                // Clashing names get asterisks appended until unique, the same as for tunnel
                // sections.
                while (this.SectionList.Exists(c => c.NAME == section.NAME))
                {
                    section.NAME = section.NAME + "*";
                }
                if (this.secbll.Add(section))
                {
                    this.SectionList.Add(section);
                    foreach (var p in d.Value)
                    {
                        UpdateSectionBind(p.ID, section.NAME);
                    }
                }
            }
        }

        /// <summary>
        /// 求N轴方向
        /// </summary>
        /// <param name="EStart"></param>
        /// <param name="EEnd"></param>
        /// <returns></returns>
        private Coordinate GetNAxisDir(QuariLor.ICoordinate EStart, QuariLor.ICoordinate EEnd)
        {
            // Returns the point one unit from EStart at the EStart-to-EEnd azimuth minus 90
            // degrees, wrapped into 0 to 360; for azimuth 30 that is one unit along 300.
            var fwjo = QuariLor.AngCoordCaculater.GetAzimuth(EStart.N, EStart.E, EEnd.N, EEnd.E);
            var fwjn = fwjo - 90;
            if (fwjn < 0)
            {
                fwjn += 360;
            }
            return new QuariLor.Coordinate
            {
                N = EStart.N + QuariLor.AngCoordCaculater.CaldN(fwjn, 1),
                E = EStart.E + QuariLor.AngCoordCaculater.CaldE(fwjn, 1),
            };
        }

        /// <summary>
        /// Fits N = A·E + B through the points and returns two points on that line, 2v either side
        /// of the centroid in E, where v is the E offset of the point farthest from the centroid.
        /// Fewer than two points or a failed fit returns false. Start is the point with larger N
        /// when N spans more than E, otherwise the one with smaller E. Example: A = 1, B = 0,
        /// centroid E 5, farthest point at E 8: v = 3, points (N 11, E 11) and (N -1, E -1); spans
        /// are equal, so start is (-1, -1).
        /// </summary>
        public static bool getSectionLine(List<StudyPoint> sps, out EPiSectionLine line)
        {
            line = new EPiSectionLine();
            if (sps.Count < 2)
                return false;
            var n = sps.Select(c => c.N).ToArray();
            var e = sps.Select(c => c.E).ToArray();
            if (!MathTool.GetKb(e, n, out var A, out var B))
                return false;
            line.a = A;
            line.b = B;
            var cN = n.Average();
            var cE = e.Average();
            // Farthest point by squared distance from the centroid; only its E offset sets the
            // half-length.
            var sps2 = sps.OrderByDescending(s => Math.Pow(s.N - cN, 2) + Math.Pow(s.E - cE, 2)).ToList();
            var v = Math.Abs(sps2[0].E - cE);
            var p = new Coordinate
            {
                E = cE + 2 * v
            };
            p.N = p.E * A + B;
            var p1 = new Coordinate
            {
                E = cE - 2 * v
            };
            p1.N = p1.E * A + B;
            if (Math.Abs(p.N - p1.N) > Math.Abs(p.E - p1.E))
            {
                if (p.N > p1.N)
                {
                    line.Start = p;
                    line.End = p1;
                }
                else
                {
                    line.Start = p1;
                    line.End = p;
                }
            }
            else
            {
                if (p.E < p1.E)
                {
                    line.Start = p;
                    line.End = p1;
                }
                else
                {
                    line.Start = p1;
                    line.End = p;
                }
            }
            return true;

        }

        /// <summary>
        /// Makes every database point available in this editor: for a point lacking a record in
        /// P_sec_List, the task's stored record is loaded if present, otherwise a new one is
        /// inserted and listed only if the insert succeeds; points missing from StudyPoints are
        /// appended too. Nothing happens if listing the points fails.
        /// </summary>
        public void AddAllPointSection()
        {
            if (!sbll.ListAll(out var sps))
            {
                return;
            }
            long taskId = this.Task.ID;
            foreach (var sp in sps)
            {
                if (this.P_sec_List.FirstOrDefault(p => p.PointId == sp.ID) == null)
                {
                    if (this.psbll.GetModel(a => a.PointId == sp.ID && a.TaskId == taskId, out var ps))
                    {
                        this.P_sec_List.Add(ps);
                    }
                    else
                    {
                        ps = new PointSection { TaskId = this.Task.ID, PointId = sp.ID, POINT_NAME = sp.POINT_NAME };
                        if (this.psbll.Add(ps))
                        {
                            this.P_sec_List.Add(ps);
                        }
                    }
                }
                if (this.StudyPoints.FirstOrDefault(s => s.ID == sp.ID) == null)
                    this.StudyPoints.Add(sp);
            }
        }
        /// <summary>
        /// XY间的倍数大小，Y短于X
        /// </summary>
        public const int XAsixLongerThanYTime = 2;
    }
}

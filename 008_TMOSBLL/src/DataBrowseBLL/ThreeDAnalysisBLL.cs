/*
 * Loads one task's study points, cycle rows, point groups, free fit lines and convergence pairs in
 * SetTask, and turns each point's cycle displacement into a CoordinateVector kept in
 * HaveMeasureSpCoordinateVectors. Ver, AnyProject, SpaceConvergence and TunnelCenterProj each
 * first reset those vectors through UpdateCoordinateVectors; the projecting ones then overwrite
 * ProjectVector and Color for the points they cover, and all four update MaxVerLenght and raise
 * VectorsUpdated, while single-point edits raise VectorUpdated. Setting SelectCyc reloads the
 * cycle rows, empties the cached per-station lists and calls OnCycSelected, which reruns Ver by
 * default. Most edits to groups, fit lines and pairs write to the database first and change the
 * in-memory collections only when that write reports success. The ellipse methods fit one 2D or 3D
 * ellipse per chosen Ellipse group, with optional central corrections added to cloned coordinates.
 */
using QuariLor;
using QuariLor.Cluster;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// Holds the state for the 3D view on top of CYCViewBLL; its collections are filled by SetTask,
    /// so the other public methods assume SetTask has finished for the current task.
    /// </summary>
    public class ThreeDAnalysisBLL : CYCViewBLL
    {
        #region 收敛相关
        /// <summary>
        /// 收敛分析开始点
        /// </summary>
        public StudyPoint ConvergenceMate1
        {
            // Set by the view as the first pick of a pair; AddConvergenceMate reads it with
            // ConvergenceMate2 and then sets both back to null, so every new pair needs two fresh
            // picks.
            get; set;
        }
        /// <summary>
        /// 收敛分析结束点
        /// </summary>
        public StudyPoint ConvergenceMate2
        {
            get; set;
        }

        /// <summary>
        /// Backing field for SelectedConvergence; RemoveConvergenceMate deletes whichever pair it
        /// holds.
        /// </summary>
        private ConvergenceMate selectedConvergence;

        /// <summary>
        /// 选择的收敛对
        /// </summary>
        public ConvergenceMate SelectedConvergence
        {
            get
            {
                return selectedConvergence;
            }
            set
            {
                selectedConvergence = value;
                // SELECT_CONVERGENCE holds the same text as the property name, so listeners that
                // compare names see this property.
                risPropertyChanged(SELECT_CONVERGENCE);
            }
        }


        /// <summary>
        /// 收敛分析
        /// </summary>
        /// <param name="isAcVer"></param>
        public void SpaceConvergence(bool isAcVer)
        {
            // Resets every point's ProjectVector to its raw displacement first, so points whose
            // pair was removed or failed below show their unprojected vector rather than an older
            // projection.
            UpdateCoordinateVectors(isAcVer);
            // Nothing to draw without vectors; this guard also keeps the Max call in
            // risVectorsUpdated away from an empty sequence, which LINQ would reject with an
            // exception.
            if (HaveMeasureSpCoordinateVectors.Count < 1)
            {//当前周期内没有测点被测得
                return;
            }

            // Pairs are projected in list order; a point that belongs to two pairs ends with the
            // ProjectVector and Color of the last pair that could be computed.
            foreach (var c in Convergences)
            {
                 ConvergenceProject(c, isAcVer);
            }

            // Only the points of the pairs are sent to listeners, not the whole vector list.
            risVectorsUpdated(Convergences);
        }

        /// <summary>
        /// 添加收敛对
        /// </summary>
        /// <returns></returns>
        public ConvergenceMate AddConvergenceMate()
        {
            // Both picks are needed; with either missing nothing is built and the picks are left
            // as they are.
            if (ConvergenceMate1 == null || ConvergenceMate2 == null)
            {
                return null;
            }

            // A pair of a point with itself has no length to compare, so it is refused.
            if (ConvergenceMate1.ID == ConvergenceMate2.ID)
            {
                return null;
            }

            // A snapshot of the pairs is searched; a pair counts as a repeat in either order, so
            // A–B blocks both A–B and B–A.
            var alreadyAdded = Convergences.ToList();
            if (alreadyAdded.Exists(c => c.Point1Id == ConvergenceMate1.ID && c.Point2Id == ConvergenceMate2.ID
            || (c.Point1Id == ConvergenceMate2.ID && c.Point2Id == ConvergenceMate1.ID)))
            {
                risMsgBroadCast(FormatHelper.GetWord("RepeatedAdditionSection"));
                return null;
            }

            // The pair stores both IDs and names and is bound to the current task so SetTask can
            // list it again by TaskId.
            ConvergenceMate c1 = new ConvergenceMate()
            {
                Point1Id = ConvergenceMate1.ID, Point1Name = ConvergenceMate1.POINT_NAME, Point2Id = ConvergenceMate2.ID,
                Point2Name = ConvergenceMate2.POINT_NAME, TaskId = Task.ID
            };

            // Picks are cleared before the database call, so they are gone even when the add then
            // fails.
            ConvergenceMate1 = null;
            ConvergenceMate2 = null;

            // The new pair joins Convergences only if the database add succeeds; the method
            // returns the built pair in both cases and null only for the early refusals.
            if (convergenceMateBLL.Add(c1))
            {
                Convergences.Add(c1);
            }

            return c1;
        }
        /// <summary>
        /// 删除收敛对
        /// </summary>
        public void RemoveConvergenceMate()
        {
            // Nothing selected means nothing to delete.
            if (SelectedConvergence == null)
            {
                return;
            }

            // The database row is deleted first; if that fails the pair stays in memory and on
            // screen.
            if (convergenceMateBLL.Delete(t => t.ID == SelectedConvergence.ID))
            {
                // The selected pair is copied to a local so the lookups below use a fixed pair.
                var c = SelectedConvergence;
                var v1 = HaveMeasureSpCoordinateVectors.Find(p => p.StudyPoint.ID == c.Point1Id);
                var v2 = HaveMeasureSpCoordinateVectors.Find(p => p.StudyPoint.ID == c.Point2Id);
                if (v1 != null)
                {
                    // Resets the point's vector to this cycle's raw displacement (isAcVer false)
                    // so the convergence projection no longer shows, then notifies the view for
                    // that one point.
                    GetOrSetNotProjectCoordVector(v1.StudyPoint.ID, false);
                    VectorUpdated?.Invoke(v1);
                }

                if (v2 != null)
                {
                    GetOrSetNotProjectCoordVector(v2.StudyPoint.ID, false);
                    VectorUpdated?.Invoke(v2);
                }
              
                // Removed last, after both of its points have been reset.
                Convergences.Remove(SelectedConvergence);
            }
        }



        /// <summary>
        /// 计算收敛对指向(沿左线方向距离判定收敛方向，
        /// 客户至上按台车左线前进方向：正值-->"收敛"方向；负值-->"扩散"方向。)
        ///(1：收敛(Convergence)，扩散(Expand))
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        private CoordinateVector[] ConvergenceProject(ConvergenceMate cv, bool isAcVer)
        {
            // A copy of the vector list is searched, so the Find calls below do not depend on
            // later changes to the shared collection.
            var v = HaveMeasureSpCoordinateVectors.ToList();
            // Reference data is the base cycle for accumulated mode and the cycle before the
            // selected one otherwise; with no reference rows the pair is left unprojected.
            var cyc1 = ListCulCycs(isAcVer);
            if (cyc1.Count == 0)
            {
                return null;
            }

            // dis1 is the pair's length in the selected cycle and dis2 its length in the reference
            // data; both may be null when a point was not observed.
            var dis1 = getDistance(CulCycs, cv.Point1Id, cv.Point2Id);
            var dis2 = getDistance(cyc1, cv.Point1Id, cv.Point2Id);
            var cv1 = v.Find(p => p.StudyPoint.ID == cv.Point1Id);
            var cv2 = v.Find(p => p.StudyPoint.ID == cv.Point2Id);
            // Both lengths and both point vectors must exist; otherwise the pair keeps the raw
            // vectors set by UpdateCoordinateVectors and null is returned.
            if (dis1 != null && dis2 != null && cv1 != null && cv2 != null)
            {
                // Length change scaled by 1000, e.g. 10.004 and 10.001 give root = 3; t = |root|
                // is how far each point is offset along the pair's line.
                var root = (dis1.Value - dis2.Value) * 1000;

                Coordinate r1 = cv2.StudyPoint.GetCoordinate();
                Coordinate r2 = cv1.StudyPoint.GetCoordinate();
                // r1 is point 2's coordinate and r2 is point 1's; r1r2 points from point 1 toward
                // point 2 and r2r1 the other way.
                var r1r2 = r1 - r2;
                var r2r1 = r2 - r1;
                Coordinate p1, p2;
                var t = Math.Abs(root);
                // With root > 0 (the pair got longer) each point is offset away from the other
                // along the pair's line; otherwise each is offset toward the other.
                if (root > 0)
                {
                    p1 = VectorTool.GetCoordinateAlongVector(r1r2, r1, t);
                    p2 = VectorTool.GetCoordinateAlongVector(r2r1, r2, t); 
                }
                else
                {
                    p1 = VectorTool.GetCoordinateAlongVector(r2r1, r1, t);
                    p2 = VectorTool.GetCoordinateAlongVector(r1r2, r2, t);
                }


                // Each ProjectVector is the offset from that point's own coordinate: cv1 gets p2 −
                // r2 and cv2 gets p1 − r1, so both have length t if the helper moves exactly t.
                cv1.ProjectVector = p2 - r2;
                cv2.ProjectVector = p1 - r1;
                // Color marks the sign of the change: 1 when the pair grew, 0 when it shrank or
                // stayed equal.
                if (root > 0)
                {
                    cv1.Color = 1;
                    cv2.Color = 1;
                }
                else
                {
                    cv1.Color = 0;
                    cv2.Color = 0;
                }
               
                return new CoordinateVector[] { cv1, cv2 };
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Gets the distance between two points for the cycle of oneCycPoints, first from readings
        /// of one station and otherwise from the stored E, N and Z of that cycle's rows.
        /// </summary>
        private double? getDistance(List<CulCyc> oneCycPoints, long p1, long p2)
        {
            if (oneCycPoints.Count == 0)
            {
                return null;
            }

            // Tries one station that saw both points before the stored-coordinate fallback below.
            var d1 = ThreeDAnalysisBLL.GetDistanceBySameStDatas(oneCycPoints, p1, p2);
            // The cycle number is taken from the first row, so every row in the list is assumed to
            // belong to one cycle.
            var cyc = oneCycPoints[0].CYC;
            if (d1 == null)
            {
                // Fallback reads this task's rows of that cycle for either point through cycbll.
                if (cycbll.List(s => (s.PointId == p1 || s.PointId == p2) && s.TaskId == Task.ID && s.CYC == cyc, out var cycDatas))
                {
                    Cyc P1 = null; Cyc P2 = null;
                    // P1 is the first row; P2 ends as the last row whose point differs from P1's,
                    // so extra rows for the same point are passed over.
                    cycDatas.ForEach(s =>
                    {
                        if (P1 == null)
                        {
                            P1 = s;
                        }
                        else if (P1.PointId != s.PointId)
                        {
                            P2 = s;
                        }
                    });
                    // Only one of the two points has a row in that cycle, so no distance can be
                    // given.
                    if (P1 == null || P2 == null)
                    {
                        return null;
                    }

                    // Straight 3D distance from the stored coordinates of the two rows.
                    d1 = VectorTool.GetTwoCoordinateDistance(P1.E, P1.N, P1.Z, P2.E, P2.N, P2.Z);
                }
            }
          
            return d1;
        }
        /// <summary>
        /// 获取相同测站的数据
        /// </summary>
        /// <param name="oneCycPoints"></param>
        /// <returns></returns>
        public static double? GetDistanceBySameStDatas(List<CulCyc> oneCycPoints, long p1, long p2)
        {

            // Returns null unless some single station has rows for both p1 and p2.
            CulCyc P1 = null; CulCyc P2 = null;
            //查看当前周期一样测站的数据
            var st = oneCycPoints.Select(c => c.StationId).Distinct();
            // Stations are tried in the order they first appear; the first station that saw both
            // points is used, even if later ones did too.
            foreach (var s in st)
            {
                P1 = oneCycPoints.Find(p => p.PointId == p1 && p.StationId == s);
                P2 = oneCycPoints.Find(p => p.PointId == p2 && p.StationId == s);
                if (P1 != null && P2 != null)
                {
                    // Stop at the first match so P1 and P2 come from the same station.
                    break;
                }
            }

            // After a full loop without a match, P1 and P2 hold the last station's lookups, at
            // least one of them null.
            if (P1 == null || P2 == null)
            {
                return null;
            }
            //用测量数据计算。

            Coordinate c1 = new Coordinate();
            Coordinate c2 = new Coordinate();
            // Each point's coordinate is computed from its averaged readings: target height, slope
            // distance, zero angle and vertical angle, with null as the last argument.
            AngCoordCaculater.CulCoordinate(c1, P1.TargetHeight, P1.dAvgSD, P1.dAvgZeroAng, P1.dAvgVar, null);
            AngCoordCaculater.CulCoordinate(c2, P2.TargetHeight, P2.dAvgSD, P2.dAvgZeroAng, P2.dAvgVar, null);
            // The returned distance is the length of the difference between the two computed
            // coordinates.
            return (c1 - c2).GetLenght();
        }

        /// <summary>
        /// Lazily fills CulCycs with the selected cycle and LastCulCycs with the cycle before it;
        /// the lists are cleared when SelectCyc changes. It returns MostLikelyBaseCulCycs for the
        /// accumulated convergence and LastCulCycs otherwise.
        /// </summary>
        private List<CulCyc> ListCulCycs(bool isAcVer)
        {
            // CulCycs is filled only when empty; the SelectCyc setter empties it, so it is
            // reloaded once per selected cycle.
            if (CulCycs.Count == 0)
            {
                if (chbll.List(c => c.TaskId == Task.ID && c.CYC == SelectCyc, out var chs))
                {
                    CulCycs.AddRange(CycStatistics.GetAvgCYCbyStGroup(chs));
                }
            }

            if (LastCulCycs.Count == 0)
            {
                // For SelectCyc of 1 this asks for cycle 0; the rows found, if any, decide whether
                // the previous-cycle list stays empty.
                if (chbll.List(c => c.TaskId == Task.ID && c.CYC == SelectCyc - 1, out var chs))
                {
                    LastCulCycs.AddRange(CycStatistics.GetAvgCYCbyStGroup(chs));
                }
            }

            // MostLikelyBaseCulCycs is filled once in SetTask and is not reloaded here when the
            // cycle changes.
            return isAcVer ? MostLikelyBaseCulCycs : LastCulCycs;
        }
        #endregion

        #region 自动添加隧道中腰线测点
        /// <summary>
        /// 隧道中线收敛分析集操作
        /// </summary>
        public List<ConvergenceMate> AddTunnelWaistConvergences()
        {
            // Duplicates are checked against the pairs that existed before this call, not against
            // pairs added earlier in this call.
            var alreadyAdded = Convergences.ToList();
            var newConvergence = new List<ConvergenceMate>();
            // Only groups whose FitType is Tunnel get automatic pairs.
            var sections = Sections.Where(s => s.FitType == FitType.Tunnel);
            foreach (var section in sections)
            {//计算收敛
                // Groups whose axis cannot be fitted are skipped.
                if (!GetTunnelCenter(section, out Coordinate tennelCenter, out Tunnel tunnel))
                {
                    continue;
                }

                // Member points sorted by vertical gap to the axis point: the nearest ones come
                // first.
                var s2 = section.PointMembers.Select(s => s.StudyPoint).OrderBy(p => Math.Abs(p.Z - tennelCenter.Z));
                // At least two points are needed to form the pair nearest the axis height.
                if (s2.Count() < 2)
                {
                    continue;
                }
                var first = s2.ElementAt(0);
                var second = s2.ElementAt(1);
                // The two points nearest the axis height form the waist pair.
                newConvergence.Add(new ConvergenceMate { Point1Id = first.ID, Point1Name = first.POINT_NAME, Point2Id = second.ID, Point2Name = second.POINT_NAME, TaskId = Task.ID });

                //计算另一组收敛点
                var s3 = s2.Reverse();
                StudyPoint top = null, bottom = null;
                // Walking from the largest gap down, top becomes the highest point above the axis
                // and bottom the lowest one below; e.g. Z of 1.2, 0.1, −0.05 and −1.3 around 0
                // give the pair (−0.05, 0.1), then top 1.2 and bottom −1.3.
                foreach (var s in s3)
                {
                    if (top == null && s.Z > tennelCenter.Z)
                    {
                        top = s;
                    }
                    if (bottom == null && s.Z < tennelCenter.Z)
                    {
                        bottom = s;
                    }
                }

                // Points exactly at the axis height count as neither top nor bottom; if one side
                // has no points there is no second pair.
                if (top != null && bottom != null)
                {
                    newConvergence.Add(new ConvergenceMate { Point1Id = top.ID, Point1Name = top.POINT_NAME, Point2Id = bottom.ID, Point2Name = bottom.POINT_NAME, TaskId = Task.ID });
                }
            }

            //加入数据库
            foreach (var nc in newConvergence)
            {
                // A pair already in the snapshot, in either order, is not saved again.
                if (alreadyAdded.Exists(c => c.Point1Id == nc.Point1Id && c.Point2Id == nc.Point2Id
               || (c.Point1Id == nc.Point2Id && c.Point2Id == nc.Point1Id)))
                {
                    continue;
                }

                if (convergenceMateBLL.Add(nc))
                {
                    Convergences.Add(nc);
                }
            }

            // The list returned holds every pair built, including ones skipped as repeats and ones
            // whose database add failed.
            return newConvergence;
        }
        /// <summary>
        /// Fits the group's axis with GetTunnel and returns the members' mean position moved onto
        /// that axis; false means the fit failed and center is a blank coordinate.
        /// </summary>
        private bool GetTunnelCenter(ThreeDPointGroup t, out Coordinate center, out Tunnel tunnel)
        {
            center = new Coordinate();
            tunnel = new Tunnel();
            // The fit uses the members' design coordinates, not cycle data.
            var te = GetTunnel(t.PointMembers.Select(s => s.StudyPoint).ToList());
            if (!te.IsSuccess)
            {
                return false;
            }

            tunnel = te.Content;
            // Builds a two-point line from tunnel.Start along DirectionVector with length 1 to
            // project onto.
            var orientation = VectorTool.GetCoordinatesAlongVector(tunnel.DirectionVector, tunnel.Start, 1d);
            // Plain mean of the members' N, E and Z.
            center = new Coordinate(t.PointMembers.Average(s => s.StudyPoint.N),
            t.PointMembers.Average(s => s.StudyPoint.E),
            t.PointMembers.Average(s => s.StudyPoint.Z));

            // The mean point is dropped onto the axis line, so its Z is the axis height near the
            // group.
            center = MathTool.GetPointOnVectorProjection(center, orientation[0], orientation[1]);
            return true;
        }
        #endregion

        #region 3D分析界面分组管理
        /// <summary>
        /// Sends the points of the given pairs to listeners, each point once even when it is in
        /// several pairs.
        /// </summary>
        private void risVectorsUpdated(IEnumerable<ConvergenceMate> Convergences)
        {
            // The arrow scale is the longest ProjectVector over all vectors, not only those of the
            // pairs; callers guard against an empty list.
            MaxVerLenght = HaveMeasureSpCoordinateVectors.Max(t => t.ProjectVector.GetVectorLenght());
            List<CoordinateVector> cs = new List<CoordinateVector>();
            foreach (var cv in Convergences)
            {
                var m1 = HaveMeasureSpCoordinateVectors.Find(s => s.StudyPoint.ID == cv.Point1Id);
                if (m1 != null)
                {
                    // The Contains check stops a point shared by two pairs from being sent twice.
                    if (!cs.Contains(m1))
                    {
                        cs.Add(m1);
                    }
                }

                m1 = HaveMeasureSpCoordinateVectors.Find(s => s.StudyPoint.ID == cv.Point2Id);
                if (m1 != null)
                {
                    if (!cs.Contains(m1))
                    {
                        cs.Add(m1);
                    }
                }
            }

            VectorsUpdated?.Invoke(cs);
        }

        private ThreeDPointGroup selectGroup;
        public ThreeDPointGroup SelectGroup
        {
            get { return selectGroup; }
            set
            {
                selectGroup = value;
                risPropertyChanged(nameof(SelectGroup));
            }
        }

        /// <summary>
        /// 初始化自定义分组列表
        /// </summary>
        private void InitialSectionList()
        {
            // A new group service is made per call on the selected project's database, and its
            // messages go to risMsgBroadCast.
            ThreeDPointGroupBLL groupBLL = new ThreeDPointGroupBLL(SelectProj.DBName);
            groupBLL.MsgBroadCast = risMsgBroadCast;
            // If the stored groups cannot be read, no groups are built or loaded for this task.
            if (!groupBLL.ListAll(out var sectiones))
            {
                return;
            }
            

            // Every stored section of the task whose name is not yet a group name becomes a group
            // of its points.
            if (new SectionBLL(SelectProj.DBName).ListSectionsFillPointIds(Task.ID, out var section))
            {
                foreach (Section s in section)
                {
                    // Groups are matched by name only, so a stored group with a section's name is
                    // kept as it is.
                    if (sectiones.Exists(t => t.Name == s.NAME))
                    {
                        continue;
                    }

                    var g = new ThreeDPointGroup() { Name = s.NAME };
                    // Point IDs with no loaded study point are left out of the new group.
                    foreach (var m in s.PointIds)
                    {
                        var sp = StudyPoints.FirstOrDefault(t => t.ID == m);
                        if (sp != null)
                        {
                            g.PointMembers.Add(new ThreeDPointGroupMember { PointId = sp.ID, POINT_NAME = sp.POINT_NAME,  StudyPoint = sp});
                        }
                    }

                    if (groupBLL.Add(g))
                    {
                        sectiones.Add(g);
                    }
                }
            }

            // Then one group per distinct Mileage value, named by that value, unless a group
            // already has that name.
            var groups = StudyPoints.GroupBy(s => s.Mileage);
            if (groups.Count() > 0)
            {
                foreach (var sps in groups)
                {
                    if (sectiones.Exists(s => s.Name == sps.Key))
                    {
                        continue;
                    }

                    ThreeDPointGroup g = new ThreeDPointGroup { Name = sps.Key };
                    foreach (var spss in sps)
                    {
                        g.PointMembers.Add(new ThreeDPointGroupMember { PointId = spss.ID, POINT_NAME = spss.POINT_NAME, StudyPoint = spss});
                    }

                    if (groupBLL.Add(g))
                    {
                        sectiones.Add(g);
                    }
                }
            }

            // Stored and new groups are added to Sections together, after all database adds.
            Sections.AddRange(sectiones);
            // Stored groups come back with member IDs only; each member is linked to its loaded
            // study point here.
            foreach (var sec in Sections)
            {
                foreach (var p in sec.PointMembers)
                {
                    if (p.StudyPoint != null)
                    {
                        continue;
                    }

                    var cp = StudyPoints.FirstOrDefault(t => t.ID == p.PointId);
                    p.StudyPoint = cp;
                }

                // Members whose point was not found are dropped from the in-memory group so later
                // code can use StudyPoint directly.
                AlveTix.ExObservableCollection.RemoveAll(sec.PointMembers, t => t.StudyPoint == null);
            }

            // StudyPoints must be loaded before this method, since every link and group above
            // looks points up there.
            foreach (var t in Sections)
            {
                // Each property change on a group saves the whole group; handlers are attached
                // once, at load (or when a group is made).
                t.PropertyChanged += (se, e) =>
                {
                    groupBLL.Update(se as ThreeDPointGroup);
                };
            }
        }

        /// <summary>
        /// 删除分组
        /// </summary>
        public void RemoveGroup()
        {
            // Nothing happens without a selected group.
            if (SelectGroup == null)
            {
                return;
            }

            ThreeDPointGroupBLL groupBLL = new ThreeDPointGroupBLL(SelectProj.DBName);
            groupBLL.MsgBroadCast = risMsgBroadCast;
            // The group leaves Sections only after the database delete succeeds.
            if (groupBLL.Delete(SelectGroup))
            {
                Sections.Remove(SelectGroup);
            }
        }

        /// <summary>
        /// 添加分组
        /// </summary>
        /// <param name="name"></param>
        public void AddGroup(string name)
        {
            // Null or empty names are refused without a message.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            ThreeDPointGroupBLL groupBLL = new ThreeDPointGroupBLL(SelectProj.DBName);
            groupBLL.MsgBroadCast = risMsgBroadCast;
            // Names must be unique in Sections; a clash is reported through the message broadcast.
            if (ExObservableCollection.Exists(Sections, s => s.Name == name))
            {
                risMsgBroadCast(FormatHelper.GetFormatString("NameAlreadyExistFormat", name));
                return;
            }

            // Hand-made groups start as Rigid with no members.
            ThreeDPointGroup sec = new ThreeDPointGroup { Name = name, FitType = FitType.Rigid };
            if (groupBLL.Add(sec))
            {
                Sections.Add(sec);
                // Every later property change of the group saves the whole group through this
                // service.
                sec.PropertyChanged += (se, e) => groupBLL.Update(se as ThreeDPointGroup);
            }
        }



        /// <summary>
        /// 根据Z值自动平分自动添加测点至分组
        /// </summary>
        /// <param name="maxdZ"></param>
        public void AutoSetSectionByZ(double maxdZ)
        {
           

            // Builds groups of study points with similar heights.
            ThreeDPointGroupBLL groupBLL = new ThreeDPointGroupBLL(SelectProj.DBName);
            groupBLL.MsgBroadCast = risMsgBroadCast;
            // DBSCAN runs over all study points with 2 and maxdZ as its settings and the absolute
            // Z difference as the distance, so only heights decide the clusters.
            var l = DBSCAN.SimpleExecute(StudyPoints.ToList(), 2, maxdZ,
            (a, b) =>
            {
                return Math.Abs(a.Z - b.Z);
            });

            foreach (var t in l)
            {
                // Clusters whose Type is −2 are passed over.
                if (t.Type == -2)
                {
                    continue;
                }

                // Groups are named by mean Z with three decimals; a clash bumps the name by 0.001,
                // e.g. "12.346" taken gives "12.347", and so on until free.
                ThreeDPointGroup sec = new ThreeDPointGroup {Name = t.List.Average(s => s.Z).ToString("F3") };
                while (ExObservableCollection.Exists(Sections, c => c.Name == sec.Name))
                {
                    sec.Name = (Convert.ToDouble(sec.Name) + 0.001).ToString("F3");
                }

                foreach (var p in t.List)
                {
                    sec.PointMembers.Add(new ThreeDPointGroupMember { PointId = p.ID, POINT_NAME = p.POINT_NAME, StudyPoint = p });
                }

                // The group joins Sections and gets its save handler after the add call, whatever
                // that call returns.
                groupBLL.Add(sec);
                Sections.Add(sec);
                sec.PropertyChanged += (se, e) => groupBLL.Update(se as ThreeDPointGroup);
            }

        }

        /// <summary>
        /// 将所选测点移入选中组
        /// </summary>
        /// <param name="studyPoints"></param>
        public void AddGroupMember(IEnumerable<StudyPoint> studyPoints)
        {
            // Members go only into the selected group.
            if (SelectGroup == null)
            {
                return;
            }

            ThreeDPointGroupMemberBLL m_bll = new ThreeDPointGroupMemberBLL(SelectProj.DBName);
            m_bll.MsgBroadCast = risMsgBroadCast;
        

            foreach (var p in studyPoints)
            {
                // Points already in the group are skipped, so repeated points in the input add one
                // member.
                if (AlveTix.ExObservableCollection.Exists(SelectGroup.PointMembers, t => t.PointId == p.ID))
                {
                    continue;
                }

                var nm = new ThreeDPointGroupMember { PointId = p.ID, POINT_NAME = p.POINT_NAME, GroupId = SelectGroup.ID, StudyPoint = p };
                // Each member is saved first and appears in the group only if the save succeeds.
                if (m_bll.Add(nm))
                {
                    SelectGroup.PointMembers.Add(nm);
                }
            }
        }

        /// <summary>
        /// 移除当前组的测点
        /// </summary>
        /// <param name="studyPoints"></param>
        public void RemoveMember(IEnumerable<ThreeDPointGroupMember> studyPoints)
        {
            if (SelectGroup == null)
            {
                return;
            }

            ThreeDPointGroupMemberBLL m_bll = new ThreeDPointGroupMemberBLL(SelectProj.DBName);
            m_bll.MsgBroadCast = risMsgBroadCast;

            foreach (var p in studyPoints)
            {
                // Each member leaves the group only after its row is deleted; failed deletes leave
                // it in place.
                if (m_bll.Delete(p))
                {
                    SelectGroup.PointMembers.Remove(p);
                }
            }
        }

        /// <summary>
        /// 当前组可被成员
        /// </summary>
        /// <returns></returns>
        public List<StudyPoint> GetSelectableSps()
        {
            // No selected group yields an empty list rather than null.
            if (SelectGroup == null)
            {
                return new List<StudyPoint>();
            }

            var result = new List<StudyPoint>();
            // Every study point not yet a member of the selected group is offered, measured or
            // not.
            foreach (var p in StudyPoints)
            {
                if (AlveTix.ExObservableCollection.Exists(SelectGroup.PointMembers, t => t.PointId == p.ID))
                {
                    continue;
                }

                result.Add(p);
            }

            return result;
        }

        /// <summary>
        /// 由多个分组合并为新分组
        /// </summary>
        /// <param name="groups"></param>
        /// <param name="name"></param>
        public void AddGroupByMultGroup(IEnumerable<ThreeDPointGroup> groups, string name)
        {
            // Empty names are refused before any database work.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            ThreeDPointGroupBLL groupBLL = new ThreeDPointGroupBLL(SelectProj.DBName);
            groupBLL.MsgBroadCast = risMsgBroadCast;
            if (ExObservableCollection.Exists(Sections, s => s.Name == name))
            {
                risMsgBroadCast(FormatHelper.GetFormatString("NameAlreadyExistFormat", name));
                return;
            }

            // The merged group starts as Rigid.
            ThreeDPointGroup sec = new ThreeDPointGroup { Name = name, FitType = FitType.Rigid };
            foreach (var g in groups)
            {
                foreach (var m in g.PointMembers)
                {
                    // Members are cloned per source group, so a point that is in two source groups
                    // appears twice in the result.
                    sec.PointMembers.Add(m.Clone());
                }
            }

            if (groupBLL.Add(sec))
            {
                Sections.Add(sec);
                sec.PropertyChanged += (se, e) => groupBLL.Update(se as ThreeDPointGroup);
            }
        }
        #endregion

        #region 拟合线的绘制
        private StudyPoint selectStartPoint;
        private StudyPoint selectEndPoint;

        /// <summary>
        /// 自由拟合线定义用的起点
        /// </summary>
        public StudyPoint SelectStartPoint
        {
            get { return selectStartPoint; }
            set
            {
                selectStartPoint = value;
                // Picking a point copies its coordinates into StartN, StartE and StartZ, which
                // raise their own change notices; clearing the pick leaves the numbers as they
                // were.
                if (value != null)
                {
                    StartN = value.N;
                    StartE = value.E;
                    StartZ = value.Z;
                }
            }
        }

        /// <summary>
        /// 自由拟合线定义用的终点
        /// </summary>
        public StudyPoint SelectEndPoint
        {
            get { return selectEndPoint; }
            set
            {
                selectEndPoint = value;
                // Same as the start point; AddProjectLine reads the numbers, so values typed after
                // picking are what gets saved.
                if (value != null)
                {
                    EndN = value.N;
                    EndE = value.E;
                    EndZ = value.Z;
                }
            }
        }

        /// <summary>
        /// 自由拟合线名称
        /// </summary>
        public string SectionName { get; set; }

        /// <summary>
        /// 自由拟合线名称能否用
        /// </summary>
        /// <returns></returns>
        public bool IsInputNameUseful()
        {
            return !string.IsNullOrEmpty(SectionName) && !ExObservableCollection.Exists(Sections, p => p.Name == SectionName);
        }
        /// <summary>
        /// 添加自由拟合线
        /// </summary>
        /// <returns></returns>
        public SectionThreeD AddProjectLine()
        {//Add Section
            // The name must be non-empty and unused by any group in Sections.
            if (!IsInputNameUseful())
            {
                risMsgBroadCast(FormatHelper.GetWord("CannotUseTheName"));
                return null;
            }

            // The line is stored by its two end coordinates, not by the picked points.
            SectionThreeD s3 = new SectionThreeD
            {
                NAME = SectionName,
                BeginN = StartN,
                BeginE = StartE,
                BeginZ = StartZ,
                EndN = EndN,
                EndE = EndE,
                EndZ = EndZ,
                TaskId = Task.ID
            };

            // The line joins SectionThreeDs only when stored; the built line is returned in both
            // cases.
            if (sectionThreeDBLL.Add(s3))
            {
                SectionThreeDs.Add(s3);
                return s3;
            }

            return s3;
        }

        /// <summary>
        /// 删除当前选中的自由拟合线
        /// </summary>
        public void DeleteProjectLine()
        {
            // Nothing happens without a selected line.
            if (SelectedSectionThreeD == null)
            {
                return;
            }

            // The line is deleted first, then its point links; if either delete fails the method
            // stops and memory is unchanged.
            if (!sectionThreeDBLL.Delete(t => t.ID == SelectedSectionThreeD.ID))
            {
                return;
            }

            if (!pointSectionThreeDBLL.Delete(t => t.SectionId == SelectedSectionThreeD.ID))
            {
                return;
            }

            // Points of the deleted line lose their projection: each vector is reset to this
            // cycle's raw displacement and redrawn.
            foreach (var p in SelectedSectionThreeD.Points)
            {
                var cv = GetOrSetNotProjectCoordVector(p.PointId, false);
                if (cv != null)
                {
                    VectorUpdated?.Invoke(cv);
                }
            }

            SectionThreeDs.Remove(SelectedSectionThreeD);
            // Clearing the selection also empties the list of points that could be added.
            SelectedSectionThreeD = null;
        }

        /// <summary>
        /// 起点N
        /// </summary>
        public double StartN
        {
            get
            {
                return startN;
            }
            set
            {
                startN = value;
                risPropertyChanged(nameof(StartN));
            }
        }

        /// <summary>
        /// 起点E
        /// </summary>
        public double StartE
        {
            get
            {
                return startE;
            }
            set
            {
                startE = value;
                risPropertyChanged(nameof(StartE));
            }
        }

        /// <summary>
        /// 起点Z
        /// </summary>
        public double StartZ
        {
            get
            {
                return startZ;
            }
            set
            {
                startZ = value;
                risPropertyChanged(nameof(StartZ));
            }
        }

        /// <summary>
        /// 终点N
        /// </summary>
        public double EndN
        {
            get
            {
                return endN;
            }
            set
            {
                endN = value;
                risPropertyChanged(nameof(EndN));
            }
        }

        /// <summary>
        /// 终点E
        /// </summary>
        public double EndE
        {
            get
            {
                return endE;
            }
            set
            {
                endE = value;
                risPropertyChanged(nameof(EndE));
            }
        }

        /// <summary>
        /// 终点Z
        /// </summary>
        public double EndZ
        {
            get
            {
                return endZ;
            }
            set
            {
                endZ = value;
                risPropertyChanged(nameof(EndZ));
            }
        }
        private double startN = 0d;
        private double startE = 0d;
        private double startZ = 0d;
        private double endN = 0d;
        private double endE = 0d;
        private double endZ = 0d;

        /// <summary>
        /// Name used when SelectedSectionThreeD changes, matching the property name.
        /// </summary>
        public const string SELECTED_SECTIONTHREED = "SelectedSectionThreeD";

        /// <summary>
        /// 当前鼠标框选的拟合线
        /// </summary>
        public SectionThreeD SelectedSectionThreeD
        {
            get
            {
                return selectedSectionThreeD;
            }
            set
            {
                // Clearing the selection empties the candidate points and notifies listeners.
                if (value == null)
                {
                    SelectSectionUnAddCsps.Clear();
                    selectedSectionThreeD = null;
                    risPropertyChanged(SELECTED_SECTIONTHREED);
                    return;
                }
                else if (value.Equals(selectedSectionThreeD))
                {
                    // Selecting the same line again is a no-op, so the candidate list is not
                    // rebuilt.
                    return;
                }
                else
                {
                    // Candidates are all study points not yet on the new line.
                    SelectSectionUnAddCsps.Clear();
                    SelectSectionUnAddCsps.AddRange(StudyPoints.Where
                 (sp => !ExObservableCollection.Exists(value.Points, p => p.PointId
                 == sp.ID)).ToList());
                    selectedSectionThreeD = value;
                    risPropertyChanged(SELECTED_SECTIONTHREED);
                }
            }
        }
        #endregion

        #region 当期投影
        /// <summary>
        /// 自由拟合线的投影
        /// </summary>
        /// <param name="isAcVer"></param>
        public void AnyProject(bool isAcVer)
        {
            // Vectors are reset to raw displacements first, so points on no line keep their raw
            // vector.
            UpdateCoordinateVectors(isAcVer);
            if (HaveMeasureSpCoordinateVectors.Count < 1)
            {//当前周期内没有测点被测得
                return;
            }

            // For each measured point, only the first line in SectionThreeDs that holds it is
            // used.
            foreach (var p in HaveMeasureSpCoordinateVectors)
            {
                foreach (var s3 in SectionThreeDs)
                {
                    if (ExObservableCollection.Exists(s3.Points, s => s.PointId == p.StudyPoint.ID))
                    {
                        ProjectToSection3D(p, s3);
                        break;
                    }
                }
            }

            //计算箭头的最大长度
            MaxVerLenght = HaveMeasureSpCoordinateVectors.Max(t => t.ProjectVector.GetVectorLenght());
            // Only points in the display list are sent to listeners.
            VectorsUpdated?.Invoke(HaveMeasureSpCoordinateVectors.Where(s => SelectDisplayStudyPoints.Contains(s.StudyPoint)));
        }

        /// <summary>
        /// 添加自由拟合线上的点
        /// </summary>
        public void AddPointToProjectLine()
        {
            if (SelectedSectionThreeD == null)
            {
                return;
            }

            if (SelectedUnAddedSp == null)
            {
                return;
            }

            // A line, a candidate and a point not yet on the line are all required.
            if (ExObservableCollection.Exists(SelectedSectionThreeD.Points, p => p.PointId == SelectedUnAddedSp.ID))
            {
                return;
            }

            var np = new PointSectionThreeD { POINT_NAME = SelectedUnAddedSp.POINT_NAME, PointId = SelectedUnAddedSp.ID, TaskId = Task.ID, SectionId = SelectedSectionThreeD.ID };
            // The point is stored first and added in memory only when the store succeeds.
            if (!pointSectionThreeDBLL.Add(np))
            {//数据库操作
                return;
            }
            SelectedSectionThreeD.Points.Add(np);//添加进数据集合中
            // Moves the point out of the candidate list so it cannot be added twice.
            SelectSectionUnAddCsps.Remove(SelectedUnAddedSp);//移除待添加选项

            //计算其投影
            var cv = HaveMeasureSpCoordinateVectors.Find(p => p.StudyPoint.ID == np.PointId);
            // Points with no vector are linked to the line but not drawn.
            if (cv == null)
            {
                return;
            }

            // The new point is projected at once and redrawn alone.
            ProjectToSection3D(cv, SelectedSectionThreeD);
            VectorUpdated?.Invoke(cv);
        }
        /// <summary>
        /// 从自由拟合线上移除一个点
        /// </summary>
        public void RemovePointToProjectLine()
        {
            if (SelectedSectionThreeD == null)
            {
                return;
            }

            if (SelectedSectionThreeD.SelectPoint == null)
            {
                return;
            }

            // The link row is deleted by its own ID, not by the point ID.
            long psId = SelectedSectionThreeD.SelectPoint.ID;
            //数据库操作
            if (!pointSectionThreeDBLL.Delete(p => p.ID == psId))
            {
                return;
            }

            //添加进待选点位集合
            var sp = StudyPoints.Find(s => s.ID == SelectedSectionThreeD.SelectPoint.PointId);
            // The point goes back to the candidate list when it exists among the loaded study
            // points.
            if (sp != null)
            {
                SelectSectionUnAddCsps.Add(sp);
            }
            //从数据集合中移除点位
            var pointGeo = SelectedSectionThreeD.SelectPoint;
            // The removed link was kept in pointGeo above so its PointId is still at hand here.
            SelectedSectionThreeD.Points.Remove(SelectedSectionThreeD.SelectPoint);
            // The point's vector is reset to this cycle's raw displacement, dropping its
            // projection onto the line.
            var cv = GetOrSetNotProjectCoordVector(pointGeo.PointId, false);
            if (cv == null)
            {
                return;
            }

            VectorUpdated?.Invoke(cv);
        }

        /// <summary>
        /// Projects a point's VerVector onto the line direction End − Begin; with no line nothing
        /// changes.
        /// </summary>
        public void ProjectToSection3D(CoordinateVector coordinate, SectionThreeD section)
        {
            if (section == null)
            {
                return;
            }

            Coordinate c1 = new Coordinate
            {
                E = section.BeginE,
                N = section.BeginN,
                Z = section.BeginZ
            };
            Coordinate c2 = new Coordinate
            {
                E = section.EndE,
                N = section.EndN,
                Z = section.EndZ
            };

            // Only the direction matters; the line's position has no effect on the result.
            ProjectToVector(coordinate, c2 - c1);
        }

        /// <summary>
        /// Writes the projection of p.VerVector onto vector1 into p.ProjectVector.
        /// </summary>
        private static void ProjectToVector(CoordinateVector p, Coordinate vector1)
        {
            p.ProjectVector = VectorTool.GetVectorProjectsToVector(p.VerVector, vector1);
            // Color is 0 when the projection has length and 1 when it is zero.
            p.Color = p.ProjectVector.GetLenght() > 0d ? 0 : 1;
        }

        /// <summary>
        /// When true, the ellipse methods add each point's stored central correction before
        /// fitting.
        /// </summary>
        public bool IsUseCentralCorrection { get; set; } = true;
        #endregion
        #region 字段
        /// <summary>
        /// Pairs of the current task, loaded in SetTask and edited by the add and remove methods.
        /// </summary>
        public ObservableRangeCollection<ConvergenceMate> Convergences { get; } = new ObservableRangeCollection<ConvergenceMate>();
        public ObservableRangeCollection<ThreeDPointGroup> Sections { get; } = new ObservableRangeCollection<ThreeDPointGroup>();
        public ObservableRangeCollection<SectionThreeD> SectionThreeDs { get; } = new ObservableRangeCollection<SectionThreeD>();

        /// <summary>
        /// 当前选中拟合线的待添加测点
        /// </summary>
        public ObservableRangeCollection<StudyPoint> SelectSectionUnAddCsps { get; } = new ObservableRangeCollection<StudyPoint>();
        /// <summary>
        /// All study points of the project, loaded in SetTask; most lookups by point ID search this
        /// list.
        /// </summary>
        public List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();
        #region 中心估计改正
        /// <summary>
        /// 中线估计修正集合
        /// </summary>
        private List<SpCentralCorrection> spCentralCorrections { get; } = new List<SpCentralCorrection>();
        #endregion
        #region 当前周期投影相关字段

        public StudyPoint SelectedUnAddedSp {
            get; set;
        }


        /// <summary>
        /// 当前投影中，存在测量数据的点的集合
        /// </summary>
        private ObservableRangeCollection<CoordinateVector> HaveMeasureSpCoordinateVectors { get; } = new ObservableRangeCollection<CoordinateVector>();

        /// <summary>
        /// 当前投影周期数据集合
        /// </summary>
        private List<Cyc> SelectCycDatas { get; } = new List<Cyc>();

        /// <summary>
        /// 当前周期的均差改正后的测量结果
        /// </summary>
        private List<CulCyc> CulCycs { get; } = new List<CulCyc>();

        /// <summary>
        /// 当前基准期的均差改正后的测量结果
        /// </summary>
        private List<CulCyc> MostLikelyBaseCulCycs { get; } = new List<CulCyc>();

        /// <summary>
        /// 上一个周期的均差改正后的测量结果
        /// </summary>
        private List<CulCyc> LastCulCycs { get; } = new List<CulCyc>();

        /// <summary>
        /// 所有的拟合数据集都是和测量过的测点绑定
        /// 对应需要初始化该字段
        /// </summary>
        private ObservableRangeCollection<StudyPoint> HaveMeasureStudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();

        /// <summary>
        /// Starting arrow scale, used until an analysis sets MaxVerLenght.
        /// </summary>
        private double maxVerLenght = 3.00;

        #endregion
        /// <summary>
        /// 测点是否显示在界面上的记录
        /// </summary>
        public ObservableRangeCollection<StudyPoint> SelectDisplayStudyPoints { get; } = new ObservableRangeCollection<StudyPoint>();
        private SectionThreeDBLL sectionThreeDBLL;//POINTSECTIONTHREED
        private SectionThreeD selectedSectionThreeD;
        private PointSectionThreeDBLL pointSectionThreeDBLL;
        private ConvergenceMateBLL convergenceMateBLL;

        /// <summary>
        /// 显示模式的名称
        /// </summary>
        public const string DISPLAYMODE = "DisplayMode";

        ///<summary>
        ///测线切换事件
        /// </summary>
        public override async Task SetTask(TMOSTask task)
        {
            // The base class sets up the task first; Task and SelectProj are used right after.
            await base.SetTask(task);

            #region 加载测点集合
            // Study points are loaded before anything else because the cycle handling and group
            // setup look points up in them.
            StudyPointBLL tBLL = new StudyPointBLL(SelectProj.DBName);
            if (tBLL.ListAll(out var stData))
            {
                StudyPoints.AddRange(stData);
            }
            #endregion

            
            #region 加载周期测点集合
            CycBindingBaseKeyBLL bkbll = new CycBindingBaseKeyBLL(SelectProj.DBName);
            OriginalDataBLL odbll = new OriginalDataBLL(SelectProj.DBName);

            //查询当前工区的最大周期
            if (odbll.Max(c => c.CYC, c => c.TaskId == Task.ID, out int Mcyc))
            {
                // With rows present, the cycle range covers the last 11 cycles, e.g. 25 gives 15
                // to 25 and 7 gives 1 to 7.
                TheMaxCYC = Mcyc;
                this.SelectMinCyc = Mcyc > 10 ? (Mcyc - 10) : 1;
                this.SelectMaxCyc = Mcyc;
                // Base cycle rows are grouped by station and averaged once here; this list is not
                // reloaded when SelectCyc changes.
                var mbc = bkbll.GetMostLikelyBaseCyc(Mcyc, Task.ID);

                //加载基准期数据
                if (chbll.List(c => c.TaskId == Task.ID && c.CYC == mbc, out var cycMcyc))
                {
                    MostLikelyBaseCulCycs.AddRange
                    (CycStatistics.GetAvgCYCbyStGroup(cycMcyc));
                }
                ChBLL csbll = new ChBLL(SelectProj.DBName);
                // Each distinct point ID in this task's rows marks a measured point; those points
                // are also shown by default.
                if (chbll.SelectDistinct<long>(c => c.PointId, c => c.TaskId == Task.ID, out var a1))
                {
                    foreach (var v in a1)
                    {
                        var sp = StudyPoints.Find(t => t.ID == v);
                        if (sp != null)
                        {
                            HaveMeasureStudyPoints.Add(sp);
                            SelectDisplayStudyPoints.Add(sp);
                        }
                    }
                }
            }

            #endregion

            #region 加载分组集合
            // Groups are built after StudyPoints is loaded, since members are linked to points by
            // ID.
            InitialSectionList();
            #endregion

            #region 加载中线修正集合
            var spCentralCorrectionBLL = new SpCentralCorrectionBLL(SelectProj.DBName);
            spCentralCorrectionBLL.MsgBroadCast = risMsgBroadCast;
            if (spCentralCorrectionBLL.ListAll(out var co))
            {
                spCentralCorrections.AddRange(co);
            }
            #endregion
            #region 加载自由拟合实体集合
            // These services are kept in fields because later fit-line and pair edits use them.
            sectionThreeDBLL = new SectionThreeDBLL(SelectProj.DBName);
            if (sectionThreeDBLL.List(s => s.TaskId == Task.ID, out var sections3))
            {
                SectionThreeDs.AddRange(sections3);
            }
            #endregion
            #region 加载自由拟合点集合
            pointSectionThreeDBLL = new PointSectionThreeDBLL(SelectProj.DBName);
            if (pointSectionThreeDBLL.List(s => s.TaskId == Task.ID, out var sp3s))
            {
                // Point links are attached to their lines by SectionId.
                foreach (var s in SectionThreeDs)
                {
                    s.Points.AddRange(sp3s.Where(p => p.SectionId == s.ID));
                }
            }
            #endregion
            #region 加载收敛实体集合
            convergenceMateBLL = new ConvergenceMateBLL(SelectProj.DBName);
            if (convergenceMateBLL.List(s => s.TaskId == Task.ID, out var cvs))
            {
                Convergences.AddRange(cvs);
            }

            #endregion 
            // Builds the first set of vectors from this cycle's raw displacements.
            UpdateCoordinateVectors(false);
        }
        /// <summary>
        /// 选择拟合线
        /// </summary>
        public event Action<IEnumerable<CoordinateVector>> VectorsUpdated;
     
        public event Action<CoordinateVector> VectorUpdated;
        /// <summary>
        /// 当周期被选择的事件
        /// </summary>
        public Action OnCycSelected { get; set; }
        public ThreeDAnalysisBLL()
        {
            PropertyChanged += ThreeDAnalysisBLL_PropertyChanged;
            // By default, picking a cycle reruns Ver in this-cycle mode; OnCycSelected is
            // settable, so a view can replace this.
            OnCycSelected = () =>
            {
                Ver(false);
            };
        }


      



        private void ThreeDAnalysisBLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // When TheMaxCYC changes notice, the selected cycle moves to it, which reloads
                // cycle data through the SelectCyc setter.
                case nameof(TheMaxCYC): SelectCyc = TheMaxCYC; break;
                default: break;
            }
        }

        /// <summary>
        /// 执行3d拟合
        /// </summary>
        /// <param name="isAcVer"></param>
        public void Ver(bool isAcVer)
        {
            // Shows raw displacements: vectors are reset and no projection is applied.
            UpdateCoordinateVectors(isAcVer);
            if (HaveMeasureSpCoordinateVectors.Count < 1)
            {//当前周期内没有测点被测得
                return;
            }


            //计算箭头的最大长度
            MaxVerLenght = HaveMeasureSpCoordinateVectors.Max(t => t.ProjectVector.GetVectorLenght());

            // Only points in the display list are sent.
            VectorsUpdated?.Invoke(HaveMeasureSpCoordinateVectors.Where(s => SelectDisplayStudyPoints.Contains(s.StudyPoint)));
        }

        /// <summary>
        /// 选择的周期
        /// </summary>
        public int SelectCyc
        {
            get
            {
                // The selected cycle is read from SelectMaxCyc.
                return SelectMaxCyc;
            }
            set
            {
                // Selecting one cycle collapses the range to that single cycle.
                SelectMaxCyc = value;
                SelectMinCyc = value;
                risPropertyChanged(nameof(SelectCyc));
                // Before a task is set only the range and notice change.
                if (Task == null)
                {
                    return;
                }

                // Clears the selected cycle's rows and both per-station lists, so ListCulCycs
                // reloads them for the new cycle.
                SelectCycDatas.Clear();
                CulCycs.Clear();
                LastCulCycs.Clear();


                if (cycbll.List(c => c.TaskId == Task.ID && c.CYC == value, out var chs))
                {
                    SelectCycDatas.AddRange(chs);
                }


                // Listeners run after the new rows are loaded.
                OnCycSelected?.Invoke();//通知外部改变
            }
        }

        /// <summary>
        /// 扇形的最大长度
        /// </summary>
        public double MaxVerLenght
        {
            get
            {
                return maxVerLenght;
            }
            set
            {
                maxVerLenght = value;
                risPropertyChanged(MAX_VER_LENGHT);
            }
        }
        /// <summary>
        /// 最大长度的名称
        /// </summary>
        public const string MAX_VER_LENGHT = "MaxVerLenght";

        /// <summary>
        /// 选择收敛对
        /// </summary>
        public const string SELECT_CONVERGENCE = "SelectedConvergence";

        /// <summary>
        /// 自由拟合点的信息更新
        /// </summary>
        /// <param name="isAcVer"></param>
        private void UpdateCoordinateVectors(bool isAcVer)
        {
            // Gives every study point a vector, even one with no row this cycle, so the list holds
            // all points after this call.
            foreach (var sp in StudyPoints)
            {
                GetOrSetNotProjectCoordVector(sp.ID, isAcVer);
            }
        }

        /// <summary>
        /// Returns the point's vector, made on first use, with both VerVector and ProjectVector set
        /// to its raw displacement; null when the ID is not a loaded study point.
        /// </summary>
        private CoordinateVector GetOrSetNotProjectCoordVector(long pointId, bool isAcVer)
        {
            var sp = StudyPoints.Find(t => t.ID == pointId);
            if (sp == null)
            {
                return null;
            }

            // The row of the selected cycle for this point, if any.
            var cy = SelectCycDatas.Find(c => c.PointId == pointId);
            Coordinate c1;
            // isAcVer picks the accumulated displacement; otherwise the displacement of this cycle
            // is used.
            if (cy != null)
            {
                c1 = new Coordinate
                {
                    N = isAcVer ? cy.Ac_dN_NoProjection : cy.This_dN_NoProjection,
                    E = isAcVer ? cy.Ac_dE_NoProjection : cy.This_dE_NoProjection,
                    Z = isAcVer ? cy.Ac_dZ_NoProjection : cy.This_dZ_NoProjection,
                };
            }
            else
            {
                // A point with no row this cycle gets a zero displacement.
                c1 = new Coordinate();
            }

            var cvp = HaveMeasureSpCoordinateVectors.Find(cp => cp.StudyPoint.ID == sp.ID);
            if (cvp == null)
            {
                cvp = new CoordinateVector { StudyPoint = sp };
                HaveMeasureSpCoordinateVectors.Add(cvp);
            }

            // ProjectVector is reset to the raw displacement, which wipes any earlier projection;
            // the analyses rely on this reset.
            cvp.VerVector = c1;
            cvp.ProjectVector = c1;
            return cvp;
        }

        /// <summary>
        /// 根据Display加入其余测点
        /// </summary>
        public void AddUnMeasureSpsToDisplayList()
        {
            // Adds every study point not already shown, so repeat calls add no duplicates.
            foreach(var s in StudyPoints)
            {
                if (!SelectDisplayStudyPoints.Contains(s))
                {
                    SelectDisplayStudyPoints.Add(s);
                }
            }
        }

        /// <summary>
        /// 根据显示列表加入Display
        /// </summary>
        public void SetDisplayListBySections()
        {
            // Rebuilds the display list from the groups marked IsChoosed; a point in two chosen
            // groups is added twice.
            SelectDisplayStudyPoints.Clear();
            foreach (var s in Sections)
            {
                if (!s.IsChoosed)
                {
                    continue;
                }

                SelectDisplayStudyPoints.AddRange
                    (s.PointMembers.Select(t => t.StudyPoint));
            }
        }

        /// <summary>
        /// 获得各组的椭圆
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Ellipse3D> GetSpEllipse3DBySections()
        {
            // Returns one 3D ellipse per chosen Ellipse group, keyed by group name, fitted on
            // design coordinates.
            Dictionary<string, Ellipse3D> result = new Dictionary<string, Ellipse3D>();
            foreach (var s in Sections)
            {
                if (s.FitType != FitType.Ellipse || !s.IsChoosed)
                {
                    continue;
                }

                List<StudyPoint> sps = new List<StudyPoint>();
                foreach (var sp in s.PointMembers)
                {
                    // Points are cloned so the correction below does not change the shared study
                    // points.
                    var c = sp.StudyPoint.Clone();
                    sps.Add(c);

                    if (IsUseCentralCorrection)
                    {
                        // The correction is matched on the member's PointId, as the GetCycEllipse
                        // lookups match the cycle row.
                        var cc = spCentralCorrections.Find(ss => ss.PointId == sp.PointId);
                        if (cc != null)
                        {
                            c.N += cc.dN;
                            c.E += cc.dE;
                            c.Z += cc.dZ;
                        }
                    }

                }
                // Groups with fewer than 5 members are skipped.
                if (sps.Count < 5)
                {
                    continue;
                }
                // Groups whose fit fails are left out of the result.
                var e = EllipseTool.GetEllipse3D(sps, true, true);
                if (e.IsSuccess)
                {
                    result.Add(s.Name, e.Content);
                }
            }
            return result;
        }


        /// <summary>
        /// 获得各组的周期椭圆
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Ellipse3D> GetSelectCycEllipse3DBySections()
        {
            // Same fit for the rows of the selected cycle.
            return GetCycEllipse3DBySections(SelectCycDatas);
        }

        /// <summary>
        /// 获得各组的周期椭圆
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Ellipse3D> GetSelectCycEllipse3DBySections(int cyc)
        {
            // Loads the rows of a given cycle for this task; if none can be read an empty
            // dictionary is returned.
            if (cycbll.List(s => s.CYC == cyc && s.TaskId == Task.ID, out var cycDatas))
            {
                return GetCycEllipse3DBySections(cycDatas);
            }
            else
            {
                return new Dictionary<string, Ellipse3D>();
            }
        }


        /// <summary>
        /// 获得各组的周期椭圆
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Ellipse3D> GetCycEllipse3DBySections(List<Cyc> cycs)
        {
            // Like the design-coordinate version but on cycle rows, matching each member by
            // PointId.
            Dictionary<string, Ellipse3D> result = new Dictionary<string, Ellipse3D>();
            foreach (var s in Sections)
            {
                if (s.FitType != FitType.Ellipse || !s.IsChoosed)
                {
                    continue;
                }

                List<Cyc> sps = new List<Cyc>();
                foreach (var pid in s.PointMembers)
                {
                    // Members with no row in this cycle are skipped, so the 5-point minimum counts
                    // only points that have rows.
                    var sp = cycs.Find(t => t.PointId == pid.PointId);
                    if (sp == null)
                    {
                        continue;
                    }

                    // Rows are cloned so corrections do not change the rows in SelectCycDatas.
                    var c = CloneTool.Clone<Cyc>(sp);
                    sps.Add(c);

                    if (IsUseCentralCorrection)
                    {
                        var cc = spCentralCorrections.Find(ss => ss.PointId == pid.PointId);
                        if (cc != null)
                        {
                            c.N += cc.dN;
                            c.E += cc.dE;
                            c.Z += cc.dZ;
                        }
                    }

                }

                if (sps.Count < 5)
                {
                    continue;
                }
                var e = EllipseTool.GetEllipse3D(sps, true, true);
                if (e.IsSuccess)
                {
                    result.Add(s.Name, e.Content);
                }
            }
            return result;
        }


        /// <summary>
        /// 获得各组的周期椭圆
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Ellipse2D<Cyc>> GetSelectCycEllipse2DBySections()
        {
            return GetCycEllipse2DBySections(SelectCycDatas);
        }


        /// <summary>
        /// 获得各组的周期椭圆
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Ellipse2D<Cyc>> GetCycEllipse2DBySections(List<Cyc> cycs)
        {
            // 2D version: only E and N of the corrected rows reach the fit.
            Dictionary<string, Ellipse2D<Cyc>> result = new Dictionary<string, Ellipse2D<Cyc>>();
            foreach (var s in Sections)
            {
                if (s.FitType != FitType.Ellipse || !s.IsChoosed)
                {
                    continue;
                }

                List<Cyc> sps = new List<Cyc>();
                foreach (var pid in s.PointMembers)
                {
                    var sp = cycs.Find(t => t.PointId == pid.PointId);
                    if (sp == null)
                    {
                        continue;
                    }

                    var c = CloneTool.Clone<Cyc>(sp);
                    sps.Add(c);

                    if (IsUseCentralCorrection)
                    {
                        var cc = spCentralCorrections.Find(ss => ss.PointId == pid.PointId);
                        if (cc != null)
                        {
                            c.N += cc.dN;
                            c.E += cc.dE;
                            c.Z += cc.dZ;
                        }
                    }

                }

                if (sps.Count < 5)
                {
                    continue;
                }

                var e = EllipseTool.GetEllipse2D(sps.Select(p => new TwoDimCoordinate
                { E = p.E, N = p.N }), true);
                if (e.IsSuccess)
                {
                    // Copy attaches the group's rows to the fitted ellipse.
                    result.Add(s.Name, e.Content.Copy<Cyc>(sps));
                }
            }
            return result;
        }


        /// <summary>
        /// 获得各组的椭圆
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Ellipse2D<StudyPoint>> GetSpEllipse2DBySections()
        {
            Dictionary<string, Ellipse2D<StudyPoint>> result = new Dictionary<string, Ellipse2D<StudyPoint>>();
            foreach (var s in Sections)
            {
                if (s.FitType != FitType.Ellipse || !s.IsChoosed)
                {
                    continue;
                }

                List<StudyPoint> sps = new List<StudyPoint>();
                foreach (var sp in s.PointMembers)
                {
                    var c = sp.StudyPoint.Clone();
                    sps.Add(c);

                    if (IsUseCentralCorrection)
                    {
                        var cc = spCentralCorrections.Find(ss => ss.PointId == sp.PointId);
                        if (cc != null)
                        {
                            c.N += cc.dN;
                            c.E += cc.dE;
                            c.Z += cc.dZ;
                        }
                    }

                }

                if (sps.Count < 5)
                {
                    continue;
                }

                // Fits on plan coordinates E and N only; Z plays no part.
                var e = EllipseTool.GetEllipse2D(sps.Select(p => new TwoDimCoordinate
                { E = p.E, N = p.N }), true);
                if (e.IsSuccess)
                {
                    result.Add(s.Name, e.Content.Copy<StudyPoint>(sps));
                }
            }
            return result;
        }
        #endregion
        #region 隧道中心拟合
        /// <summary>
        /// Projects each measured member of a Tunnel group onto the direction from the point to the
        /// fitted axis.
        /// </summary>
        public void TunnelCenterProj(bool isAcVer)
        {
            UpdateCoordinateVectors(isAcVer);
            if (HaveMeasureSpCoordinateVectors.Count < 1)
            {//当前周期内没有测点被测得
                return;
            }

            // Each Tunnel group is fitted on its members' design coordinates; groups whose fit
            // fails keep raw vectors.
            foreach (var s in Sections.Where(s => s.FitType == FitType.Tunnel))
            {
                var te = GetTunnel(s.PointMembers.Select(pm => pm.StudyPoint).ToList());
                if (!te.IsSuccess)
                {
                    continue;
                }

                TunnelD tunnel = te.Content;
                var orientation = tunnel.GetLineThroughCenter();
                // Each member is matched to its vector by point ID; members without a vector are
                // skipped.
                foreach (var v in s.PointMembers)
                {
                    foreach (var m in HaveMeasureSpCoordinateVectors)
                    {
                        if (v.PointId == m.StudyPoint.ID)
                        {
                            // p1 is the foot of the point on the axis line, so p2 = p1 − point
                            // runs from the point toward the axis.
                            var p1 = VectorTool.GetPointOnVectorProjection(v.StudyPoint, orientation[0], orientation[1]);
                            var p2 = p1 - v.StudyPoint;
                            // Only the part of the displacement along that direction is kept.
                            ProjectToVector(m, p2);
                            break;
                        }
                    }
                }
            }

            // Sends only the members of Tunnel groups.
            risVectorsUpdated(Sections.Where(s => s.FitType == FitType.Tunnel));
        }

        /// <summary>
        /// Sends the vectors of the given groups' members, each point once.
        /// </summary>
        private void risVectorsUpdated(IEnumerable<ThreeDPointGroup> sections)
        {
            // The scale uses all vectors, as in the pair version; callers return early when none
            // exist.
            MaxVerLenght = HaveMeasureSpCoordinateVectors.Max(t => t.ProjectVector.GetVectorLenght());

            List<CoordinateVector> cs = new List<CoordinateVector>();
            foreach (var s in sections)
            {
                foreach (var v in s.PointMembers)
                {
                    CoordinateVector m = HaveMeasureSpCoordinateVectors.FirstOrDefault(t => t.StudyPoint.ID == v.PointId);
                    if (m != null && !cs.Contains(m))
                    {
                        cs.Add(m);
                    }
                }
            }

            VectorsUpdated?.Invoke(cs);
        }

        /// <summary>
        /// 用离散点拟合隧道中心线
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        public CommonExecuteResult<TunnelD> GetTunnel(IEnumerable<ICoordinate> coordinates)
        {
            // On failure result.IsSuccess stays false and Content is not set.
            CommonExecuteResult<TunnelD> result = new CommonExecuteResult<TunnelD>();

            TunnelD tunnel;
            // Cylinder fit by least squares, passing 50 as the second argument.
            var r = CylinderFitter.TunnelLeastSquare<TunnelD>(coordinates.ToList(), 50);
            // A failed fit or a radius above 50 switches to a circle fit through the points.
            if (!r.IsSuccess || r.Content.Radius > 50)
            {
                //初步估计隧道的中心线
                //条件1：半径半径超过50米或拟合失败：投影矩阵求得。
                var circle = EllipseTool.GetCircle3D(coordinates);
                // If the circle fit also fails, the failed result is returned.
                if (!circle.IsSuccess)
                {
                    return result;
                }

                tunnel = new TunnelD
                {
                    Radius = circle.Content.Radius,
                    DirectionVector = circle.Content.NormalVector,
                    Start = circle.Content.Center
                };
            }
            else
            {
                //条件2：拟合成功且半径不超过50米：文中算法
                tunnel = r.Content;
            }

            // From here both branches go on to endpoints and center.
            result.Content = tunnel;
            result.IsSuccess = true;
            //求出中心线
            Coordinate center = new Coordinate()
            {
                N = coordinates.Average(s => s.N),
                E = coordinates.Average(s => s.E),
                Z = coordinates.Average(s => s.Z)
            };

            // The axis line through the tunnel center from the fitted shape.
            var orientation = tunnel.GetLineThroughCenter();
            // The mean of all points is projected onto the axis to give the tunnel center.
            var centerProj = MathTool.GetPointOnVectorProjection(center, orientation[0], orientation[1]);

            List<Coordinate> projections = new List<Coordinate>();
            foreach (var c in coordinates)
            {
                projections.Add(MathTool.GetPointOnVectorProjection(c, orientation[0], orientation[1]));
            }

            //测点间最长空间距离即为两端点
            Coordinate p1 = projections[0], p2 = projections[1];
            // Every point is projected onto the axis; the two projections farthest apart become
            // the ends, e.g. projections 0, 4 and 9 along the axis give ends 0 and 9, 9 apart.
            var distance = (projections[0] - projections[1]).GetLenght();
            // All pairs are compared, so cost grows with the square of the point count; at least
            // two points are needed to seed p1 and p2.
            for (int i = 0; i < projections.Count; i++)
            {
                for (int j = (i + 1); j < projections.Count; j++)
                {
                    var d = (projections[i] - projections[j]).GetLenght();
                    if (d > distance)
                    {
                        distance = d;
                        p1 = projections[i];
                        p2 = projections[j];
                    }
                }
            }

            // Ends and center are written into the tunnel held by result, so the caller sees them.
            tunnel.CoordP1 = p1;
            tunnel.CoordP2 = p2;
            tunnel.Center = centerProj;
            return result;
        }
        #endregion
    }
}

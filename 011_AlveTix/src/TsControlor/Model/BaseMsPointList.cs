/*
 * Builds and walks the ordered list of sightings for observing a set of points from one station.
 * Initial copies the points, then initialTargetList picks a builder by Method to lay out left-face
 * and right-face Targets, makes the first one current and, once per Initial, keeps a snapshot.
 * Next, Skip and SetHalfDefault move CurrentTarget, and each assignment raises
 * CurrentTargetChangeEvent with the sighted point. SetEnotherCpAsBaseDir rebuilds with another
 * first point, while SetDefault and ReSetBaseDir go back to the snapshot.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TsControlor.Model;

namespace TsControlor.Model
{
    public class BaseMsPointList<T> : BaseMsPointList where T : class, ITMOSMeasurePoint
    {
        /// <summary>
        /// Points in observing order; every builder makes index 0 the BaseDir.
        /// </summary>
        protected List<T> msStudyPoints = new List<T>();
        public event Action<T> CurrentTargetChangeEvent;
        public MsMethod Method { get; set; } = MsMethod.FullCircle;
        /// <summary>
        /// The working sequence; list order is observing order, and Skip reorders it in place.
        /// </summary>
        protected List<Target> Targets
        {
            get;
        } = new List<Target>();

        /// <summary>
        /// A copy of the list, so callers cannot reorder the sequence, though the Target objects
        /// are the same instances.
        /// </summary>
        public List<Target> GetMsLists()
        {
            return new List<Target>(this.Targets);
        }

        public List<T> GetAllStudyPoints()
        {
            return new List<T>(msStudyPoints);
        }

        /// <summary>
        /// Snapshot of the first list built after Initial; it is filled only while empty, so SetDefault and
        /// ReSetBaseDir restore that list even after the base direction has been switched.
        /// </summary>
        readonly List<Target> initalTargetList = new List<Target>(150);

        public BaseMsPointList()
        {
        }
        public T BaseDir { get; protected set; }
        public int TargetsCount { get { return Targets.Count; } }
        Target currentTarget;
        public Target CurrentTarget
        {
            get { return currentTarget; }
            protected set
            {
                currentTarget = value;
                // Raised on every assignment, even when the same Target is set again.
                CurrentTargetChangeEvent?.Invoke(value.StudyPoint as T);
            }
        }
        public bool IsCurrentTargetBaseDir
        {
            get
            {
                return CurrentTarget.StudyPoint.POINT_NAME == BaseDir.POINT_NAME;
            }
        }
        /// <summary>
        /// After Skip this is the position in the reordered list, which can differ from
        /// Target.Index.
        /// </summary>
        public int IndexOfCurrentTarget
        {
            get
            {
                if (CurrentTarget == null)
                {
                    return -1;
                }
                return Targets.IndexOf(CurrentTarget);
            }
        }

        /// <summary>
        /// Null entries are dropped. An empty input clears the points but returns before any
        /// rebuild, leaving Targets, CurrentTarget and the snapshot as they were; otherwise the
        /// snapshot is cleared first so the rebuild stores the new list.
        /// </summary>
        [Description("初始化Targets列表")]
        public void Initial<I>(List<I> tStudyPoints) where I : ITMOSMeasurePoint
        {
            msStudyPoints.Clear();
            foreach (var item in tStudyPoints)
            {
                if (item == null)
                {
                    continue;
                }

                msStudyPoints.Add(item as T);
            }
            if (tStudyPoints.Count == 0)
            {
                return;
            }
            initalTargetList.Clear();
            this.initialTargetList();
        }

        /// <summary>
        /// Left face forward over all points, a closing left sighting on the first point, then
        /// right face from the first point running backward: A, B, C give A L, B L, C L, A L, A R,
        /// C R, B R, A R, that is 2n+2 Targets. The list is reversed twice, so msStudyPoints ends
        /// in its original order.
        /// </summary>
        [Description("全圆方向观测法测量列表")]
        protected void SetFullCircleTargets()
        {
            Targets.Clear();
            foreach (var point in msStudyPoints)
            {
                Target tg = new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedLHar,
                    Var = point.ExpectedLVar,
                };
                Targets.Add(tg);
            }
            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });
            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedRHar, Var = msStudyPoints[0].ExpectedRVar });
            msStudyPoints.Reverse();
            foreach (var point in msStudyPoints)
            {
                Target tg = new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedRHar,
                    Var = point.ExpectedRVar,
                };
                Targets.Add(tg);
            }
            msStudyPoints.Reverse();

            BaseDir = msStudyPoints[0];
            SetTargetsIndex();
        }
        /// <summary>
        /// Each point is sighted left then right before the next; with more than one point a
        /// closing left and right pair on the first point is appended, so A, B, C give 8 Targets
        /// and a single point gives 2.
        /// </summary>
        [Description("测回法测量列表")]
        protected void SetChTargets()
        {
            Targets.Clear();
            foreach (var point in msStudyPoints)
            {
                Targets.Add(new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedLHar,
                    Var = point.ExpectedLVar
                });
                Targets.Add(new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedRHar,
                    Var = point.ExpectedRVar
                });
            }

            if (msStudyPoints.Count > 1)
            {
                Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });
                Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedRHar, Var = msStudyPoints[0].ExpectedRVar });
            }

            BaseDir = msStudyPoints[0];
            SetTargetsIndex();
        }

        /// <summary>
        /// Left face only, closed on the first point: n points give n+1 Targets.
        /// </summary>
        [Description("单盘左")]
        protected void SetOnlyLeftFaceTargets()
        {
            Targets.Clear();
            foreach (var point in msStudyPoints)
            {
                Target tg = new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedLHar,
                    Var = point.ExpectedLVar,
                };
                Targets.Add(tg);
            }
            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });
            BaseDir = msStudyPoints[0];
            SetTargetsIndex();
        }

        /// <summary>
        /// Index records the built position; Skip moves Targets without renumbering them.
        /// </summary>
        void SetTargetsIndex()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Targets[i].Index = i;
            }
        }
        /// <summary>
        /// Left and right per point with no closing pair; Index is not assigned here and
        /// CurrentTarget is not moved.
        /// </summary>
        protected void SetNoBaseDirChTargets()
        {
            Targets.Clear();
            foreach (var point in msStudyPoints)
            {
                Targets.Add(new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedLHar,
                    Var = point.ExpectedLVar
                });
                Targets.Add(new Target
                {
                    StudyPoint = point,
                    Har = point.ExpectedRHar,
                    Var = point.ExpectedRVar
                });
            }
            BaseDir = msStudyPoints[0];
        }
        /// <summary>
        /// With no current Target IndexOf gives -1, so the first Target is chosen. At the end it
        /// returns false and leaves CurrentTarget unchanged.
        /// </summary>
        public bool Next()
        {
            var index = Targets.IndexOf(CurrentTarget) + 1;
            if (index < Targets.Count)
            {
                CurrentTarget = Targets[index];
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 跳过本方向所有测量
        /// </summary>
        public virtual bool Skip()
        {
            var targetBeforeSkip = CurrentTarget;
            if (!this.Next())
            {
                return false;
            }

            // Every Target of the skipped point, both faces and the closing sightings, is pulled
            // out, flagged IsSkipOnce and appended, so that point is measured last. resume is
            // found before the removal, while the original order still holds.
            var ts = Targets.Where(t => t.PointName == targetBeforeSkip.PointName).ToList();
            var resume = Targets.Skip(Targets.IndexOf(targetBeforeSkip) + 1).FirstOrDefault(t => t.PointName != targetBeforeSkip.PointName);
            ts.ForEach(it =>
            {
                this.Targets.Remove(it);
                it.IsSkipOnce = true;
            });

            Targets.AddRange(ts);
            // Next may land on another face of the same point: in CH order A L, A R, B L, skipping
            // at A L lands on A R, which has just moved to the end, so CurrentTarget goes to B L.
            // With no other point left, it stays where Next put it.
            if (resume != null && resume != CurrentTarget)
            {
                CurrentTarget = resume;
            }
            return true;
        }
        /// <summary>
        /// The snapshot holds the Target instances of the first list built after Initial, so later
        /// changes to those instances remain after the restore.
        /// </summary>
        public virtual T SetDefault()
        {
            foreach (var item in initalTargetList)
            {
                item.IsSkipOnce = false;
            }
            Targets.Clear();
            Targets.AddRange(initalTargetList);
            CurrentTarget = Targets[0];
            var bd = CurrentTarget.StudyPoint as T;

            return bd;
        }

        /// <summary>
        /// Picks the first right-face sighting (Var above 180) of the point heading the list, such
        /// as A R at position n+1 in a full-circle list.
        /// </summary>
        public T SetHalfDefault()
        {
            CurrentTarget = Targets.FirstOrDefault(t => t.Var > 180 && t.PointName == Targets[0].PointName);
            var re = CurrentTarget.StudyPoint as T;
            return re;
        }

        /// <summary>
        /// The point's expected positions are recomputed from the measured har and var, then each
        /// matching Target copies the face that fits it: Var below 180 takes the left values,
        /// anything else, 180 included, the right.
        /// </summary>
        public void UpdataTagets(string PointName, double har, double var)
        {
            foreach (var item in Targets)
            {
                if (item.StudyPoint.POINT_NAME == PointName)
                {
                    item.StudyPoint.SetMsPointMeasurePosition(har, var);
                    if (item.Var < 180)
                    {
                        item.Har = item.StudyPoint.ExpectedLHar;
                        item.Var = item.StudyPoint.ExpectedLVar;
                    }
                    else
                    {
                        item.Har = item.StudyPoint.ExpectedRHar;
                        item.Var = item.StudyPoint.ExpectedRVar;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first point, other than the current head, that cps contains, and uses the list
        /// SetPointIndex returns for it. If none qualifies, the head moves to the end, so A, B, C
        /// become B, C, A. The rebuild leaves the snapshot alone because it is filled only when
        /// empty.
        /// </summary>
        public void SetEnotherCpAsBaseDir(IEnumerable<T> cps)
        {
            var currentBaseDir = msStudyPoints[0].POINT_NAME;
            T newBaseDir = msStudyPoints.Find(p => p.POINT_NAME != currentBaseDir && cps.Contains(p));
            if (newBaseDir != null)
            {
                msStudyPoints = SetPointIndex(msStudyPoints, newBaseDir);
            }
            else
            {
                var point = msStudyPoints[0];
                msStudyPoints.Remove(point);
                msStudyPoints.Add(point);
            }

            initialTargetList();
        }

        /// <summary>
        /// Distinct keeps the first occurrence of each point, so a full-circle snapshot A, B, C, A,
        /// A, C, B, A gives A, B, C back. With an empty snapshot Targets ends empty and
        /// CurrentTarget is left unchanged.
        /// </summary>
        public virtual void ReSetBaseDir()
        {
            if (initalTargetList.Count > 0)
            {
                msStudyPoints = initalTargetList.Select(t => t.StudyPoint as T).Distinct().ToList();
                BaseDir = msStudyPoints[0];
            }
            Targets.Clear();
            Targets.AddRange(initalTargetList);
            foreach (var item in Targets)
            {
                item.IsSkipOnce = false;
            }
            if (Targets.Count > 0)
            {
                CurrentTarget = Targets[0];
            }
        }

        /// <summary>
        /// Method values other than the three named fall back to full circle; assigning
        /// CurrentTarget here raises the change event.
        /// </summary>
        void initialTargetList()
        {
            switch (Method)
            {
                case MsMethod.FullCircle:
                    SetFullCircleTargets();
                    break;
                case MsMethod.CH:
                    SetChTargets();
                    break;
                case MsMethod.OnlyLeftFace:
                    SetOnlyLeftFaceTargets();
                    break;
                default:
                    SetFullCircleTargets();
                    break;
            }
            foreach (var item in Targets)
            {
                item.IsSkipOnce = false;
            }
            CurrentTarget = Targets[0];
            if (initalTargetList.Count == 0)
            {
                initalTargetList.AddRange(Targets);
            }
        }
    }
}

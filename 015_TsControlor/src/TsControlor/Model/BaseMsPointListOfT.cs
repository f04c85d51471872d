/*
 * Turns a list of measurement points into an ordered list of targets for one total-station round,
 * and moves a cursor through that list. Initial copies the points into msStudyPoints.
 * initialTargetList then picks a builder by Method, which fills Targets with face-left and
 * face-right entries, sets BaseDir to the first point and puts CurrentTarget on the first target.
 * Next and Skip move the cursor, and UpdataTagets rewrites expected angles. The first list built
 * after Initial is kept in initalTargetList, so SetDefault and ReSetBaseDir can go back to it.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TsControlor.Model
{
    public class BaseMsPointList<T> : BaseMsPointList where T : class, ITMOSMeasurePoint
    {
        /// <summary>
        /// Raised on every CurrentTarget assignment, with the target's point cast to T, which is
        /// null when the point is not a T.
        /// </summary>
        public event Action<T> CurrentTargetChangeEvent;

        /// <summary>
        /// 设置方法
        /// </summary>
        public MsMethod Method { get; set; } = MsMethod.FullCircle;

        /// <summary>
        /// Next, Skip and IndexOfCurrentTarget use the position in this list, not Target.Index, and
        /// Skip reorders the list without renumbering it.
        /// </summary>
        protected List<Target> Targets { get; } = new List<Target>();

        public List<Target> GetMsLists()
        {
            return new List<Target>(this.Targets);
        }

        public List<T> GetAllStudyPoints()
        {
            return new List<T>(this.msStudyPoints);
        }

        /// <summary>
        /// Snapshot of the first list built by Initial. It is filled once per Initial, so SetDefault and
        /// ReSetBaseDir restore that order even after the method or base direction changes.
        /// </summary>
        private readonly List<Target> initalTargetList = new List<Target>(150);

        protected List<T> msStudyPoints = new List<T>();

        public BaseMsPointList()
        {
        }

        /// <summary>
        /// Each builder sets this to msStudyPoints[0]; IsCurrentTargetBaseDir compares it to the
        /// current target by POINT_NAME only.
        /// </summary>
        public T BaseDir
        {
            get;
            protected set;
        }

        public int TargetsCount => Targets.Count;

        private Target currentTarget;
        /// <summary>
        /// 目标点
        /// </summary>
        public Target CurrentTarget
        {
            get => currentTarget;
            protected set
            {
                currentTarget = value;
                // value.StudyPoint is read before the event is raised, so assigning null throws
                // here; CurrentTarget is null only until the first list is built.
                CurrentTargetChangeEvent?.Invoke(value.StudyPoint as T);
            }
        }


        public bool IsCurrentTargetBaseDir
        {
            get { return CurrentTarget.StudyPoint.POINT_NAME == BaseDir.POINT_NAME; }
        }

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

        [Description("初始化Targets列表")]
        public void Initial<I>(List<I> tStudyPoints) where I : ITMOSMeasurePoint
        {
            //测量点占位
            msStudyPoints.Clear();

            //测量点替换
            foreach (var sp in tStudyPoints)
            {
                // Null entries are dropped, so msStudyPoints can be shorter than the input.
                if (sp == null)
                {
                    continue;
                }

                msStudyPoints.Add(sp as T);
            }
            // An empty input leaves msStudyPoints empty but keeps the previous Targets,
            // CurrentTarget and snapshot, because every builder reads msStudyPoints[0].
            if (tStudyPoints.Count == 0)
            {
                return;
            }
            // Clearing lets initialTargetList record a fresh snapshot; without it, the order from
            // an earlier Initial would survive.
            initalTargetList.Clear();
            initialTargetList();
        }

        #region protected method
        /// <summary>
        /// 全圆方向法测量列表
        /// </summary>

        [Description("全圆方向观测法测量列表")]
        protected void SetFullCircleTargets()
        {
            // Points A, B, C give AL BL CL, then AL AR on the base direction, then CR BR AR from
            // the reversed list: 2n+2 targets.
            Targets.Clear();
            msStudyPoints.ForEach(c =>
            {
                var target = new Target
                {
                    StudyPoint = c,
                    Har = c.ExpectedLHar,
                    Var = c.ExpectedLVar
                };
                Targets.Add(target);
            });
            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });
            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedRHar, Var = msStudyPoints[0].ExpectedRVar });

            // The second Reverse below restores the input order, so msStudyPoints[0] stays the
            // base direction.
            msStudyPoints.Reverse();
            msStudyPoints.ForEach(c =>
            {
                var target = new Target
                {
                    StudyPoint = c,
                    Har = c.ExpectedRHar,
                    Var = c.ExpectedRVar
                };
                Targets.Add(target);
            });
            msStudyPoints.Reverse();

            BaseDir = msStudyPoints[0];

            SetTargetsIndex();
        }


        /// <summary>
        /// 测回法测量列表
        /// </summary>

        [Description("测回法测量列表")]
        protected void SetChTargets()
        {
            // Each point is taken left then right, in input order: AL AR BL BR CL CR.
            Targets.Clear();
            msStudyPoints.ForEach(c =>
            {
                Targets.Add(new Target { StudyPoint = c, Har = c.ExpectedLHar, Var = c.ExpectedLVar });
                Targets.Add(new Target { StudyPoint = c, Har = c.ExpectedRHar, Var = c.ExpectedRVar });
            });

            // With two or more points, the base direction is observed again at the end, giving
            // 2n+2 targets; a single point gives only 2.
            if (msStudyPoints.Count > 1)
            {
                Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });
                Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedRHar, Var = msStudyPoints[0].ExpectedRVar });
            }

            BaseDir = msStudyPoints[0];

            SetTargetsIndex();
        }

        /// <summary>
        /// 单镜位方向法测量列表
        /// </summary>

        [Description("单盘左")]
        protected void SetOnlyLeftFaceTargets()
        {
            // A, B, C give AL BL CL AL: one face only, closed on the base direction, n+1 targets.
            Targets.Clear();
            msStudyPoints.ForEach(c =>
            {
                var target = new Target
                {
                    StudyPoint = c,
                    Har = c.ExpectedLHar,
                    Var = c.ExpectedLVar
                };
                Targets.Add(target);
            });

            Targets.Add(new Target { StudyPoint = msStudyPoints[0], Har = msStudyPoints[0].ExpectedLHar, Var = msStudyPoints[0].ExpectedLVar });

            BaseDir = msStudyPoints[0];

            SetTargetsIndex();
        }

        private void SetTargetsIndex()
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Targets[i].Index = i;
            }
        }

        /// <summary>
        /// 监测方案中测回法测量列表
        /// </summary>
        protected void SetNoBaseDirChTargets()
        {
            // Builds the same pairs as SetChTargets without the closing base-direction pair and
            // does not call SetTargetsIndex; initialTargetList never selects it.
            Targets.Clear();
            msStudyPoints.ForEach(c =>
            {
                Targets.Add(new Target { StudyPoint = c, Har = c.ExpectedLHar, Var = c.ExpectedLVar });
                Targets.Add(new Target { StudyPoint = c, Har = c.ExpectedRHar, Var = c.ExpectedRVar });
            });

            BaseDir = msStudyPoints[0];
        }
        #endregion

        #region public method

        /// <summary>
        /// 移动到下一个目标
        /// </summary>
        /// <returns></returns>
        public bool Next()
        {
            // IndexOf gives -1 for a null cursor, so the first call lands on Targets[0]; at the
            // last target it returns false and the cursor stays.
            int i = this.Targets.IndexOf(this.CurrentTarget) + 1;
            if (i < this.Targets.Count)
            {
                this.CurrentTarget = this.Targets[i];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 跳过本次测量，当前测量点会在这轮测量结束后用单独时间继续测量
        /// </summary>
        public virtual bool Skip()
        {
            var c = this.CurrentTarget;
            int next = this.Targets.IndexOf(c) + 1;
            // Steps over adjacent targets of the same point, so from AL at position 3 in AL BL CL
            // AL AR CR BR AR the cursor lands on CR.
            while (next < this.Targets.Count && this.Targets[next].PointName == c.PointName)
            {
                next++;
            }
            bool isOk = next < this.Targets.Count;
            if (!isOk)
            {
                return false;
            }
            this.CurrentTarget = this.Targets[next];
            // Every target of the point moves, not only the adjacent ones. Skipping B at BL turns
            // AL BL CL AL AR CR BR AR into AL CL AL AR CR AR BL BR, and BL and BR get IsSkipOnce.
            List<Target> skipedTargets = Targets.Where(t => t.PointName == c.PointName).ToList();
            skipedTargets.ForEach(it =>
            {
                Targets.Remove(it);
                it.IsSkipOnce = true;
            });
            Targets.AddRange(skipedTargets);

            return true;
        }

        /// <summary>
        ///设置默认参数
        /// </summary>
        /// <returns></returns>
        public virtual T SetDefault()
        {
            // The snapshot holds the same Target objects, so this clears the flags Skip set. It
            // reads Targets[0], so Initial must have built a list first.
            initalTargetList.ForEach(c => { c.IsSkipOnce = false; });
            this.Targets.Clear();
            this.Targets.AddRange(initalTargetList);
            this.CurrentTarget = this.Targets[0];
            return CurrentTarget.StudyPoint as T;
        }

        /// <summary>
        ///设置默认参数
        /// </summary>
        /// <returns></returns>
        public T SetHalfDefault()
        {
            // Moves the cursor to the first face-right target (Var over 180) of the point that
            // heads the list: AR at position 4 in AL BL CL AL AR CR BR AR.
            this.CurrentTarget = Targets.FirstOrDefault(t => t.Var > 180 && t.PointName == Targets[0].PointName);
            return CurrentTarget.StudyPoint as T;
        }

        /// <summary>
        /// 根据棱镜放样的位置重新设置当前测量目标的参数
        /// </summary>
        /// <param name="PointName"></param>
        /// <param name="har"></param>
        /// <param name="var"></param>
        public void UpdataTagets(string PointName, double har, double var)
        {
            // One reading sets both faces of the point. Each of its targets then takes the face
            // its current Var belongs to, with a Var below 180 meaning face left.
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

        public void SetEnotherCpAsBaseDir(IEnumerable<T> cps)
        {
            // The new base is the first point in list order, other than the current base, that cps
            // contains; if none matches, the list rotates so the second point leads.
            var currentBaseDir = msStudyPoints[0].POINT_NAME;
            var cp = msStudyPoints.Find(p => p.POINT_NAME != currentBaseDir && cps.Contains(p));
            if (cp != null)
            {
                msStudyPoints = SetPointIndex(msStudyPoints, cp);
            }
            else
            {
                var baseDir = msStudyPoints[0];
                msStudyPoints.Remove(baseDir);
                msStudyPoints.Add(baseDir);
            }
            // Rebuilds Targets and resets the cursor; the non-empty snapshot is kept, so
            // ReSetBaseDir still returns to the order from Initial.
            initialTargetList();
        }

        public virtual void ReSetBaseDir()
        {
            if (initalTargetList.Count > 0)
            {
                // Distinct keeps first appearances, which for every builder follow input order, so
                // the original base direction is first again.
                msStudyPoints = initalTargetList.Select(t => t.StudyPoint as T).Distinct().ToList();
                BaseDir = msStudyPoints[0];
            }
            this.Targets.Clear();
            this.Targets.AddRange(initalTargetList);
            Targets.ForEach(c => c.IsSkipOnce = false);
            if (Targets.Count > 0)
            {
                CurrentTarget = Targets[0];
            }
        }

        #endregion

        void initialTargetList()
        {
            switch (Method)
            {
                case MsMethod.FullCircle:
                    this.SetFullCircleTargets();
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
            Targets.ForEach(c =>
            {
                c.IsSkipOnce = false;
            });
            CurrentTarget = Targets[0];
            // Only the first build after Initial is recorded; rebuilds from SetEnotherCpAsBaseDir
            // leave the snapshot unchanged.
            if (initalTargetList.Count == 0)
            {
                this.initalTargetList.AddRange(this.Targets);
            }
        }
    }
}

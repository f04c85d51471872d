/*
 * Manages convergence lines, each a named pair of study points, for one task and one project
 * database. Setting TMOSProject creates the ConvergenceMateBLL and loads all study points. Setting
 * Task then lists that task's lines, fills in their point names from StudyPoints and adds them to
 * Convergences, so the constructor sets the project before the task. Picking two points proposes a
 * Name. AddConvergenceMate and RemoveConvergenceMate change the bound collection only after the
 * database call succeeds.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.ThreeDAnalyse
{
    /// <summary>
    /// 空间收敛分析逻辑
    /// </summary>
    public class SpaceConvergenceBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// The collection is bound for display; AddRange lets the lines loaded for a task arrive in
        /// one call.
        /// </summary>
        public ObservableRangeCollection<ConvergenceMate> Convergences { get; } = new ObservableRangeCollection<ConvergenceMate>();

        public List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();

        ConvergenceMate selectedConvergence;

        private string name;

        private StudyPoint selectedSp1;
        private StudyPoint selectedSp2;
        /// <summary>
        /// 选择了的收敛线路
        /// </summary>
        public ConvergenceMate SelectedConvergence { get => selectedConvergence; set { selectedConvergence = value; risPropertyChanged("SelectedConvergence"); } }

        /// <summary>
        /// 线路名称
        /// </summary>
        public string Name
        {
            get => name; set { name = value; risPropertyChanged("Name"); }
        }

        /// <summary>
        /// Once both points are chosen, changing either one rewrites Name as "P1-P2", which
        /// replaces any name typed before.
        /// </summary>
        public StudyPoint SelectedSp1 { get => selectedSp1; set { selectedSp1 = value; risPropertyChanged("SelectedSp1");
                if (value!=null&&SelectedSp2!=null)
                {
                    Name = value.POINT_NAME + "-" + SelectedSp2.POINT_NAME;
                }
            }
        }
        public StudyPoint SelectedSp2 { get => selectedSp2; set { selectedSp2 = value;  risPropertyChanged("SelectedSp2");
                if (value != null && SelectedSp1 != null)
                {
                    Name =SelectedSp1.POINT_NAME + "-" + value.POINT_NAME;
                }
            }
        }

        private ConvergenceMateBLL ConvergenceMateBLL;

        private TMOSProject tmosProject;
        public TMOSProject TMOSProject
        {
            get
            {
                return tmosProject;
            }
            set
            {
                tmosProject = value;
                // The data object is rebuilt for each project so that later Task, add and remove
                // calls go to that project's database.
                ConvergenceMateBLL = new ConvergenceMateBLL(value.DBName);
                ConvergenceMateBLL.MsgBroadCast = risMsgBroadCast;
                //加载研究点
                StudyPointBLL studyPointBLL = new StudyPointBLL(value.DBName);
                studyPointBLL.MsgBroadCast = risMsgBroadCast;

                List<StudyPoint> studyPoints;
                if (studyPointBLL.ListAll(out studyPoints))
                {
                    // Study points are appended, and the Task setter looks up point names in this
                    // list by ID.
                    StudyPoints.AddRange(studyPoints);
                }
            }
        }

        private TMOSTask task;
        /// <summary>
        /// 选定要用的任务
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                List<ConvergenceMate> ChTasks;
                // If the listing fails, the task stays set but Convergences is left unchanged.
                if (!ConvergenceMateBLL.List(s => s.TaskId == value.ID, out  ChTasks)) { return; }

                foreach (ConvergenceMate ch in ChTasks)
                {
                    StudyPoint p1 = StudyPoints.Find(s=>s.ID==ch.Point1Id);
                    if (p1 != null) { ch.Point1Name = p1.POINT_NAME; }

                    StudyPoint p2 = StudyPoints.Find(s => s.ID == ch.Point2Id);
                    if (p2 != null) { ch.Point2Name = p2.POINT_NAME; }

                    // A missing name is filled as "P1 P2" and saved back when both points
                    // exist in StudyPoints.
                    if (string.IsNullOrEmpty(ch.Name) && p1 != null && p2 != null)
                    {
                        ch.Name = p1.POINT_NAME + " " + p2.POINT_NAME;
                        ConvergenceMateBLL.Update(ch);
                    }
                }
                // Lines are added after their names are filled in, so the bound views see the
                // names.
                Convergences.AddRange(ChTasks);
            }
        }

        public SpaceConvergenceBLL(TMOSProject TMOSProject, TMOSTask task)
        {
            this.TMOSProject = TMOSProject;
            this.Task = task;
        }

        public bool AddConvergenceMate(string name, StudyPoint ConvergenceMate1, StudyPoint ConvergenceMate2)
        {
            if (ConvergenceMate1 == null || ConvergenceMate2 == null) { return false; }
            // A line from a point to itself is refused.
            if ( ConvergenceMate1.ID == ConvergenceMate2.ID)
            {
                 return false; 
            }

            //检查之前是否已经收敛过
            List<ConvergenceMate> oldConvergences = Convergences.ToList();
            // The duplicate check ignores point order, so A-B and B-A count as the same line; it
            // looks only at the lines already in Convergences.
            if (oldConvergences.Exists(c => (c.Point1Id == ConvergenceMate1.ID && c.Point2Id == ConvergenceMate2.ID)
            || (c.Point1Id == ConvergenceMate2.ID && c.Point2Id == ConvergenceMate1.ID)))
            {
                risMsgBroadCast(FormatHelper.GetWord("RepeatedAdditionSection")); return false; 
            }
            // Names must also be unique among the loaded lines.
            if (oldConvergences.Exists(c => c.Name ==name))
            {
                risMsgBroadCast(FormatHelper.GetFormatString("NameAlreadyExistFormat",name)); return false;
            }

            ConvergenceMate convergence = new ConvergenceMate() { Name=name,Point1Id = ConvergenceMate1.ID, Point1Name = ConvergenceMate1.POINT_NAME, Point2Id = ConvergenceMate2.ID, Point2Name = ConvergenceMate2.POINT_NAME, TaskId = Task.ID };
            // The line is shown only after the database insert succeeds, so the collection and the
            // stored lines stay in step.
            if (ConvergenceMateBLL.Add(convergence))
            {
                Convergences.Add(convergence);
                return true;
            }
            return false;
        }

        public bool AddConvergenceMate()
        {
            // Adds a line from the current selections and the proposed or edited Name.
            return AddConvergenceMate(Name, SelectedSp1, SelectedSp2);
        }

        public bool RemoveConvergenceMate()
        {
            if (SelectedConvergence == null) { return false; }

            // The line is removed from the collection only if the database delete succeeds.
            if (ConvergenceMateBLL.Delete(SelectedConvergence))
            {
                Convergences.Remove(SelectedConvergence);
                return true;
            }
            return false;
        }

    }
}

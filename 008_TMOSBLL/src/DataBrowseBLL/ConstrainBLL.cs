/*
 * Manages the added constraints of one task. The constructor loads that task's constraints, every
 * study point in the project database and the task's highest cycle number. Choosing DisConstrainP1
 * and DisConstrainP2, or selecting an existing constraint, fills the inherited editing state. Add,
 * update and delete then persist through TMOSAppendConstrainBLL and mirror the change in
 * AppendConstrains.
 */
using AlveTix;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class ConstrainBLL : BaseAppendConstrainBLL<TMOSAppendConstrain>
    {
        public readonly TMOSProject TMOSProject;
        public readonly TMOSTask Task;
        /// <summary>
        /// Starts at 1 and is written as FromCyc on every constraint saved through SetProperties.
        /// </summary>
        public int StartUseFromCyc { get; set; } = 1;
        /// <summary>
        /// Stays 0 when the cycle query reports failure.
        /// </summary>
        public int MaxCyc { get; set; }
        public readonly TMOSAppendConstrainBLL TMOSAppendConstrainBLL;
        public ObservableRangeCollection<TMOSAppendConstrain> AppendConstrains { get; } = 
            new ObservableRangeCollection<TMOSAppendConstrain>();

        public ObservableRangeCollection<StudyPoint> CsPoints { get; } =
           new ObservableRangeCollection<StudyPoint>();
        private TMOSAppendConstrain selectTMOSAppendConstrain;
        public TMOSAppendConstrain SelectTMOSAppendConstrain
        {
            get => selectTMOSAppendConstrain;
            set
            {
                selectTMOSAppendConstrain = value;
                // Points are found by ID in CsPoints. An ID with no match yields null, which the
                // point setters ignore, so the previously chosen point remains.
                if (value != null)
                {
                    DisConstrainP1 = CsPoints.FirstOrDefault(s => s.ID == value.P1Id);
                    DisConstrainP2 = CsPoints.FirstOrDefault(s => s.ID == value.P2Id);
                    SetBLLPropeties(value);
                }
            }
        }
        /// <summary>
        /// Constraints are loaded through ListAll and then filtered here, so the list holds only
        /// this task's constraints.
        /// </summary>
        public ConstrainBLL(TMOSProject TMOSProject , TMOSTask task)
        {
            // The task must be non-null. Its ID is captured once for the filters below.
            var taskId = task.ID;
            this.TMOSProject = TMOSProject;
            Task = task;
            TMOSAppendConstrainBLL = new TMOSAppendConstrainBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            // When ListAll reports failure, AppendConstrains stays empty. Otherwise only rows
            // whose TaskId matches are kept.
            if (TMOSAppendConstrainBLL.ListAll(out var appendConstrains))
            {
                AppendConstrains.AddRange(appendConstrains.Where(s => s.TaskId == taskId));
            }
            if (new StudyPointBLL(TMOSProject.DBName).ListAll(out var cspoints))
            {
                CsPoints.AddRange(cspoints);
                // Point1 and Point2 are filled only when the point load succeeds. An ID with no
                // matching point passes null to GetAdjIniPoint.
                foreach (var item in AppendConstrains)
                {
                    item.Point1 =
                        ConvertSpTool.GetAdjIniPoint(cspoints.FirstOrDefault(s => s.ID == item.P1Id));
                    item.Point2 =
                       ConvertSpTool.GetAdjIniPoint(cspoints.FirstOrDefault(s => s.ID == item.P2Id));
                }
            }
            var CycBLL = new CycInfoBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            if (CycBLL.Max(t => t.CYC, t => t.TaskId == taskId, out var maxCyc))
            {
                MaxCyc = maxCyc;
            }
        }

        /// <summary>
        /// The base call needs both points set, and this override then adds the task ID and
        /// starting cycle.
        /// </summary>
        protected override void SetProperties( TMOSAppendConstrain value)
        {
            base.SetProperties(value);
            value.TaskId = Task.ID;
            value.FromCyc = StartUseFromCyc;
        }

      

        /// <summary>
        /// Returns without change when a point is missing, when both selections are the same
        /// object, or when the pair already exists in either order. The constraint is listed only
        /// if Add returns true.
        /// </summary>
        public void AddNetDisConstrain()
        {
            if (DisConstrainP1 == null || DisConstrainP2 == null)
            {
                return;
            }
            if (DisConstrainP1 == DisConstrainP2)
            {
                return;
            }
            if (AppendConstrains.Exists(s =>
              (s.P1Id == DisConstrainP1.ID && s.P2Id == DisConstrainP2.ID) || 
              (s.P2Id == DisConstrainP1.ID && s.P1Id == DisConstrainP2.ID)))
            {
                return;
            }
            var newm = new TMOSAppendConstrain { TaskId = Task.ID };
            SetProperties(newm);
            if (TMOSAppendConstrainBLL.Add(newm))
            {
                AppendConstrains.Add(newm);
            }
        }
        /// <summary>
        /// The selected points must match the stored P1Id and P2Id in the same order, so a reversed
        /// pair is rejected. The in-memory item is changed and refreshed before Update runs, and
        /// Update's result is not checked.
        /// </summary>
        public void UpdateNetDisConstrain()
        {
            if (SelectTMOSAppendConstrain == null)
            {
                return;
            }
            if (DisConstrainP1 == null || DisConstrainP2 == null)
            {
                return;
            }
            if (DisConstrainP1 == DisConstrainP2)
            {
                return;
            }
            if (SelectTMOSAppendConstrain.P1Id != DisConstrainP1.ID || SelectTMOSAppendConstrain.P2Id != DisConstrainP2.ID)
            {
                return;
            }
            SetProperties(SelectTMOSAppendConstrain);
            SelectTMOSAppendConstrain.NoticUi();
            TMOSAppendConstrainBLL.Update(SelectTMOSAppendConstrain);
        }
        public void DeleteSelectNetDisConstrain()
        {
            if (SelectTMOSAppendConstrain == null)
            {
                return;
            }
            DeleteNetDisConstrain(SelectTMOSAppendConstrain);

        }
        /// <summary>
        /// The result of Delete is not checked, so the item leaves the list even if the store call
        /// fails.
        /// </summary>
        public void DeleteNetDisConstrain(TMOSAppendConstrain se)
        {
            if (se == null)
            {
                return;
            }
            TMOSAppendConstrainBLL.Delete(se);
            AppendConstrains.Remove(se);
        }
    }
}

/*
 * Keeps a per-cycle reference base for one project task and lets the view assign a chosen
 * reference coordinate to the cycles that are ticked. Initial must run first, because it creates
 * the DAL object that SearchRange and SetCycRefCoord use. It also picks the default base from the
 * latest cycle and fills CycBases. SearchReferCoordName refills the matching coordinates on every
 * assignment, and DeleteReferCoords removes the rows with that name for the task.
 */
using QuariLor;
using AlveTix;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TMOS_BLL.Model;
using TMOS_BLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 设置相对基准点的业务类.
    /// </summary>
    public class SetQuasiSteadyAdjustBaseBLL:BaseSetReferCoordBLL
    {
        /// <summary>
        /// 构造.
        /// </summary>
        /// <param name="proj"></param>
        /// <param name="task"></param>
        public SetQuasiSteadyAdjustBaseBLL(TMOSProject proj, TMOSTask task):base(proj,task)
        {

        }

        /// <summary>
        /// Created in Initial; before that it is null.
        /// </summary>
        private QuasiSteadyAdjustorBaseBLL cycBasebll
        {
            get;set;
        }

        public ObservableRangeCollection<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase> CycBases { get; } = new ObservableRangeCollection<TMOS_DAL.MODEL.QuasiSteadyAdjustorBase>();

        private bool haveInitial = false;
        public override void Initial()
        {
            // Repeat calls do nothing, so the DAL object and the default base are set up once per
            // instance.
            if (haveInitial)
            {
                return;
            }
            haveInitial = true;

            base.Initial();
            TMOSProject project=this.TMOSProject;
            this.cycBasebll = new QuasiSteadyAdjustorBaseBLL(project.DBName);
            cycBasebll.MsgBroadCast = risMsgBroadCast;

            var taskId = Task.ID;
            int maxCyc;
            // Finds the highest cycle for this task that is not above TheMaxCYC; if that cycle has
            // a base record, its ReferCoord becomes the default for every cycle in the search.
            if (cycBasebll.Max(t=>t.CYC,t=>t.CYC<=TheMaxCYC&&t.TaskId==taskId, out maxCyc))
            {
                TMOS_DAL.MODEL.QuasiSteadyAdjustorBase qsb;
                if (cycBasebll.GetModel(p => p.CYC == maxCyc && p.TaskId == this.Task.ID, out qsb))
                {//如果最大周期的基线点有
                    this.defaultBase = qsb.ReferCoord;
                }


            }

            SearchRange();
        }

        private string defaultBase = string.Empty;

        public void SearchRange()
        {
            CycBases.Clear();
            // The bounds are inclusive; a cycle is listed only when GetModel returns true for it,
            // given the task, the cycle and the default base.
            for (int i = SelectMinCyc; i<= SelectMaxCyc; i++)
            {
                TMOS_DAL.MODEL.QuasiSteadyAdjustorBase bae;
                if (cycBasebll.GetModel(this.Task.ID,i,this.defaultBase, out bae))
                {
                    CycBases.Add(bae);

                }
            }
        }

        /// <summary>
        /// 设置基准点到选中周中.
        /// </summary>
        public void SetCycRefCoord()
        {
            if(string.IsNullOrEmpty(SelectedReferCoord))
            {
                risMsgBroadCast(FormatHelper.GetWord("MustSelectOneReference"));
                return;
            }

            // Only the ticked rows are changed; each one is saved to the database at once and then
            // raises a change so the view redraws it.
            for (int i = 0; i < CycBases.Count; i++)
            {
                var cycbase = CycBases[i];
                if (cycbase.IsChoosed)
                {
                    cycbase.ReferCoord = SelectedReferCoord;
                    cycBasebll.Update(cycbase);
                    cycbase.RisPropertyChanged();
                }
            }

        }
        private string searchReferCoordName;

        /// <summary>
        /// 设置基准点名称，会自动搜索.
        /// </summary>
        public string SearchReferCoordName
        {
            get
            {
                return searchReferCoordName;
            }

            set
            {
                searchReferCoordName = value;
                ReferCoords.Clear();
                // Each assignment clears and reloads the list, so the list always reflects the
                // latest search text.
                ReferCoords.AddRange(this.ListReferCoord(this.SearchReferCoordName));
            }
        }

        public void DeleteReferCoords()
        {
            // Only null stops the call; an empty string still runs the delete.
            if (this.SearchReferCoordName == null)
            {
                return;
            }

            var refName = SearchReferCoordName;
            var taskId = this.Task.ID;
            if (this.qsRefbll.Delete(t => t.ReferName == refName&&t.TaskId==taskId))
            {
                // The name leaves ReferCoordNames only when the delete for this task reports
                // success.
                ReferCoordNames.Remove(SearchReferCoordName);

            }
        }

        public void SelectAll(bool choose)
        {
            for (int i = 0; i < CycBases.Count; i++)
            {
              
                    // Each row is ticked or unticked and raises its own change, so the view
                    // updates every row.
                    CycBases[i].IsChoosed = choose;
                CycBases[i].RisPropertyChanged();
                
            }
        }
    }
}

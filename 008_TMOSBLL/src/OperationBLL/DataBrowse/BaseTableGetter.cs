/*
 * Holds the selection shared by data-browse table getters: a project, a task and an inclusive
 * cycle range. Subclasses implement GetDt and GetEntityList to load rows for that selection.
 * Setting CurrentProject also builds the StudyPointBLL that GetSp queries, so a project must be
 * set before GetSp is called. The Set* methods wrap plain property assignments in completed tasks
 * so callers can await them uniformly, and because they are virtual a subclass can override them.
 */
using QuariLor;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AlveTix.IO;
using AlveTix.OtherModel;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.DataBrowse
{
    public abstract class BaseTableGetter : MsgBroadcaster
    {
        /// <summary>
        /// Inclusive lower bound of the selected cycle range; both bounds start at 1, so a new
        /// getter selects only cycle 1.
        /// </summary>
        protected int selectMinCyc = 1;

        /// <summary>
        /// 选择的轮次的最大值（包含）
        /// </summary>
        protected int selectMaxCyc = 1;



        /// <summary>
        /// Created only in the CurrentProject setter from the project's DBName, and null until a
        /// non-null project is assigned.
        /// </summary>
        private StudyPointBLL spbll;

        private TMOSTask task;

        /// <summary>
        /// 进行显示的任务
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                this.risPropertyChanged("Task");
            }
        }

        public System.Threading.Tasks.Task SetTask(TMOSTask task)
        {
            Task = task;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private TMOSProject currentProject;

        /// <summary>
        /// 进行显示的工程
        /// </summary>
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            set
            {
                currentProject = value;
                this.risPropertyChanged("CurrentProject");
                if (value != null)
                {
                    // Each non-null project gets a new StudyPointBLL bound to its database, which
                    // forwards messages through this broadcaster; assigning null leaves the
                    // previous instance in place.
                    spbll = new StudyPointBLL(value.DBName)
                    {
                        MsgBroadCast = this.risMsgBroadCast
                    };
                }
            }
        }

        /// <summary>
        /// 选择的最小轮次
        /// </summary>
        public int SelectMinCyc
        {
            get { return selectMinCyc; }
            set { Set<int>(ref selectMinCyc, value); }
        }

        /// <summary>
        /// 选择的最大轮次
        /// </summary>
        public int SelectMaxCyc
        {
            get { return selectMaxCyc; }
            set { Set<int>(ref selectMaxCyc, value); }
        }



        /// <summary>
        /// Unlike the selection bounds, this auto-property raises no change notification.
        /// </summary>
        public int TheMaxCyc
        {
            get; set;
        }

        /// <summary>
        /// 根据站点Id获取站点
        /// </summary>
        /// <param name="spId"></param>
        /// <returns></returns>
        public StudyPoint GetSp(long spId)
        {
            StudyPoint sp;
            // Looks up the study point whose ID equals spId; when GetModel reports failure, null
            // is returned.
            if (spbll.GetModel(p => p.ID == spId, out sp))
            {
                return sp;
            }
            else
            {
                return null;
            }
        }

        public abstract System.Threading.Tasks.Task<CommonExecuteResult> GetDt();
        public abstract System.Threading.Tasks.Task<CommonExecuteResult> GetEntityList();

        /// <summary>
        /// Completes synchronously after the assignment, which for a non-null project also rebuilds
        /// the study point lookup.
        /// </summary>
        public virtual System.Threading.Tasks.Task SetSelectProj(TMOSProject value)
        {
            CurrentProject = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public virtual System.Threading.Tasks.Task SetSelectMaxCyc(int value)
        {
            SelectMaxCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public virtual System.Threading.Tasks.Task SetSelectMinCyc(int value)
        {
            SelectMinCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public virtual System.Threading.Tasks.Task SetTheMaxCYC(int value)
        {
            TheMaxCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}

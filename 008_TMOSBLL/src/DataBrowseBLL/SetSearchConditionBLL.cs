/*
 * Collects the query settings for one task, namely a point, a station and a cycle range, and
 * copies them into a SearchCondition when Save is called. The constructor reads the highest cycle
 * number stored for the task, which sets the default range to the last three cycles, and fills
 * Points and Stations with the same point list sorted by name. Save only copies values and runs no
 * query itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.OtherModel;
using TMOS_DAL.MODEL;
using System.Linq.Expressions;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 设置查询条件
    /// </summary>
    public class SetSearchConditionBLL: MsgBroadcaster
    {
        TMOSProject Project;
        TMOSTask Task;
        OriginalDataBLL bll;
        public ObservableRangeCollection<PointNameID> Stations { get; }             = new ObservableRangeCollection<PointNameID>();
        public ObservableRangeCollection<PointNameID> Points { get; }               = new ObservableRangeCollection<PointNameID>();
        private int theMaxCyc;
        /// <summary>
        /// These defaults of 1 remain when no maximum cycle is found, because TheMaxCYC is then
        /// never assigned.
        /// </summary>
        private int selectMinCyc = 1;
        private int selectMaxCyc = 1;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        public SetSearchConditionBLL(TMOSProject project, TMOSTask task)
        {
            this.Project = project;
            this.Task = task;
            bll = new OriginalDataBLL(project.DBName);
            var cycinfoBLL = new CycInfoBLL(project.DBName);
            PointNameIDBLL pBll = new PointNameIDBLL(project.DBName);

            int max;
            // TheMaxCYC is assigned only when the Max query reports success.
            if (cycinfoBLL.Max<int>(c => c.CYC, c => c.TaskId == Task.ID, out max))
                this.TheMaxCYC = max;

            this.Points.Clear();
            this.Stations.Clear();
            List<PointNameID> pps = new List<PointNameID>();
            pBll.ListAll(out pps);

            this.Points.AddRange(pps.OrderBy(p=>p.POINT_NAME));
            this.Stations.AddRange(pps.OrderBy(p=>p.POINT_NAME));
        }

        protected SearchCondition searchCondition = new SearchCondition();
        /// <summary>
        /// 查询条件
        /// </summary>
        public SearchCondition SearchCondition
        {
            get { return searchCondition; }
            set { searchCondition = value; }
        }
        /// <summary>
        /// 当前最大cyc
        /// </summary>
        public int TheMaxCYC
        {
            get { return theMaxCyc; }
            set
            {
                theMaxCyc = value;
                SelectMaxCyc = value;
                // With a maximum of 10 the range becomes 8 to 10. With a maximum of 2 or less,
                // only the upper bound changes, and the lower bound keeps its earlier value, which
                // starts at 1.
                if (value > 2)
                {
                    SelectMinCyc = value - 2;
                }
            }
        }
        /// <summary>
        /// 选中的最小cyc
        /// </summary>
        public int SelectMinCyc
        {
            get { return selectMinCyc; }
            set
            {
                selectMinCyc = value;
            }
        }
        /// <summary>
        /// 选中的最大cyc
        /// </summary>
        public int SelectMaxCyc
        {
            get { return selectMaxCyc; }
            set
            {
                selectMaxCyc = value;
            }
        }
        private PointNameID selectPoint;

        public PointNameID SelectPoint
        {
            get { return selectPoint; }
            set { selectPoint = value; this.risPropertyChanged("SelectPoint"); }
        }
        protected PointNameID selectStation;

        public PointNameID SelectStation
        {
            get { return selectStation; }
            set { selectStation = value; this.risPropertyChanged("SelectStation"); }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Point and station IDs are copied only when a selection exists, so a null selection
            // keeps the ID the condition already held. The cycle bounds are copied as they are,
            // with no check that the minimum is not above the maximum.
            this.SearchCondition.TaskID = Task.ID;
            if(this.SelectPoint != null)
                this.SearchCondition.PointId = SelectPoint.ID;
            if (this.SelectStation != null)
                this.SearchCondition.StationId = SelectStation.ID;
            this.SearchCondition.SelectMinCyc = SelectMinCyc;
            this.SearchCondition.SelectMaxCyc = SelectMaxCyc;
        }
    }
}

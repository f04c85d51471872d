/*
 * Lists the cycle numbers for which error points exist for one task at one station, so a caller
 * can choose one and put it into SelectedCyc.
 */
using QuariLor;
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class SelectBcCycBLL : MsgBroadcaster
    {
        private readonly TMOSProject Project;
        private readonly StudyPoint Station;
        public List<int> SelectableCycs { get; } = new List<int>();

        private TMOSTask task;
        public int? SelectedCyc { get; set; }
        TMOSTask Task
        {
            get
            {
                return task;
            }
            // Assigning Task queries the distinct CYC values of error points for that task and
            // Station and appends them to SelectableCycs; earlier entries stay, and a failed query
            // leaves the list unchanged.
            set
            {
                task = value;
                ErrorPointBLL erroridbll = new ErrorPointBLL(Project.DBName) { MsgBroadCast = risMsgBroadCast };
                if (erroridbll.SelectDistinct(s => s.CYC, s => s.TaskId == value.ID && s.StationId == Station.ID, out List<int> allcycs))
                {
                    SelectableCycs.AddRange(allcycs);
                }
            }
        }
        public SelectBcCycBLL(TMOSProject project, TMOSTask task, StudyPoint station)
        {
            // Project and Station must be set before Task, because the Task setter reads both.
            Project = project;
            Station = station;
            Task = task;
        }
    }
}

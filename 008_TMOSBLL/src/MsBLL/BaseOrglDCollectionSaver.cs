/*
 * A base for savers that, from one project and task, builds several data-access objects all bound
 * to the project's database name and keeps the task's ID for subclasses. Subclasses share these
 * protected objects, and OnMsg is an optional callback for passing text messages out.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public class BaseOrglDCollectionSaver
    {
        protected readonly OriginalDataBLL orgldBLL;
        protected readonly ChBLL chBLL;
        protected readonly CycInfoBLL cycInfoBLL;
        protected readonly CycBLL cycBLL;
        protected readonly PointDvdBLL pointDvdBLL;
        protected readonly long taskId;

        public BaseOrglDCollectionSaver(TMOSProject TMOSProject, TMOSTask TMOSTask)
        {
            this.TMOSProject = TMOSProject;
            this.TMOSTask = TMOSTask;
            this.orgldBLL = new OriginalDataBLL(TMOSProject.DBName);
            this.cycInfoBLL = new CycInfoBLL(TMOSProject.DBName);
            this.chBLL = new ChBLL(TMOSProject.DBName);
            // The cycle object is the only one that also gets a name that
            // TaskExtend.GetAdjustorName derives from the task.
            this.cycBLL = new CycBLL(TaskExtend.GetAdjustorName(TMOSTask), TMOSProject.DBName);
            this.pointDvdBLL = new PointDvdBLL(TMOSProject.DBName);
            // The ID is copied once, so assigning a new TMOSTask later does not change taskId or
            // rebind the objects above.
            this.taskId = TMOSTask.ID;
        }

        public TMOSProject TMOSProject { get; set; }

        public TMOSTask TMOSTask { get; set; }

        public System.Action<string> OnMsg { get; set; }
    }
}

/*
 * Carries one upload job: the setting given to the constructor plus the task, project, team and
 * date-task records. TaskUpLoader reads the task, project and date task.
 */
namespace FShanghaiUpLoad;

public class TaskUpLoadParam
{
    public TaskUpLoadSetting TaskUpLoadSetting { get; set; }
    public TaskUpLoadParam(TaskUpLoadSetting setting)
    {
        TaskUpLoadSetting = setting;
    }
    

    public TMOS_DAL.MODEL.TMOSTask Task { get; set; }

    public TMOS_DAL.MODEL.TMOSProject TMOSProject { get; set; }

    public TMOS_DAL.MODEL.Team Team { get; set; }

    public TMOS_DAL.MODEL.DateTask DateTask { get; set; }
}

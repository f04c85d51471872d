/*
 * Holds a project database name and task, team and date-task ids.
 */
namespace FShanghaiUpLoad;

public class TaskUpLoadSetting
{
    public string ProjectDb { get; set; }
    public long TaskId { get; set; }
    public long TeamId { get; set; }
    public long DateTaskId { get; set; }
}

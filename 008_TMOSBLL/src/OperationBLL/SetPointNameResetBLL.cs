/*
 * Edits one task's point renaming rules, each mapping a source point name to a target name.
 * Setting Task reloads the rules from the project database into an observable list, and Add and
 * Delete change both the database and that list. GetAllPointNames supplies the names to pick from.
 * TMOSProj must be set before Task, and Task must be set before Add.
 */
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using System.Linq.Expressions;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 点名重置设置BLL
    /// </summary>
    public class SetPointNameResetBLL : MsgBroadcaster
    {
        /// <summary>
        /// 获取或设置项目
        /// </summary>
        public TMOSProject TMOSProj { get; set; }

        /// <summary>
        /// The row selected in the list; Delete removes this one.
        /// </summary>
        public PointNameResetSetting SelectedPointNameResetSetting { get; set; }

        /// <summary>
        /// Observable so a bound list view follows Add, Delete and task changes.
        /// </summary>
        public AlveTix.ObservableRangeCollection<PointNameResetSetting> PointNameResetSettings { get; } = new AlveTix.ObservableRangeCollection<PointNameResetSetting>();

        PointNameResetSettingBLL PointNameResetSettingBLL;

        TMOSTask task;
        /// <summary>
        /// 获取或设置选中的任务
        /// </summary>
        public TMOSTask Task
        {
            get
            {
                return task;
            }
            // TMOSProj must be set first. Each assignment creates new data access and replaces the
            // list with the rules of the new task.
            set
            {
                task = value;
                PointNameResetSettingBLL = new PointNameResetSettingBLL(TMOSProj.DBName);
                PointNameResetSettings.Clear();
                if (value == null)
                {
                    return;
                }
                long taskId = value.ID;
                if (PointNameResetSettingBLL.List(t => t.TaskId == taskId, out var pointList))
                {
                    PointNameResetSettings.AddRange(pointList);
                }
            }
        }

        string sourcePointName;
        /// <summary>
        /// 获取或设置源点名
        /// </summary>
        public string SourcePointName
        {
            get
            {
                return sourcePointName;
            }
            set
            {
                sourcePointName = value;
                risPropertyChanged(nameof(SourcePointName));
            }
        }

        public string TargetPointName { get; set; }

        public void Add()
        {
            // Both names are required, and a source name already in the list is rejected, so each
            // source maps to a single target. The duplicate check compares exact, case-sensitive
            // text, and every rejection returns silently.
            if (string.IsNullOrEmpty(SourcePointName))
            {
                return;
            }
            if (string.IsNullOrEmpty(TargetPointName))
            {
                return;
            }
            if (PointNameResetSettings.FirstOrDefault(t => t.SourcePointName == SourcePointName) != null)
            {
                return;
            }
            var find = new TMOS_DAL.MODEL.PointNameResetSetting
            {
                TaskId = Task.ID,
                SourcePointName = SourcePointName,
                TargetPointName = TargetPointName
            };
            // The rule appears in the list only after the database add reports success.
            if (PointNameResetSettingBLL.Add(find))
            {
                PointNameResetSettings.Add(find);
            }
        }

        public void Delete()
        {
            if (this.SelectedPointNameResetSetting == null)
            {
                return;
            }
            // The row is then removed from the list without looking at the database delete's
            // result.
            PointNameResetSettingBLL.Delete(SelectedPointNameResetSetting);
            PointNameResetSettings.Remove(SelectedPointNameResetSetting);
        }

        /// <summary>
        /// 获取库中点位的所有点名（取不重复点名）
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPointNames()
        {
            StudyPointBLL studyPointBLL = new StudyPointBLL(TMOSProj.DBName);
            // Reads the distinct POINT_NAME values of rows whose ID is above zero in the project
            // database; the list comes from the out parameter of SelectDistinct.
            studyPointBLL.SelectDistinct(t => t.POINT_NAME, t => t.ID > 0, out List<string> result);
            return result;
        }

    }
}

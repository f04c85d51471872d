/*
 * Manages the per-task rules that replace a point name with another name in reports. Setting Task
 * loads the task's rules into PointNameResetSettings and the sorted study point names into
 * StudyPointNames. Add saves a new rule built from SourcePointName and TargetPointName. Delete
 * removes the selected rule from the database and from the collection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using AlveTix.OtherModel;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.OutputExcel
{
    public class SetReportPointNameReplaceBLL: MsgBroadcaster
    {
        public ObservableRangeCollection<ReportPointNameReplace> PointNameResetSettings { get; } = new ObservableRangeCollection<ReportPointNameReplace>();

        public List<string> StudyPointNames { get; } = new List<string>();

        private ReportPointNameReplaceBLL PointNameResetSettingBLL;

        public TMOSProject TMOSProj
        {
            get;set;
        }

        public ReportPointNameReplace SelectedPointNameResetSetting
        {
            get;set;
        }

        private TMOSTask task;
        public TMOSTask Task
        {
            get => task;
            set
            {
                task = value;
                // Reads TMOSProj.DBName, so TMOSProj must be set before Task. The accessor is
                // created even for a null task, and the later null check then skips loading.
                PointNameResetSettingBLL = new ReportPointNameReplaceBLL(TMOSProj.DBName);
                if (value == null)
                {
                    return;
                }
                long taskId = value.ID;

                if(PointNameResetSettingBLL.List(t => t.TaskId == taskId, out List<TMOS_DAL.MODEL.ReportPointNameReplace> pointNameResets))
                {
                    // The collections are appended to, not cleared. Setting Task a second time
                    // therefore mixes rules and names from both tasks.
                    this.PointNameResetSettings.AddRange(pointNameResets);
                }

                //详细点
                new StudyPointBLL(TMOSProj.DBName).SelectDistinct(t => t.POINT_NAME, t => t.ID > 0, out List<string> studyPointNames);
                // Only points with ID above 0 are included. Names are sorted with the default
                // string comparer.
                this.StudyPointNames.AddRange(studyPointNames.OrderBy(t => t));
            }
        }
        private string sourcePointName;

        public string SourcePointName 
        { 
            get=>sourcePointName;
            set
            {
                sourcePointName = value;
                // Only SourcePointName raises a change notification; TargetPointName does not.
                risPropertyChanged(nameof(SourcePointName));
            }
        }

        public string TargetPointName { get; set; }


        /// <summary>
        /// 添加一个点位名称重置规则
        /// </summary>
        public void Add()
        {
            if (string.IsNullOrEmpty(SourcePointName))
            {
                return;
            }
            if (string.IsNullOrEmpty(TargetPointName) || Task == null)
            {
                return;
            }
            // The duplicate check uses only the in-memory list and exact, case-sensitive source
            // names.
            if (PointNameResetSettings.FirstOrDefault(t => t
            .SourcePointName == SourcePointName) != null)
            {
                //源点名不能重复
                return;
            }

            ReportPointNameReplace pointNameReset = new ReportPointNameReplace()
            {
                TaskId = Task.ID,
                SourcePointName = SourcePointName,
                TargetPointName = TargetPointName
            };


            // The rule is shown in the list only after the database add reports success.
            if (PointNameResetSettingBLL.Add(pointNameReset))
            {
                PointNameResetSettings.Add(pointNameReset);
            }

        }


        /// <summary>
        /// 删除一个点位名称重置规则
        /// </summary>
        public void Delete()
        {
            if(SelectedPointNameResetSetting==null)
            {
                return;
            }
            // The result of the database delete is not checked. The rule is removed from the list
            // in either case.
            PointNameResetSettingBLL.Delete(SelectedPointNameResetSetting);
            PointNameResetSettings.Remove(SelectedPointNameResetSetting);
        }

        /// <summary>
        /// 返回项目中的所有详细点
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPointNames()
        {
            // Returns the same list instance, not a copy, so changes made by the caller affect
            // StudyPointNames.
            return StudyPointNames;
        }
    }
}

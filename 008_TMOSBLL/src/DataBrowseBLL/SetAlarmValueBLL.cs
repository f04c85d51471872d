/*
 * Manages named alarm threshold sets and their assignment to measurement points for one task.
 * Assigning Task, which the main constructor does, opens data-access objects on the project's
 * database, loads every point, creates a missing point-to-task alarm row for each one, and loads
 * all alarm sets into AlarmList, with the first one selected as the third level. The six threshold
 * properties feed Add, which saves a new named set. Binding, BindAsThrid and CancelBinding write
 * set names onto the points marked IsChoosed and save each of those points. Delete removes a set
 * and blanks its name on every point that referred to it.
 */
using AlveTix;
using AlveTix.OtherModel;
using System.Linq;
using System.Collections.Generic;
using QuariLor;
using TMOS_DAL.MODEL;
using System.Linq.Expressions;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 设置数据预警值
    /// </summary>
    public class SetAlarmValueBLL : MsgBroadcaster
    {
        /// <summary>
        /// Both data-access objects are created only when Task is set to a non-null value, and
        /// every method below that saves or deletes goes through them.
        /// </summary>
        PointAlarmValueBLL paBll;
        AlarmValueBLL aBll;
        #region field
        /// <summary>
        /// These three hold the first-, second- and third-level selections that Binding writes onto
        /// points; selectAlarmValue is the set that Delete acts on.
        /// </summary>
        private AlarmValue selectFirstAlarmValue;
        private AlarmValue selectSecondAlarmValue;
        private AlarmValue selectThridAlarmValue;
        private AlarmValue selectAlarmValue;
        /// <summary>
        /// 项目
        /// </summary>
        TMOSProject project;
        TMOSTask task;
        private string aLarmValueName;
        #endregion
        #region property
        /// <summary>
        /// 一级预警
        /// </summary>
        public AlarmValue SelectFirstAlarmValue
        {
            get { return selectFirstAlarmValue; }
            set
            {
                selectFirstAlarmValue = value;
            }
        }
        /// <summary>
        /// 二级预警
        /// </summary>
        public AlarmValue SelectSecondAlarmValue
        {
            get { return selectSecondAlarmValue; }
            set
            {
                selectSecondAlarmValue = value;
            }
        }
        /// <summary>
        /// 三级预警
        /// </summary>
        public AlarmValue SelectThridAlarmValue
        {
            get { return selectThridAlarmValue; }
            set
            {
                selectThridAlarmValue = value;
                // Copying the thresholds makes the editable fields show the selected set.
                if (value != null)
                {
                    // Order matters here: the This_rN and Ac_rN setters overwrite their E and Z
                    // fields, so the E and Z lines must come after them. For N=5, E=6, Z=7 the
                    // fields end as 5, 6, 7, but in reverse order they would end as 5, 5, 5.
                    This_rN = value.This_rN;
                    This_rE = value.This_rE;
                    This_rZ = value.This_rZ;
                    Ac_rN = value.Ac_rN;
                    Ac_rE = value.Ac_rE;
                    Ac_rZ = value.Ac_rZ;
                }
            }

        }
        /// <summary>
        /// 用于显示、修改
        /// </summary>
        public AlarmValue SelectAlarmValue
        {
            get { return selectAlarmValue; }
            set
            {
                selectAlarmValue = value;
            }
        }
        /// <summary>
        /// Holds the sets loaded from the database plus those saved by Add, and Add checks new
        /// names against it.
        /// </summary>
        public ObservableRangeCollection<AlarmValue> AlarmList { get; }
                 = new ObservableRangeCollection<AlarmValue>();
        /// <summary>
        /// 测点与预警对应表
        /// </summary>
        public ObservableRangeCollection<PointAlarmValue> PAlarmList { get; }
                 = new ObservableRangeCollection<PointAlarmValue>();
        #endregion
        #region ctor
        /// <summary>
        /// Assigning through the Task property runs all the loading, and project must be stored
        /// first because that setter reads project.DBName.
        /// </summary>
        public SetAlarmValueBLL(TMOSProject proj, TMOSTask task)
        {

            this.project = proj;
            this.Task = task;
        }


        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                // A null task is stored but nothing is loaded, and the data-access objects keep
                // whatever they held before.
                if (value == null)
                    return;

                var dbname = project.DBName;
                paBll = new PointAlarmValueBLL(dbname);
                aBll = new AlarmValueBLL(dbname);
                var taskID = value.ID;
                PointNameIDBLL pBll = new PointNameIDBLL(dbname);
                List<PointNameID> points = new List<PointNameID>();
                pBll.ListAll(out points);
                // Both lists are appended to without being cleared, so each non-null Task
                // assignment adds its rows after any rows already present.
                PAlarmList.AddRange(GetPointAlarmValue(points.Distinct()).OrderBy(c => c.POINT_NAME));
                List<AlarmValue> list;
                if (aBll.ListAll(out list))
                {
                    this.AlarmList.AddRange(list);
                    if (list.Count > 0)
                    {
                        // Picking the first loaded set as the third level also copies its six
                        // thresholds into the editable fields through that setter.
                        this.SelectThridAlarmValue = list[0];
                    }
                }
            }
        }

        /// <summary>
        /// Looks up each point's alarm row for the current task, and if none is found it builds a
        /// blank row with the point's name and IDs and saves it, so the result holds one entry per
        /// input point.
        /// </summary>
        private List<PointAlarmValue> GetPointAlarmValue(IEnumerable<PointNameID> PointIds)
        {
            List<PointAlarmValue> pavs = new List<PointAlarmValue>();
            PointAlarmValue temp;
            foreach (var p in PointIds)
            {
                if (!paBll.GetModel(t => t.PointId == p.ID && t.TaskId == Task.ID, out temp))
                {
                    temp = new PointAlarmValue()
                    {
                        POINT_NAME = p.POINT_NAME,
                        PointId = p.ID,
                        TaskId = Task.ID
                    };
                    paBll.Add(temp);
                }
                pavs.Add(temp);
            }
            return pavs;
        }
        /// <summary>
        /// 用于修改
        /// </summary>
        /// <param name="selectFirstAlarmValue"></param>
        public SetAlarmValueBLL(AlarmValue selectFirstAlarmValue)
        {
            // Only the first-level selection is stored; Task is not set, so no lists are loaded
            // and paBll and aBll stay null.
            this.selectFirstAlarmValue = selectFirstAlarmValue;
        }
        #endregion
        #region binding
        double this_rN = 9999;
        /// <summary>
        /// Setting This_rN also sets This_rE and This_rZ to the same value, so one entry fills all
        /// three and the other two can then be changed one at a time, for example 3 then This_rE=4
        /// gives 3, 4, 3.
        /// </summary>
        public double This_rN
        {
            get { return this_rN; }
            set
            {
                this_rN = value;
                This_rE = This_rZ = value;
                this.risPropertyChanged("This_rN");
            }
        }
        double this_rE = 9999;
        public double This_rE
        {
            get { return this_rE; }
            set { this_rE = value; this.risPropertyChanged("This_rE"); }
        }
        double this_rZ = 9999;
        public double This_rZ
        {
            get { return this_rZ; }
            set { this_rZ = value; this.risPropertyChanged("This_rZ"); }
        }
        double ac_rN = 9999;
        /// <summary>
        /// Works the same way as This_rN: setting Ac_rN copies the value into Ac_rE and Ac_rZ.
        /// </summary>
        public double Ac_rN
        {
            get { return ac_rN; }
            set
            {
                ac_rN = value;
                Ac_rE = Ac_rZ = value;
                this.risPropertyChanged("Ac_rN");
            }
        }
        double ac_rE = 9999;
        public double Ac_rE
        {
            get { return ac_rE; }
            set { ac_rE = value; this.risPropertyChanged("Ac_rE"); }
        }
        double ac_rZ = 9999;
        public double Ac_rZ
        {
            get { return ac_rZ; }
            set { ac_rZ = value; this.risPropertyChanged("Ac_rZ"); }
        }
        public string ALarmValueName
        {
            get { return aLarmValueName; }
            set
            {
                aLarmValueName = value;
            }
        }
        #endregion

        #region function
        /// <summary>
        /// 添加
        /// </summary>
        public void Add()
        {
            // An empty name, or a name already in AlarmList, is rejected with a broadcast message
            // and nothing is saved; the name check uses string ==, so it is exact and
            // case-sensitive.
            if (string.IsNullOrEmpty(this.ALarmValueName))
            {
                this.risMsgBroadCast(FormatHelper.GetWord("NameCannotBeEmpty"));
                return;
            }
            if (AlarmList.Exists(a => a.ALarmValueName == this.ALarmValueName))
            {
                this.risMsgBroadCast(FormatHelper.GetFormatString("NameAlreadyExistFormat", this.ALarmValueName));
                return;
            }
            AlarmValue avm = new AlarmValue()
            {
                This_rN = this.this_rN,
                This_rE = this.this_rE,
                This_rZ = this.this_rZ,
                Ac_rN = this.ac_rN,
                Ac_rE = this.ac_rE,
                Ac_rZ = this.ac_rZ,
                ALarmValueName = this.ALarmValueName
            };
            // The set goes into AlarmList only after the database add succeeds, so the list
            // matches the stored sets.
            if (aBll.Add(avm))
            {
                AlarmList.Add(avm);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Delete()
        {
            if (this.SelectAlarmValue == null)
                return;

            // Sets are deleted by name, so the name works as the key, and only Add's uniqueness
            // check keeps it to one set. Points refer to sets by name, so every level on a point
            // that holds this name is blanked, and only those points are saved and refreshed.
            if (aBll.Delete(t=>t.ALarmValueName == SelectAlarmValue.ALarmValueName))
            {
                for (int i = 0; i < PAlarmList.Count; i++)
                {
                    var pav = this.PAlarmList[i];
                    bool isRemove = false;
                    if (pav.FirstAlarmName == SelectAlarmValue.ALarmValueName)
                    {
                        isRemove = true;
                        pav.FirstAlarmName = string.Empty;
                    }
                    if (pav.SecondAlarmName == SelectAlarmValue.ALarmValueName)
                    {
                        isRemove = true;
                        pav.SecondAlarmName = string.Empty;
                    }
                    if (pav.ThirdAlarmName == SelectAlarmValue.ALarmValueName)
                    {
                        isRemove = true;
                        pav.ThirdAlarmName = string.Empty;
                    }
                    if (isRemove)
                    {
                        paBll.Update(pav);
                        pav.RisPropertyChanged();
                    }
                }
                // The set leaves AlarmList only when the database delete succeeded.
                this.AlarmList.Remove(SelectAlarmValue);
            }
        }
        /// <summary>
        /// 设置标准值
        /// </summary>
        public void Binding()
        {
            // Only points with IsChoosed are touched. A null level selection keeps that level's
            // existing name, but each chosen point is still saved and refreshed.
            for (int i = 0; i < this.PAlarmList.Count; i++)
            {
                PointAlarmValue p = this.PAlarmList[i];
                if (!p.IsChoosed)
                    continue;
                if (this.SelectFirstAlarmValue != null)
                {

                    p.FirstAlarmName = SelectFirstAlarmValue.ALarmValueName;
                }
                if (this.SelectSecondAlarmValue != null)
                {

                    p.SecondAlarmName = SelectSecondAlarmValue.ALarmValueName;
                }
                if (this.SelectThridAlarmValue != null)
                {

                    p.ThirdAlarmName = SelectThridAlarmValue.ALarmValueName;
                }
                paBll.Update(p);
                p.RisPropertyChanged();
            }
        }

        public void BindAsThrid()
        {
            for (int i = 0; i < this.PAlarmList.Count; i++)
            {
                PointAlarmValue p = this.PAlarmList[i];
                if (!p.IsChoosed)
                    continue;
                
                // Writes the third-level set's name into all three levels. With no third-level
                // selection the names are left as they are, but the point is still saved.
                if (this.SelectThridAlarmValue != null)
                {
                    p.SecondAlarmName = SelectThridAlarmValue.ALarmValueName;
                    p.FirstAlarmName = SelectThridAlarmValue.ALarmValueName;
                    p.ThirdAlarmName = SelectThridAlarmValue.ALarmValueName;
                }
                paBll.Update(p);
                p.RisPropertyChanged();
            }
        }
        /// <summary>
        /// 取消绑定
        /// </summary>
        public void CancelBinding()
        {
            // Blanks all three level names on each chosen point and saves it.
            for (int i = 0; i < this.PAlarmList.Count; i++)
            {
                PointAlarmValue p = this.PAlarmList[i];
                if (!p.IsChoosed)
                    continue;
                p.FirstAlarmName = string.Empty;
                p.SecondAlarmName = string.Empty;
                p.ThirdAlarmName = string.Empty;
                paBll.Update(p);
                p.RisPropertyChanged();
            }
        }
        /// <summary>
        /// 全选/反选
        /// </summary>
        /// <param name="isChoose"></param>
        public void SelectAll(bool isChoose)
        {
            // Sets IsChoosed on every row and raises its change notification so bound views
            // refresh.
            for (int i = 0; i < this.PAlarmList.Count; i++)
            {
                this.PAlarmList[i].IsChoosed = isChoose;
                this.PAlarmList[i].RisPropertyChanged();
            }
        }

        #endregion
    }
}

/*
 * Exports records of the type named by DataType to Excel sheets. The user picks which properties
 * become columns, which of those become chart series, which one is the chart's X axis, and also a
 * team, a cycle range, a remark and a grouping mode. OutputSettingBLL holds the chosen and
 * unchosen property lists, and the constructor wires collection events so that SelectableXAxis
 * holds the chosen columns that are not chart series. Refresh must succeed before export, because
 * it loads templates, teams, the cycle range and the point member query object. Subclasses
 * implement Output and call OuputExcel per sheet. The current settings can be saved, reloaded and
 * deleted as JSON template files.
 */
using QuariLor;
using AlveTix;
using AlveTix.Excel;
using AlveTix.IO;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL.OutputExcel
{
    /// <summary>
    /// 输出自定义导出Excel业务逻辑
    /// </summary>
    public abstract class OutPutSelfDefaultExcelBLL : MsgBroadcaster
    {
        /// <summary>
        /// 不分组
        /// </summary>
        public const int NoGroup = 0;
        /// <summary>
        /// 按序数分组
        /// </summary>
        public const int GroupByCyc = 1;
        /// <summary>
        /// 按点位名分组
        /// </summary>
        public const int GroupByPointName = 2;
        /// <summary>
        /// 模板存储目录
        /// </summary>
        static string TemplateDirs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfig", "ExcelTemplates");
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="t"></param>
        /// <param name="project"></param>
        /// <param name="task"></param>
        public OutPutSelfDefaultExcelBLL(Type t,TMOSProject project,TMOSTask task):base()
        {
            // The project and task must both be set for Refresh to do anything; it returns false
            // while either is null.
            SelectProj = project;
            this.Task = task;
            // HaveChooseProp, UnChoseProp and the selection properties below read straight through
            // to this object's collections and fields.
            this.OutputSettingBLL = new OutputSettingBLL(t);
            // This handler is subscribed before the one below on the same collection. When a
            // column is removed, it first leaves SeriesAttributies, whose handler adds it back to
            // SelectableXAxis, and then the next handler removes it from SelectableXAxis. In the
            // reverse order, a removed series column would stay selectable as X axis.
            OutputSettingBLL.HaveChooseProp.CollectionChanged += HaveChooseProp_CollectionChanged;
            HaveChooseProp.CollectionChanged += (s, e) =>
            {
                // Mirrors the chosen columns into SelectableXAxis: added columns become X axis
                // candidates, and removed or cleared ones stop being candidates. Replace and Move
                // actions are not handled here.
                switch(e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        {
                            foreach(PropertyAttr i in e.NewItems)
                            {
                                this.SelectableXAxis.Add(i);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        {
                            foreach (PropertyAttr i in e.OldItems)
                            {
                                this.SelectableXAxis.Remove(i);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        {
                            this.SelectableXAxis.Clear();
                        }
                        break;
                }
            };
            // Keeps chart series and the X axis apart: a column made a series leaves
            // SelectableXAxis, and it returns there when removed from the series. Only Add and
            // Remove actions are handled.
            SeriesAttributies.CollectionChanged += (s, e) =>
            {
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        {
                            foreach (PropertyAttr i in e.NewItems)
                            {
                                this.SelectableXAxis.Remove(i);
                            }
                        }
                        break;
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        {
                            foreach (PropertyAttr i in e.OldItems)
                            {
                                this.SelectableXAxis.Add(i);
                            }
                        }
                        break;
                }
            };
        }

        /// <summary>
        /// Drops a column from SeriesAttributies when it is removed from the chosen columns, so a
        /// chart series does not outlive its column and fillChart can still find its index.
        /// </summary>
        void HaveChooseProp_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (PropertyAttr it in e.OldItems)
                {
                    SeriesAttributies.Remove(it);
                }
            }
        }

        /// <summary>
        /// Performs none of the setup above: OutputSettingBLL stays null and no collection handlers
        /// are attached.
        /// </summary>
        public OutPutSelfDefaultExcelBLL() { }
        /// <summary>
        /// 文件输出逻辑业务
        /// </summary>
        public OutputSettingBLL OutputSettingBLL { get; }
        /// <summary>
        /// 已经选择要输出的属性
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PropertyAttr> HaveChooseProp { get { return OutputSettingBLL.HaveChooseProp; } }
        /// <summary>
        /// 选择要输出的属性
        /// </summary>
        public PropertyAttr SelectedHaveChooseProp { get { return OutputSettingBLL.SelectedHaveChooseProp; } set { OutputSettingBLL.SelectedHaveChooseProp = value; } }
        /// <summary>
        /// 可选的用于作X轴的属性
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PropertyAttr> SelectableXAxis { get; } = new System.Collections.ObjectModel.ObservableCollection<PropertyAttr>();
        /// <summary>
        /// 选择的用于画线的属性
        /// </summary>
        public PropertyAttr SelectedHaveChooseChartProp { get; set; }
        /// <summary>
        /// 画图属性
        /// </summary>
        public ObservableRangeCollection<PropertyAttr> SeriesAttributies { get; } = new ObservableRangeCollection<PropertyAttr>();
        /// <summary>
        /// 选择要输出已有的属性
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PropertyAttr> UnChoseProp { get { return OutputSettingBLL.UnChoseProp; } }
        /// <summary>
        /// 选择要输出未有的属性
        /// </summary>
        public PropertyAttr SelectedUnChoseProp { get { return OutputSettingBLL.SelectedUnChoseProp; } set { OutputSettingBLL.SelectedUnChoseProp = value; } }
        /// <summary>
        /// 点查询业务
        /// </summary>
        PointMemberBLL pointMemberBLL { get; set; }
        /// <summary>
        /// 查询测量小组所有的点位ID列表
        /// </summary>
        /// <returns></returns>
        protected List<long> GetTeamPointIds()
        {
            // The result is empty when no team is selected or the query fails. pointMemberBLL is
            // created by Refresh, so this needs Refresh to have run first.
            List<long> result = new List<long>();
            List<PointMember> pointMembers;
            if (!string.IsNullOrEmpty(SelectedTeam) && pointMemberBLL.List(s => s.TEAM_NAME == SelectedTeam, out pointMembers))
            {
                // Ids are returned in the members' Idex order; for example, members with Idex 3,
                // 1, 2 yield their point ids ordered 1, 2, 3.
                result.AddRange(pointMembers.OrderBy(s => s.Idex).Select(s => s.PointId));
            }
            return result;
        }
        /// <summary>
        /// 选择的项目
        /// </summary>
        public TMOSProject SelectProj { get; set; }
        /// <summary>
        /// 选择的任务
        /// </summary>
        public TMOSTask Task { get; set; }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        public virtual bool Refresh()
        {
            if (Task == null || SelectProj == null)
            {
                return false;
            }
            // Appends the template files that match DataType to ExcelTtemplates.
            listExcelTtemplate();
            TeamBLL teamBLL = new TeamBLL(SelectProj.DBName);
            List<string> teams;
            if (teamBLL.Select(t => t.TEAM_NAME, out teams))
            {
                // Teams is replaced, so calling Refresh again adds no duplicate names.
                Teams.ReplaceRange(teams.Distinct());
            }
            // The task's default report team replaces the current selection, whether or not it
            // appears in Teams.
            SelectedTeam = Task.DefaultReportTeam;
            //初始化OriginalDataBLL并查询最大的序数
            OriginalDataBLL OriginalDataBLL = new OriginalDataBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            int maton;
            // If the query fails, the previous cycle values stay as they are.
            if (OriginalDataBLL.Max(p => p.CYC, p => p.TaskId == Task.ID, out maton))
            {
                TheMaxCYC = maton;
                SelectMaxCyc = TheMaxCYC;
                // The default range covers the maximum and the ten cycles below it, clamped at 1:
                // a maximum of 25 gives 15 to 25, and a maximum of 6 gives -4, so 1 to 6.
                var selectMinCyc = TheMaxCYC - 10;
                SelectMinCyc = selectMinCyc >= 1 ? selectMinCyc : 1;
            }
            // Created only here, so GetTeamPointIds works only once Refresh has reached this
            // point.
            pointMemberBLL = new PointMemberBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            OutputSettingBLL.AutoAddPro();
            return true;
        }
        /// <summary>
        /// 当前选择的模板
        /// </summary>
        protected ExcelTemplate selectExcelTtemplate;
        /// <summary>
        /// 当前选择的模板
        /// </summary>
        public ExcelTemplate SelectExcelTtemplate { get { return selectExcelTtemplate; } set { selectExcelTtemplate = value; risPropertyChanged("SelectExcelTtemplate");
                // Setting null only clears the selection; the current columns and settings stay as
                // they are, which DeleteTemp relies on.
                if(value==null)
                {
                    return;
                }
                // The template's columns replace the current ones, added by property name in the
                // order they were stored.
                OutputSettingBLL.Reset();
                foreach(string p in value.OutputProperties)
                {
                    OutputSettingBLL.AddProp(p);
                }
                // Series are matched by property name against all properties of the type; names
                // that no longer match are skipped silently.
                SeriesAttributies.Clear();
                foreach(string p in value.SeriesAttributies)
                {
                    var n = OutputSettingBLL.AllProAttributes.FirstOrDefault(it => it.PropertyInfo.Name == p);
                    if (n != null)
                    {
                        SeriesAttributies.Add(n);
                    }
                }
                Remark = value.Remark;
                // A stored team that is not among the project's teams is ignored, and the current
                // team is kept.
                if (Teams.FirstOrDefault(it => it == value.SelectedTeam) != null)
                {
                    SelectedTeam = value.SelectedTeam;
                }
                OuputChart = value.OuputChart;
                GroupMode = value.GroupMode;
                // Null when the stored X axis name no longer matches a property.
                XAxisAttribute = OutputSettingBLL.AllProAttributes.FirstOrDefault(it => it.PropertyInfo.Name == value.XAxisAttribute);
            } }
        /// <summary>
        /// 备注
        /// </summary>
        string remark = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get { return remark; } set { remark = value; risPropertyChanged("Remark"); } }
        /// <summary>
        /// 选择的测量小组名
        /// </summary>
        string selectedTeam = string.Empty;
        /// <summary>
        /// 选择的测量小组名
        /// </summary>
        public string SelectedTeam { get { return selectedTeam; } set { selectedTeam = value; risPropertyChanged("SelectedTeam"); } }
        /// <summary>
        /// 总共的序数
        /// </summary>
        int maxCyc = 1;
        /// <summary>
        /// 是否输出图表
        /// </summary>
        bool ouputChart = false;
        /// <summary>
        /// 是否输出图表
        /// </summary>
        public bool OuputChart { get { return ouputChart; } set { ouputChart = value;risPropertyChanged("OuputChart"); } }
        /// <summary>
        /// 分组模式
        /// </summary>
        int groupMode = NoGroup;
        /// <summary>
        /// 分组模式
        /// </summary>
        public int GroupMode { get { return groupMode; } set { groupMode = value; risPropertyChanged("GroupMode"); } }
        /// <summary>
        /// X轴属性 
        /// </summary>
        PropertyAttr xAxisAttribute = null;
        /// <summary>
        /// X轴属性 
        /// </summary>
        public PropertyAttr XAxisAttribute { get { return xAxisAttribute; } set { xAxisAttribute = value; risPropertyChanged("XAxisAttribute"); } }
        /// <summary>
        /// 总共的序数
        /// </summary>
        public int TheMaxCYC { get { return maxCyc; } set { if (maxCyc == value) { return; } maxCyc = value; risPropertyChanged("TheMaxCYC"); } }
        /// <summary>
        /// 选择最小的序数
        /// </summary>
        int selectMinCyc = 1;
        /// <summary>
        /// 选择最大的序数
        /// </summary>
        int selectMaxCyc = 1;
        /// <summary>
        /// 选择最小的序数
        /// </summary>
        public int SelectMinCyc { get { return selectMinCyc; } set {  selectMinCyc = value; risPropertyChanged("SelectMinCyc"); } }
        /// <summary>
        /// 选择最大的序数
        /// </summary>
        public int SelectMaxCyc { get { return selectMaxCyc; } set { selectMaxCyc = value; risPropertyChanged("SelectMaxCyc"); } }
        /// <summary>
        /// 所有的输出配置
        /// </summary>
        public ObservableRangeCollection<ExcelTemplate> ExcelTtemplates { get; } = new ObservableRangeCollection<ExcelTemplate>();
        /// <summary>
        /// 输出Excel
        /// </summary>
        /// <typeparam name="T">datas中的数据类型</typeparam>
        /// <param name="excel">操作Excel对象</param>
        /// <param name="datas">要输出的数据</param>
        /// <param name="sheetIndex">工作表序号</param>
        /// <param name="title">工作簿标题</param>
        protected void OuputExcel<T>(EPPlusHelper excel, List<T> datas, int sheetIndex, string title)
        {
            // Rows are filled downward from 0, and currentRow carries the next free row between
            // the steps. With 4 chosen columns and 3 records: title at row 0, header at row 1,
            // data in rows 2 to 4, remark in rows 5 and 6, and the chart from row 7 over 25 rows.
            int currentRow = 0;
            setTitle(excel, sheetIndex, title, ref currentRow);
            int headerStartRow = currentRow;
            outputExcelHeader(excel, sheetIndex, ref currentRow);
            fillData(excel, datas, sheetIndex, ref currentRow);
            // Auto-fit spans from the header row through currentRow, the row after the last data
            // row; columns 0 to Count-1 are the chosen columns.
            excel.AutoFitCellSize(headerStartRow, currentRow, 0, HaveChooseProp.Count - 1, sheetIndex);
            setRemark(excel, sheetIndex, ref currentRow);
            if(OuputChart)
            {
                // The chart's data range starts at the header row, so the header cells are part of
                // it; 25 is the chart's height in rows.
                fillChart(excel, sheetIndex, currentRow, 25, headerStartRow, datas.Count, title);
            }
        }

        /// <summary>
        /// Called with currentRow 0, so the title lands in column 0; it is then merged and styled
        /// across all chosen columns.
        /// </summary>
        void setTitle(EPPlusHelper excel, int sheetIndex, string title,ref int currentRow)
        {
            excel.SetCellValue(currentRow, currentRow, title, sheetIndex);
            excel.MergedRegion(currentRow, currentRow, 0, HaveChooseProp.Count - 1, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow, 0, HaveChooseProp.Count - 1, sheetIndex, excel.TITLE_CELL_STYLE);
            currentRow++;
        }

        void setRemark(EPPlusHelper excel, int sheetIndex, ref int currentRow)
        {
            // The label in column 0 and the remark text in columns 1 to Count-1 are each merged
            // over two rows, so currentRow advances by 2.
            excel.MergedRegion(currentRow, currentRow + 1, 0, 0, sheetIndex);
            excel.MergedRegion(currentRow, currentRow + 1, 1, HaveChooseProp.Count - 1, sheetIndex);
            excel.SetCellValue(currentRow, 0, FormatHelper.GetWord("Remark"), sheetIndex);
            excel.SetCellValue(currentRow, 1, Remark, sheetIndex);
            excel.SetRangeCellStyle(currentRow, currentRow + 1, 0, HaveChooseProp.Count - 1, sheetIndex, 0);
            currentRow += 2;
        }

        /// <summary>
        /// Writes one row per record and one cell per chosen column, in HaveChooseProp order, so
        /// data lines up with the header.
        /// </summary>
        void fillData<T>(EPPlusHelper excel, List<T> datas, int sheetIndex, ref int currentRow)
        {
            foreach(var it in datas)
            {
                int c = 0;
                foreach(var pro in HaveChooseProp)
                {
                    object value;
                    try
                    {
                        // A getter that throws, or a record whose type lacks the property, gives
                        // an empty cell instead of stopping the export.
                        value = pro.PropertyInfo.GetValue(it, null);
                    }
                    catch
                    {
                        value = null;
                    }
                    // When a chart is written, the X axis column is stored as text rather than as
                    // numbers or dates; a null value stays null.
                    if(OuputChart && (pro.Equals(XAxisAttribute)))
                    {
                        value = value?.ToString();
                    }
                    excel.SetCellValue(currentRow, c++, value, sheetIndex);
                }
                currentRow++;
            }
        }

        /// <summary>
        /// Header captions are the properties' display names, in the same column order that
        /// fillData uses.
        /// </summary>
        void outputExcelHeader(EPPlusHelper excel, int sheetIndex, ref int currentRow)
        {
            int c = 0;
            foreach(PropertyAttr it in HaveChooseProp)
            {
                excel.SetCellValue(currentRow, c++, it.DisplayName, sheetIndex);
            }
            currentRow++;
        }

        /// <summary>
        /// Nothing is drawn without an X axis or at least one series.
        /// </summary>
        void fillChart(EPPlusHelper excel, int sheetIndex, int chartStartRow, int chartRowCount,int headerStartRow,int dataRowCount,string title)
        {
            if (XAxisAttribute == null)
            {
                return;
            }
            if(SeriesAttributies.Count<1)
            {
                return;
            }
            int[] series = new int[SeriesAttributies.Count];
            for(int i=0;i<series.Length;i++)
            {
                // Each series is located by its column index in HaveChooseProp; IndexOf gives -1
                // for a series that is not a chosen column.
                series[i] = HaveChooseProp.IndexOf(SeriesAttributies[i]);
            }
            // The value axis unit is taken from the first series. AddChartPro only appends series
            // whose unit matches the last one added.
            excel.CreateChartByMultiColumn(ChartType.LineMarkers, sheetIndex,new ExcelRange { FirstColumn = 0,LastColumn=HaveChooseProp.Count, FirstRow = chartStartRow, LastRow = chartStartRow + chartRowCount }, new ExcelRange { FirstColumn=0,LastColumn=HaveChooseProp.Count,FirstRow=headerStartRow,LastRow=headerStartRow+dataRowCount},series,title,HaveChooseProp.IndexOf(XAxisAttribute), XAxisAttribute.DisplayName,SeriesAttributies[0].ProAttribute.Unit.ToString());
        }

        /// <summary>
        /// 添加到导出属性
        /// </summary>
        public void AddPro()
        {
            // Delegates to OutputSettingBLL; any column it adds to HaveChooseProp also becomes an
            // X axis candidate through the constructor's handler.
            OutputSettingBLL.AddProp();
        }

        /// <summary>
        /// 从导出属性中移除
        /// </summary>
        public void RePro()
        {
            // Any column this removes from HaveChooseProp also leaves SeriesAttributies and
            // SelectableXAxis through the constructor's handlers.
            OutputSettingBLL.ReProp();
        }
        /// <summary>
        /// 添加画图属性
        /// </summary>
        public void AddChartPro()
        {
            // Ignores an empty selection, a column that is already a series, and the current X
            // axis column.
            if(SelectedHaveChooseProp==null)
            {
                return;
            }
            if(SeriesAttributies.Contains(SelectedHaveChooseProp))
            {
                return;
            }
            if (XAxisAttribute!=null && (((XAxisAttribute).Equals(SelectedHaveChooseProp))))
            {
                return;
            }
            // The first series sets the unit, and each later one must match the unit of the last
            // series added. For example, after a series in unit A, a column in unit B only raises
            // the warning message and is not added.
            if(SeriesAttributies.Count==0)
            {
                SeriesAttributies.Add(SelectedHaveChooseProp);
            }
            else
            {
                if(SeriesAttributies[SeriesAttributies.Count-1].ProAttribute.Unit==SelectedHaveChooseProp.ProAttribute.Unit)
                {
                    SeriesAttributies.Add(SelectedHaveChooseProp);
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetWord("AddChartPropertyWarn"));
                }
            }
        }
        /// <summary>
        /// 移除移除画图属性
        /// </summary>
        public void ReChartPro()
        {
            // Removal fires the SeriesAttributies handler, which makes the column an X axis
            // candidate again.
            if(SelectedHaveChooseChartProp==null)
            {
                return;
            }
            SeriesAttributies.Remove(SelectedHaveChooseChartProp);
        }
        /// <summary>
        /// 列出所有的Excel输出模板
        /// </summary>
        void listExcelTtemplate()
        {
            // Nothing is listed when the template directory check fails.
            var preDir = FileHelper.CheckDirectory(TemplateDirs);
            if(!preDir.IsSuccess)
            {
                return;
            }
            var jsSerializer = new JavaScriptSerializer();
            string clsName = DataType.Name;
            // Every JSON file in the directory is read, but only templates whose ClassName equals
            // DataType.Name are kept, so templates for other record types sharing the directory
            // are skipped.
            var fs = Directory.GetFiles(TemplateDirs, "*.json");
            foreach (string fp in fs)
            {
                try
                {
                    // A file that cannot be read or parsed is skipped without a message.
                    var et = jsSerializer.Deserialize<ExcelTemplate>(File.ReadAllText(fp));
                    if (et != null && et.ClassName == clsName)
                    {
                        // Templates are appended; the list is not cleared first.
                        ExcelTtemplates.Add(et);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// 添加模板
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>操作的结果</returns>
        public CommonExecuteResult AddTemp(string name)
        {
            // The name becomes the file name "<name>.json" in the template directory, so an
            // existing file with that name is rejected rather than overwritten.
            if (string.IsNullOrEmpty(name))
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NameCannotBeEmpty")));
            }
            string et = Path.Combine(TemplateDirs, name + ".json");
            if (File.Exists(et))
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("NameAlreadyExistFormat",name)));
            }
            ExcelTemplate t = new ExcelTemplate { Name = name };
            // The new template is filled from the current settings by save and written to disk
            // before it is listed; a failed save lists nothing.
            var re = save(t);
            if (!re.IsSuccess)
            {
                return re;
            }
            ExcelTtemplates.Add(t);
            // The field is set and the change raised directly, bypassing the setter, so the
            // current columns and series are not reset and reloaded from the template.
            selectExcelTtemplate = t;
            risPropertyChanged("SelectExcelTtemplate");

            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="temp">要保存的数据</param>
        /// <returns>操作结果</returns>
        CommonExecuteResult save(ExcelTemplate temp)
        {
            if (temp == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSelectSetting")));
            }
            // A chart needs an X axis, so these settings are refused before anything is written.
            if(OuputChart&&XAxisAttribute==null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSelectXAxisPropertyIfOutputChart")));
            }
            string et = Path.Combine(TemplateDirs, temp.Name+".json");
            // ClassName ties the template to the record type; listExcelTtemplate loads only
            // templates whose ClassName matches.
            temp.ClassName = DataType.Name;
            temp.GroupMode = GroupMode;
            // With no X axis chosen, the template keeps whatever X axis name it already held.
            if(XAxisAttribute!=null)
            {
                temp.XAxisAttribute = XAxisAttribute.PropertyInfo.Name;
            }
            temp.OuputChart = OuputChart;
            temp.SelectedTeam = SelectedTeam;
            temp.Remark = Remark;
            // Columns and series are stored as property names in their current order, and the
            // SelectExcelTtemplate setter resolves them back to properties.
            temp.OutputProperties.Clear();
            foreach (PropertyAttr it in OutputSettingBLL.HaveChooseProp)
            {
                temp.OutputProperties.Add(it.PropertyInfo.Name);
            }
            temp.SeriesAttributies.Clear();
            foreach(PropertyAttr it in SeriesAttributies)
            {
                temp.SeriesAttributies.Add(it.PropertyInfo.Name);
            }
            var jsSerializer = new JavaScriptSerializer();
            string result = jsSerializer.Serialize(temp);
            try
            {
                // Replaces any file of the same name; write errors come back in the result instead
                // of being thrown.
                File.WriteAllText(et, result);
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// 更新选择的模板
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult UpdateTemp()
        {
            // Rewrites the selected template from the current settings under its own name; with
            // none selected, save returns the MustSelectSetting error.
            return save(SelectExcelTtemplate);
        }
        /// <summary>
        /// 删除选择的模板
        /// </summary>
        public void DeleteTemp()
        {
            if(SelectExcelTtemplate==null)
            {
                return;
            }
            string et = Path.Combine(TemplateDirs, SelectExcelTtemplate.Name+".json");
            try
            {
                // If deleting throws, the template stays listed and selected.
                File.Delete(et);
            }
            catch
            {
                return;
            }
            ExcelTtemplates.Remove(SelectExcelTtemplate);
            // Going through the setter with null raises the change notification without touching
            // the current columns and settings.
            SelectExcelTtemplate = null;
        }

        /// <summary>
        /// Abstract; each subclass supplies the export itself, using OuputExcel for sheet writing.
        /// </summary>
        public abstract void Output();
        /// <summary>
        /// 导出的文件完整路径
        /// </summary>
        public string FileFullName { get; set; }

        /// <summary>
        /// The record type's name is stamped on saved templates and used to filter which templates
        /// are loaded.
        /// </summary>
        public abstract Type DataType { get; }
        /// <summary>
        /// 项目测量小组
        /// </summary>
        public ObservableRangeCollection<string> Teams { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// Delegates reordering to OutputSettingBLL, whose HaveChooseProp order is the column order
        /// in the sheet.
        /// </summary>
        public void MoveUpProp()
        {
            OutputSettingBLL.MoveUp();
        }

        /// <summary>
        /// Same as MoveUpProp, in the other direction; a series column keeps its series role after
        /// moving.
        /// </summary>
        public void MoveDownProp()
        {
            OutputSettingBLL.MoveDown();
        }
    }
}

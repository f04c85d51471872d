/*
 * Prepares and exports regional settlement surface-fitting results for one project task. The
 * fitting settings live in static fields that every instance shares. Choosing a fitter pulls its
 * settings in, loading a task overwrites some of them from stored arguments, and SetFittor pushes
 * them back into the fitter together with sample points grouped by section. SelectProj and Task
 * must be set before RefreshAsync, whose background load builds the section, cycle and point
 * helpers that AutoSetSections and OutputExcelAsync use later. Exports read cycle rows through
 * CycBLL and write an .xlsx with EPPlusHelper: either one cycle with per-group column charts, or a
 * cycle range with one sheet per charted property.
 */
using QuariLor;
using QuariLor.SurfaceFitting;
using LQSFDescriptionAttribute = QuariLor.SurfaceFitting.LQSFDescriptionAttribute;
using AlveTix;
using AlveTix.Excel;
using AlveTix.Image;
using AlveTix.OtherModel;
using AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class RegionalSettlementAnalysisBLL : MsgBroadcaster
    {
        private int selectCYC;
        public int SelectCYC
        {
            get { return selectCYC; }
            set
            {
                selectCYC = value;
                risPropertyChanged("SelectCYC");
            }
        }
        private int maxCyc;
        /// <summary>
        /// Setting the maximum cycle also moves SelectCYC to it, so the selection starts at the
        /// newest cycle, and a change notification is raised for each of the two.
        /// </summary>
        public int TheMaxCYC
        {
            get
            {
                return maxCyc;
            }

            set
            {
                maxCyc = value;
                SelectCYC = value;
                risPropertyChanged("TheMaxCYC");
            }
        }


        /// <summary>
        /// Filled once per instance, in the constructor, from the plug-in library.
        /// </summary>
        public ObservableRangeCollection<ICurveSurfaceFitter> CurveSurfaceFitters { get; } = new ObservableRangeCollection<ICurveSurfaceFitter>();

        /// <summary>
        /// Stays 1 until col asks CycBindingBaseKeyBLL for the base cycle that goes with TheMaxCYC
        /// and the task.
        /// </summary>
        public int mostLikelyBaseCyc { get; set; } = 1;

        /// <summary>
        /// Filled by col with every study point of the project; 200 is only the starting capacity.
        /// </summary>
        public List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>(200);

        /// <summary>
        /// Filled by col with the points flagged IsStation and with this task's point-section rows.
        /// </summary>
        List<StudyPoint> stationInfos=new List<StudyPoint>();
        List<PointSection> point_Sections=new List<PointSection>();
        /// <summary>
        /// Decides how SetFittor groups sample points. col appends the task's saved sections, and
        /// AutoSetSections replaces them.
        /// </summary>
        public List<Section> Sections { get; }=new List<Section>();
        /// <summary>
        /// False exports OuputMinCyc alone; true exports OuputMinCyc through OuputMaxCyc with one
        /// sheet per charted property.
        /// </summary>
        public bool IsOutputMultiCyc { get; set; } = false;
        /// <summary>
        /// OutputProperties sets which columns every export writes and their order.
        /// NoOutputProperties receives the full static definition list on each RefreshAsync.
        /// </summary>
        public ObservableCollection<Property> OutputProperties { get; }=new ObservableCollection<Property>();
        public ObservableRangeCollection<Property> NoOutputProperties { get; } = new ObservableRangeCollection<Property>();

        /// <summary>
        /// Loads every ICurveSurfaceFitter found in QuariLor.dll next to the executable. The
        /// effective-radius fitter is only chosen when no fitter is selected yet, so a choice made
        /// by an earlier instance is kept.
        /// </summary>
        public RegionalSettlementAnalysisBLL()
        {
            // The plug-in path is built from the application base directory, not the current
            // working directory.
            var fitters = AlveTix.OtherModel.PlugInTool.GetInterfaceInstances<ICurveSurfaceFitter>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuariLor.dll"));
            CurveSurfaceFitters.AddRange(fitters);

            if (SelectedCurveSurfaceFitter == null)
            {
                SelectedCurveSurfaceFitter = CurveSurfaceFitters.FirstOrDefault((t) => t is EffectRadiusLQCurveSurfaceFitter);
            }
        }
        /// <summary>
        /// Static like the other fitting settings below, so every instance of this class reads and
        /// writes the same values.
        /// </summary>
        static double unitEffectiveRadius;
        public double UnitEffectiveRadius
        {
            get
            {
                return unitEffectiveRadius;
            }
            set
            {
                unitEffectiveRadius = value;
                risPropertyChanged("UnitEffectiveRadius");
            }
        }
        static int nearSamplePointCount;
        public int NearSamplePointCount
        {
            get
            {
                return nearSamplePointCount;
            }
            set
            {
                nearSamplePointCount = value;
                risPropertyChanged("NearSamplePointCount");
            }
        }
        static double effectiveRadius;
        public double EffectiveRadius
        {
            get
            {
                return effectiveRadius;
            }
            set
            {
                effectiveRadius = value;
                risPropertyChanged("EffectiveRadius");
            }
        }
        /// <summary>
        /// Filled once by the static constructor with one description per LQSurfaceFitMethod entry,
        /// so a method can be picked by its description.
        /// </summary>
        static List<LQSFDescriptionAttribute> lQSFDescriptions=new List<LQSFDescriptionAttribute>();
        public List<LQSFDescriptionAttribute> LQSFDescriptions
        {
            get
            {
                return lQSFDescriptions;
            }
        }
        private LQSFDescriptionAttribute selectLQSFDescription;
        /// <summary>
        /// Maps a description back to its enum key by scanning the dictionary. Assigning
        /// LQSurfaceFitMethod from here reenters this setter through the method setter. The stored
        /// method already equals the key by then, so that setter returns at its equality check and
        /// the recursion stops. A null value clears the selection and leaves the method unchanged.
        /// </summary>
        public LQSFDescriptionAttribute SelectLQSFDescription
        {
            get { return selectLQSFDescription; }
            set
            {
                selectLQSFDescription = value;
                risPropertyChanged("SelectLQSFDescription");
                if (value == null)
                    return;
                foreach (var item in LQSurfaceFitMethodDesc)
                {
                    if (item.Value == value)
                    {
                        LQSurfaceFitMethod = item.Key;
                        break;
                    }
                }
            }
        }

        static LQSurfaceFitMethod lQSurfaceFitMethod = LQSurfaceFitMethod.AUTO;
        static Dictionary<LQSurfaceFitMethod, LQSFDescriptionAttribute> LQSurfaceFitMethodDesc;
        /// <summary>
        /// Assigning the same value returns before any notification. The dictionary indexer throws
        /// KeyNotFoundException for an enum value that has no description attribute.
        /// </summary>
        public LQSurfaceFitMethod LQSurfaceFitMethod
        {
            get
            {
                return lQSurfaceFitMethod;
            }
            set
            {
                if (value == lQSurfaceFitMethod)
                    return;
                lQSurfaceFitMethod = value;
                SelectLQSFDescription = LQSurfaceFitMethodDesc[value];
                risPropertyChanged("LQSurfaceFitMethod");
            }
        }
        static bool isRmoveNoise;
        public bool IsRmoveNoise
        {
            get
            {
                return isRmoveNoise;
            }
            set
            {
                isRmoveNoise = value;
                risPropertyChanged("IsRmoveNoise");
            }
        }

        static double timesOfStandardDeviation;
        public double TimesOfStandardDeviation
        {
            get
            {
                return timesOfStandardDeviation;
            }
            set
            {
                timesOfStandardDeviation = value;
                risPropertyChanged("TimesOfStandardDeviation");
            }
        }

        static double residualThresHold;
        public double ResidualThresHold
        {
            get
            {
                return residualThresHold;
            }
            set
            {
                residualThresHold = value;
                risPropertyChanged("ResidualThresHold");
            }
        }
        static ICurveSurfaceFitter selectedCurveSurfaceFitter;

        /// <summary>
        /// Copies the chosen fitter's own settings into the shared properties, so the editable
        /// values start from that fitter. The last line sets the description again, because the
        /// LQSurfaceFitMethod setter does nothing when the method is unchanged. A null fitter is
        /// stored and announced, but the settings keep their previous values.
        /// </summary>
        public ICurveSurfaceFitter SelectedCurveSurfaceFitter
        {
            get
            {
                return selectedCurveSurfaceFitter;
            }
            set
            {
                selectedCurveSurfaceFitter = value; risPropertyChanged("SelectedCurveSurfaceFitter");
                if (value == null)
                    return;
                UnitEffectiveRadius = value.UnitEffectiveRadius;
                EffectiveRadius = value.EffectiveRadius;
                LQSurfaceFitMethod = value.LQSurfaceFitMethod;
                IsRmoveNoise = value.IsRmoveNoise;
                TimesOfStandardDeviation = value.TimesOfResidualMeanErrorFilt;
                ResidualThresHold = value.ResidualThresHold;
                NearSamplePointCount = value.NearSamplePointCount;
                SelectLQSFDescription = LQSurfaceFitMethodDesc[value.LQSurfaceFitMethod];
            }

        }

        StudyPointBLL spBLL;
        TMOSProject selectProj;

        /// <summary>
        /// Each assignment builds a new StudyPointBLL on the project's database, which col reads
        /// later. Set this before Task and before RefreshAsync.
        /// </summary>
        public TMOSProject SelectProj
        {
            get { return selectProj; }
            set
            {
                selectProj = value; spBLL = new StudyPointBLL(SelectProj.DBName);
            }
        }

        TMOSTask task;
        /// <summary>
        /// Reads the task's stored surface-fitting arguments from the project database and
        /// overwrites five shared settings; the fit method and unit effective radius keep their
        /// values. MinNearSamplePointCount feeds NearSamplePointCount. If the arguments cannot be
        /// read, the settings stay as they were. The notification is raised only when both the
        /// value and SelectProj are non-null.
        /// </summary>
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                if (value == null)
                    return;
                if (SelectProj == null)
                    return;
                var resultMesssge = TMOS_BLL.Model.MathMethod.Adjust.SurfaceFittingArgs.GetArgs(value.GetAdjustorArgs(SelectProj.DBName));
                if (resultMesssge.IsSuccess)
                {
                    var result = resultMesssge.Content;
                    IsRmoveNoise = result.IsRmoveNoise;
                    TimesOfStandardDeviation = result.TimesOfResidualMeanErrorFilt;
                    ResidualThresHold = result.ResidualThresHold;
                    EffectiveRadius = result.EffectiveRadius;
                    NearSamplePointCount = result.MinNearSamplePointCount;
                }
                risPropertyChanged("Task");
            }
        }
       
        /// <summary>
        /// Column definitions shared by all instances. Each one maps a row of the cycle table to a
        /// double by its column name.
        /// </summary>
        static List<Property> properties = new List<Property>();
        /// <summary>
        /// Runs before any instance exists, so LQSurfaceFitMethodDesc is filled before the instance
        /// constructor's fitter selection indexes into it. Columns with the _NoProjection suffix
        /// give the measured values, and the unsuffixed Z, This_dZ and Ac_dZ give the fitted ones.
        /// Coordinates and per-cycle changes use four decimals; accumulated changes use two.
        /// </summary>
        static RegionalSettlementAnalysisBLL()
        {
            LQSurfaceFitMethodDesc = AlveTix.OtherModel.APPTool.DescriptionHelper.GetDescriptionAttribute<LQSurfaceFitMethod, LQSFDescriptionAttribute>();

            foreach (var item in LQSurfaceFitMethodDesc)
            {
                lQSFDescriptions.Add(item.Value);
            }
            properties.Add(new Property() { Name = FormatHelper.GetWord("MeasureX"), Format = "0.0000", Group = FormatHelper.GetWord("Coordinate"), GetValue = (r) => Convert.ToDouble(r["E_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("MeasureY"), Format = "0.0000", Group = FormatHelper.GetWord("Coordinate"), GetValue = (r) => Convert.ToDouble(r["N_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("MeasureZ"), Format = "0.0000", Group = FormatHelper.GetWord("Coordinate"), GetValue = (r) => Convert.ToDouble(r["Z_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("FittingZ"), Format = "0.0000", Group = FormatHelper.GetWord("Coordinate"), GetValue = (r) => Convert.ToDouble(r["Z"]) });

            // These six definitions return 0 for any row, so exporting them writes zeros.
            properties.Add(new Property() { Name = FormatHelper.GetWord("This_time_dX"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dX"), GetValue = (r) => 0 });
            properties.Add(new Property() { Name = FormatHelper.GetWord("This_time_dy"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dy"), GetValue = (r) => 0 });
            properties.Add(new Property() { Name = FormatHelper.GetWord("CurrentdZ"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dy"), GetValue = (r) => 0 });

            properties.Add(new Property() { Name = FormatHelper.GetWord("Accumulated_dX"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dX"), GetValue = (r) => 0 });
            properties.Add(new Property() { Name = FormatHelper.GetWord("Accumulated_dY"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dy"), GetValue = (r) => 0 });
            properties.Add(new Property() { Name = FormatHelper.GetWord("CumulativedZ"), Format = "0.0000", Group = FormatHelper.GetWord("This_time_dy"), GetValue = (r) => 0 });

            properties.Add(new Property() { Name = FormatHelper.GetWord("This_measurement_dX"), Format = "0.0000", Group = FormatHelper.GetWord("This_change_amount"), GetValue = (r) => Convert.ToDouble(r["This_dE_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("ThisMeasureY"), Format = "0.0000", Group = FormatHelper.GetWord("This_change_amount"), GetValue = (r) => Convert.ToDouble(r["This_dN_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("ThisMeasureDZ"), Format = "0.0000", Group = FormatHelper.GetWord("This_change_amount"), GetValue = (r) => Convert.ToDouble(r["This_dZ_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("This_fitting_dZ"), Format = "0.0000", Group = FormatHelper.GetWord("This_change_amount"), GetValue = (r) => Convert.ToDouble(r["This_dZ"]) });

            properties.Add(new Property() { Name = FormatHelper.GetWord("DXAcc"), Format = "0.00", Group = FormatHelper.GetWord("Cumulative91CF"), GetValue = (r) => Convert.ToDouble(r["Ac_dE_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("DYCumulative"), Format = "0.00", Group = FormatHelper.GetWord("Cumulative91CF"), GetValue = (r) => Convert.ToDouble(r["Ac_dN_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("Accumulated_measurement_dZ"), Format = "0.00", Group = FormatHelper.GetWord("Cumulative91CF"), GetValue = (r) => Convert.ToDouble(r["Ac_dZ_NoProjection"]) });
            properties.Add(new Property() { Name = FormatHelper.GetWord("CumulativeFittingDZ"), Format = "0.00", Group = FormatHelper.GetWord("Cumulative91CF"), GetValue = (r) => Convert.ToDouble(r["Ac_dZ"]) });
        }
        CycBLL cycbll;
        CycInfoBLL cycinfoBLL;
        ChBLL chbll;
        PointSectionBLL point_SectionBLL;


        /// <summary>
        /// Created only inside col, so AutoSetSections needs RefreshAsync to have finished first.
        /// </summary>
        private SetSectionBLL setSectionBLL { get; set; }

        /// <summary>
        /// Adds the whole static property list to the not-output list without clearing it, then
        /// runs col on a thread-pool thread. The awaiting caller resumes only after all project
        /// data has loaded.
        /// </summary>
        public async Task RefreshAsync()
        {
            NoOutputProperties.AddRange(properties);
            await System.Threading.Tasks.Task.Run(col);
        }
       
        /// <summary>
        /// Wraps each XYPoint in a PointIdCoord, using its Value as Z and keeping its ID so
        /// sections can find it by point id.
        /// </summary>
        public CommonExecuteResult<ICurveSurfaceFitter> SetFittor(List<XYPoint> pdvdds)
        {
            return SetFittor(pdvdds.Select(t=>new PointIdCoord(t) { Z =t.Value,ID=t.ID}).ToList());
        }


        /// <summary>
        /// Pushes the shared settings into the selected fitter. That fitter is one static instance,
        /// so every caller configures and gets back the same object.
        /// </summary>
        CommonExecuteResult<ICurveSurfaceFitter> SetFittor(List<PointIdCoord> coordinates)
        {
            if (SelectedCurveSurfaceFitter == null)
                return new CommonExecuteResult<ICurveSurfaceFitter>(new Exception(FormatHelper.GetWord("No_fitting_parameters_set")));

            SelectedCurveSurfaceFitter.SamplePoints = coordinates.ToList<ICoordinate>();
            SelectedCurveSurfaceFitter.IsRmoveNoise = IsRmoveNoise;
            SelectedCurveSurfaceFitter.TimesOfResidualMeanErrorFilt = TimesOfStandardDeviation;
            SelectedCurveSurfaceFitter.ResidualThresHold = ResidualThresHold;
            SelectedCurveSurfaceFitter.LQSurfaceFitMethod = LQSurfaceFitMethod;
            SelectedCurveSurfaceFitter.EffectiveRadius = EffectiveRadius;
            SelectedCurveSurfaceFitter.UnitEffectiveRadius = UnitEffectiveRadius;
            SelectedCurveSurfaceFitter.NearSamplePointCount = NearSamplePointCount;

            // Builds one fit group per section from the points that have coordinates. Each point
            // id is found by a linear search over all coordinates. A section listing ids 3, 7 and
            // 9, when only 3 and 9 are supplied, yields a group of two; a section with no matches
            // is dropped rather than added empty.
            List<List<ICoordinate>> fitGroups = new List<List<ICoordinate>>();
            foreach (Section section in Sections)
            {
                List<ICoordinate> pgroup = new List<ICoordinate>(section.PointCount);
                foreach (long pid in section.PointIds)
                {
                    PointIdCoord pdvdd = coordinates.FirstOrDefault(t => t.ID == pid);
                    if (pdvdd != null)
                        pgroup.Add(pdvdd);
                }
                if (pgroup.Count != 0)
                    fitGroups.Add(pgroup);
            }
            SelectedCurveSurfaceFitter.FitGroups = fitGroups;
            // Initial is called only after the samples, settings and groups are all assigned, so
            // it sees the complete setup.
            SelectedCurveSurfaceFitter.Initial();
            return new CommonExecuteResult<ICurveSurfaceFitter>(SelectedCurveSurfaceFitter);
        }
        /// <summary>
        /// Asks SetSectionBLL for a rowCount by columnCount grid and keeps only the Section from
        /// each returned tuple. On failure Sections is left untouched; on success it is replaced,
        /// so later SetFittor calls group by the new grid.
        /// </summary>
        public CommonExecuteResult<List<Section>> AutoSetSections(int rowCount, int columnCount)
        {
            var setsectionResult = setSectionBLL.AutoSetSections( rowCount, columnCount);
            if (!setsectionResult.IsSuccess)
            {
                return new CommonExecuteResult<List<Section>>(setsectionResult.InnerException);
            }
            var sections = setsectionResult.Content.Select(t => t.Item1).ToList();
            Sections.Clear();
            Sections.AddRange(sections);

            return new CommonExecuteResult<List<Section>>(sections);
        }
        /// <summary>
        /// Inclusive cycle range for the multi-cycle export. col sets both ends to the newest
        /// cycle.
        /// </summary>
        public int OuputMinCyc { get; set; }
        public int OuputMaxCyc { get; set; }
    
        public string OutputDir { get; set; }
        public Property SelectOutputPorperty { get; set; }
        public Property SelectNoOutputProperty { get; set; }
        /// <summary>
        /// For a single-cycle export the range collapses to OuputMinCyc before the query, so the
        /// filter returns exactly that cycle. A failed query returns cycbll's last exception
        /// instead of a file name. The single-cycle workbook is written on the caller's thread, the
        /// multi-cycle one on the thread pool. cycbll is created in col, so RefreshAsync must have
        /// run first.
        /// </summary>
        public async Task<CommonExecuteResult<string>> OutputExcelAsync()
        {
            if (!IsOutputMultiCyc)
            {
                OuputMaxCyc = OuputMinCyc;
            }
            long taskId = Task.ID;
            DataTable dt;
            if (!cycbll.ExecuteDt(t => t.TaskId == taskId && t.CYC >=OuputMinCyc
                   && t.CYC <= OuputMaxCyc, out dt))
            {
                return new CommonExecuteResult<string>(cycbll.LastException);
            }
            if (!IsOutputMultiCyc)
            {
                return OutputSingleCyc(dt);
            }
            return await System.Threading.Tasks.Task.Run(() => OutputMulCycHaveChart(dt));
        }
        /// <summary>
        /// Row 0 holds a title merged across all columns. Row 1 holds PointName, one header per
        /// output property and Time. Data starts at row 2: with 3 properties and 10 rows, data
        /// fills rows 2-11 and rowIndex ends at 12. An empty table returns an error and writes no
        /// file.
        /// </summary>
        public CommonExecuteResult<string> OutputSingleCyc(DataTable dt)
        {
            if (dt.Rows.Count == 0)
            {
                return new CommonExecuteResult<string>(new Exception(FormatHelper.GetWord("PeroidDataNoCalculateFormat", OuputMinCyc)));
            }
            var saveFileName = FileHelper.SetFileNameNoRepeat(Path.Combine(OutputDir, FormatHelper.GetWord("ThePeroidOfTask", Task.TaskName, OuputMinCyc) + ".xlsx"));
            // Rows are reordered by the default report team before writing, so the sheet follows
            // that team's point order.
            dt = OrderByTeam(dt);
            using (EPPlusHelper excel=new EPPlusHelper())
            {
                excel.Initial();
                int rowIndex = 0;
                int sheetIndex = 0;
                excel.MergedRegion(rowIndex, rowIndex, 0, 1 + OutputProperties.Count, sheetIndex);
                excel.SetCellValue(rowIndex++, 0, FormatHelper.GetWord("ThePeriodFormat", OuputMinCyc), sheetIndex);
                excel.SetCellValue(rowIndex, 0, FormatHelper.GetWord("PointName"), sheetIndex);
                for (int i = 0; i < OutputProperties.Count; i++)
                {
                    excel.SetCellValue(rowIndex, i + 1, OutputProperties[i].Name, sheetIndex);
                }
                excel.SetCellValue(rowIndex, OutputProperties.Count + 1, FormatHelper.GetWord("Time"), sheetIndex);
                rowIndex++;
                int colIndex=0;

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    colIndex = 0;
                    DataRow row = dt.Rows[i];
                    excel.SetCellValue(rowIndex, colIndex++, row["POINT_NAME"].ToString(), sheetIndex);
                    foreach (var item in OutputProperties)
                    {
                        excel.SetCellValue(rowIndex, colIndex++, item.GetValue(row), sheetIndex, item.Format);
                    }
                    excel.SetCellValue(rowIndex, colIndex++, Convert.ToDateTime(row["Time"]).ToString("yyyy/MM/dd HH:mm"), sheetIndex);
                    rowIndex++;
                }

                excel.AutoFitCellSize(1, rowIndex, 0, 2 + OutputProperties.Count, sheetIndex);
                // If no property is marked for charting, the workbook is saved as a plain table.
                if (OutputProperties.FirstOrDefault(t => t.IsOutputChart) == null)
                {
                    excel.Save(saveFileName);
                    return new CommonExecuteResult<string>(saveFileName);
                }


                // The chart source covers the header row through the last data row, and the
                // columns from point name through the last property.
                ExcelRange dataSourceRange = new ExcelRange
                {
                    FirstColumn = 0,
                    LastColumn = OutputProperties.Count,
                    FirstRow = 1,
                    LastRow = rowIndex - 1
                };
                // Charts start three rows below the data. Each Group of charted properties gets
                // one clustered column chart. The LastRow assignment also advances startRow: with
                // rowIndex 12 the first chart spans rows 15-35 and the next spans 35-55.
                int startRow = rowIndex + 3;
                foreach (var item in OutputProperties.Where(t => t.IsOutputChart).GroupBy(t => t.Group))
                {
                    // Each property index gets 1 added because column 0 holds the point name.
                    var indexs = item.Select(t => OutputProperties.IndexOf(t) + 1).ToArray();
                    excel.CreateChartByMultiColumn(ChartType.ColumnClustered, sheetIndex, new ExcelRange()
                    {
                        FirstColumn = 0,
                        LastColumn = 10,
                        FirstRow = startRow,
                        LastRow = startRow = startRow + 20
                    }, dataSourceRange, indexs, item.Key, FormatHelper.GetWord("Name"), FormatHelper.GetWord("Value"));
                }


                excel.Save(saveFileName);
                return new CommonExecuteResult<string>(saveFileName);
            }
        }
        /// <summary>
        /// Writes the multi-cycle table on one sheet: a merged, styled title naming the task and
        /// cycle range, then a header of Peroid, PointName, the output properties and Time. Below
        /// that comes one row per data row, in the table's order. Property columns start at 2
        /// because the cycle and point name take columns 0 and 1.
        /// </summary>
        private void OutputTable(DataTable dt,EPPlusHelper excel,int sheetIndex)
        {
            int rowIndex = 0;
            excel.MergedRegion(rowIndex, rowIndex, 0, 2 + OutputProperties.Count, sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 2 + OutputProperties.Count, sheetIndex);
            excel.SetCellValue(rowIndex++, 0, FormatHelper.GetWord("The_Task_Peroid_Range_format", Task.TaskName, OuputMinCyc, OuputMaxCyc), sheetIndex);
            excel.SetCellValue(rowIndex, 0, FormatHelper.GetWord("Peroid"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, FormatHelper.GetWord("PointName"), sheetIndex);
            for (int i = 0; i < OutputProperties.Count; i++)
            {
                excel.SetCellValue(rowIndex, i + 2, OutputProperties[i].Name, sheetIndex);
            }
            excel.SetCellValue(rowIndex, OutputProperties.Count + 2, FormatHelper.GetWord("Time"), sheetIndex);
            rowIndex++;
            int colIndex = 0;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                colIndex = 0;
                DataRow row = dt.Rows[i];
                excel.SetCellValue(rowIndex, colIndex++, row["CYC"].ToString(), sheetIndex);
                excel.SetCellValue(rowIndex, colIndex++, row["POINT_NAME"].ToString(), sheetIndex);
                foreach (var item in OutputProperties)
                {
                    excel.SetCellValue(rowIndex, colIndex++, item.GetValue(row), sheetIndex, item.Format);
                }
                excel.SetCellValue(rowIndex, colIndex++, Convert.ToDateTime(row["Time"]).ToString("yyyy/MM/dd HH:mm"), sheetIndex);
                rowIndex++;
            }

            excel.AutoFitCellSize(1, rowIndex, 0, 2 + OutputProperties.Count, sheetIndex);
        }
        /// <summary>
        /// Sheet 0 gets the full table, and each property marked for charting gets its own sheet
        /// after it. Point groups follow the member order of the task's default report team when
        /// that query succeeds; otherwise they keep the dictionary's order.
        /// </summary>
        public CommonExecuteResult<string> OutputMulCycHaveChart(DataTable dt)
        {
            var saveFileName = FileHelper.SetFileNameNoRepeat(Path.Combine(OutputDir, FormatHelper.GetWord("TheTaskPeriodRangeReportFormat", Task.TaskName, OuputMinCyc, OuputMaxCyc)));
            var groupByPointNames = CycBLL.GroupByPointName(dt);
            var pointMemberBLL = new PointMemberBLL(SelectProj.DBName);
            List<List<DataRow>> sortedgroupByPointNames;
            if (pointMemberBLL.ExecuteDt(t => t.TEAM_NAME == Task.DefaultReportTeam, out DataTable table))
            {
                sortedgroupByPointNames = CycBLL.OrderByTeam(groupByPointNames, table);
            }
            else sortedgroupByPointNames = groupByPointNames.Values.ToList();
            int sheetIndex = 0;
            using (EPPlusHelper excel = new EPPlusHelper())
            {
                excel.Initial();
                OutputTable(dt, excel, sheetIndex++);
                var multiColumnCharts = OutputProperties.Where(t => t.IsOutputChart).ToList();
                foreach (var item in multiColumnCharts)
                {
                    OuputGroupByProperty(excel, sortedgroupByPointNames, item, sheetIndex++);
                }
                // Reports progress as 1 of 1 once every sheet is written, before the save.
                risDisProcess(1, 1);
                excel.Save(saveFileName);
            }
            return new CommonExecuteResult<string>(saveFileName);
        }

        [Description("单个周期排序")]
        protected DataTable OrderByTeam(DataTable dt)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(SelectProj.DBName);
            var teamName = Task.DefaultReportTeam;
            if (pointMemberBLL.ExecuteDt(t => t.TEAM_NAME == teamName, out DataTable table))
            {
                return CycBLL.EmptableOrderByTeam(dt, table, false, new BasePointNameResetSetting[0]);
            }
            return dt;
        }

        /// <summary>
        /// Builds a cycle-by-point grid for one property. Column 0 lists the cycles, and each point
        /// gets the next column, with its name in row 0. With OuputMinCyc 5 and OuputMaxCyc 8, rows
        /// 1-4 hold cycles 5-8, so a row with CYC 7 lands in row 7-5+1 = 3. Here rowIndex counts
        /// columns, not rows.
        /// </summary>
        protected void OuputGroupByProperty(EPPlusHelper excel, List<List<DataRow>> groupByPointNames, Property property, int sheetIndex)
        {
            int rowIndex = 0;
            int maxCyc = int.MinValue;
            excel.SetCellValue(0, 0, FormatHelper.GetWord("Peroid"), sheetIndex);
            for (int i = 1; i <= OuputMaxCyc - OuputMinCyc + 1; i++)
            {
                excel.SetCellValue(i, 0, OuputMinCyc + i - 1, sheetIndex);
            }
            int progress = 0;
            rowIndex++;
            foreach (var item in groupByPointNames)
            {
                risDisProcess(groupByPointNames.Count * OutputProperties.Count * 2, progress++);
                // Every cycle cell of the point's column is set to 0 first, so a cycle with no row
                // for that point shows 0 instead of a blank.
                for (int i = 1; i <= OuputMaxCyc - OuputMinCyc + 1; i++)
                {
                    excel.SetCellValue(i, rowIndex, 0, sheetIndex);
                }
                // The point name comes from the group's first row, so every group must hold at
                // least one row.
                var pointName = item[0]["POINT_NAME"].ToString();
                excel.SetCellValue(0, rowIndex, pointName, sheetIndex);

                foreach (var row in item)
                {
                    int cyc = Convert.ToInt32(row["CYC"]);
                    int currentRow = cyc - OuputMinCyc + 1;
                    excel.SetCellValue(currentRow, rowIndex, property.GetValue(row), sheetIndex, property.Format);
                    if (currentRow > maxCyc)
                    {
                        maxCyc = currentRow;
                    }
                }
                rowIndex++;

            }
            excel.AutoFitCellSize(0, OuputMaxCyc - OuputMinCyc + 1, 0, groupByPointNames.Count, sheetIndex);
            excel.SetSheetAlias(property.Name, sheetIndex);
            // Each chart holds up to 10 point columns and is 20 rows tall, stacked from two rows
            // below the last cycle row. With 25 points, i takes 1, 11 and 21, giving columns 1-10,
            // 11-20 and the shorter 21-25. For cycles 5-8, rmaxCyc is 6, so the charts span rows
            // 6-26, 26-46 and 46-66. Each chart title ends with its first point column.
            int th = 20;
            int mgroupCount = 10;
            int rmaxCyc = OuputMaxCyc - OuputMinCyc + 3;
            for (int i = 1, j = 0; i <= groupByPointNames.Count; i += mgroupCount, j++)
            {
                risDisProcess(groupByPointNames.Count * OutputProperties.Count * 2, progress += i);
                int[] columnIndexs;
                if (i + mgroupCount > groupByPointNames.Count)
                {
                    columnIndexs = Enumerable.Range(i, groupByPointNames.Count - i + 1).ToArray();
                }
                else columnIndexs = Enumerable.Range(i, mgroupCount).ToArray();

                excel.CreateXYScatterSmoothChartByMultiColumn(sheetIndex, new ExcelRange()
                {
                    FirstColumn = 0,
                    LastColumn = 10,
                    FirstRow = rmaxCyc + j * th,
                    LastRow = rmaxCyc + j * th + th
                }, new ExcelRange
                {
                    FirstColumn = 0,
                    LastColumn = groupByPointNames.Count,
                    FirstRow = 0,
                    LastRow = OuputMaxCyc - OuputMinCyc + 1
                }, columnIndexs, property.Name + "(" + i.ToString() + ")", FormatHelper.GetWord("Peroid"), FormatHelper.GetWord("Value"));
            }
        }

        /// <summary>
        /// Writes one block per point: a merged title row with the point name, then one row per
        /// cycle with CYC, the output properties and Time, and a chart to the right of the block.
        /// For a point with 5 rows starting at row 0, data fills rows 1-5 and the chart spans rows
        /// 0-6. Rows 6 and 7 stay empty, and the next block starts at row 8.
        /// </summary>
        protected void OuputGroupByPoint(EPPlusHelper excel, Dictionary<long, List<DataRow>> groupByPointNames, int sheetIndex)
        {
            int rowIndex = 0;
            int progress = 0;
            // Series columns are the property indexes plus 1, because column 0 of each block holds
            // the cycle.
            int[] ygroup = OutputProperties.Where(t => t.IsOutputChart).Select(t => OutputProperties.IndexOf(t) + 1).ToArray();
            foreach (var item in groupByPointNames)
            {
                risDisProcess(groupByPointNames.Count, progress++);
                int begin = rowIndex;
                var pointName = item.Value[0]["POINT_NAME"].ToString();
                excel.MergedRegion(rowIndex, rowIndex, 0, 1 + OutputProperties.Count, sheetIndex);
                excel.SetCellValue(rowIndex, 0, pointName, sheetIndex);
                rowIndex++;
                foreach (var row in item.Value)
                {
                    int colIndex = 0;
                    excel.SetCellValue(rowIndex, colIndex++, row["CYC"].ToString(), sheetIndex);
                    foreach (var v in OutputProperties)
                    {
                        excel.SetCellValue(rowIndex, colIndex++, v.GetValue(row), sheetIndex, v.Format);
                    }
                    excel.SetCellValue(rowIndex, colIndex++, Convert.ToDateTime(row["Time"]).ToString("yyyy/MM/dd HH:mm"), sheetIndex);
                    rowIndex++;
                }
                excel.AutoFitCellSize(begin, rowIndex, 0, OutputProperties.Count + 2, sheetIndex);
                // The chart sits beside the block's property columns, and its height is capped at
                // 20 rows for points with many cycles.
                excel.CreateXYScatterSmoothChartByMultiColumn(sheetIndex, new ExcelRange()
                {
                    FirstColumn = OutputProperties.Count + 1,
                    LastColumn = OutputProperties.Count + 10,
                    FirstRow = begin,
                    LastRow = begin + (rowIndex - begin > 20 ? 20 : rowIndex - begin)
                }, new ExcelRange
                {
                    FirstColumn = 0,
                    LastColumn = OutputProperties.Count,
                    FirstRow = begin + 1,
                    LastRow = begin + 1 + item.Value.Count
                }, ygroup, pointName, FormatHelper.GetWord("Peroid"), FormatHelper.GetWord("Value"));
                rowIndex += 2;
            }
        }

        /// <summary>
        /// Loads, in order, the sections, the station and study points, the BLL helpers bound to
        /// the task's adjustor and database, the newest cycle, the point sections and the base
        /// cycle. It reads SelectProj, Task and spBLL, so both properties must be set before
        /// RefreshAsync. Every list here is appended to, not cleared.
        /// </summary>
        private void col()
        {
            StudyPointBLL studyPointBLL;
            setSectionBLL = new SetSectionBLL(SelectProj, Task);
            Sections.AddRange(setSectionBLL.SectionList);
            studyPointBLL = spBLL;
            if (studyPointBLL.List(s => s.IsStation == true, out List < StudyPoint > stations))
            {

                stationInfos.AddRange(stations);
            }
            if (spBLL.ListAll(out List<StudyPoint> sps))
            {
                StudyPoints.AddRange(sps);
            }
            cycbll = new CycBLL(Task.GetAdjustorName(), SelectProj.DBName);
            cycinfoBLL = new CycInfoBLL(SelectProj.DBName);
            var dbname = SelectProj.DBName;
            chbll = new ChBLL(dbname);
            long taskId = Task.ID;


            // The task's newest cycle becomes the selected cycle and both ends of the export
            // range, so a default export covers only that cycle.
            cycinfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out int theMaxCYC);
            TheMaxCYC = theMaxCYC;
            OuputMinCyc = theMaxCYC;
            OuputMaxCyc = theMaxCYC;
            point_SectionBLL = new PointSectionBLL(SelectProj.DBName);
            if (point_SectionBLL.List(t => t.TaskId == taskId, out List<PointSection> ps_parameters))
            {
                point_Sections.AddRange(ps_parameters);
            }
            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(SelectProj.DBName);
            // Uses TheMaxCYC, so this runs only after the maximum has been stored.
            mostLikelyBaseCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(TheMaxCYC, taskId);
        }
    }
}

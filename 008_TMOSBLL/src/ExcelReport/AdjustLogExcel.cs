/*
 * Writes an adjustment report for one TotalAdjResultPackage into a single worksheet through
 * EPPlusHelper, as a vertical stack of titled tables. Output is the only public entry point. It
 * calls the section writers in a fixed order and passes one row cursor to all of them by
 * reference. Each writer starts at the cursor and leaves it on the row after what it wrote,
 * usually after one blank spacer row. Which sections appear depends on whether inference results
 * and a separate elevation package are present. With an elevation package, elevation tables come
 * first and plane tables follow; otherwise combined N/E/Z tables are written.
 */
using AlveTix.Excel;
using QuariLor.TraverseNet.Adjust;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.ExcelReport
{

    /// <summary>
    /// Holds no fields. The worksheet helper and the row cursor passed in are the only data its
    /// methods share, so the layout depends entirely on the order of calls in Output.
    /// </summary>
    public class AdjustLogExcel
    {
        /// <summary>
        /// Writes the whole report into sheet sheetIndex, starting at rowIndex (row 0 by default),
        /// and returns the row just past the last one written. Because every section writer
        /// advances the same cursor by reference, the return value reflects exactly the sections
        /// that were emitted. A caller can use it to append further content below, or treat it as
        /// the used row count when starting from 0.
        /// </summary>
        public static int Output(EPPlusHelper excel, int sheetIndex, TotalAdjResultPackage resultPackage, int rowIndex = 0)
        {
            // The base parameters are converted with as. If BaseCalParam is null or is not a
            // CalParam, ShowAdjMsg receives null, and the settings block is left out without
            // moving the cursor.
            TMOS_BLL.ExcelReport.AdjustLogExcel.ShowAdjMsg(resultPackage.BaseCalParam as CalParam, excel, sheetIndex, ref rowIndex);
            // Control point coordinates and the list of additional constraints are written in
            // every mode, before any inference or iteration output, so they always sit at the top
            // of the report.
            DisplayCpInfo(resultPackage.ApproximateValues, excel, sheetIndex, ref rowIndex);
            DisplayAppendConstrian(resultPackage.AppendConstrains, excel, sheetIndex, ref rowIndex);
            // Inference output is optional. When InferApproximateResult is null, the resection,
            // opposite-distance and coordinate-inference sections are all omitted, and the next
            // section starts where the constraint list ended.
            if (resultPackage.InferApproximateResult != null)
            {
                // Resection tables come first among the inference sections, followed by the
                // opposite-observation distance comparison and then the coordinate inference
                // tables, all taken from the same InferApproximateResult.
                LogInversedNEZ(resultPackage.InferApproximateResult.ResectionResults, excel, sheetIndex, ref rowIndex);
                LogTraverseOppHdDiff(excel, resultPackage.InferApproximateResult.HdOppTeams, sheetIndex, ref rowIndex);
                LogCoordInferInfo(resultPackage.InferApproximateResult.ApproximateValues, excel, sheetIndex, ref rowIndex);
            }
            // A non-null ZAdjResultPackage selects the two-pass layout. An elevation block uses
            // counts, mean error, iteration count and matrices from ZAdjResultPackage. A plane
            // block then uses the package-level plane values. The else branch instead writes
            // single combined N/E/Z tables from the package-level values only.
            if (resultPackage.ZAdjResultPackage != null)
            {
                // This is the first of two summaries in this branch. It reports the elevation
                // solution's equation count, parameter count, F, Sigma and iteration count; the
                // plane pass writes its own summary further down.
                DisplaySummy(resultPackage.ZAdjResultPackage.FunctionCount, resultPackage.ZAdjResultPackage.ParameterCount, resultPackage.ZAdjResultPackage.F, resultPackage.ZAdjResultPackage.Sigma, resultPackage.ZAdjResultPackage.IterationTimes, excel, sheetIndex, ref rowIndex);
                // The elevation approximations come from the same ApproximateValues list used for
                // the plane and combined tables, filtered to non-control points inside the writer.
                DisplaySpZInfos(resultPackage.ApproximateValues, excel, sheetIndex, ref rowIndex);
                // Vertical data residuals are labelled here with the elevation pass's iteration
                // count, whereas the combined branch labels the same table with
                // PlaneIterationTimes.
                DisplayVDResidual(resultPackage.VdDatas, resultPackage.ZAdjResultPackage.IterationTimes, excel, sheetIndex, ref rowIndex);
                // This call uses the elevation package's own constraint list. The plane pass below
                // prints a filtered copy of the package-level list instead, so the two residual
                // tables can list different constraints.
                DisplayDisConstrainResidual(resultPackage.ZAdjResultPackage.AppendConstrains, resultPackage.ZAdjResultPackage.IterationTimes, excel, sheetIndex, ref rowIndex);//输出距离约束残差数据   
                // ZResult, FirstIntX and X all come from ZAdjResultPackage. The writer reads
                // matrix rows through each result's IndexOfZ, so the result list and the two
                // matrices have to belong to the same solution for the lookups to line up.
                DisplayIntorationdZ(resultPackage.ZAdjResultPackage.ZResult, resultPackage.ZAdjResultPackage.FirstIntX, resultPackage.ZAdjResultPackage.X, resultPackage.ZAdjResultPackage.IterationTimes, excel, sheetIndex, ref rowIndex);
                // The vertical data result table is placed inside the elevation block here, while
                // the combined branch writes it after the direction and distance results.
                DisplayResultLog(resultPackage.VdDatas, excel, sheetIndex, ref rowIndex);
                // The final elevations use resultPackage.AdjResults, the same list
                // DisplayNEResultLog prints at the end, so the elevation and plane result tables
                // list the same points in the same order.
                DisplayZResultLog(resultPackage.AdjResults, excel, sheetIndex, ref rowIndex);
                // The plane summary puts PlaneMeanError in the mean-error column and
                // PlaneIterationTimes in the iteration column, unlike the elevation summary above,
                // which used Sigma and the elevation iteration count.
                DisplaySummy(resultPackage.FunctionCount, resultPackage.ParameterCount, resultPackage.F, resultPackage.PlaneMeanError, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // Only N and E approximations with their a priori accuracies are shown here,
                // because the elevations were already listed in the elevation block.
                DisplaySpNEInfos(resultPackage.ApproximateValues, excel, sheetIndex, ref rowIndex);
                DisplayHDResidual(resultPackage.HdDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                DisplayHarResidual(resultPackage.HarDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // Per-station angle parameter values follow the direction residuals, since both
                // are read from the same HarDatas records.
                DisplayZoApproximate(resultPackage.HarDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // The plane pass drops every constraint that implements IVerConstrain. The filter
                // is lazy, so it is evaluated when the writer groups the constraints.
                DisplayDisConstrainResidual(resultPackage.AppendConstrains.Where(t => !(t is IVerConstrain)), resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);//输出距离约束残差数据   
                // The plane corrections come from the package-level FirstIntX and X, read through
                // each result's IndexOfX and IndexOfY rows.
                DisplayIntorationdNE(resultPackage.AdjResults, resultPackage.FirstIntX, resultPackage.X, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                DisplayResultLog(resultPackage.HdDatas, resultPackage.HarDatas, excel, sheetIndex, ref rowIndex);
                // This is the last section of the two-pass layout. Its table has no Z column; the
                // elevations were reported by DisplayZResultLog above.
                DisplayNEResultLog(resultPackage.AdjResults, excel, sheetIndex, ref rowIndex);//输出平差后的N E和精度                
            }
            else
            {
                // In the combined layout there is a single summary. Every residual table in this
                // branch, vertical data included, is labelled with PlaneIterationTimes.
                DisplaySummy(resultPackage.FunctionCount, resultPackage.ParameterCount, resultPackage.F, resultPackage.PlaneMeanError, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // Non-control points are listed with N, E and Z approximations together, in place
                // of the separate plane and elevation tables of the two-pass layout.
                DisplaySpNEZInfos(resultPackage.ApproximateValues, excel, sheetIndex, ref rowIndex);
                DisplayHDResidual(resultPackage.HdDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                DisplayHarResidual(resultPackage.HarDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                DisplayVDResidual(resultPackage.VdDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                DisplayZoApproximate(resultPackage.HarDatas, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // All constraints go through the one residual writer here, vertical ones included,
                // because no separate elevation pass exists in this layout.
                DisplayDisConstrainResidual(resultPackage.AppendConstrains, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);//输出距离约束残差数据          
                // One table carries the N, E and Z corrections. Rows whose point has no Z unknown
                // keep the Z correction cells empty.
                DisplayIntorationdNEZ(resultPackage.AdjResults, resultPackage.FirstIntX, resultPackage.X, resultPackage.PlaneIterationTimes, excel, sheetIndex, ref rowIndex);
                // The direction and distance results are written first, then the vertical data
                // results. The final coordinates close the report.
                DisplayResultLog(resultPackage.HdDatas, resultPackage.HarDatas, excel, sheetIndex, ref rowIndex);
                DisplayResultLog(resultPackage.VdDatas, excel, sheetIndex, ref rowIndex);
                DisplayNEZResultLog(resultPackage.AdjResults, excel, sheetIndex, ref rowIndex);//输出平差后的N E Z和精度
            }
            // Columns 0–13 cover the widest table the writers produce: the 14-column 3D
            // coordinate-difference constraint table. The row range always starts at 0, so rows
            // above a non-zero starting row are included in the resize.
            excel.AutoFitCellSize(0, rowIndex, 0, 13, sheetIndex);
            // The cursor now points one row below the last written row. For most layouts that is
            // the blank spacer after the final coordinate table.
            return rowIndex;
        }

        #region args

        /// <summary>
        /// Writes an eight-row settings block: a title merged across columns 0–1, then seven
        /// label/value pairs. Labels go in column 0 and the chosen localized wording goes in column
        /// 1.
        /// </summary>
        private static void ShowAdjMsg(CalParam CalParam, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // A null parameter set writes nothing and leaves rowIndex unchanged, so the next
            // section starts at the original row.
            if (CalParam == null)
                return;
            // The title row is merged and styled only across the two columns this block uses.
            excel.MergedRegion(rowIndex, rowIndex, 0, 1, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("AdjustmentSet"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 1, sheetIndex, 0);

            // Labels are placed at fixed offsets 1 to 7 from the title row instead of by advancing
            // the cursor. Each label must therefore keep the same offset as the value written for
            // it further down.
            excel.SetCellValue(rowIndex + 1, 0, QuariLor.FormatHelper.GetWord("SetZeroAngle"), sheetIndex);
            excel.SetCellValue(rowIndex + 2, 0, QuariLor.FormatHelper.GetWord("Approximate_coordinates"), sheetIndex);
            excel.SetCellValue(rowIndex + 3, 0, QuariLor.FormatHelper.GetWord("AdjustmentMode"), sheetIndex);
            excel.SetCellValue(rowIndex + 4, 0, QuariLor.FormatHelper.GetWord("Additional_constraints"), sheetIndex);
            excel.SetCellValue(rowIndex + 5, 0, QuariLor.FormatHelper.GetWord("Method_of_determining_weight"), sheetIndex);
            excel.SetCellValue(rowIndex + 6, 0, QuariLor.FormatHelper.GetWord("Calculate_posterior_accuracy"), sheetIndex);
            excel.SetCellValue(rowIndex + 7, 0, QuariLor.FormatHelper.GetWord("Use_eccentricity_correction"), sheetIndex);

            // Each boolean flag is shown as one of two localized words. The row offsets here
            // mirror the label offsets, pairing each setting with its label.
            excel.SetCellValue(rowIndex + 1, 1, CalParam.UseZeroAngle ? QuariLor.FormatHelper.GetWord("Use") : QuariLor.FormatHelper.GetWord("DoNotUse"), sheetIndex);
            excel.SetCellValue(rowIndex + 2, 1, CalParam.ReCalStudyPoint ? QuariLor.FormatHelper.GetWord("Recalculate") : QuariLor.FormatHelper.GetWord("Do_not_recalculate"), sheetIndex);
            excel.SetCellValue(rowIndex + 3, 1, CalParam.NezCombAdj ? QuariLor.FormatHelper.GetWord("Three_dimensional_joint_adjustment") : QuariLor.FormatHelper.GetWord("Horizontal_elevation_separation_adjustment"), sheetIndex);
            excel.SetCellValue(rowIndex + 4, 1, CalParam.IsUseAppendConstrain ? QuariLor.FormatHelper.GetWord("Use") : QuariLor.FormatHelper.GetWord("DoNotUse"), sheetIndex);
            // This is a three-way choice. Covariance and EqualRights have their own words, and any
            // other SetWeightMethod value is shown as independent precision weighting.
            excel.SetCellValue(rowIndex + 5, 1, CalParam.SetWeightMethod == SetWeightMethod.Covariance ? QuariLor.FormatHelper.GetWord("Covariance_weighting") : (CalParam.SetWeightMethod == SetWeightMethod.EqualRights ? QuariLor.FormatHelper.GetWord("Equal_rights") : QuariLor.FormatHelper.GetWord("Independent_precision_weighting")), sheetIndex);
            excel.SetCellValue(rowIndex + 6, 1, CalParam.CalAdjustAcc ? QuariLor.FormatHelper.GetWord("Calculate") : QuariLor.FormatHelper.GetWord("NotCalculate"), sheetIndex);
            excel.SetCellValue(rowIndex + 7, 1, CalParam.IsUseCentralCorrection ? QuariLor.FormatHelper.GetWord("Use") : QuariLor.FormatHelper.GetWord("DoNotUse"), sheetIndex);
            // Together with the next line, this advances past the title and the seven setting
            // rows, eight rows in all. No blank spacer row is added, unlike the other sections, so
            // the next section starts directly beneath.
            rowIndex += 7;
            rowIndex += 1;
        }

        /// <summary>
        /// Lists every additional constraint, unfiltered, one row each: P1 and P2 point names, the
        /// constraint description and the GetDetail text. An empty sequence produces only the
        /// title, the header row and the closing blank row.
        /// </summary>
        protected static void DisplayAppendConstrian(IEnumerable<TNAppendConstrain> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Additional_constraints"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Point1"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Point2"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Additional_condition_type"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("RemarkHeader"), sheetIndex);
            rowIndex++;
            // P1 and P2 are dereferenced without a check, so each constraint reaching this loop
            // needs both points set.
            foreach (var cp in OneCYCPoints)
            {
                excel.SetCellValue(rowIndex, 0, cp.P1.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.P2.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 2, cp.ConstrainDescription, sheetIndex);
                excel.SetCellValue(rowIndex, 3, cp.GetDetail(), sheetIndex);
                rowIndex++;
            }
            // A blank spacer row separates this table from whatever section Output writes next.
            rowIndex++;
        }

        /// <summary>
        /// Writes three tables from the resection results. The first gives per-target inverse
        /// differences at each station. The second gives the stations' approximate coordinates with
        /// a priori accuracies. The third gives each station's coordinate change against
        /// StOrglCoord in millimetres. The sequence is enumerated three times, so a lazily
        /// evaluated query passed here is re-run for each table.
        /// </summary>
        private static void LogInversedNEZ(IEnumerable<ResectionResult> resections, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Residual_of_rear_intersection"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 4, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, "dN(mm)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "dE(mm)", sheetIndex);
            excel.SetCellValue(rowIndex, 4, "dZ(mm)", sheetIndex);
            rowIndex++;
            // This is a nested loop with one row per entry of Cps. A station with n entries
            // produces n rows with its name repeated in column 0, and a station with an empty Cps
            // produces none.
            foreach (ResectionResult resectionResult in resections)
            {
                foreach (BaseApproximateValue cp in resectionResult.Cps)
                {
                    // The ?? only replaces a null point name. Station itself is dereferenced here,
                    // whereas the two later tables skip results whose Station is null.
                    excel.SetCellValue(rowIndex, 0, resectionResult.Station.POINT_NAME ?? "", sheetIndex);
                    excel.SetCellValue(rowIndex, 1, cp.POINT_NAME, sheetIndex);
                    // The inverse differences are written as stored, with three decimals. The
                    // header labels them in millimetres, and no scaling is applied here.
                    excel.SetCellValue(rowIndex, 2, cp.InversedN, sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 3, cp.InversedE, sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 4, cp.InversedZ, sheetIndex, "0.000");
                    rowIndex++;
                }
            }
            // This blank row ends the first of the three tables. Each table gets its own merged
            // title and header.
            rowIndex++;
            excel.MergedRegion(rowIndex, rowIndex, 0, 6, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Approximate_coordinates_of_the_measuring_station"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 6, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "Z", sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("N_calculation_accuracy"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("E_Calculation_accuracy"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("PrecisionCalculateOfZ"), sheetIndex);
            rowIndex++;
            // Results whose Station is null are skipped, so this table and the next can have fewer
            // rows than there are resection results.
            foreach (ResectionResult resectionResult in resections)
            {
                BaseApproximateValue station = resectionResult.Station;
                if (station == null)
                    continue;
                excel.SetCellValue(rowIndex, 0, station.POINT_NAME, sheetIndex);
                // The coordinates use five decimals and the a priori accuracies below use one,
                // matching the columns labelled for calculation accuracy.
                excel.SetCellValue(rowIndex, 1, station.N, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, station.E, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, station.Z, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 4, station.NPrioriAccuracy, sheetIndex, "0.0");
                excel.SetCellValue(rowIndex, 5, station.EPrioriAccuracy, sheetIndex, "0.0");
                excel.SetCellValue(rowIndex, 6, station.ZPrioriAccuracy, sheetIndex, "0.0");
                rowIndex++;
            }
            rowIndex++;
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Comparison_and_Learning_of_Approximate_Coordinates_for_Measurement_Stations"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "dN(mm)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "dE(mm)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "dZ(mm)", sheetIndex);
            rowIndex++;
            foreach (ResectionResult resectionResult in resections)
            {
                BaseApproximateValue station = resectionResult.Station;
                if (station == null)
                    continue;
                excel.SetCellValue(rowIndex, 0, station.POINT_NAME, sheetIndex);
                // The change in millimetres is (current minus original) × 1000. For example, an N
                // of 100.01230 against an original of 100.01000 gives 0.00230 × 1000, shown as
                // 2.30.
                excel.SetCellValue(rowIndex, 1, (station.N - resectionResult.StOrglCoord.N) * 1000, sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 2, (station.E - resectionResult.StOrglCoord.E) * 1000, sheetIndex, "0.00");
                excel.SetCellValue(rowIndex, 3, (station.Z - resectionResult.StOrglCoord.Z) * 1000, sheetIndex, "0.00");
                rowIndex++;
            }
            // The closing blank row separates the comparison table from the opposite-distance
            // section that Output writes next.
            rowIndex++;
        }

        /// <summary>
        /// Writes one row per opposite-observation pair. Each row holds the forward label St1 -&gt;
        /// St2 with its horizontal distance, the reverse label with its distance, and the
        /// forward-minus-reverse difference in millimetres.
        /// </summary>
        private static void LogTraverseOppHdDiff(EPPlusHelper excel, IEnumerable<HdOppTeam> hdOppTeams, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Opposite_observation_HD_Diff_Title"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 4, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "HD1", sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, "HD2", sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("DifferenceMm"), sheetIndex);
            rowIndex++;
            foreach (HdOppTeam hdOppTeam in hdOppTeams)
            {
                // The station label is built by string concatenation, so a null St1 or St2 appears
                // as an empty name around the arrow.
                excel.SetCellValue(rowIndex, 0, hdOppTeam.St1 + " -> " + hdOppTeam.St2, sheetIndex);
                excel.SetCellValue(rowIndex, 1, hdOppTeam.St1ToSt2Hd, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 2, hdOppTeam.St2 + " -> " + hdOppTeam.St1, sheetIndex);
                excel.SetCellValue(rowIndex, 3, hdOppTeam.St2ToSt1Hd, sheetIndex, "0.0000");
                // For example, 125.4321 forward and 125.4309 reverse give 0.0012 × 1000, shown as
                // 1.20. A negative value means the reverse distance is the longer one.
                excel.SetCellValue(rowIndex, 4, (hdOppTeam.St1ToSt2Hd - hdOppTeam.St2ToSt1Hd) * 1000, sheetIndex, "0.00");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Writes two tables from the inferred approximate values. The first lists each point with
        /// the station or start point it was inferred from, its coordinates, its Spd differences
        /// and InferRemark. The second expands each point's InferDiffs into one row per comparison.
        /// The sequence is enumerated twice.
        /// </summary>
        private static void LogCoordInferInfo(IEnumerable<BaseApproximateValue> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 7, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("CoordinateInfer"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 8, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Measurement_station_or_starting_point"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 4, "Z(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("DNToStudyValueMn"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Compared_to_the_learning_value_dE_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 7, QuariLor.FormatHelper.GetWord("Compared_to_study_dZ_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 8, QuariLor.FormatHelper.GetWord("Calculation_method"), sheetIndex);
            rowIndex++;
            // Every entry is printed, whether or not it is a control point, in the order of the
            // input sequence.
            foreach (var cp in OneCYCPoints)
            {
                excel.SetCellValue(rowIndex, 0, cp.InferBySt, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 2, cp.N, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, cp.E, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 4, cp.Z, sheetIndex, "0.00000");
                // The Spd values sit under the labels comparing against the study value and are
                // written as stored, with five decimals.
                excel.SetCellValue(rowIndex, 5, cp.SpdN, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 6, cp.SpdE, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 7, cp.SpdZ, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 8, cp.InferRemark, sheetIndex);
                rowIndex++;
            }
            // This blank row separates the inference table from the comparison table that follows
            // on the same sheet.
            rowIndex++;

            excel.MergedRegion(rowIndex, rowIndex, 0, 6, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Poor_coordinate_calculation"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 6, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Source_station_or_starting_point"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("CompareStation"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("DNDifferenceMm"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("DeDifferencemm"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Difference"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Type"), sheetIndex);
            rowIndex++;
            // Rows come from InferDiffs, not from the points. A point with an empty InferDiffs
            // adds nothing, and one with k diffs adds k rows repeating its name and source in the
            // first two columns.
            foreach (var cp in OneCYCPoints)
            {
                foreach (var diff in cp.InferDiffs)
                {
                    excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                    excel.SetCellValue(rowIndex, 1, cp.InferBySt, sheetIndex);
                    excel.SetCellValue(rowIndex, 2, diff.InferByPoint, sheetIndex);
                    // The differences use two decimals, matching the millimetre labels of these
                    // columns.
                    excel.SetCellValue(rowIndex, 3, diff.InferNDiff, sheetIndex, "0.00");
                    excel.SetCellValue(rowIndex, 4, diff.InferEDiff, sheetIndex, "0.00");
                    excel.SetCellValue(rowIndex, 5, diff.InferZDiff, sheetIndex, "0.00");
                    excel.SetCellValue(rowIndex, 6, diff.Remark, sheetIndex);
                    rowIndex++;
                }
            }
            rowIndex++;
        }

        /// <summary>
        /// Lists only entries with IsControlPoint set, using their NoAdj coordinates to five
        /// decimals. The non-control entries are shown by the DisplaySp*Infos writers instead.
        /// </summary>
        private static void DisplayCpInfo(IEnumerable<BaseApproximateValue> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Control_point_coordinates"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "Z(m)", sheetIndex);
            rowIndex++;
            // The filter is applied lazily during the loop. The order is that of the input list,
            // and an input without control points leaves the table empty under its header.
            foreach (var cp in from t in OneCYCPoints
                               where t.IsControlPoint
                               select t)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.NNoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.ENoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, cp.ZNoAdj, sheetIndex, "0.00000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// This is the plane table used in the two-pass layout. It lists non-control points with
        /// their NoAdj N and E values and the N and E a priori accuracies, three decimals each.
        /// </summary>
        private static void DisplaySpNEInfos(IEnumerable<BaseApproximateValue> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("MonitorPointPlaneCoordinateValue8FD14F3C"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 4, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("NPriorAccuracyMn"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Prior_accuracy_E_mm"), sheetIndex);
            rowIndex++;
            // The same IsControlPoint test as the control point table, inverted, so each
            // approximate value appears in exactly one of the two tables.
            foreach (var cp in from t in OneCYCPoints
                               where !t.IsControlPoint
                               select t)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.NNoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.ENoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, cp.NPrioriAccuracy, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 4, cp.EPrioriAccuracy, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// This is the elevation table of the two-pass layout. It lists non-control points with the
        /// NoAdj Z value and the Z a priori accuracy.
        /// </summary>
        private static void DisplaySpZInfos(IEnumerable<BaseApproximateValue> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 2, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Approximate_elevation_of_monitoring_points"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 2, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "Z(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Prior_accuracy_Z_mm"), sheetIndex);
            rowIndex++;
            foreach (var cp in from t in OneCYCPoints
                               where !t.IsControlPoint
                               select t)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.ZNoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.ZPrioriAccuracy, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// This is the combined-layout table. It lists non-control points with N, E and Z NoAdj
        /// values and all three a priori accuracies, seven columns in all.
        /// </summary>
        private static void DisplaySpNEZInfos(IEnumerable<BaseApproximateValue> OneCYCPoints, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Approximate_3D_coordinates_of_monitoring_points"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 6, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "Z(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("NPriorAccuracyMn"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Prior_accuracy_E_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Prior_accuracy_Z_mm"), sheetIndex);
            rowIndex++;
            foreach (var cp in from t in OneCYCPoints
                               where !t.IsControlPoint
                               select t)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.NNoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.ENoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, cp.ZNoAdj, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 4, cp.NPrioriAccuracy, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 5, cp.EPrioriAccuracy, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 6, cp.ZPrioriAccuracy, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// 输出高差残差数据
        /// </summary>
        private static void DisplayHDResidual(IEnumerable<HDData> OneCYCPoints, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // The title carries the iteration count through a format key. The body is grouped by
            // StationName, so a station's rows are contiguous even when the input interleaves
            // stations.
            excel.MergedRegion(rowIndex, rowIndex, 0, 5, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_time_iteration_horizontal_distance_residual_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 5, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("HD_observation_value_m"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("HD_approximation_value_m"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("First_iteration_HD_residual_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Last_iteration_HD_residual"), sheetIndex);
            rowIndex++;
            // GroupBy keeps stations in order of first appearance, and OrderBy sorts each
            // station's rows by TargetName with the default string comparer. For example, input
            // (S2,B), (S1,A), (S2,A) prints S2/A, S2/B, S1/A.
            foreach (var sta in OneCYCPoints.GroupBy(t => t.StationName))
            {
                foreach (var gnss in sta.OrderBy(t => t.TargetName))
                {
                    excel.SetCellValue(rowIndex, 0, gnss.StationName, sheetIndex);
                    excel.SetCellValue(rowIndex, 1, gnss.TargetName, sheetIndex);
                    excel.SetCellValue(rowIndex, 2, gnss.AvgHD, sheetIndex, "0.0000");
                    excel.SetCellValue(rowIndex, 3, gnss.HDApproximate, sheetIndex, "0.0000");
                    // The first-iteration residual and the final residual come from the same
                    // record, so each row shows how that distance's residual changed from the
                    // first iteration to the last.
                    excel.SetCellValue(rowIndex, 4, gnss.FirstIterationResidual, sheetIndex, "0.0000");
                    excel.SetCellValue(rowIndex, 5, gnss.HDResidual, sheetIndex, "0.0000");
                    rowIndex++;
                }
            }
            rowIndex++;
        }
        /// <summary>
        /// 方向残差数据
        /// </summary>
        protected static void DisplayHarResidual(IEnumerable<HarData> OneCYCPoints, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // The nine-column direction table has a title merged across columns 0–8. The same
            // width is used for the two footnote rows at its end.
            excel.MergedRegion(rowIndex, rowIndex, 0, 8, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_residual_of_the_angle_measurement_at_the_monitoring_point_in_the_th_iteration_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 8, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("AvageObserveValue"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("To_zero_angle_avg_value"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Participate_in_calculating_values"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Approximate_azimuth_value"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Approximate_value_of_angle_parameter"), sheetIndex);
            excel.SetCellValue(rowIndex, 7, QuariLor.FormatHelper.GetWord("First_iteration_angle_residual_sec"), sheetIndex);
            excel.SetCellValue(rowIndex, 8, QuariLor.FormatHelper.GetWord("Last_iteration_angle_residual"), sheetIndex);
            rowIndex++;
            // Grouping and ordering follow the distance residual table: stations in order of first
            // appearance, targets sorted by name within each station.
            foreach (var group in OneCYCPoints.GroupBy(t => t.StationName))
            {
                foreach (var har in group.OrderBy(t => t.TargetName))
                {
                    excel.SetCellValue(rowIndex, 0, har.StationName, sheetIndex);
                    excel.SetCellValue(rowIndex, 1, har.TargetName, sheetIndex);
                    // The five angle columns are converted by DegreeAngToStringAng and written as
                    // text rather than numbers. The two residual columns stay numeric with four
                    // decimals.
                    excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.DegreeAngToStringAng(har.dAvgHar,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                    excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.DegreeAngToStringAng(har.dAvgZeroAng,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                    excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.DegreeAngToStringAng(har.AdjustAngle,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                    excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.DegreeAngToStringAng(har.AzimuthApproximate,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                    excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.DegreeAngToStringAng(har.HarPar,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                    excel.SetCellValue(rowIndex, 7, har.FirstIterationResidual, sheetIndex, "0.0000");
                    excel.SetCellValue(rowIndex, 8, har.HarResidual, sheetIndex, "0.0000");
                    rowIndex++;
                }
            }
            // Two merged footnote rows close this table instead of a blank spacer. The first gives
            // the angle unit notation; the second notes that isolated values in the angle
            // parameter or residual columns indicate larger error or movement. The next section
            // starts immediately below them.
            excel.MergedRegion(rowIndex, rowIndex, 0, 8, sheetIndex);
            excel.SetCellValue(rowIndex, 0, "*角度单位：°.′ ″", sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 8, sheetIndex, 0);
            rowIndex++;
            excel.MergedRegion(rowIndex, rowIndex, 0, 8, sheetIndex);
            excel.SetCellValue(rowIndex, 0, "*【夹角参数近似值】或【角度残差】的【孤值点】，误差较大或有移动", sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 8, sheetIndex, 0);
            rowIndex++;
        }
        /// <summary>
        /// 输出距离约束残差
        /// </summary>
        protected static void DisplayDisConstrainResidual(IEnumerable<TNAppendConstrain> OneCYCPoints, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // Groups the constraints by exact runtime type. Groups come out in the order each type
            // first appears, and each group gets its own title, header and rows.
            var allTypes = from s in OneCYCPoints
                           group s by s.GetType();
            foreach (var oneType in allTypes)
            {
                // The group's first element decides the branch, and every member shares its
                // runtime type, so the casts below hold for the whole group. The tests use is, so
                // a subtype forms its own group and takes the first branch it matches. A type that
                // matches none of the four branches is skipped with no output.
                if (oneType.First() is ThreeDDistanceConstrian)
                {
                    // The distance constraint table has six columns: two point names, the limit,
                    // the approximate distance, and the first and final iteration residuals.
                    excel.MergedRegion(rowIndex, rowIndex, 0, 5, sheetIndex);
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Residual_of_the_th_iteration_with_additional_distance_constraint_condition_format", thisIntertionTime), sheetIndex);
                    excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 5, sheetIndex, 0);
                    rowIndex++;
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Point1"), sheetIndex);
                    excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Point2"), sheetIndex);
                    excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Distance_restriction"), sheetIndex);
                    excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("ApproximateDistance"), sheetIndex);
                    excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("FirstlIterationDistanceResidua"), sheetIndex);
                    excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Last_iteration_distance_residual_mm"), sheetIndex);
                    rowIndex++;
                    // The cast cannot fail here, because the group was formed by exact type and
                    // the branch was chosen on that type.
                    foreach (var cp in oneType)
                    {
                        var dis = (ThreeDDistanceConstrian)cp;
                        excel.SetCellValue(rowIndex, 0, dis.P1.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 1, dis.P2.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 2, dis.DistanceRestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 3, dis.DistanceApproximate, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 4, dis.FstIntDisResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 5, dis.DistanceResidual, sheetIndex, "0.0000");
                        rowIndex++;
                    }
                }
                else if (oneType.First() is ThreeDCoordDiffConstrain)
                {
                    // The 3D coordinate-difference table is the widest in the report at 14 columns
                    // (0–13). Output's final auto-fit range matches this width.
                    excel.MergedRegion(rowIndex, rowIndex, 0, 13, sheetIndex);
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format", thisIntertionTime), sheetIndex);
                    excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 13, sheetIndex, 0);
                    rowIndex++;
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Point1"), sheetIndex);
                    excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Point2"), sheetIndex);
                    excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Limit_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Limit_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Limit_dZ"), sheetIndex);
                    excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("ApproximatedN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Approximate_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 7, QuariLor.FormatHelper.GetWord("DZ_Approximation"), sheetIndex);
                    excel.SetCellValue(rowIndex, 8, QuariLor.FormatHelper.GetWord("First_iteration_residual_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 9, QuariLor.FormatHelper.GetWord("First_iteration_residual_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 10, QuariLor.FormatHelper.GetWord("First_iteration_residual_dZ"), sheetIndex);
                    excel.SetCellValue(rowIndex, 11, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 12, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 13, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dZ"), sheetIndex);
                    rowIndex++;
                    // Each row lists the dN, dE and dZ limits, approximations, first-iteration
                    // residuals and final residuals, in that order.
                    foreach (var cp in oneType)
                    {
                        var dis = (ThreeDCoordDiffConstrain)cp;
                        excel.SetCellValue(rowIndex, 0, dis.P1.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 1, dis.P2.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 2, dis.dNRestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 3, dis.dERestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 4, dis.dZRestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 5, dis.dNAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 6, dis.dEAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 7, dis.dZAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 8, dis.FstIntdNResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 9, dis.FstIntdEResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 10, dis.FstIntdZResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 11, dis.dNResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 12, dis.dEResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 13, dis.dZResidual, sheetIndex, "0.0000");
                        rowIndex++;
                    }
                }
                else if (oneType.First() is TwoDCoordDiffConstrain)
                {
                    // This 2D variant drops every dZ column, leaving ten columns (0–9) under the
                    // same title key as the 3D variant.
                    excel.MergedRegion(rowIndex, rowIndex, 0, 9, sheetIndex);
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format", thisIntertionTime), sheetIndex);
                    excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 9, sheetIndex, 0);
                    rowIndex++;
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Point1"), sheetIndex);
                    excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Point2"), sheetIndex);
                    excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Limit_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Limit_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("ApproximatedN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Approximate_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("First_iteration_residual_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 7, QuariLor.FormatHelper.GetWord("First_iteration_residual_dE"), sheetIndex);
                    excel.SetCellValue(rowIndex, 8, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dN"), sheetIndex);
                    excel.SetCellValue(rowIndex, 9, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dE"), sheetIndex);
                    rowIndex++;
                    foreach (var cp in oneType)
                    {
                        var dis = (TwoDCoordDiffConstrain)cp;
                        excel.SetCellValue(rowIndex, 0, dis.P1.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 1, dis.P2.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 2, dis.dNRestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 3, dis.dERestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 4, dis.dNAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 5, dis.dEAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 6, dis.FstIntdNResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 7, dis.FstIntdEResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 8, dis.dNResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 9, dis.dEResidual, sheetIndex, "0.0000");
                        rowIndex++;
                    }
                }
                else if (oneType.First() is DzConstrain)
                {
                    // The height-difference constraint table keeps only the dZ columns: limit,
                    // approximation, and first and final residuals.
                    excel.MergedRegion(rowIndex, rowIndex, 0, 5, sheetIndex);
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format", thisIntertionTime), sheetIndex);
                    excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 5, sheetIndex, 0);
                    rowIndex++;
                    excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Point1"), sheetIndex);
                    excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Point2"), sheetIndex);
                    excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Limit_dZ"), sheetIndex);
                    excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("DZ_Approximation"), sheetIndex);
                    excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("First_iteration_residual_dZ"), sheetIndex);
                    excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Last_iteration_residual_dZ"), sheetIndex);
                    rowIndex++;
                    foreach (var cp in oneType)
                    {
                        var dis = (DzConstrain)cp;
                        excel.SetCellValue(rowIndex, 0, dis.P1.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 1, dis.P2.POINT_NAME, sheetIndex);
                        excel.SetCellValue(rowIndex, 2, dis.dZRestrict, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 3, dis.dZAppro, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 4, dis.FstIntdZResidual, sheetIndex, "0.0000");
                        excel.SetCellValue(rowIndex, 5, dis.dZResidual, sheetIndex, "0.0000");
                        rowIndex++;
                    }
                }
            }
            // Only one blank row is added after all groups, so consecutive constraint groups are
            // written back to back. An empty input writes just this blank row, with no title.
            rowIndex++;
        }

        /// <summary>
        /// 输出垂直角残差数据
        /// </summary>
        protected static void DisplayVDResidual(IEnumerable<VDData> OneCYCPoints, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // The vertical data table has a single residual column and no first-iteration column,
            // unlike the distance and direction residual tables.
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Time_iteration_height_difference_residual_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 4, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("VD_observation_value_m"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("VD_approximate_value_m"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("VdResidualMm"), sheetIndex);
            rowIndex++;
            // The grouping and ordering rules match the distance residual table: stations by first
            // appearance, targets sorted by name.
            foreach (var sta in OneCYCPoints.GroupBy(t => t.StationName))
            {
                foreach (var gnss in sta.OrderBy(t => t.TargetName))
                {
                    excel.SetCellValue(rowIndex, 0, gnss.StationName, sheetIndex);
                    excel.SetCellValue(rowIndex, 1, gnss.TargetName, sheetIndex);
                    excel.SetCellValue(rowIndex, 2, gnss.AvgVD, sheetIndex, "0.0000");
                    excel.SetCellValue(rowIndex, 3, gnss.VDApproximate, sheetIndex, "0.0000");
                    excel.SetCellValue(rowIndex, 4, gnss.VDResidual, sheetIndex, "0.0000");
                    rowIndex++;
                }
            }
            rowIndex++;
        }

        /// <summary>
        /// Writes one row per station. The first HarData seen for a station supplies both the first
        /// and the final angle parameter value, and later records of that station are ignored.
        /// </summary>
        protected static void DisplayZoApproximate(IEnumerable<HarData> harDatas, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 2, sheetIndex);
            // A colon is appended to the localized title, which other section titles do not have.
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("NTimesAngleParameterIterationValueFormat", thisIntertionTime) + ":", sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 2, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("First_iteration_angle_parameter_approximation_mean"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Approximate_value_of_the_angle_parameter_in_the_last_iteration"), sheetIndex);
            rowIndex++;
            // staNames records the stations already written. Contains on a List is a linear
            // search, so the loop costs up to stations × records comparisons.
            List<string> staNames = new List<string>();
            foreach (var har in harDatas)
            {
                // Repeated station names, including repeated null names, are skipped after their
                // first occurrence.
                if (staNames.Contains(har.StationName))
                    continue;
                staNames.Add(har.StationName);
                excel.SetCellValue(rowIndex, 0, har.StationName, sheetIndex);
                // Both azimuth values are converted to angle strings in the same format as the
                // direction residual table.
                excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.DegreeAngToStringAng(har.FristZeroDirAzimuth,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.DegreeAngToStringAng(har.ZeroDirAzimuth,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Prints each non-control point's first-iteration and last-iteration corrections, read
        /// from the two column matrices at its IndexOfX, IndexOfY and IndexOfZ rows, followed by
        /// its adjusted N, E and Z. An index of -1 means the point has no such unknown, and those
        /// cells stay empty.
        /// </summary>
        protected static void DisplayIntorationdNEZ(IEnumerable<BaseAdjResult> Msps, MathNet.Numerics.LinearAlgebra.Matrix<double> Fstdx, MathNet.Numerics.LinearAlgebra.Matrix<double> dx, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 9, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("ThreeD_coordinates_and_correction_of_interation_time_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 9, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("First_iteration_dN_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("First_iteration_dE_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Last_iteration_dN_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Last_iteration_dE_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("First_iteration_dZ_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Last_iteration_dZ_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 7, "N+dN(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 8, "E+dE(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 9, "Z+dZ(m)", sheetIndex);
            rowIndex++;
            foreach (var msp in Msps)
            {
                // Control points are skipped here, although the result log tables further on list
                // them.
                if (msp.IsControlPoint)
                    continue;
                excel.SetCellValue(rowIndex, 0, msp.POINT_NAME, sheetIndex);
                // Only IndexOfX is tested, but IndexOfY is read in the same block, so a point with
                // a plane unknown needs a valid IndexOfY as well.
                if (msp.IndexOfX != -1)
                {
                    excel.SetCellValue(rowIndex, 1, Fstdx[msp.IndexOfX, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 2, Fstdx[msp.IndexOfY, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 3, dx[msp.IndexOfX, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 4, dx[msp.IndexOfY, 0], sheetIndex, "0.000");
                }
                // Z is checked on its own, so a point can have plane corrections without height
                // corrections, or the reverse.
                if (msp.IndexOfZ != -1)
                {
                    excel.SetCellValue(rowIndex, 5, Fstdx[msp.IndexOfZ, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 6, dx[msp.IndexOfZ, 0], sheetIndex, "0.000");
                }
                // The adjusted coordinates are written whatever the indices are, so every
                // non-control point gets a row even when it has no correction cells.
                excel.SetCellValue(rowIndex, 7, msp.N, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 8, msp.E, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 9, msp.Z, sheetIndex, "0.0000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Elevation-only version of the correction table. It reads the matrices only at IndexOfZ
        /// and prints the adjusted Z.
        /// </summary>
        protected static void DisplayIntorationdZ(IEnumerable<ElevationAdjustResult> Msps, MathNet.Numerics.LinearAlgebra.Matrix<double> Fstdx, MathNet.Numerics.LinearAlgebra.Matrix<double> dx, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("The_elevation_and_correction_values_of_each_point_in_the_th_iteration_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("First_iteration_dZ_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Last_iteration_dZ_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, "Z+dZ(m)", sheetIndex);
            rowIndex++;
            foreach (var msp in Msps)
            {
                if (msp.IsControlPoint)
                    continue;
                excel.SetCellValue(rowIndex, 0, msp.POINT_NAME, sheetIndex);
                // When IndexOfZ is -1, both correction cells stay empty and only the name and Z
                // are written.
                if (msp.IndexOfZ != -1)
                {
                    excel.SetCellValue(rowIndex, 1, Fstdx[msp.IndexOfZ, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 2, dx[msp.IndexOfZ, 0], sheetIndex, "0.000");
                }
                excel.SetCellValue(rowIndex, 3, msp.Z, sheetIndex, "0.0000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Plane-only version of the correction table. It reads IndexOfX and IndexOfY rows of the
        /// first-iteration and final matrices and prints the adjusted N and E.
        /// </summary>
        protected static void DisplayIntorationdNE(IEnumerable<BaseAdjResult> Msps, MathNet.Numerics.LinearAlgebra.Matrix<double> Fstdx, MathNet.Numerics.LinearAlgebra.Matrix<double> dx, int thisIntertionTime, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 6, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Plane_coordinates_and_corrections_of_each_point_in_the_iteration_format", thisIntertionTime), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 6, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("First_iteration_dN_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("First_iteration_dE_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Last_iteration_dN_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Last_iteration_dE_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, "N+dN(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 6, "E+dE(m)", sheetIndex);
            rowIndex++;
            foreach (var msp in Msps)
            {
                if (msp.IsControlPoint)
                    continue;
                excel.SetCellValue(rowIndex, 0, msp.POINT_NAME, sheetIndex);
                // The same single IndexOfX test as in the combined table covers the two IndexOfY
                // reads.
                if (msp.IndexOfX != -1)
                {
                    excel.SetCellValue(rowIndex, 1, Fstdx[msp.IndexOfX, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 2, Fstdx[msp.IndexOfY, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 3, dx[msp.IndexOfX, 0], sheetIndex, "0.000");
                    excel.SetCellValue(rowIndex, 4, dx[msp.IndexOfY, 0], sheetIndex, "0.000");
                }
                excel.SetCellValue(rowIndex, 5, msp.N, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 6, msp.E, sheetIndex, "0.0000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Lists every result, control points included. The name and coordinate cells get a red
        /// font, applied per row after the values are written, to mark the adjusted coordinates.
        /// </summary>
        protected static void DisplayNEZResultLog(List<BaseAdjResult> Results, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 9, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 9, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, "Z(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Compare_N_with_approximate_correction_values"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("Comparison_of_approximate_correction_values_for_E_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("Z_comparison_approximate_value_correction_number"), sheetIndex);
            excel.SetCellValue(rowIndex, 7, QuariLor.FormatHelper.GetWord("NPrecisionMm"), sheetIndex);
            excel.SetCellValue(rowIndex, 8, QuariLor.FormatHelper.GetWord("EPrecisionmm"), sheetIndex);
            excel.SetCellValue(rowIndex, 9, QuariLor.FormatHelper.GetWord("ZPrecisionmm"), sheetIndex);
            rowIndex++;
            foreach (var cp in Results)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.N, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.E, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, cp.Z, sheetIndex, "0.00000");
                excel.SetRangeCellFontColor(rowIndex, rowIndex, 0, 3, sheetIndex, System.Drawing.Color.Red);
                // The comparison columns use four decimals and the precision columns three. The
                // values are written as stored, with no unit conversion.
                excel.SetCellValue(rowIndex, 4, cp.dNToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 5, cp.dEToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 6, cp.dZToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 7, cp.AccX, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 8, cp.AccY, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 9, cp.AccZ, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Elevation-only result table. The red font covers the name and Z columns, and every
        /// result is listed, control points included.
        /// </summary>
        protected static void DisplayZResultLog(List<BaseAdjResult> Results, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "Z(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Z_comparison_approximate_value_correction_number"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("ZPrecisionmm"), sheetIndex);
            rowIndex++;
            foreach (BaseAdjResult cp in Results)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.Z, sheetIndex, "0.00000");
                excel.SetRangeCellFontColor(rowIndex, rowIndex, 0, 1, sheetIndex, System.Drawing.Color.Red);
                excel.SetCellValue(rowIndex, 2, cp.dZToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 3, cp.AccZ, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Plane-only result table with N, E, their comparison values and their precisions. The red
        /// font spans columns 0–2.
        /// </summary>
        protected static void DisplayNEResultLog(List<BaseAdjResult> Results, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 6, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 6, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, "N(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 2, "E(m)", sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Compare_N_with_approximate_correction_values"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Comparison_of_approximate_correction_values_for_E_mm"), sheetIndex);
            excel.SetCellValue(rowIndex, 5, QuariLor.FormatHelper.GetWord("NPrecisionMm"), sheetIndex);
            excel.SetCellValue(rowIndex, 6, QuariLor.FormatHelper.GetWord("EPrecisionmm"), sheetIndex);
            rowIndex++;
            foreach (var cp in Results)
            {
                excel.SetCellValue(rowIndex, 0, cp.POINT_NAME, sheetIndex);
                excel.SetCellValue(rowIndex, 1, cp.N, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 2, cp.E, sheetIndex, "0.00000");
                excel.SetRangeCellFontColor(rowIndex, rowIndex, 0, 2, sheetIndex, System.Drawing.Color.Red);
                excel.SetCellValue(rowIndex, 3, cp.dNToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 4, cp.dEToNoInteration, sheetIndex, "0.0000");
                excel.SetCellValue(rowIndex, 5, cp.AccX, sheetIndex, "0.000");
                excel.SetCellValue(rowIndex, 6, cp.AccY, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Rows follow the list order, with no grouping or sorting, unlike the residual tables.
        /// AvgVD is shown with five decimals and the correction Vvd with three.
        /// </summary>
        private static void DisplayResultLog(List<VDData> vdDatas, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Height_difference_adjustment_result"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("VDAdjustmentValue"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("VD_correction_number_mm"), sheetIndex);
            rowIndex++;
            foreach (var sta in vdDatas)
            {
                excel.SetCellValue(rowIndex, 0, sta.StationName, sheetIndex);
                excel.SetCellValue(rowIndex, 1, sta.TargetName, sheetIndex);
                excel.SetCellValue(rowIndex, 2, sta.AvgVD, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, sta.Vvd, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// Writes two tables back to back: direction results from harDatas, then distance results
        /// from hdDatas. Each table follows its list order and ends with a blank row. This overload
        /// is chosen by its two-list signature.
        /// </summary>
        private static void DisplayResultLog(List<HDData> hdDatas, List<HarData> harDatas, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("AdjustmentResultDirection"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("HarAdjustmentValueDMS"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("HarCorrectionSec"), sheetIndex);
            rowIndex++;
            foreach (HarData sta in harDatas)
            {
                excel.SetCellValue(rowIndex, 0, sta.StationName, sheetIndex);
                excel.SetCellValue(rowIndex, 1, sta.TargetName, sheetIndex);
                // The adjusted direction is written as an angle string, and the correction in
                // seconds stays numeric with two decimals.
                excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.DegreeAngToStringAng(sta.AdjustAngle,1, QuariLor.AngleStrFormat.NORMAL_ANGLE), sheetIndex);
                excel.SetCellValue(rowIndex, 3, sta.Vhar, sheetIndex, "0.00");
                rowIndex++;
            }
            // The blank row separates the direction table from the distance table that follows in
            // the same call.
            rowIndex++;
            excel.MergedRegion(rowIndex, rowIndex, 0, 3, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("AdjustmentResultDistance"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 3, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("StationTitle"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("PointName"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("HDAdjustmentValuem"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("HD_correction_number_mm"), sheetIndex);
            rowIndex++;
            foreach (HDData sta in hdDatas)
            {
                excel.SetCellValue(rowIndex, 0, sta.StationName, sheetIndex);
                excel.SetCellValue(rowIndex, 1, sta.TargetName, sheetIndex);
                excel.SetCellValue(rowIndex, 2, sta.AvgHD, sheetIndex, "0.00000");
                excel.SetCellValue(rowIndex, 3, sta.Vhd, sheetIndex, "0.000");
                rowIndex++;
            }
            rowIndex++;
        }

        /// <summary>
        /// 平差摘要信息
        /// </summary>
        protected static void DisplaySummy(int functionCount, int ParameterCount, int r, double sqrtDo, int interationTimes, EPPlusHelper excel, int sheetIndex, ref int rowIndex)
        {
            // Writes one header row and one value row. r goes in the Freedom column and sqrtDo in
            // the mean-error column, with the 0.0 format. No blank row follows, so the next table
            // starts on the row right after the values.
            excel.MergedRegion(rowIndex, rowIndex, 0, 4, sheetIndex);
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Overview_Table"), sheetIndex);
            excel.SetRangeCellStyle(rowIndex, rowIndex, 0, 4, sheetIndex, 0);
            rowIndex++;
            excel.SetCellValue(rowIndex, 0, QuariLor.FormatHelper.GetWord("Number_of_equations"), sheetIndex);
            excel.SetCellValue(rowIndex, 1, QuariLor.FormatHelper.GetWord("Number_of_parameters"), sheetIndex);
            excel.SetCellValue(rowIndex, 2, QuariLor.FormatHelper.GetWord("Freedom"), sheetIndex);
            excel.SetCellValue(rowIndex, 3, QuariLor.FormatHelper.GetWord("Posterior_mean_square_error"), sheetIndex);
            excel.SetCellValue(rowIndex, 4, QuariLor.FormatHelper.GetWord("Iteration_count"), sheetIndex);
            rowIndex++;
            // The counts are written as plain integers with no format string, in the same column
            // order as the header above.
            excel.SetCellValue(rowIndex, 0, functionCount, sheetIndex);
            excel.SetCellValue(rowIndex, 1, ParameterCount, sheetIndex);
            excel.SetCellValue(rowIndex, 2, r, sheetIndex);
            excel.SetCellValue(rowIndex, 3, sqrtDo, sheetIndex, "0.0");
            excel.SetCellValue(rowIndex, 4, interationTimes, sheetIndex);
            rowIndex++;
        }

        #endregion

    }
}

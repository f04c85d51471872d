/*
 * Turns the intermediate and final values of an iterative least-squares adjustment of a survey
 * network into text tables for a log. It covers residuals of additional constraints, horizontal
 * distances, horizontal angles and vertical distances, per-station angle-parameter approximations,
 * per-iteration coordinate corrections, and final adjusted observations and coordinates. Each
 * table method builds a ConsoleTable with localized headings from FormatHelper.GetWord, adds rows
 * from the records it is given and returns the table text. Per-iteration tables print
 * first-iteration values beside current ones so convergence can be compared. Correction tables
 * read solution vectors through each point's IndexOfX, IndexOfY and IndexOfZ, where -1 marks a
 * coordinate that is not solved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.TraverseNet.Adjust
{
	public sealed partial class BaseAdjustor 
    {
		/// <summary>
		/// Builds one table per runtime type of constraint, so a mixed list yields up to four
		/// tables. Tables appear in the order each type first occurs, because GroupBy keeps
		/// first-appearance order. A group whose type matches none of the four branches writes
		/// nothing.
		/// </summary>
		private string DisplayDisConstrainResidual(IEnumerable<TNAppendConstrain> OneCYCPoints,int thisIntertionTime)
		{
			// With no constraints the method returns an empty string, so no trailing blank line is
			// added to the log.
			if(OneCYCPoints.Count()<1)
				return string.Empty;

			StringBuilder builder = new StringBuilder();
			// Grouping is by exact runtime type, so every element of a group has the same type as
			// its first element. That is why each branch tests only g.First().
			var groups = OneCYCPoints.GroupBy(s => s.GetType());
			foreach (var g in groups)
			{
				if (g.First() is ThreeDDistanceConstrian)
				{
					// Each row has six cells: both point names, the distance limit, the
					// approximate distance, the first-iteration residual and the current residual,
					// all to three decimals.
					ConsoleTable table = new ConsoleTable(g.Count(), 6);
					table.SetTitle(FormatHelper.GetWord("Residual_of_the_th_iteration_with_additional_distance_constraint_condition_format",thisIntertionTime));
					table.SetColumns(new string[] {
						FormatHelper.GetWord("Point")+"1",FormatHelper.GetWord("Point") +"2", FormatHelper.GetWord("Distance_restriction"),FormatHelper.GetWord("ApproximateDistance"), FormatHelper.GetWord("FirstlIterationDistanceResidua"),FormatHelper.GetWord("Last_iteration_distance_residual_mm")
					});
					foreach (var c in g)
					{
						// The cast holds because every element in this group shares the runtime
						// type that the branch test matched on the first element.
						var x =(ThreeDDistanceConstrian)c;

						table.AddRow(new string[] { x.P1.POINT_NAME, x.P2.POINT_NAME, x.DistanceRestrict.ToString("F3"), x.DistanceApproximate.ToString("F3"),x.FstIntDisResidual.ToString("F3"), x.DistanceResidual.ToString("F3") });
					}

					builder.AppendLine(table.ToString());
					// The continue stops handling this group once a table is written, so only the
					// first matching branch produces output for it.
					continue;
				}

				if (g.First() is ThreeDCoordDiffConstrain)
				{
					// Fourteen columns are used: two point names, then the dN/dE/dZ triples for
					// limit, approximation, first-iteration residual and current residual.
					ConsoleTable table = new ConsoleTable(g.Count(), 14);
					table.SetTitle(FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format",thisIntertionTime));
					table.SetColumns(new string[] {
						FormatHelper.GetWord("Point")+"1",FormatHelper.GetWord("Point") +"2", FormatHelper.GetWord("Limit_dN"),FormatHelper.GetWord("Limit_dE"), FormatHelper.GetWord("Limit_dZ"),FormatHelper.GetWord("ApproximatedN"),FormatHelper.GetWord("Approximate_dE"),FormatHelper.GetWord("DZ_Approximation"),FormatHelper.GetWord("First_iteration_residual_dN"), FormatHelper.GetWord("First_iteration_residual_dE"),FormatHelper.GetWord("First_iteration_residual_dZ"),FormatHelper.GetWord("Last_iteration_residual_dN"), FormatHelper.GetWord("Last_iteration_residual_dE"),FormatHelper.GetWord("Last_iteration_residual_dZ")
					});
					foreach (var c in g)
					{
						var x = (ThreeDCoordDiffConstrain)c;
						table.AddRow(new string[] { x.P1.POINT_NAME, x.P2.POINT_NAME, x.dNRestrict.ToString("F3"), x.dERestrict.ToString("F3"), x.dZRestrict.ToString("F3") ,
							x.dNAppro.ToString("F3"),x.dEAppro.ToString("F3"),x.dZAppro.ToString("F3"),x.FstIntdNResidual.ToString("F3"),x.FstIntdEResidual.ToString("F3"),x.FstIntdZResidual.ToString("F3"),x.dNResidual.ToString("F3"),x.dEResidual.ToString("F3"), x.dZResidual.ToString("F3") });
					}

					builder.AppendLine(table.ToString());
					continue;
				}

				if (g.First() is TwoDCoordDiffConstrain)
				{
					// This is the planar form of the coordinate-difference table. It has the same
					// layout minus every dZ column, which leaves ten columns, and it reuses the
					// same title key.
					ConsoleTable table = new ConsoleTable(g.Count(), 10);
					table.SetTitle(FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format",thisIntertionTime));
					table.SetColumns(new string[] {
						FormatHelper.GetWord("Point")+"1",FormatHelper.GetWord("Point") +"2", FormatHelper.GetWord("Limit_dN"),FormatHelper.GetWord("Limit_dE"),FormatHelper.GetWord("ApproximatedN"),FormatHelper.GetWord("Approximate_dE"),FormatHelper.GetWord("First_iteration_residual_dN"), FormatHelper.GetWord("First_iteration_residual_dE"),FormatHelper.GetWord("Last_iteration_residual_dN"), FormatHelper.GetWord("Last_iteration_residual_dE")
					});
					foreach (var c in g)
					{
						var x = (TwoDCoordDiffConstrain)c;
						table.AddRow(new string[] { x.P1.POINT_NAME, x.P2.POINT_NAME, x.dNRestrict.ToString("F3"), x.dERestrict.ToString("F3"),x.dNAppro.ToString("F3"),x.dEAppro.ToString("F3"),x.FstIntdNResidual.ToString("F3"),x.FstIntdEResidual.ToString("F3"),x.dNResidual.ToString("F3"), x.dEResidual.ToString("F3") });
					}

					builder.AppendLine(table.ToString());
					continue;
				}

				if (g.First() is DzConstrain)
				{
					// This is the height-only form: the dZ limit, the approximation, the
					// first-iteration residual and the current residual.
					ConsoleTable table = new ConsoleTable(g.Count(), 6);
					table.SetTitle(FormatHelper.GetWord("The_residual_of_the_th_iteration_additional_coordinate_difference_constraint_condition_format",thisIntertionTime));
					table.SetColumns(new string[] {
						FormatHelper.GetWord("Point")+"1",FormatHelper.GetWord("Point") +"2", FormatHelper.GetWord("Limit_dZ"), FormatHelper.GetWord("DZ_Approximation"), FormatHelper.GetWord("First_iteration_residual_dZ"),FormatHelper.GetWord("Last_iteration_residual_dZ")
					});
					foreach (var c in g)
					{
						var x = (DzConstrain)c;
						table.AddRow(new string[] { x.P1.POINT_NAME, x.P2.POINT_NAME, x.dZRestrict.ToString("F3"),x.dZAppro.ToString("F3"),x.FstIntdZResidual.ToString("F3"), x.dZResidual.ToString("F3") });
					}

					builder.AppendLine(table.ToString());
					continue;
				}
			}

			// A blank line follows the last table so the constraint block stands apart from the
			// next log section.
			builder.AppendLine();
			return builder.ToString();
		}

		/// <summary>
		/// Lists horizontal-distance residuals for the given iteration. Rows are grouped by station
		/// and the stations are sorted by name. Within a station, rows keep their list order. All
		/// values are printed to three decimals.
		/// </summary>
		private string DisplayHDResidual(List<HDData> OneCYCPoints, int thisIntertionTime)
		{
			ConsoleTable table = new ConsoleTable(OneCYCPoints.Count, 6);
			// The width of 30 applies to the whole table, which keeps the long localized headings
			// readable.
			table.ColumnWidth = 30;
            table.SetTitle(FormatHelper.GetWord("The_time_iteration_horizontal_distance_residual_format",thisIntertionTime));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("Station"), FormatHelper.GetWord("PointName"),  FormatHelper.GetWord("HD_observation_value_mm"), FormatHelper.GetWord("HD_approximate_value_mm"), FormatHelper.GetWord("First_iteration_HD_residual_mm"),FormatHelper.GetWord("Last_iteration_HD_residual")
			});

			var sts = SelectDistinct(OneCYCPoints, t => t.StationName);

			foreach (var g in OneCYCPoints.GroupBy(t => t.StationName).OrderBy(t => t.Key))
			{
				foreach (var c in g)
				{
					table.AddRow(new string[] { c.StationName, c.TargetName, c.AvgHD.ToString("F3"), c.HDApproximate.ToString("F3"), c.FirstIterationResidual.ToString("F3"), c.HDResidual.ToString("F3") });
				}
			}
			return table.ToString();
		}

		/// <summary>
		/// Lists horizontal-angle residuals for the given iteration. Angles are formatted through
		/// DegreeAngToStringAng, and residuals are printed to four decimals.
		/// </summary>
		private string DisplayHarResidual(List<HarData> OneCYCPoints, int thisIntertionTime)
		{
			ConsoleTable table = new ConsoleTable(OneCYCPoints.Count, 9);
			table.ColumnWidth = 30;
            table.SetTitle(FormatHelper.GetWord("The_residual_of_the_angle_measurement_at_the_monitoring_point_in_the_th_iteration_format",thisIntertionTime));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("Station"), FormatHelper.GetWord("PointName"),   FormatHelper.GetWord("AvageObserveValue"),   FormatHelper.GetWord("To_zero_angle_avg_value"), FormatHelper.GetWord("Participate_in_calculating_values"), FormatHelper.GetWord("Approximate_azimuth_value"), FormatHelper.GetWord("Zero_direction_azimuth_angle"),  FormatHelper.GetWord("First_iteration_angle_residual_sec"),FormatHelper.GetWord("Last_iteration_angle_residual")
			});

			var sts = SelectDistinct(OneCYCPoints, t => t.StationName);
			// Stations are ordered by their position in the list that SelectDistinct returns, not
			// alphabetically.
			foreach (var g in OneCYCPoints.GroupBy(t => t.StationName).OrderBy(t => sts.IndexOf(t.Key)))
			{
				// Inside a station, directions are sorted by ascending adjusted angle, whatever
				// order they had in the list.
				foreach (var c in g.OrderBy(t => t.AdjustAngle))
				{
					table.AddRow(new string[] { c.StationName, c.TargetName, FormatHelper.DegreeAngToStringAng( c.dAvgHar, 1, AngleStrFormat.NORMAL_ANGLE), FormatHelper.DegreeAngToStringAng(c.dAvgZeroAng, 1, AngleStrFormat.NORMAL_ANGLE), FormatHelper.DegreeAngToStringAng(c.AdjustAngle, 1, AngleStrFormat.NORMAL_ANGLE), FormatHelper.DegreeAngToStringAng(c.AzimuthApproximate, 1, AngleStrFormat.NORMAL_ANGLE), FormatHelper.DegreeAngToStringAng(c.HarPar, 1, AngleStrFormat.NORMAL_ANGLE) , c.FirstIterationResidual.ToString("F4"), c.HarResidual.ToString("F4") });
				}
			}
			
            // Two footnotes follow the rows: the angle unit, and a hint about which rows point to
            // a bad approximation or a moved point.
            table.AppendLine("*"+ FormatHelper.GetWord("Angle_unit_title") + "°.′ ″");
            table.AppendLine("*"+FormatHelper.GetWord("The_outlier_point_of_the_angle_parameter_approximation_or_angle_residual_has_a_large_error_or_movement"));
			return table.ToString();
		}

		/// <summary>
		/// Writes one row per station, comparing the first-iteration zero-direction azimuth with
		/// the current one.
		/// </summary>
		private string DisplayZoApproximate(List<HarData> harDatas, int thisIntertionTime)
         {
			ConsoleTable table = new ConsoleTable(harDatas.Count, 4);
			table.ColumnWidth = 30;
            table.SetTitle(FormatHelper.GetWord("NTimesAngleParameterIterationValueFormat",thisIntertionTime));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("Station"), FormatHelper.GetWord("First_iteration_angle_parameter_approximation_mean"), FormatHelper.GetWord("Approximate_value_of_the_angle_parameter_in_the_last_iteration"),FormatHelper.GetWord("DifferenceSec")
			});
			List<string> sts = new List<string>();
			foreach (var d in harDatas)
			{
				// Only the first record met for each station, in list order, supplies that
				// station's row. Later records of the same station are skipped.
				if(sts.Contains( d.StationName))
                    continue;
				sts.Add(d.StationName);

                // The difference is taken in degrees and multiplied by 3600 to give arc seconds.
                // For example, 0.0005° becomes 1.80.
                table.AddRow(new string[] { d.StationName, FormatHelper.DegreeAngToStringAng(d.FristZeroDirAzimuth, 1, AngleStrFormat.NORMAL_ANGLE),FormatHelper.DegreeAngToStringAng(d.ZeroDirAzimuth, 1, AngleStrFormat.NORMAL_ANGLE), ((d.ZeroDirAzimuth - d.FristZeroDirAzimuth) * 3600).ToString("F2") });
            }
            return table.ToString();
		}

		/// <summary>
		/// Lists final adjusted directions with their corrections to two decimals. Stations are
		/// sorted by name, and rows keep list order inside each station. The overloads differ only
		/// in the element type of the list.
		/// </summary>
		private static string DisplayResultLog(List<HarData> harDatas)
		{
			ConsoleTable table = new ConsoleTable(harDatas.Count, 4);
			table.ColumnWidth = 22;
		
            table.SetTitle(FormatHelper.GetWord("AdjustmentResultDirection"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("Station"), FormatHelper.GetWord("PointName"),FormatHelper.GetWord("HarAdjustValueDMS"), FormatHelper.GetWord("HarCorrectionSec")
			});

			foreach (var g in harDatas.GroupBy(t => t.StationName).OrderBy(t => t.Key))
			{
				foreach (var c in g)
				{
					table.AddRow(new string[] { c.StationName, c.TargetName, FormatHelper.DegreeAngToStringAng(c.AdjustAngle, 1, AngleStrFormat.NORMAL_ANGLE), c.Vhar.ToString("F2") });
				}
			}
			return table.ToString();
		}

		/// <summary>
		/// Lists final adjusted horizontal distances (four decimals) and their corrections (two
		/// decimals), with stations sorted by name.
		/// </summary>
		private static string DisplayResultLog(List<HDData> hdDatas)
		{
			ConsoleTable table = new ConsoleTable(hdDatas.Count, 4);
			table.ColumnWidth = 18;

            table.SetTitle(FormatHelper.GetWord("DistanceAdjustResult"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("Station"), FormatHelper.GetWord("PointName"),FormatHelper.GetWord("HDAdjustmentValuem"), FormatHelper.GetWord("HD_correction_number_mm")
			});
			foreach (var g in hdDatas.GroupBy(t => t.StationName).OrderBy(t => t.Key))
			{
				// The counter is reset for each station, so only the first row of a group shows
				// the station name. A station with three targets prints "A", "", "".
				int i = 0;
				foreach (var c in g)
				{
					table.AddRow(new string[] { i++ == 0 ? c.StationName : string.Empty, c.TargetName, c.AvgHD.ToString("F4"), c.Vhd.ToString("F2") });
				}
			}
			return table.ToString();
		}

		/// <summary>
		/// Lists final N, E and Z (four decimals) with their corrections and posterior accuracies
		/// (three decimals), one row per result in list order.
		/// </summary>
		private static string DisplayNEZResultLog(List<BaseAdjResult> Results)
		{
			ConsoleTable table = new ConsoleTable(Results.Count, 10);
			table.ColumnWidth =18;
            table.SetTitle(FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("PointName"),"N(m)","E(m)","Z(m)", FormatHelper.GetWord("NCorrectionMM"), FormatHelper.GetWord("ECorrectionMM"),FormatHelper.GetWord("ZCorrectionMM"),FormatHelper.GetWord("NAccuracy"), FormatHelper.GetWord("EAccuracy"),FormatHelper.GetWord("ZAccuracy")
			});
			foreach (var c in Results)
			{
				table.AddRow(new string[] { c.POINT_NAME, c.N.ToString("F4"),c.E.ToString("F4"),c.Z.ToString("F4"), c.dNToNoInteration.ToString("F3"), c.dEToNoInteration.ToString("F3"), c.dZToNoInteration.ToString("F3"), c.AccX.ToString("F3"), c.AccY.ToString("F3"), c.AccZ.ToString("F3") });
			}
			return table.ToString();
		}

		/// <summary>
		/// This is the planar form of the coordinate result table: N and E only, seven columns.
		/// Unlike its siblings it is public.
		/// </summary>
		public static  string DisplayNEResultLog(List<BaseAdjResult> Results)
		{
			ConsoleTable table = new ConsoleTable(Results.Count, 7);
			table.ColumnWidth = 18;
            table.SetTitle(FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("PointName"),"N(m)","E(m)", FormatHelper.GetWord("NCorrectionMM"), FormatHelper.GetWord("ECorrectionMM"),FormatHelper.GetWord("NAccuracy"), FormatHelper.GetWord("EAccuracy")
			});
			foreach (var c in Results)
			{
				table.AddRow(new string[] { c.POINT_NAME, c.N.ToString("F4"),c.E.ToString("F4"), c.dNToNoInteration.ToString("F3"), c.dEToNoInteration.ToString("F3"), c.AccX.ToString("F3"), c.AccY.ToString("F3") });
			}
			return table.ToString();
		}

		/// <summary>
		/// This is the height-only form of the result table: elevation, its correction and its
		/// accuracy.
		/// </summary>
		private static string DisplayZResultLog(List<BaseAdjResult> Results)
		{
			ConsoleTable table = new ConsoleTable(Results.Count, 4);
			table.ColumnWidth = 18;
            table.SetTitle(FormatHelper.GetWord("Adjustment_coordinates_and_their_posterior_accuracy"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("PointName"), "Z(m)",FormatHelper.GetWord("ZCorrectionMM"),FormatHelper.GetWord("ZAccuracy")
			});
			foreach (var c in Results)
			{
				table.AddRow(new string[] { c.POINT_NAME,c.Z.ToString("F4"),c.dZToNoInteration.ToString("F3"),c.AccZ.ToString("F3") });
			}
			return table.ToString();
		}
		
		/// <summary>
		/// Lists approximate elevations. An empty list returns an empty string instead of an empty
		/// table.
		/// </summary>
		private string DisplayPointZApproximate(List<BaseApproximateValue> OneCYCPoints)
		{
			if (OneCYCPoints.Count < 1)
				return String.Empty;
			ConsoleTable table = new ConsoleTable(OneCYCPoints.Count, 3);
            table.SetTitle(FormatHelper.GetWord("Approximate_elevation_of_monitoring_points"));
            table.SetColumns(new string[] {
                FormatHelper.GetWord("PointName"), "Z",FormatHelper.GetWord("StationHeight")
			});
			foreach (var c in OneCYCPoints)
			{
				// Points that are not stations get a placeholder character in the station-height
				// column, in place of a number.
				table.AddRow(new string[] { c.POINT_NAME, c.ZNoAdj.ToString("f4"), c.IsStation ? c.StationHeight.ToString("f4") :"略" });
			}
            return table.ToString();
		}

		/// <summary>
		/// Lists vertical-distance residuals. Stations appear in the order they first occur, since
		/// GroupBy keeps that order and nothing here sorts it. An empty list gives an empty string.
		/// </summary>
		private string DisplayVDResidual(List<VDData> OneCYCPoints)
		{
			if (OneCYCPoints.Count < 1)
				return String.Empty;

			ConsoleTable table = new ConsoleTable(OneCYCPoints.Count, 5);
            table.SetTitle(FormatHelper.GetWord("VD_residual"));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("Station"),FormatHelper.GetWord("PointName"),FormatHelper.GetWord("VD_Measurement_mm"), FormatHelper.GetWord("VD_Approximate_mm"), FormatHelper.GetWord("VdResidualMm")
			});

			foreach (var g in OneCYCPoints.GroupBy(t => t.StationName))
			{
				foreach (var c in g)
				{
					table.AddRow(new string[] { c.StationName, c.TargetName, c.AvgVD.ToString("F3"), c.VDApproximate.ToString("F3"), c.VDResidual.ToString("F3") });
				}
			}

			return table.ToString();
		}

		/// <summary>
		/// Writes adjusted height differences and then adjusted elevations into the same table.
		/// SetTitle and SetColumns are called a second time before the elevation rows.
		/// </summary>
		private string DisplayResultLog(List<VDData> hdDatas,List<ElevationAdjustResult> Results)
		{
			// Row capacity is twice the observation count, so that the elevation rows share the
			// table with the observation rows.
			ConsoleTable table = new ConsoleTable(hdDatas.Count*2, 4);
            table.SetTitle(FormatHelper.GetWord("Height_difference_adjustment_result"));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("Station"),FormatHelper.GetWord("PointName"),FormatHelper.GetWord("VDAdjustmentValue"), FormatHelper.GetWord("VD_correction_number_mm")
			});

			foreach (var c in hdDatas)
			{
				table.AddRow(new string[] { c.StationName, c.TargetName, c.AvgVD.ToString("F4"), c.Vvd.ToString("F2") });
			}

            table.SetTitle(FormatHelper.GetWord("Adjustment_elevation_and_its_posterior_accuracy"));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("PointName"),"Z(m)",FormatHelper.GetWord("ZCorrectionMM"),FormatHelper.GetWord("ZAccuracy")
			});

			foreach (var c in Results)
			{
				// The elevation correction and accuracy are printed to one decimal here, unlike
				// the three decimals in the other coordinate result tables.
				table.AddRow(new string[] { c.POINT_NAME, c.Z.ToString("F4"), c.Xz.ToString("F1"), c.AccZ.ToString("F1") });
			}

			return table.ToString();
		}

		/// <summary>
		/// This is the observation-only form of the height-difference result table, with no
		/// elevation block.
		/// </summary>
		private string DisplayResultLog(List<VDData> hdDatas)
		{
			ConsoleTable table = new ConsoleTable(hdDatas.Count, 4);
            table.SetTitle(FormatHelper.GetWord("Height_difference_adjustment_result"));
            table.SetColumns(new string[] {
				FormatHelper.GetWord("Station"),FormatHelper.GetWord("PointName"),FormatHelper.GetWord("VDAdjustmentValue"), FormatHelper.GetWord("VD_correction_number_mm")
			});

			foreach (var c in hdDatas)
			{
				table.AddRow(new string[] { c.StationName, c.TargetName, c.AvgVD.ToString("F4"), c.Vvd.ToString("F2") });
			}
			return table.ToString();
		}

		/// <summary>
		/// Shows, for one iteration, each unknown point's first-iteration and current corrections
		/// and its updated coordinates. Fstdx holds the first-iteration corrections and dx the
		/// current ones, both read from column 0.
		/// </summary>
		private string DisplayIntorationdNEZ(List<BaseApproximateValue> Msps, Matrix<double> Fstdx,Matrix<double> dx, int thisIntertionTime)
		{
			// The capacity counts every point, but control points are skipped, so fewer rows may
			// be added.
			ConsoleTable table = new ConsoleTable(Msps.Count, 10);
			table.SetTitle(FormatHelper.GetWord("ThreeD_coordinates_and_correction_of_interation_time_format",thisIntertionTime));
			table.SetColumns(new string[] {
				FormatHelper.GetWord("PointName"),FormatHelper.GetWord("First_iteration_dN_mm"),FormatHelper.GetWord("First_iteration_dE_mm"),FormatHelper.GetWord("Last_iteration_dN_mm"),FormatHelper.GetWord("Last_iteration_dE_mm") ,FormatHelper.GetWord("First_iteration_dZ_mm"),FormatHelper.GetWord("Last_iteration_dZ_mm"),"N+dN(m)","E+dE(m)","Z+dZ(m)"
			});

			// One cell array is reused for every row. The counter i is set back to zero at the top
			// of each pass so every row is written from the first cell.
			string[] datas = new string[10];
			int i = 0;
			foreach (var msp in Msps)
			{
				i = 0;
				if (msp.IsControlPoint )
				{
					continue;
				}

				datas[i++] = msp.POINT_NAME;

				// Only IndexOfX is tested. A point with an X unknown also has its Y value read at
				// IndexOfY, and the corrections are printed to one decimal.
				if (msp.IndexOfX != -1)
				{
					datas[i++] = Fstdx[msp.IndexOfX, 0].ToString("F1");
					datas[i++] = Fstdx[msp.IndexOfY, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfX, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfY, 0].ToString("F1");
					
				}
				else
				{
					// Four blanks keep the dZ and coordinate cells in their own columns when a
					// point has no plane unknowns.
					datas[i++] = " ";
					datas[i++] = " ";
					datas[i++] = " ";
					datas[i++] = " ";
				}
				if (msp.IndexOfZ != -1)
				{
					datas[i++] = Fstdx[msp.IndexOfZ, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfZ, 0].ToString("F1");
					
				}
				else
				{
					datas[i++] = " ";
					datas[i++] = " ";
				}
				// Coordinates are held in millimetres and divided by 1000 for the metre columns.
				// For example, 3456789.0 becomes "3456.7890".
				datas[i++] = (msp.N/1000).ToString("F4");
				datas[i++] = (msp.E / 1000).ToString("F4");
				datas[i++] = (msp.Z / 1000).ToString("F4");

				table.AddRow(datas);
			}

			return table.ToString();
		}
		/// <summary>
		/// This is the height-only form of the per-iteration table. It has four columns and skips
		/// control points the same way.
		/// </summary>
		private string DisplayIntorationdZ(List<BaseApproximateValue> Msps, Matrix<double> Fstdx, Matrix<double> dx, int thisIntertionTime)
		{
			ConsoleTable table = new ConsoleTable(Msps.Count, 4);
			table.SetTitle(FormatHelper.GetWord("The_elevation_and_correction_values_of_each_point_in_the_th_iteration_format",thisIntertionTime));
			table.SetColumns(new string[] {
				FormatHelper.GetWord("PointName"),FormatHelper.GetWord("First_iteration_dZ_mm"),FormatHelper.GetWord("Last_iteration_dZ_mm"),"Z+dZ(m)"
			});

			string[] datas = new string[4];
			int i = 0;
			foreach (var msp in Msps)
			{
				i = 0;
				if (msp.IsControlPoint)
				{
					continue;
				}

				datas[i++] = msp.POINT_NAME;

				
				if (msp.IndexOfZ != -1)
				{
					datas[i++] = Fstdx[msp.IndexOfZ, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfZ, 0].ToString("F1");

				}
				else
				{
					datas[i++] = " ";
					datas[i++] = " ";
				}

				// Unlike the other tables, the elevation cell is first padded by SetString to
				// LogColumnWidth.
				datas[i++] =SetString( (msp.Z / 1000).ToString("F4"));

				table.AddRow(datas);
			}

			return table.ToString();
		}
		/// <summary>
		/// This is the planar form of the per-iteration table. It has seven columns with N and E
		/// only and follows the same skipping and blanking rules.
		/// </summary>
		private string DisplayIntorationdNE(List<BaseApproximateValue> Msps, Matrix<double> Fstdx, Matrix<double> dx, int thisIntertionTime)
		{
			var stations = Msps.Where(p => p.IsStation).Count();
			ConsoleTable table = new ConsoleTable(Msps.Count, 7);
            table.SetTitle(FormatHelper.GetWord("Plane_coordinates_and_corrections_of_each_point_in_the_iteration_format",thisIntertionTime));
			table.SetColumns(new string[] {
				FormatHelper.GetWord("PointName"),FormatHelper.GetWord("First_iteration_dN_mm"),FormatHelper.GetWord("First_iteration_dE_mm"),FormatHelper.GetWord("Last_iteration_dN_mm"),FormatHelper.GetWord("Last_iteration_dE_mm") ,"N+dN(m)","E+dE(m)"
			});

			string[] datas = new string[7];
			int i = 0;
			foreach (var msp in Msps)
			{
				i = 0;
				if (msp.IsControlPoint)
				{
					continue;
				}

				datas[i++] = msp.POINT_NAME;

				if (msp.IndexOfX != -1)
				{
					datas[i++] = Fstdx[msp.IndexOfX, 0].ToString("F1");
					datas[i++] = Fstdx[msp.IndexOfY, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfX, 0].ToString("F1");
					datas[i++] = dx[msp.IndexOfY, 0].ToString("F1");

				}
				else
				{
					datas[i++] = " ";
					datas[i++] = " ";
					datas[i++] = " ";
					datas[i++] = " ";
				}
				
				datas[i++] = (msp.N / 1000).ToString("F4");
				datas[i++] = (msp.E / 1000).ToString("F4");

				table.AddRow(datas);
			}

			return table.ToString();
		}

		/// <summary>
		/// Pads any value to the shared LogColumnWidth by passing it to FormatHelper.SetString.
		/// </summary>
		public static string SetString(object obj)
		{
			return FormatHelper.SetString(obj, LogColumnWidth);
		}

		/// <summary>
		/// Prints a matrix to the console, one line per row. Each element is formatted to three
		/// decimals, padded by SetString and joined with single spaces.
		/// </summary>
		void DisMatrix(Matrix<double> m)
		{
			for (int i = 0; i < m.RowCount; i++)
			{
				string[] rows = new string[m.ColumnCount];
				for (int j = 0; j < m.ColumnCount; j++)
				{
					rows[j] = SetString(m[i, j].ToString("F3"));
				}

				Console.WriteLine(string.Join(" ",rows));
			}
		}
	}
}

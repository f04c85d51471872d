/*
 * Map control for defining sections, each drawn as a pair of N' and E' axis arrows over the study
 * points. Refresh draws every study point and section from SetSectionBLL, and the public commands
 * let the user pick, move, delete and redraw sections. Point shapes and labels are kept in
 * dictionaries keyed by point name, so a section can recolor its member points. sectionAsixes ties
 * each section's drawn lines and labels back to its Section, so a map selection can become
 * SelectedSection. Picked positions snap to a study point within 0.5 units. SetSectionBLL must be
 * set before Refresh or any command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using QuariLor;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using System.Windows.Shapes;
using VELVIVIK.Page.Map;
using ui = VELVIVIK.Page.Map;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.SetSection
{
    /// <summary>
    /// Uc_SetSection.xaml 的交互逻辑
    /// </summary>
    public partial class Uc_SetSectionByCad : UserControl, ISetSectionByCad
    {

        private MySectionAsix selectedSection;
        /// <summary>
        /// Both dictionaries hold at most one entry per point name; a later point with a duplicate
        /// name is not drawn again.
        /// </summary>
        private Dictionary<string, Shape> Points { get; } = new Dictionary<string, Shape>();
        private Dictionary<string, TextBlock> PointNames { get; } = new Dictionary<string, TextBlock>();
        private List<MySectionAsix> sectionAsixes { get; } = new List<MySectionAsix>();
        /// <summary>
        /// Fill restored to a point when the section that colored it is deleted.
        /// </summary>
        public static Brush SpDefaultColor = new SolidColorBrush(Colors.Orange);
        public Uc_SetSectionByCad()
        {
            InitializeComponent();
            // Map selections are turned into SelectedSection through the lines and labels held in
            // sectionAsixes.
            map.SelectionChanged += Map_SelectionChanged;
            PlugIn plg = new PlugIn("/T-MOS-DATA;component/Frm/SetSection/#iconfont", "\ue67b", () =>
              {

              }, "pack://application:,,,/");
            map.AddPlugIn(plg);
        }

        private void Map_SelectionChanged(List<FrameworkElement> obj)
        {
            foreach (FrameworkElement s in obj)
            {
                // The first selected element that belongs to any section wins. If nothing selected
                // belongs to a section, the current selection is kept.
                MySectionAsix axis = sectionAsixes.Find(ss => ss.Axis.Contains(s) || ss.TextBlocks.Contains(s));
                if (axis != null)
                {
                    SelectedSection = axis;
                    break;
                }
            }
        }

        public TMOS_BLL.DataBrowseBLL.SetSectionBLL SetSectionBLL
        {
            get;set;
        }

        public void Refresh(double PointDisplayWidth = 0.8)
        {
            // Does nothing while the control is hidden. If map.Initial rejects the point list, the
            // map stays cleared and nothing is drawn.
            if (!IsVisible) { return; }
            map.ClearAll();
            if (!map.Initial(SetSectionBLL.StudyPoints.ToList<ICoordinate>())) { return; }
            sectionAsixes.Clear();
            Points.Clear();
            PointNames.Clear();
            foreach (StudyPoint point in SetSectionBLL.StudyPoints)
            {
                // Control points are drawn as crosses, and all other points as rectangles, each
                // with a black name label.
                if (!Points.ContainsKey(point.POINT_NAME))
                {
                    //却定点的类型
                    Shape p = map.DrawPoint(point.E, point.N, null,point.IsControlPoint?ui.ShapeType.Cross:ShapeType.Rectangle);
                    TextBlock txt = map.DrawText(point.E, point.N, point.POINT_NAME, Brushes.Black);
                    if (!Points.ContainsKey(point.POINT_NAME)) { Points.Add(point.POINT_NAME, p); }
                    if (!PointNames.ContainsKey(point.POINT_NAME)) { PointNames.Add(point.POINT_NAME, txt); }
                }
            }
            // Sections are drawn after the points, so DrawSection can find their member points in
            // Points and recolor them.
            foreach (Section section in SetSectionBLL.SectionList)
            {
                DrawSection(section);
            }
            // Leaves the map in single-selection mouse mode, which feeds Map_SelectionChanged.
            map.ExecuteCmd(new GetMousePositionCommand(map) { IsMulSelection = false });
        }

        /// <summary>
        /// The setter unhighlights the old section, highlights the new one, and pushes it into
        /// SetSectionBLL.SelectSection. Setting null does not clear the BLL's selection.
        /// </summary>
        private MySectionAsix SelectedSection
        {
            get { return selectedSection; }
            set {
                if (selectedSection != null)
                {
                    selectedSection.UnChoose();
                }
                if (value != null)
                {
                    value.Choose();
                    SetSectionBLL.SelectSection = value.Section;
                }
                selectedSection = value;
            }
        }

        /// <summary>
        /// 绘制断面
        /// </summary>
        /// <param name="section"></param>
        private void DrawSection(Section section)
        {
            // Seeding with the section's list index gives each index the same color on every
            // redraw.
            Random rnd = new Random(SetSectionBLL.SectionList.IndexOf(section));
            Color color = Color.FromRgb((byte)rnd.Next(0, 255), (byte)rnd.Next(0, 255), (byte)rnd.Next(0, 255));
            SolidColorBrush secBrush = new SolidColorBrush(color);
            // The E' arrow runs from the begin point to this computed X-axis point, and the N'
            // arrow from begin to end.
            Coordinate xaxismove = TMOS_BLL.DataBrowseBLL.SectionEx.GetCoordinateOfXAxis(section);
            Line[] linesofaxis = map.DrawArrow(section.BeginE, section.BeginN, section.EndE, section.EndN, color);
            Line[] linesofeaxis = map.DrawArrow(section.BeginE, section.BeginN, xaxismove.E, xaxismove.N, color);

            TextBlock text = map.DrawText(section.EndE, section.EndN, "N'", secBrush);
            TextBlock textE = map.DrawText(xaxismove.E, xaxismove.N, "E'", secBrush);
            TextBlock txt = map.DrawText(section.BeginE, section.BeginN, section.NAME, secBrush);
            MySectionAsix axis = new MySectionAsix() { Section = section };
            axis.Axis.AddRange(linesofaxis);
            axis.Axis.AddRange(linesofeaxis);
            axis.TextBlocks.Add(text);
            axis.TextBlocks.Add(textE);
            axis.TextBlocks.Add(txt);
            // Member points not yet drawn on the map are skipped.
            foreach (StudyPoint point in section.StudyPoints)
            {

                if (Points.ContainsKey(point.POINT_NAME))
                {
                    Points[point.POINT_NAME].Fill = secBrush;
                    PointNames[point.POINT_NAME].Foreground = secBrush;
                }

            }
            sectionAsixes.Add(axis);
        }

        /// <summary>
        /// 拾取两个点建立格网坐标系统
        /// </summary>
        public void PickUpSection()
        {
            // The match-range circle is drawn only when auto-matching is on and MatchDis is
            // positive.
            map.ExecuteCmd(new DrawNEAxisCommand(map) {
                MatchRange= SetSectionBLL.MatchDis,
                IsDrawMatchRange= SetSectionBLL.AutoMatchSp&&SetSectionBLL.MatchDis>0,
                IsPickUpEAxis= SetSectionBLL.PickXAxis,
                FinishCmdCallBack = (p1, p2) =>
                {
                    // Each picked point snaps to the nearest study point within 0.5 units. The
                    // section name becomes "start_end" only when both picks snapped.
                    ICoordinate start = getNearestPoint(p1);
                    ICoordinate end = getNearestPoint(p2);
                    SetSectionBLL.StartName = (start == null ? string.Empty : (start as StudyPoint).POINT_NAME);
                    SetSectionBLL.EndName = (end == null ? string.Empty : (end as StudyPoint).POINT_NAME);
                    if (start != null && end != null) { SetSectionBLL.SectionName = (start as StudyPoint).POINT_NAME + "_" + (end as StudyPoint).POINT_NAME; }
                    // An unsnapped pick falls back to its raw map coordinate.
                    start = start ?? p1;
                    end = end ?? p2;
                    // Add takes N before E. On success, the newly added section is the last entry
                    // in SectionList and is drawn.
                    if (SetSectionBLL.Add(start.N, start.E, end.N, end.E)) { DrawSection(SetSectionBLL.SectionList[SetSectionBLL.SectionList.Count - 1]); }
                }
            });
        }

        private StudyPoint getNearestPoint(ICoordinate coordinate)
        {
            double dis = double.MaxValue;
            StudyPoint res = null;
            foreach (StudyPoint point in SetSectionBLL.StudyPoints)
            {
                double subN = point.N - coordinate.N;
                double subE = point.E - coordinate.E;
                double diss = Math.Sqrt(subN * subN + subE * subE);
                // A point counts only if it is closer than 0.5. With none in range the result is
                // null, and callers use the raw coordinate.
                if (diss <dis && diss <0.5)
                {
                    dis = diss;
                    res = point;
                }
            }
            return res;
        }

        /// <summary>
        /// 删除格网坐标系
        /// </summary>
        public void DeleteSection()
        {
            // Removes the section's drawn lines and labels, and resets its member points' fill to
            // SpDefaultColor. Then it deletes the section in the BLL and clears the selection.
            if (SelectedSection != null)
            {
                SelectedSection.Axis.ForEach(a => map.Remove(a));
                SelectedSection.TextBlocks.ForEach(a => map.Remove(a));
                foreach (StudyPoint point in SelectedSection.Section.StudyPoints)
                {
                    if (Points.ContainsKey(point.POINT_NAME)) { Points[point.POINT_NAME].Fill = SpDefaultColor; }
                }
                SetSectionBLL.Delete(SelectedSection.Section);
                SelectedSection = null;
            }
        }

        /// <summary>
        /// Draws only points whose names are not already on the map, keeping both dictionaries in
        /// step.
        /// </summary>
        public void AppendMoreStudyPoints(List<StudyPoint> studyPoints)
        {
            foreach (StudyPoint point in studyPoints)
            {
                if (!Points.ContainsKey(point.POINT_NAME))
                {
                    //却定点的类型
                    Shape shape = map.DrawPoint(point.E, point.N, null,point.IsControlPoint?ui.ShapeType.Cross:ShapeType.Rectangle);
                    TextBlock txt = map.DrawText(point.E, point.N, point.POINT_NAME, Brushes.Black);
                    PointNames.Add(point.POINT_NAME, txt);
                    Points.Add(point.POINT_NAME, shape);
                }
            }
        }

        public void CallRuler()
        {
            map.ExecuteCmd(new RulerCommand(map));
        }

        /// <summary>
        /// 移动断面
        /// </summary>
        public void MoveSection()
        {
            if (SelectedSection == null) { return; }
            map.ExecuteCmd(new MoveSectionCommand(map, SelectedSection) {
                OnFinishCommandCallBack = (start, end) => {
                    // The shift is the difference between the snapped start and end. For example,
                    // a start snapped to N 100, E 50 and an end at N 103, E 54 give dN 3 and dE 4.
                    ICoordinate startbase = getNearestPoint(start) ?? (ICoordinate)start;
                    ICoordinate endbase = getNearestPoint(end) ?? (ICoordinate)end;
                    if (SetSectionBLL.MoveSection(endbase.N - startbase.N, endbase.E - startbase.E)) { ReDrawSection(SetSectionBLL.SelectSection); }
                    // The selection is cleared here and in the BLL after every move, whether or
                    // not MoveSection succeeded.
                    SelectedSection = null;
                    SetSectionBLL.SelectSection = null;
                }
            });
        }
        /// <summary>
        /// 导出Dwg
        /// </summary>
        public void OuputDwg()
        {

        }

        /// <summary>
        /// 重绘断面
        /// </summary>
        /// <param name="section"></param>
        public void ReDrawSection(Section section)
        {
            // Drops the old drawing and its entry, if any, before DrawSection adds a fresh entry.
            // This keeps one entry per section.
            MySectionAsix axis = sectionAsixes.Find(s => s.Section == section);
            if (axis != null)
            {
                axis.Axis.ForEach(a => map.Remove(a));
                axis.TextBlocks.ForEach(a => map.Remove(a));
                sectionAsixes.Remove(axis);
            }
            DrawSection(section);
        }
    }
}

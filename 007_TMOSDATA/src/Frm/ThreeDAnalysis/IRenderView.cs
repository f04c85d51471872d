/*
 * Declares the contract between the 3D analysis window and its renderer: zooming, point display
 * and selection mode, highlighting, and drawing of fitted geometry, arrows and support shapes. The
 * window only drives drawing through these members, and picked points come back through
 * GetPointEvent.
 */
using QuariLor;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 三维渲染视图：what the 3D analysis window (Frm_Main) draws and asks of its renderer
    /// (HelixRender).
    /// </summary>
    public interface IRenderView : IRender
    {
        /// <summary>
        /// Raised with the sending view and an array of doubles.
        /// </summary>
        event Action<IRenderView, double[]> GetPointEvent;
        double matchRange { get; set; }
        double MaxArrowLenght { get; set; }
        void ZoomExtents();
        void Zoom(ThreeDPointGroup s);
        void SetCursor(Cursor cursor);
        void Remove(object shape);
        void SetPointsDisplay(IEnumerable<StudyPoint> studyPoints);
        void UseSelectMode(IEnumerable<StudyPoint> selectableSps);
        void ExitSelectMode();
        void HightLightPoint(Point3D coordinate);
        void HighLineSectionThreeD(SectionThreeD sectionThreeD);
        void HighLineConvergenceLine(ConvergenceMate convergence);
        void DrawConvergenceLinesLine(ConvergenceMate cv);
        void DrawProjectLine(SectionThreeD p);
        void DrawPlane(Plane plane);
        void DrawLine(FitLineResult l);
        void DrawEllipse(Ellipse3D ellipse);
        void DrawTunnel(Coordinate centerP1, Coordinate centerP2, double Radius);
        int GetHaveDrawedTunnel();
        /// <summary>
        /// The function takes two coordinates and returns the fitted Z. row and column default to
        /// 90 when callers pass nothing.
        /// </summary>
        void DrawSurface(IEnumerable<ICoordinate> coordinates, Func<double, double, double> getFitingZFunc, int row = 90, int column = 90);
        void DrawGrid(IEnumerable<Point3D> point3Ds);
        void RemoveGrid();
        void DrawPointOnGround(StudyPoint point);
        void DrawArrow(ICoordinate p1, ICoordinate p2, Color brush);
        void UpdateArrows();
        /// <summary>
        /// The overload with no arguments and this overload both refresh arrows; this one is given
        /// the vectors explicitly.
        /// </summary>
        void UpdateArrows(IEnumerable<CoordinateVector> cvs);
        void UpdateArrowVisibility(IEnumerable<StudyPoint> studyPoints);
        void RemoveArrows();
        void DrawSupportLine(Point3D p1, Point3D p2, Color brush);
        object DrawSupportPoint(Point3D point, Brush brush);
        void DrawSupportText(Point3D point, string txt, Brush brush);
        /// <summary>
        /// The return type is nullable, so callers must handle null.
        /// </summary>
        Point3D? GetNearestSupportPoint(Point3D pickP);
        /// <summary>
        /// Generic over the geometry type, so any support shape can be passed without a cast.
        /// </summary>
        void RemoveSupportLine<T>(T geo);
        void RmoveSupportLinesWhereIsNot<G>();
        void ClearSupportShape();
    }
}

/*
 * Converts between map coordinates and screen pixel coordinates for a map view, in a 3D form and a
 * 2D form. ScreenMap3DParmeties centres the points on their mean and rotates them with an
 * accumulated 4x4 matrix. It then applies a perspective divide and a 3x3 screen matrix, which a
 * FourParmeterTool fit sets up and each wheel zoom multiplies further. ScreenMapParmeties keeps
 * the fitted FourParmeterTool model plus a running zoom factor and pan offset: a screen point is
 * the base conversion scaled by zoom and shifted by the summed offsets, and GetMapPoint undoes
 * both in reverse order. Both classes need initialising before their conversions mean anything,
 * and the 2D class returns points unchanged until then.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.CoorConvert
{
    public class ScreenMap3DParmeties
    {
        //MathNet.Numerics.LinearAlgebra
        Matrix<double> TransMatrix { get; set; }
        /// <summary>
        /// 3x3 homogeneous 2D transform applied after the perspective divide; InitialSwitchMatrix
        /// rebuilds it, and each OnMouseWheel call premultiplies a scale about the cursor onto it.
        /// </summary>
        Matrix<double> SwitchMatrix { get; set; }
        /// <summary>
        /// 4x4 rotation built up by the RotateAround methods; each new rotation is premultiplied,
        /// so it acts after the earlier ones on the already rotated points.
        /// </summary>
        Matrix<double> RotateMatrix { get; set; }
        /// <summary>
        /// Perspective depth: GetScreenPoint divides x and y by 1 - Z/ProjectDis, so for ProjectDis
        /// 5000 a point with Z 2500 is drawn twice as far from the centre.
        /// </summary>
        public double ProjectDis { get; private set; }
        public ScreenMap3DParmeties()
        {
            // Identity start values let GetScreenPoint run before any rotation or zoom;
            // TransMatrix has no value until inital runs.
            RotateMatrix = Matrix<double>.Build.SparseIdentity(4,4);
            SwitchMatrix = Matrix<double>.Build.SparseIdentity(3, 3);
        }
        private double intialWidth { get; set; }
        private double intialHeight { get; set; }
        /// <summary>
        /// Each Initial call appends to this list, so it grows across repeated initialisations.
        /// </summary>
        List<XYZ> initialMapPoints { get; } = new List<XYZ>();
        /// <summary>
        /// Records the points and screen size, then fits the view; returns false for fewer than two
        /// points, though the fields are still updated.
        /// </summary>
        public bool Initial(IEnumerable<XYZ> mapPoints, double screenAcutalWidth, double screenAcutalHeight)
        {
            initialMapPoints.AddRange(mapPoints);
            intialWidth = screenAcutalWidth;
            intialHeight = screenAcutalHeight;
            return inital(mapPoints, screenAcutalWidth, screenAcutalHeight);
        }
        bool inital(IEnumerable<XYZ> mapPoints, double screenAcutalWidth, double screenAcutalHeight)
        {
            // At least two points are needed for an extent and for the four-parameter fit.
            if (mapPoints.Count() < 2) return false;
            var mapPointsWidth = mapPoints.Max(s => s.X) - mapPoints.Min(s => s.X);
            var mapPointsHieght = mapPoints.Max(s => s.Y) - mapPoints.Min(s => s.Y);
            var mapPointsZHeight = mapPoints.Max(s => s.Z) - mapPoints.Min(s => s.Z);
            // Depth uses the larger of the XY diagonal and the Z range: X spanning 30, Y 40 and Z
            // 10 gives a diagonal of 50, so ProjectDis becomes 5000.
            var mapPointsLenght = Math.Sqrt(mapPointsWidth * mapPointsWidth + mapPointsHieght * mapPointsHieght);
            mapPointsLenght = mapPointsLenght > mapPointsZHeight ? mapPointsLenght : mapPointsZHeight;
            ProjectDis = 100 * mapPointsLenght;
            // Translation that moves the mean of the points to the origin, so rotations turn the
            // model about its centre.
            TransMatrix = Matrix<double>.Build.Sparse(4, 4);
            TransMatrix[0, 0] = 1;
            TransMatrix[0, 1] = 0;
            TransMatrix[0, 2] = 0;
            TransMatrix[0, 3] = -mapPoints.Average(s => s.X);
            TransMatrix[1, 0] = 0;
            TransMatrix[1, 1] = 1;
            TransMatrix[1, 2] = 0;
            TransMatrix[1, 3] = -mapPoints.Average(s => s.Y);
            TransMatrix[2, 0] = 0;
            TransMatrix[2, 1] = 0;
            TransMatrix[2, 2] = 1;
            TransMatrix[2, 3] = -mapPoints.Average(s => s.Z);
            TransMatrix[3, 0] = 0;
            TransMatrix[3, 1] = 0;
            TransMatrix[3, 2] = 0;
            TransMatrix[3, 3] = 1;
            //坐标系要改变在屏幕上显示为正常
            InitialSwitchMatrix(mapPoints, screenAcutalWidth, screenAcutalHeight);
            // Delta -120 gives n = 1/1.2, about 0.83, shrinking the fitted view about the screen
            // centre by that factor.
            OnMouseWheel(-120, screenAcutalWidth / 2, screenAcutalHeight / 2);
            return true;
        }
        /// <summary>
        /// Builds SwitchMatrix from a four-parameter fit between the projected points and the
        /// screen, followed by a shift and a vertical flip.
        /// </summary>
        void InitialSwitchMatrix(IEnumerable<XYZ> mapPoints,double screenWidth,double screenHeight)
        {
            // Reset to identity so the GetScreenPoint calls below return raw projected
            // coordinates, not ones already mapped by an earlier fit or zoom.
            SwitchMatrix = Matrix<double>.Build.SparseIdentity(3, 3);
            var screenPoints = new List<XYZ>();
            foreach (var pt in mapPoints)
            {
                var p = GetScreenPoint(pt);
                screenPoints.Add(new XYZ(p[0], p[1], 0));
            }
            var model = FourParmeterTool.GetScreenParmeties(screenWidth,
                screenHeight,
                screenPoints.Select(s=>new XY(s.X,s.Y)).ToList());
            // Rows [c, -d, a] and [d, c, b] form a 2D similarity: (c, d) scales and rotates, (a,
            // b) translates.
            SwitchMatrix[0, 0] = model.MapToScreenFourParmeties.c;
            SwitchMatrix[0, 1] = -model.MapToScreenFourParmeties.d;
            SwitchMatrix[0, 2] = model.MapToScreenFourParmeties.a;
            SwitchMatrix[1, 0] = model.MapToScreenFourParmeties.d;
            SwitchMatrix[1, 1] = model.MapToScreenFourParmeties.c;
            SwitchMatrix[1, 2] = model.MapToScreenFourParmeties.b;
            SwitchMatrix[2, 0] = 0;
            SwitchMatrix[2, 1] = 0;
            SwitchMatrix[2, 2] = 1;
            var tempMatrix = Matrix<double>.Build.Sparse(3, 3);
            tempMatrix[0, 0] = 1;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = model.ScreenMapPositionX;
            tempMatrix[1, 0] = 0;
            tempMatrix[1, 1] = 1;
            tempMatrix[1, 2] = model.ScreenMapPositionY;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = 1;
            // Premultiplying applies the shift by ScreenMapPositionX/Y after the similarity.
            SwitchMatrix = tempMatrix * SwitchMatrix;
            tempMatrix[0, 0] = 1;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = 0;
            tempMatrix[1, 0] = 0;
            // Negates y and adds ScreenMapWidth, flipping the vertical axis as the last step;
            // tempMatrix is reused, so every entry is rewritten.
            tempMatrix[1, 1] = -1;
            tempMatrix[1, 2] = model.ScreenMapWidth;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = 1;
            SwitchMatrix = tempMatrix * SwitchMatrix;
        }
        /// <summary>
        /// Projects a map point: homogeneous column, centring then rotation, perspective divide,
        /// then SwitchMatrix; returns [x, y] in screen units.
        /// </summary>
        public double[] GetScreenPoint(XYZ mapPoint)
        {
            var mapPointMatrix = Matrix<double>.Build.Sparse(4,1);
            mapPointMatrix[0, 0] = mapPoint.X;
            mapPointMatrix[1, 0] = mapPoint.Y;
            mapPointMatrix[2, 0] = mapPoint.Z;
            mapPointMatrix[3, 0] = 1;
            mapPointMatrix=RotateMatrix* TransMatrix * mapPointMatrix;
            var screenPointMatrix = Matrix<double>.Build.Sparse(3, 1);
            // The divisor uses mapPoint.Z as given, before centring and rotation; Z equal to
            // ProjectDis divides by zero.
            screenPointMatrix[0, 0] = mapPointMatrix[0, 0] * 1 / (1 - mapPoint.Z / ProjectDis);
            screenPointMatrix[1, 0] = mapPointMatrix[1, 0] * 1 / (1 - mapPoint.Z / ProjectDis);
            screenPointMatrix[2, 0] = 1;
            screenPointMatrix = SwitchMatrix * screenPointMatrix;
            var X = screenPointMatrix[0, 0];
            var Y = screenPointMatrix[1, 0];
            return new double[] { X, Y };
        }
        /// <summary>
        /// Running sum of degrees passed to RotateAroundYAxis; only TopView resets it.
        /// </summary>
        public double YTotalRotate { get; private set; }
        public void RotateAroundYAxis(double angle)
        {
            YTotalRotate += angle;
            // Degrees to radians, then the standard rotation about Y, premultiplied so it acts
            // after earlier rotations.
            var angle_i = angle / 180 * Math.PI;
            var sinreta = Math.Sin(angle_i);
            var cosreta = Math.Cos(angle_i);
            var tempMatrix = Matrix<double>.Build.Sparse(4, 4);
            tempMatrix[0, 0] = cosreta;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = sinreta;
            tempMatrix[0, 3] = 0;
            tempMatrix[1, 0] = 0;
            tempMatrix[1, 1] = 1;
            tempMatrix[1, 2] = 0;
            tempMatrix[1, 3] = 0;
            tempMatrix[2, 0] = -sinreta;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = cosreta;
            tempMatrix[2, 3] = 0;
            tempMatrix[3, 0] = 0;
            tempMatrix[3, 1] = 0;
            tempMatrix[3, 2] = 0;
            tempMatrix[3, 3] = 1;
            RotateMatrix = tempMatrix * RotateMatrix;
        }
        /// <summary>
        /// Starts from the top view, applies the front view's -90 degree X rotation, then turns -90
        /// degrees about Y; TopView runs again inside FrontView.
        /// </summary>
        public void RightView()
        {
            TopView();
            FrontView();
            RotateAroundYAxis(-90);
        }
        /// <summary>
        /// Resets to the top view, then tilts -90 degrees about X, leaving XTotalRotate at -90.
        /// </summary>
        public void FrontView()
        {
            TopView();
            RotateAroundXAxis(-90);
        }
        /// <summary>
        /// Replaces RotateMatrix with the identity and zeroes both rotation totals, discarding
        /// every earlier rotation including any about Z.
        /// </summary>
        public void TopView()
        {
            YTotalRotate = 0;
            XTotalRotate = 0;
            var tempMatrix = Matrix<double>.Build.Sparse(4, 4);
            tempMatrix[0, 0] = 1;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = 0;
            tempMatrix[0, 3] = 0;
            tempMatrix[1, 0] = 0;
            tempMatrix[1, 1] = 1;
            tempMatrix[1, 2] = 0;
            tempMatrix[1, 3] = 0;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = 1;
            tempMatrix[2, 3] = 0;
            tempMatrix[3, 0] = 0;
            tempMatrix[3, 1] = 0;
            tempMatrix[3, 2] = 0;
            tempMatrix[3, 3] = 1;
            RotateMatrix = tempMatrix;
        }
        public double XTotalRotate { get; private set; }
        public void RotateAroundXAxis(double angle)
        {
            XTotalRotate += angle;
            var angle_i = angle / 180 * Math.PI;
            var sinreta = Math.Sin(angle_i);
            var cosreta = Math.Cos(angle_i);
            var tempMatrix = Matrix<double>.Build.Sparse(4, 4);
            tempMatrix[0, 0] = 1;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = 0;
            tempMatrix[0, 3] = 0;
            tempMatrix[1, 0] = 0;
            tempMatrix[1, 1] = cosreta;
            tempMatrix[1, 2] = -sinreta;
            tempMatrix[1, 3] = 0;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = sinreta;
            tempMatrix[2, 2] = cosreta;
            tempMatrix[2, 3] = 0;
            tempMatrix[3, 0] = 0;
            tempMatrix[3, 1] = 0;
            tempMatrix[3, 2] = 0;
            tempMatrix[3, 3] = 1;
            RotateMatrix = tempMatrix * RotateMatrix;
        }
        /// <summary>
        /// Rotates in the screen plane about Z; unlike the X and Y rotations it updates no running
        /// total.
        /// </summary>
        public void RotateAroundZAxis(double angle)
        {
            var angle_i = angle / 180 * Math.PI;
            var sinreta = Math.Sin(angle_i);
            var cosreta = Math.Cos(angle_i);
            var tempMatrix = Matrix<double>.Build.Sparse(4, 4);
            tempMatrix[0, 0] = cosreta;
            tempMatrix[0, 1] = -sinreta;
            tempMatrix[0, 2] = 0;
            tempMatrix[0, 3] = 0;
            tempMatrix[1, 0] = sinreta;
            tempMatrix[1, 1] = cosreta;
            tempMatrix[1, 2] = 0;
            tempMatrix[1, 3] = 0;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = 1;
            tempMatrix[2, 3] = 0;
            tempMatrix[3, 0] = 0;
            tempMatrix[3, 1] = 0;
            tempMatrix[3, 2] = 0;
            tempMatrix[3, 3] = 1;
            RotateMatrix = tempMatrix * RotateMatrix;
        }
        /// <summary>
        /// Zooms about the cursor: n = Delta/120 * 1.2, and a negative n becomes 1/|n|, so Delta
        /// 120 gives 1.2 and Delta -120 about 0.83.
        /// </summary>
        public void OnMouseWheel(double Delta, double xOfMapCtrl, double yOfMapCtrl)
        {
            var n = Delta / 120 * 1.2;
            if (n < 0)
            {
                n = 1 / Math.Abs(n);
            }
            // Offsets keep the cursor fixed, since n*c + (1 - n)*c = c; with n = 1.2 and cursor
            // (400, 300), dx = -80 and dy = -60.
            double dx = -1 * n * xOfMapCtrl + xOfMapCtrl;
            double dy = -1 * n * yOfMapCtrl + yOfMapCtrl;
            var tempMatrix = Matrix<double>.Build.Sparse(3, 3);
            tempMatrix[0, 0] = n;
            tempMatrix[0, 1] = 0;
            tempMatrix[0, 2] = dx;
            tempMatrix[1, 0] = 0;
            tempMatrix[1, 1] = n;
            tempMatrix[1, 2] = dy;
            tempMatrix[2, 0] = 0;
            tempMatrix[2, 1] = 0;
            tempMatrix[2, 2] = 1;
            // Premultiplied so the zoom applies after the existing screen mapping and earlier
            // zooms.
            SwitchMatrix = tempMatrix * SwitchMatrix;
        }
        /// <summary>
        /// Changes the perspective depth, ignoring any step that would make it negative; zero is
        /// still accepted.
        /// </summary>
        public void ProjectDistanceAdd(double dDis)
        {
            var temp = ProjectDis + dDis;
            if (temp < 0)
            {
                return;
            }
            else ProjectDis = temp;
        }
    }
    //地图到屏幕坐标系转换
    [System.ComponentModel.Description("用于纪录屏幕地图放大、缩小、平移参数的类，用于屏幕坐标转地图坐标，或者地图坐标转屏幕坐标")]
    public class ScreenMapParmeties
    {
        public readonly double MouseWheelUnit;
        public const double DefaultDelta= 144;
        public ScreenMapParmeties(double mouseWheelUnit=120)
        {
            MouseWheelUnit = mouseWheelUnit;
        }
        /// <summary>
        /// 地图到屏幕的转换
        /// </summary>
        MapToScreenParmeties mapToScreenParmeties;
        /// <summary>
        /// Screen offset summed from zooms and pans; GetScreenPoint adds it after scaling by zoom.
        /// </summary>
        public double dxSum { get; private set; } = 0;
        public double dySum { get; private set; } = 0;
        /// <summary>
        /// Product of every zoom factor since the last initialisation.
        /// </summary>
        public double zoom { get; private set; } = 1;
        public double newestZoom { get; private set; } = 1;//最近屏幕地图放大的倍数，用于调整最近矢量图生成实体时的大小
        /// <summary>
        /// Snapshot of zoomOfGphLenght taken by ReZoom before it re-fits; initial does not reset
        /// it, so GetOriginalGraphLenght keeps dividing by it afterwards.
        /// </summary>
        public double zoomOfGphLenghtBeforeReZoom { get; private set; } = 1;
        /// <summary>
        /// Product of damped zoom factors: each step contributes 1 + (n - 1)/2, so a factor 1.2
        /// adds 1.1 and 0.5 adds 0.75.
        /// </summary>
        public double zoomOfGphLenght { get; private set; } = 1;
        readonly double GphLenghtSlowDowmTime = 2;
        double newestGphLenghtZoom => 1 + (newestZoom - 1) / GphLenghtSlowDowmTime;
        //鼠标中键缩放的参数
        public double mouseWheeldX { get; private set; } = 0;
        /// <summary>
        /// With mouseWheeldX, holds the offset of the most recent wheel step only, read by
        /// GetPointCauseByMouseWheel.
        /// </summary>
        public double mouseWheeldY { get; private set; } = 0;
        //鼠标拖动的参数
        public double mouseMovedX { get; private set; } = 0;
        /// <summary>
        /// With mouseMovedX, holds the most recent pan only, read by GetPointCauseByMouseMove.
        /// </summary>
        public double mouseMovedY { get; private set; } = 0;
        /// <summary>
        /// 屏幕参数初始化，获取参数时应先进行初始化
        /// </summary>
        /// <param name="mapPoints"></param>
        /// <param name="screenAcutalWidth">屏幕实际宽度的像素</param>
        /// <param name="screenAcutalHeight">屏幕实际高度的像素</param>
        /// <returns></returns>
        bool initial(IEnumerable<IXY> mapPoints,double screenAcutalWidth,double screenAcutalHeight,double screenPadding=0)
        {
            // Rejects a zero screen size and an empty point set before any state is touched.
            if (screenAcutalHeight == 0 || screenAcutalWidth == 0) return false;
            if (mapPoints.Count() == 0) return false;
            var mapPointsList = new List<IXY>(mapPoints);
            // One point yields a screen-sized box around it: (10, 20) on 800x600 adds (410, 320),
            // (-390, -280), (-390, 320) and (410, -280).
            if (mapPoints.Count() < 2)
            {
                //当初始化的元素数量小于2时，以原元素点为中心造一个屏幕大小的框
                var pt=mapPointsList[0];
                double mapPtX = pt.X;
                double mapPtY = pt.Y;
                double mapWidth = screenAcutalWidth / 2;
                double mapHeight = screenAcutalHeight / 2;
                mapPointsList.Add(new XY(mapPtX + mapWidth, mapPtY + mapHeight));
                mapPointsList.Add(new XY(mapPtX - mapWidth, mapPtY - mapHeight));
                mapPointsList.Add(new XY(mapPtX - mapWidth, mapPtY + mapHeight));
                mapPointsList.Add(new XY(mapPtX + mapWidth, mapPtY - mapHeight));
            }
            // Zoom and pan are cleared before the fit, so they stay cleared even if the fit throws
            // and false is returned; the previous fitted model then remains.
            dxSum = 0;
            dySum = 0;
            zoom = 1;
            zoomOfGphLenght = 1;
            newestZoom = 1;
            mouseWheeldX = 0;
            mouseWheeldY = 0;
            mouseMovedX = 0;
            mouseMovedY = 0;
            try
            {
                mapToScreenParmeties = FourParmeterTool.GetScreenParmeties(screenAcutalWidth, screenAcutalHeight, mapPointsList);
                if (screenPadding > 0)
                {
                    // Padding zooms out about the screen centre by the padded-to-full area ratio:
                    // 800x600 with padding 100 gives 700*500/480000, about 0.73.
                    onMouseWheel(screenAcutalWidth / 2, screenAcutalHeight / 2, ((screenAcutalWidth - screenPadding) * (screenAcutalHeight - screenPadding)) / (screenAcutalWidth * screenAcutalHeight));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public bool Initial(IEnumerable<IXY> mapPoints, double screenAcutalWidth, double screenAcutalHeight,double screenPadding=0 )
        {
            return initial(mapPoints, screenAcutalWidth, screenAcutalHeight, screenPadding);
        }
        //坐标转换
        /// <summary>
        /// 根据地图坐标获取屏幕坐标
        /// </summary>
        /// <param name="mapPointX"></param>
        /// <param name="mapPointY"></param>
        /// <returns></returns>
        public double[] GetScreenPoint(double mapPointX,double mapPointY)
        {
            // Before a successful Initial, screen and map coordinates are treated as identical.
            if (mapToScreenParmeties == null)
            {
                return new double[] { mapPointX, mapPointY };
            }
            else
            {
                double[] vs = FourParmeterTool.ConvertToScreenPoint(mapPointX,
                    mapPointY,
                    mapToScreenParmeties.ScreenMapWidth,
                    mapToScreenParmeties.ScreenMapPositionX,
                    mapToScreenParmeties.ScreenMapPositionY,
                    mapToScreenParmeties.MapToScreenFourParmeties);
                // Accumulated zoom first, then the summed offsets, on top of the base conversion.
                vs[0] = vs[0] * zoom + dxSum;
                vs[1] = vs[1] * zoom + dySum;
                return vs;
            }
        }
        /// <summary>
        /// 屏幕地图缩放时调用
        /// </summary>
        /// <param name="Delta"></param>
        /// <param name="xOfMapCtrl"></param>
        /// <param name="yOfMapCtrl"></param>
        public void OnMouseWheel(double Delta, double xOfMapCtrl, double yOfMapCtrl,double deltaDevide=144)
        {
            // Negative ratios are inverted: with the default divisor Delta 120 gives about 0.83,
            // Delta -120 gives 1.2, and Delta 144 gives 1, leaving zoom and offsets unchanged; NaN
            // comes only from 0/0.
            double n = Delta / deltaDevide;
            if (n < 0) n = 1 / Math.Abs(n);
            if (double.IsNaN(n)) return;
            else onMouseWheel(xOfMapCtrl, yOfMapCtrl, n);
        }
        void onMouseWheel(double xOfMapCtrl, double yOfMapCtrl, double n)
        {
            if (double.IsNaN(n)) return;
            /*
            * 缩放时，缩放中心的屏幕坐标不变
            * 列方程求上述情况下的缩放放大倍数
            */
            zoom = n * zoom;
            newestZoom = n;
            zoomOfGphLenght = newestGphLenghtZoom * zoomOfGphLenght;
            double dx = -1 * n * xOfMapCtrl + xOfMapCtrl;
            double dy = -1 * n * yOfMapCtrl + yOfMapCtrl;
            dxSum = dxSum * n + dx;
            dySum = dySum * n + dy;
            // Only this step's offsets are kept, overwriting the previous step's.
            mouseWheeldX = dx;
            mouseWheeldY = dy;
        }
        /// <summary>
        /// 尚没进行缩小的屏幕坐标转换
        /// </summary>
        /// <param name="screenPointX"></param>
        /// <param name="screenPointY"></param>
        /// <returns></returns>
        public double[] GetPointCauseByMouseWheel(double screenPointX,double screenPointY)
        {
            // Reapplies only the latest wheel step: with n 1.2 about (400, 300) the offsets are
            // (-80, -60), so (500, 300) maps to (520, 300).
            var n = newestZoom;
            double X = screenPointX;
            double Y = screenPointY;
            double xOfMapCtrl = mouseWheeldX;
            double yOfMapCtrl = mouseWheeldY;
            X = n * X + xOfMapCtrl;
            Y = n * Y + yOfMapCtrl;
            return new double[] { X, Y };
        }
        /// <summary>
        /// 地图拖动
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void OnMove(double dx,double dy)
        {
            dxSum += dx;
            dySum += dy;
            mouseMovedX = dx;
            mouseMovedY = dy;
        }
        /// <summary>
        /// 未进行拖动的屏幕坐标转换
        /// </summary>
        /// <param name="screenPointX"></param>
        /// <param name="screenPointY"></param>
        /// <returns></returns>
        public double[] GetPointCauseByMouseMove(double screenPointX,double screenPointY)
        {
            // Adds only the latest pan, not the summed offset.
            return new double[] { screenPointX + mouseMovedX, screenPointY + mouseMovedY };
        }
        public double[] rePositionToInitial(double screenPointX,double screenPointY)
        {
            // Inverse of the zoom and offset step in GetScreenPoint, giving coordinates in the
            // base fitted frame.
            double X =(screenPointX - dxSum) / zoom;
            double Y = (screenPointY - dySum) / zoom;
            return new double[] { X, Y };
        }
        public double GetOriginalGraphLenght(double currentLenght)
        {
            // Divides by the snapshot ReZoom takes; it is 1 until ReZoom first runs.
            var originalLenght = currentLenght / zoomOfGphLenghtBeforeReZoom;
            return originalLenght;
        }
        /// <summary>
        /// 简洁缩放屏幕坐标，以屏幕左下角位置为中心点,以逆时针方向返回重绘后的坐标
        /// </summary>
        /// <param name="screenPoints"></param>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        public List<IXY> ReZoom(List<IXY> screenPoints,double screenWidth,double screenHeight)
        {
            // Fewer than two points come back as is, with no state change.
            if (screenPoints.Count < 2)
            {
                return screenPoints;
            }
            else
            {
                // Taken before initial resets zoomOfGphLenght to 1.
                zoomOfGphLenghtBeforeReZoom = zoomOfGphLenght;
                //反算地图坐标
                var mapPoints = new List<IXY>();
                foreach (var pt in screenPoints)
                {
                    // Map coordinates use the current zoom and pan, before the re-fit below
                    // replaces them.
                    var mapPoint = GetMapPoint(pt.X, pt.Y);
                    mapPoints.Add(new XY(mapPoint[0], mapPoint[1]));
                }
                // Re-fits with these map points as the extent and no padding, clearing zoom and
                // pan.
                initial(mapPoints, screenWidth, screenHeight,0);
                //计算屏幕地图坐标
                var newScreenPoints = new List<IXY>();
                foreach (var pt in mapPoints)
                {
                    // The same map points projected through the new fit.
                    var screenPoint = GetScreenPoint(pt.X, pt.Y);
                    newScreenPoints.Add(new XY(screenPoint[0], screenPoint[1]));
                }
                return newScreenPoints;
            }
        }
        /// <summary>
        /// 简单缩放屏幕坐标，一般是中间矩形的屏幕坐标，再次进行归一化
        /// </summary>
        /// <param name="mapPoints"></param>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        public void ZoomCenter(IEnumerable<IXY> mapPoints, double screenWidth, double screenHeight)
        {
            // Min and Max throw if mapPoints is empty.
            double mapMimx = mapPoints.Min(t => t.X);
            double mapMimY = mapPoints.Min(t => t.Y);
            double mapMaxX = mapPoints.Max(t => t.X);
            double mapMaxY = mapPoints.Max(t => t.Y);
            double mapWidth = mapMaxX - mapMimx;
            double mapHeight = mapMaxY - mapMimY;
            // Only one axis is panned: a box narrower than tall is centred horizontally, otherwise
            // vertically.
            if (mapWidth < mapHeight)
            {
                double mapCenterX = (mapMimx + mapMaxX) / 2;
                // Screen X of the centre comes from a map point with Y = 0, and the pan moves it
                // to half the screen width.
                var screenX = GetScreenPoint(mapCenterX, 0)[0];
                OnMove(screenWidth / 2 - screenX, 0);
            }
            else
            {
                double mapCenterY = (mapMimY + mapMaxY) / 2;
                var screenY = GetScreenPoint(0, mapCenterY)[1];
                OnMove(0, screenHeight / 2 - screenY);
            }
        }
        /// <summary>
        /// 以两个屏幕坐标点计算放大倍数
        /// </summary>
        /// <param name="p1X"></param>
        /// <param name="p1Y"></param>
        /// <param name="p2X"></param>
        /// <param name="p2Y"></param>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        public void Zoom(double p1X,double p1Y,double p2X,double p2Y,double screenWidth,double screenHeight)
        {
            // The two points go straight to initial as the extent to fit, with no padding,
            // discarding earlier zoom and pan.
            initial(new List<IXY> { new XY(p1X, p1Y), new XY(p2X, p2Y) }, screenWidth, screenHeight);
        }
        //回算地图坐标
        /// <summary>
        /// 根据屏幕参数回算地图坐标
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        public double[] GetMapPoint(double X,double Y)
        {
            if (mapToScreenParmeties == null)
            {
                return new double[] { X, Y };
            }else
            {
                // Undoes zoom and pan first, then applies the inverse four-parameter conversion.
                var vs2 = rePositionToInitial(X, Y);
                return FourParmeterTool.ConvertToMapPoint(vs2[0],
                    vs2[1],
                    mapToScreenParmeties.ScreenMapWidth,
                    mapToScreenParmeties.ScreenMapPositionX,
                    mapToScreenParmeties.ScreenMapPositionY,
                    mapToScreenParmeties.ScreenToMapFourParmeties);

            }

        }
        /// <summary>
        /// 获取已经转换的实际长度
        /// </summary>
        /// <param name="screenLenght"></param>
        /// <returns></returns>
        public double GetAcutalLenght(double screenLenght)
        {
            // Measures a screen length vertically from the screen origin and returns the distance
            // between the two map points, so a negative length gives a positive result.
            var v1 = GetMapPoint(0,0);
            var v2 = GetMapPoint(0,screenLenght);
            return Math.Sqrt(Math.Pow(v1[0] - v2[0], 2) + Math.Pow(v1[1] - v2[1], 2));
        }
        /// <summary>
        /// 获取已经转换的屏幕长度
        /// </summary>
        /// <param name="mapLenght"></param>
        /// <returns></returns>
        public double GetScreenLenght(double mapLenght)
        {
            // Non-positive lengths, and any Infinity or NaN result, give 0.
            if (mapLenght <= 0) return 0;
            var v1 = GetScreenPoint(0, 0);
            var v2 = GetScreenPoint(0, mapLenght);
            var result= Math.Sqrt(Math.Pow(v1[0] - v2[0], 2) + Math.Pow(v1[1] - v2[1], 2));
            if (double.IsInfinity(result) || double.IsNaN(result)) return 0;
            else return result;
        }
    }
}

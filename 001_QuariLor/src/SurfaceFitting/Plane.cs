/*
 * Fits a plane to a set of 3D points and derives a rectangle-like outline on it. CalPlane wraps
 * the points as PlanePoints, fits plane parameters, and stores each point's distance to the plane
 * and its projection onto it. SetParmeter then uses the projections to place a center and four
 * corners, either by a minimum rectangle or by an ellipse fit. From the corners it picks a
 * diagonal pair and a long-edge pair, and it takes the plane coefficients as the normal.
 * Property-change notification is raised for one property directly and for all public properties
 * on request.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.CoorConvert;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace QuariLor.SurfaceFitting
{
    public class Plane : INotifyPropertyChanged
    {
        public string Name { get; set; }
        private List<PlanePoint> planePoints = new List<PlanePoint>();
        public List<PlanePoint> PlanePoints
        {
            get { return planePoints; }
        }

        private List<InnerAngle> innerAngles = new List<InnerAngle>();

        public List<InnerAngle> InnerAngles
        {
            get { return innerAngles; }
        }

        public FlatSurfaceParmeties Parmeter { get; private set; }

        /// <summary>
        /// Stores the parameter even when it is null. Null returns false and leaves the corners
        /// unchanged; otherwise the outcome of the corner setup is returned.
        /// </summary>
        public bool SetParmeter(FlatSurfaceParmeties parmeter, int planeConnerMode = 0)
        {
            Parmeter = parmeter;
            if (parmeter != null)
            {
                return SetConnerPointsProperites(planeConnerMode);
            }

            return false;
        }

        public Coordinate RectangleCenter { get; set; }
        public Coordinate CornerPoint1 { get; set; }
        public Coordinate CornerPoint2 { get; set; }
        public Coordinate CornerPoint3 { get; set; }
        public Coordinate CornerPoint4 { get; set; }
        public Coordinate LongEdgePoint1 { get; set; }
        public Coordinate LongEdgePoint2 { get; set; }
        public Coordinate DiagonalPoint1 { get; set; }
        public Coordinate DiagonalPoint2 { get; set; }
        public Coordinate NormalVector { get; set; }
        public FlatSurfaceParmeties SectionParmeter { get; set; }

        public double PlaneToGroundAngle { get; set; }
        private bool SetConnerPointsProperites( int planeConnerMode = 0)
        {
            bool isSucces = false;
            // Mode 1 uses the ellipse fit; any other value uses the minimum rectangle.
            if (planeConnerMode == 1)
            {
                isSucces = SetCenterAndCornerByEllipseFit().IsSuccess;
            }
            else
            {
                isSucces = setCenterAndConnerByMinRectangleFitting();
            }
            if (!isSucces)
            {
                return isSucces;
            }
            // Keys are the distances from corner 1 to the other three corners, so two equal
            // distances (a square) share one entry.
            Dictionary<double, KeyValuePair<Coordinate,Coordinate>> dic = new Dictionary<double, KeyValuePair<Coordinate, Coordinate>>();
            dic[(CornerPoint1 - CornerPoint2).GetLenght()] = new KeyValuePair<Coordinate, Coordinate>(CornerPoint1, CornerPoint2);
            dic[(CornerPoint1 - CornerPoint3).GetLenght()] = new KeyValuePair<Coordinate, Coordinate>(CornerPoint1, CornerPoint3);
            dic[(CornerPoint1 - CornerPoint4).GetLenght()] = new KeyValuePair<Coordinate, Coordinate>(CornerPoint1, CornerPoint4);
            // The longest distance from corner 1 is taken as the diagonal and the next as the long
            // edge. For a 3 by 4 rectangle, distances 3, 4 and 5 give diagonal 5 and long edge 4.
            // In a square the two equal sides collapse to one key, leaving two entries.
            var SortResult = dic.OrderByDescending(s => s.Key);
            DiagonalPoint1 = SortResult.ElementAt(0).Value.Key;//对角线点
            DiagonalPoint2 = SortResult.ElementAt(0).Value.Value;
            LongEdgePoint1 = SortResult.ElementAt(1).Value.Key;//长边点
            LongEdgePoint2 = SortResult.ElementAt(1).Value.Value;
            // The plane coefficients A, B and C serve directly as the normal, without normalising.
            NormalVector = new Coordinate() { E = Parmeter.A, N = Parmeter.B, Z = Parmeter.C };
            return true;

        }

        private CommonExecuteResult SetCenterAndCornerByEllipseFit()
        {
            // Both corner methods pass the projected points and the plane to
            // VectorTool.GetFitPlaneShapePointIn3DSpace, together with a 2D shape function. The
            // shape points come back as 3D coordinates through planeShape.
            var result = VectorTool.GetFitPlaneShapePointIn3DSpace(PlanePoints.Select(s=>s.PlaneProjection).ToList(), Parmeter, (xys) =>
             {
                 CommonExecuteResult<XY[]> execuResult = new CommonExecuteResult<XY[]>();
                 var executeResult = EllipseTool.AdjustEllipse(xys, out XY center, out var cornerPoints,out var ellipsePoints,out var radius);
                 // On failure the result carries an exception and no content.
                 if (!executeResult)
                 {
                     execuResult.InnerException = new Exception("椭圆拟合失败");
                     return execuResult;
                 }
                 // The output order is the center, then four corners. Each corner is the center
                 // plus the sum of two adjacent offsets from the center, taken round the cycle
                 // cornerPoints[0], ellipsePoints[0], cornerPoints[1], ellipsePoints[1].
                 execuResult.Content = new XY[] { center, cornerPoints[0] - center + ellipsePoints[0] - center+center,
                                             ellipsePoints[0] - center + cornerPoints[1] - center+center,cornerPoints[1]-center+ellipsePoints[1]-center+center,
                                        ellipsePoints[1] - center + cornerPoints[0] - center+center};
                 execuResult.IsSuccess = true;
                 return execuResult;

             },out List<Coordinate> planeShape);
            // The shape array starts with the center here, so the corners are elements 1 to 4.
            RectangleCenter = planeShape[0];
            CornerPoint1 = planeShape[1];
            CornerPoint2 = planeShape[2];
            CornerPoint3 = planeShape[3];
            CornerPoint4 = planeShape[4];
            return result;

        }
        private bool setCenterAndConnerByMinRectangleFitting()
        {
            // The rectangle finder supplies only four corners and is reported as always
            // succeeding.
            var result = VectorTool.GetFitPlaneShapePointIn3DSpace(PlanePoints.Select(s => s.PlaneProjection).ToList(), Parmeter, (xys) =>
           {
               return new CommonExecuteResult<XY[]>()
               {
                   IsSuccess = true,
                   Content = MinRectangleFinder.GetMinRectangleConners(xys).ToArray()
               };
           }, out List<Coordinate> planeShape);

            CornerPoint1 = planeShape[0];
            CornerPoint2 = planeShape[1];
            CornerPoint3 = planeShape[2];
            CornerPoint4 = planeShape[3];
            // The center is the plain average of the four corners in each coordinate.
            RectangleCenter = new Coordinate((CornerPoint1.N + CornerPoint2.N + CornerPoint3.N + CornerPoint4.N) / 4
                , (CornerPoint1.E + CornerPoint2.E + CornerPoint3.E + CornerPoint4.E) / 4
                , (CornerPoint1.Z + CornerPoint2.Z + CornerPoint3.Z + CornerPoint4.Z) / 4);
            return result.IsSuccess;
        }
        private double angleBetweenSectionAndProjectLine;

        public double AngleBetweenSectionAndProjectLine
        {
            get { return angleBetweenSectionAndProjectLine; }
            set
            {
                angleBetweenSectionAndProjectLine = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AngleBetweenSectionAndProjectLine"));
            }
        }

        /// <summary>
        /// Success requires the fit to succeed; on failure Content stays unset and the plane built
        /// here is dropped.
        /// </summary>
        public static CommonExecuteResult<Plane> CalPlane(IEnumerable<ICoordinate> coords, int planeConnerMode = 0)
        {
            CommonExecuteResult<Plane> result = new CommonExecuteResult<Plane>();
            Plane plane = new Plane();
            foreach (var item in coords)
            {
                plane.planePoints.Add(new PlanePoint()
                {
                    PointData = item
                });
            };

            if (CalPlane(plane, planeConnerMode).IsSuccess)
            {
                result.Content = plane;
                result.IsSuccess = true;
            }
            return result;
        }
        public static CommonExecuteResult CalPlane(Plane plane, int planeConnerMode = 0)
        {
            // Noise removal is turned off, so every point enters the fit.
            FlatSurfaceFitterLS fitter = new FlatSurfaceFitterLS() { RemoveNoise = false };
            var result = fitter.GetFlatSurfaceParmeter(plane.PlanePoints.Select(c => c.PointData));
            if (!result.IsSuccess)
            {
                return result;
            }
            var parameter = result.Content;
            plane.PlaneToGroundAngle = VectorTool.GetAngleToXYPlane(parameter);

            foreach (var item in plane.PlanePoints)
            {
                // The distance to the plane is scaled by 1000, so 0.0025 is stored as 2.5.
                item.Dis = VectorTool.DistPt2Panel(item.PointData, parameter) * 1000;
                item.PlaneProjection = VectorTool.GetPointToPlaneProjection<Coordinate>(parameter, item.PointData);

            }
            // Must follow the loop, because the corner methods read each point's PlaneProjection
            // set above.
            plane.SetParmeter(parameter, planeConnerMode);

            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        /// <summary>
        /// Raises PropertyChanged once for every public property found by reflection, including
        /// those without a setter.
        /// </summary>
        public void RisPropertyChanged()
        {
            PropertyInfo[] properties = GetType().GetProperties();
            foreach (var item in properties)
            {
                risPropertyChanged(item.Name);
            }
        }
    }
}

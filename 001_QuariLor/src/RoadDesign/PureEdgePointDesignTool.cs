/*
 * Builds a road corridor from scattered planar points and derives its centre line and edges.
 * GetRoadTriangles ranks the points by their position along the main direction, triangulates them
 * and keeps the triangles judged to lie inside the road, re-admitting doubtful ones by area and
 * distance from the centre line. GetCenterLines turns the kept triangles into centre-line segments
 * between midpoints of shared edges. GetApproximateCenterLine chains those segments through
 * SortLine, which also stores the polyline in instance fields that SplitLeftRight and
 * GetCenterLineDisatance read, so it must run first on the same instance. The static
 * SpliteBothSize, sort and findNext<T> split triangle edges into left and right boundary chains
 * around a given centre line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariLor.TIN;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 通过点的TIN三角网数据进行道路分析类。分析方法根据间接平差的方法，采用最近距离增加最大角约束的方式，构建三角形之间的关系。距离方向优先，
    /// 当两个三角形之间存在共边时，认为此两个三角形具有最近距离，该方向优先，采用条件：当邻接的两个三角形只有一条公共边。
    /// 如果不具有共边时，采用次要条件：边两边端点的索引值最近， 因为TIN三角网的构建算法采用的逐点插入方式，因此我们可以认为两个边的端点索引值最贴近两条道路。
    /// 
    /// 对于特殊情况：比如边端点为索引0、20、21、1。0和1为内部边。以下情况将会出现两个以上的中线，分别为(01)-(02 21)，(20 21)-(21 1)。当然实际中，
    /// 我们是无法计算出此时的端点索引的。这种情况下，需要辅助判定条件，即保证距离方向优先的情况下，
    /// 当余弦值（点积）为正时，角度为两个向量的夹角，当余弦值（点积）为负时，角度为两个向量的相反向量的夹角。
    /// 比较角度，角度小的,即点积数值大的的点作为新点
    /// </summary>
    public  class PureEdgePointDesignTool
    {
        /// <summary>
        /// Set by SortLine to the first point of MathTool.GetMajorBaseVector's result over all
        /// centre-line midpoints.
        /// </summary>
        private XY avgCenter;
        /// <summary>
        /// Set by SortLine to the difference of the two points from GetMajorBaseVector; the out
        /// parameter of GetRoadTriangles has the same name but writes only to the caller's
        /// variable.
        /// </summary>
        private XY majorVector;
        /// <summary>
        /// Ordered centre-line polyline stored by SortLine; SplitLeftRight and
        /// GetCenterLineDisatance index into it, so they need SortLine to have run beforehand.
        /// </summary>
        private List<double[]> centerLinesPts;
        /// <summary>
        /// Ranks the points by projection, triangulates them, drops triangles isTriangleUseful
        /// rejects, then re-adds doubtful rejects whose area fits the range of the kept triangles
        /// and whose centre lies within half the estimated road width of the centre line.
        /// </summary>
        public TriangleList<IndexPoint> GetRoadTriangles(List<IndexPoint> points,out XY majorVector)
        {
            // With fewer than three points no triangle can exist, so an empty list and a null
            // direction are returned before any triangulation.
            if(points.Count < 3)
            {
                majorVector = null;
                return new TriangleList<IndexPoint>();
            }

            //先按主方向对点进行投影排序
            var closedPoints = MathTool.ProjectSort(points, out majorVector, out XY p);

            //按投影顺序设置点索引值
            for (int j = 0; j < closedPoints.Length; j++)
            {
                // Index becomes the rank along the main direction, so points close together along
                // the road get close indices; isTriangleUseful's index-span test depends on this
                // numbering being done before triangulation.
                closedPoints[j].Key.Index = j;
            }

            //创建三角网
            var triangleList = Construction_TIN.GetTriangleNet(points);
            // The count/5 capacities are only initial size hints; the lists grow as needed.
            List<Triangle<IndexPoint>> triAreaList = new List<Triangle<IndexPoint>>(triangleList.Count / 5);
            List<int> noUsefulIndex = new List<int>(triangleList.Count / 5);
            //对结果三角网进行每个三角形进行筛选,即筛选出有用的数据，为了下面计算剔除无用的三角形
            for (int i = 0; i < triangleList.Count; i++)
            {
                var tris = triangleList[i];
                // Index records the triangle's position in the unfiltered list, so it can still be
                // matched against noUsefulIndex after removals shift the list.
                tris.Index = i;
                bool isDoubt;
                // Every rejected triangle is queued for removal; rejects flagged as doubtful are
                // also kept in triAreaList for a second check once the road width is known.
                if (isTriangleUseful(tris, triangleList, out isDoubt) == false)
                {
                    noUsefulIndex.Add(i);
                    if (isDoubt)
                    {
                        triAreaList.Add(tris);
                    }
                }
            }
            //计算三角形的最大最小面积
            double minArea = double.MaxValue;
            // double.MinValue is the most negative double, so the first kept area always replaces
            // it.
            double maxArea = double.MinValue;
            //同时更新三角形列表，即去除无用的三角形,
            for (int j = 0; j < triangleList.Count;)
            {
                var tris = triangleList[j];
                // noUsefulIndex.Contains is a linear search, so this pass costs roughly kept
                // triangles times rejected triangles.
                if (noUsefulIndex.Contains(tris.Index))
                {
                    // RemoveAt shifts the next triangle into slot j, which is why j is advanced
                    // only when nothing was removed.
                    triangleList.RemoveAt(j);
                    continue;
                }

                // The area range covers only surviving triangles; if none survive, minArea stays
                // double.MaxValue and maxArea stays double.MinValue, and scaling maxArea by 1.5
                // overflows to negative infinity, so every doubtful triangle is rejected by the
                // area test below.
                double area = MathTool.GetTriangleArea(tris.A, tris.B, tris.C);
                if (area < minArea) minArea = area;
                if (area > maxArea) maxArea = area;

                j++;
            }

            //得到三角网的中线结果
            var lineRst = GetCenterLines(triangleList);



            // Each entry pairs a triangle with a two-element array of indices into pointsRst, the
            // start and end of its centre-line segment.
            var linesRst = lineRst.Item1;
            var pointsRst = lineRst.Item2;

            // One row per segment: x and y of the segment midpoint, plus a third slot that later
            // holds a distance.
            var pointsD = new double[linesRst.Count][];



            // The third slot starts at 0 and is overwritten for every doubtful triangle that
            // reaches the distance step.
            for (int j = 0; j < linesRst.Count; j++)
            {
                //得到线段的起止点坐标
                var centerLinePoints = linesRst[j].Value;

                //线段的2个端点坐标
                var p1 = pointsRst[centerLinePoints[0]];
                var p2 = pointsRst[centerLinePoints[1]];

                //计算中线的中点
                pointsD[j] = new[] { (p1[0] + p2[0]) / 2, (p1[1] + p2[1]) / 2, 0 };
            }

            //计算道路的宽度
            var roadWidth = GetRoadWidth(linesRst, pointsRst);

            //道路的一半
            var halfW = roadWidth / 2;

            //计算一个三角形的最大最小比例
            minArea = 0.5 * minArea;
            // A doubtful triangle passes only if its area lies between half the smallest and one
            // and a half times the largest kept area; for kept areas 2 to 10 that accepts 1 to 15.
            maxArea = 1.5 * maxArea;

            for (int j = 0; j < triAreaList.Count; j++)
            {
                var t = triAreaList[j];
                var pointC = t.GetCenter();
                var v = MathTool.GetTriangleArea(t.A, t.B, t.C);
                if(v < minArea)
                {
                    continue;
                }
                if(v > maxArea)
                {
                    continue;
                }

                //更新距离，主要为下面排序做准备
                if (linesRst.Count < 2)
                {
                    // Two segment midpoints are needed to define the reference line, so with fewer
                    // than two segments no doubtful triangle is re-added.
                    continue;
                }
                for (int k = 0; k < linesRst.Count; k++)
                {
                    // pointsD is shared by all doubtful triangles, so each triangle refreshes
                    // every distance before its own sort.
                    pointsD[k][2] = VectorTool.GetDistance(pointC, pointsD[k]);
                }

                // Array.Copy copies only the outer references, so sorting the copy reorders rows
                // without changing pointsD's order, which must stay aligned with linesRst.
                var pointsDArray = new double[linesRst.Count][];
                //copy一份结果
                Array.Copy(pointsD, pointsDArray, pointsD.Length);

                //根据距离进行排序
                MathTool.BubbleSort(pointsDArray, (p1, p2) => p1[2] > p2[2]);

                //求前两个点与点的距离距离是否返回道路的一半，用来判断
                var dist = VectorTool.GetPointToLineDistance(pointC, pointsDArray[0], pointsDArray[1]);

                //大于道路宽度的一半，认为不符合距离要求，考虑为分支点
                if (dist > halfW)
                {
                    // The line through the two nearest segment midpoints stands in for the local
                    // centre line; if GetRoadWidth returned 0, halfW is 0 and any positive
                    // distance rejects the triangle.
                    continue;
                }

                // Re-admitted triangles are appended after the filtered ones and keep their
                // original Index values.
                triangleList.Add(t);

             
            }


            
            // The result mixes triangles kept by the first filter with re-admitted doubtful ones.
            return triangleList;
        }


        /// <summary>
        /// 判断三角形是否为道路内部有用的三角形
        /// </summary>
        /// <param name="triangle"></param>
        /// <param name="triangels"></param>
        /// <param name="isDoubt"></param>
        /// <returns></returns>
        private bool isTriangleUseful(Triangle<IndexPoint> triangle, TriangleList<IndexPoint> triangels,out bool isDoubt)
        {
            // isDoubt is set true only in the branch where too many triangles contain the returned
            // point; every other path leaves it false.
            isDoubt = false;
            //第一个判断：由于外部点 对应的索引值 和内部点对应的索引值差距比较大，
            //因此内部点和外部点组合成的三角形中，必然构含有跨度比较大的两个端点，
            //可以通过三角形3个端点对应的索引之差，进行初步判断
            var maxIndex = Math.Max(Math.Abs(triangle.B.Index - triangle.C.Index), Math.Max(Math.Abs(triangle.A.Index - triangle.C.Index), Math.Abs(triangle.A.Index - triangle.B.Index)));
            //当前三角形的最大内角及其该内角对应的顶点对象 ，这个效率比较高
            var (angle, minPoint) = triangle.GetMaxInnerAngle(out IXY pointA, out IXY pointB);

            //如果最大内角大于了最大内角的容限值就不是一个有用的三角形
            if (angle > MaxInnerAngle) return false;
            else if (angle < 90)
            {
                //内部点和内部点组合成的三角形
                return maxIndex < MaxIndexInterval;
            }
            else
            {
                //外部点和外外部点组合成的 三角形的情况，因为外部点和外部点对应的索引之间的跨度比较小
                //同时，必须要保证改三角形的内部任何一个点不存在外部点，也就是此三角形应该不横跨外部点。
                int numAwayPoint = 0;
                // Every triangle in the full list, including those already rejected, is tested
                // with ContainPoint, so each call is linear and the whole filter pass is quadratic
                // in the triangle count.
                for (int i = 0; i < triangels.Count; i++)
                {
                    if (triangels[i].ContainPoint(minPoint))
                    {
                        numAwayPoint++;
                    }
                }

                //小于等于3次这代表了当前三角形没有覆盖多个外部点
                if (numAwayPoint <= 3)
                {
                    // Three or fewer containing triangles makes the triangle useful whatever its
                    // index span.
                    return true;
                }
                else
                {
                    // More than three containing triangles rejects it, but a small index span
                    // marks it as doubtful; for example four hits with a span of 5 gives isDoubt
                    // true, so GetRoadTriangles may still re-admit it.
                    isDoubt = maxIndex < MaxIndexInterval;
                    return false;
                }
            }

           
        }

        /// <summary>
        /// 根据边界求中线
        /// edge1可能是内部三角形边界，也有可能是外框，三角网缺失外边框，最近的情况：假如三角形从左往右构建，在构建过程中，
        /// 三角形会越建越靠右，随着进入的点越来越靠右，最外面的边框就会扩大，这样最右边的的线会被切成多段，因此使用最大的情况。
        /// 即封闭矩形的情况，如果缺失外边框，就切成3段，而最合理的情况就是。当然在点云数据比较大的情况下，无法完全精度，
        /// 还会出现4段的情况，只要中间点的实一样的，这种情况为邻近点数优先。
        /// GetCenterLineArc因为平面坐标情况下，其弯曲的弧度比较小，因此可以近似为两点所连的线
        /// </summary>
        /// <param name="triangleList"></param>
        /// <returns></returns>
        public List<double[]> GetApproximateCenterLine(TriangleList<IndexPoint> triangleList)
        {
            // Builds the segments and midpoints first; SortLine then stores the chained polyline,
            // which is why this is an instance method.
            var (linesRst, pointsRst) = GetCenterLines(triangleList);

            // Only the index pairs are passed on; the triangle paired with each segment is
            // dropped.
            return SortLine(linesRst.Select(t => t.Value).ToList(), pointsRst);
        }

        /// <summary>
        /// 得到线的中线
        /// </summary>
        /// <param name="triangleList"></param>
        /// <returns></returns>
        public static (List<KeyValuePair<Triangle<IndexPoint>, int[]>>, List<double[]>) GetCenterLines(TriangleList<IndexPoint> triangleList)
        {
            // Fewer than three triangles returns two empty lists, which GetRoadWidth and SortLine
            // treat as no centre line.
            if (triangleList.Count < 3)
            {
                return (new List<KeyValuePair<Triangle<IndexPoint>, int[]>>(), new List<double[]>(0));
            }
            //三角形中线集合
            //每个三角
            var pointsRst = new List<double[]>(triangleList.Count);
            // pointsRst holds edge midpoints with near-duplicates merged by getPointIndex;
            // linesRst gets one segment for each triangle with two shared edges and at most one
            // for each border triangle.
            var linesRst = new List<KeyValuePair<Triangle<IndexPoint>, int[]>>(triangleList.Count);
            // Because the list has at least three triangles, the inner loop always reaches another
            // triangle and assigns isJudeg for each i before it is read.
            var isJudeg = false;
            // Indices of triangles that share fewer than two edges with the rest of the list; they
            // are handled in a second pass.
            var borderIndex = new List<int>(2);
            for (int i = 0; i < triangleList.Count; i++)
            {
                //三条边是否为公共边
                int numEdge1 = 0, numEdge2 = 0, numEdge3 = 0;
                // Each edge flag latches at 1 once that edge IsCloseTo any other triangle, and the
                // scan stops as soon as two edges are flagged, so a third shared edge is never
                // counted.
                for (int j = 0; j < triangleList.Count; j++)
                {
                    if (i == j) continue;

                    {
                        //中线对应的边也可以有第三个条，如果被第三个三个三角题贡献，则认为这是一个橙色的三角形，即1条为外边，2条为内边，按照提业务需求，1条内边应该为一个中线三角形列表
                        numEdge1 = numEdge1 == 1 ? 1 : Convert.ToInt32(triangleList[i].Edge1.IsCloseTo(triangleList[j]));
                        numEdge2 = numEdge2 == 1 ? 1 : Convert.ToInt32(triangleList[i].Edge2.IsCloseTo(triangleList[j]));
                        numEdge3 = numEdge3 == 1 ? 1 : Convert.ToInt32(triangleList[i].Edge3.IsCloseTo(triangleList[j]));

                        // Two shared edges means the centre line passes through this triangle
                        // between those two edges.
                        if (numEdge1 + numEdge2 + numEdge3 >= 2)
                        {
                            isJudeg = false;
                            break;
                        }
                        else
                        {
                            isJudeg = true;
                        }
                    }

                    
                }

                // Border triangles are deferred because they attach to segments built in this
                // first pass.
                if (isJudeg)
                {
                    borderIndex.Add(i);
                    continue;
                }

                double[] pt1 = null;
                double[] pt2 = null;
                {
                    // Chooses the two shared edges: if Edge1 is shared it pairs with Edge2 when
                    // that is shared, otherwise with Edge3; if Edge1 is not shared, Edge2 and
                    // Edge3 must be the shared pair.
                    pt1 = numEdge1 == 1 ? triangleList[i].Edge1.GetCenter() : null;
                    if (pt1 == null)
                    {
                        pt1 = triangleList[i].Edge2.GetCenter();
                        pt2 = triangleList[i].Edge3.GetCenter();
                    }
                    else
                    {
                        pt2 = numEdge2 == 1 ? triangleList[i].Edge2.GetCenter() : triangleList[i].Edge3.GetCenter();
                    }
                }

                // Neighbouring triangles produce the same midpoint on their common edge, so
                // reusing an existing index here lets SortLine link their segments end to end.
                int startPtIndex = getPointIndex(pt1, pointsRst);
                if (startPtIndex < 0)
                {
                    pointsRst.Add(pt1);
                    startPtIndex = pointsRst.Count - 1;
                }


                int endPtIndex = getPointIndex(pt2, pointsRst);
                if (endPtIndex < 0)
                {
                    pointsRst.Add(pt2);
                    endPtIndex = pointsRst.Count - 1;
                }
                // The segment runs from the first chosen edge midpoint to the second.
                linesRst.Add(new KeyValuePair<Triangle<IndexPoint>, int[]>(triangleList[i], new[] { startPtIndex, endPtIndex }));

            }

            //边界三角形生成中线

            for (int j = 0; j < borderIndex.Count; j++)
            {
                // Second pass over triangles with fewer than two shared edges; each can add at
                // most one segment.
                int index = borderIndex[j];

                var border = triangleList[index];

                //三个边对应的中点

                var borderPts = new[] { XYExtend.GetCenter(border.A, border.B),
                                        XYExtend.GetCenter(border.B, border.C),
                                        XYExtend.GetCenter(border.A, border.C)
                                         };

                //边界中点对应的几次，如果存在则两点是内部点，即相交的点所对应的边为内部边。同时该点就是新生成中线的起始点
                int[] searchRst = null;
                // borderPtIndex and foundIndex survive the search to tell which midpoint matched
                // and which existing point it coincides with.
                int borderPtIndex = -1;
                int foundIndex = 0;
                // Midpoints are tried in the order AB, BC, AC, and for each one every segment is
                // scanned, including segments added by earlier border triangles; the first
                // coinciding endpoint wins.
                for (; foundIndex < borderPts.Length; foundIndex++)
                {
                    //边界中点
                    var borderPt = borderPts[foundIndex];

                    for (int k = 0; k < linesRst.Count; k++)
                    {
                        var edgeIndex = linesRst[k].Value;
                        //边中点对应索引
                        int edgePtIndex1 = edgeIndex[0], edgePtIndex2 = edgeIndex[1];

                        //中线
                        if (isSame(pointsRst[edgePtIndex1], borderPt))
                        {
                            borderPtIndex = edgePtIndex1;
                            searchRst = edgeIndex;
                            break;
                        }

                        //中线
                        if (isSame(pointsRst[edgePtIndex2], borderPt))
                        {
                            borderPtIndex = edgePtIndex2;
                            searchRst = edgeIndex;
                            break;
                        }
                    }
                    //已经找到了中线，可以跳出

                    if (searchRst != null)
                    {
                        break;
                    }
                }

                //当前边界对应的三角形中的三个边中点没有对应的中线的大概率就是给点太远了，如果给点太远了，在进一步细化会步骤中特征点会过多不利后续的道路细化
                //因此此处直接跳过
                if (searchRst == null)
                {
                    // A border triangle touching no existing segment adds nothing.
                    continue;
                }

                //另外两个边中点的索引
                int otherIndex1, otherIndex2;
                // The other two midpoints are the candidate ends of the new segment.
                if (foundIndex == 0)
                {
                    otherIndex1 = 1;
                    otherIndex2 = 2;
                }
                else if (foundIndex == 1)
                {
                    otherIndex1 = 0;
                    otherIndex2 = 2;
                }
                else
                {
                    otherIndex1 = 0;
                    otherIndex2 = 1;
                }

                // Endpoints of the segment that touched this triangle, used to get its direction.
                int searchPtIndex1 = searchRst[0], searchPtIndex2 = searchRst[1];
                //求找到的中线方向与边界中点连线方向的夹角，夹角小的边中点作为新中线的终点
                {
                    // The found segment's direction and the two vectors between the matched
                    // midpoint and the other midpoints; their signs do not matter because getAngle
                    // folds opposite directions together.
                    var searchedVect = new[]{ pointsRst[searchPtIndex1][0]-pointsRst[searchPtIndex2][0],
                                              pointsRst[searchPtIndex1][1]-pointsRst[searchPtIndex2][1] };
                    var borderVect1 = new[] { borderPts[foundIndex][0] - borderPts[otherIndex1][0], borderPts[foundIndex][1] - borderPts[otherIndex1][1] };
                    var borderVect2 = new[] { borderPts[foundIndex][0] - borderPts[otherIndex2][0], borderPts[foundIndex][1] - borderPts[otherIndex2][1] };


                    // getAngle negates the first vector when the dot product is not positive, so a
                    // pair pointing in opposite directions compares like an aligned pair.
                    var angle1 = getAngle(borderVect1, searchedVect);
                    var angle2 = getAngle(borderVect2, searchedVect);


                    // The candidate more nearly in line with the found segment becomes the new
                    // end; on a tie the second candidate is chosen.
                    if (angle1 < angle2)
                    {
                        // The new end is appended without a duplicate check, so it always gets a
                        // fresh index.
                        pointsRst.Add(borderPts[otherIndex1]);
                    }
                    else
                    {
                        pointsRst.Add(borderPts[otherIndex2]);
                    }
                    // The new segment starts at the existing shared point and ends at the point
                    // just appended.
                    linesRst.Add(new KeyValuePair<Triangle<IndexPoint>, int[]>(border, new[] { borderPtIndex, pointsRst.Count - 1 }));

                }
            }

            // Segments from the first pass come first, followed by border segments in borderIndex
            // order.
            return (linesRst, pointsRst);


        }
        /// <summary>
        /// This chains segments into one polyline by growing in both directions from the first
        /// segment. It also stores the result and the main direction for later use by
        /// SplitLeftRight. An empty segment list gives an empty result. Branches that are not
        /// reached from the first segment are dropped.
        /// </summary>
        private List<double[]> SortLine(List<int[]> lines, List<double[]> points)
        {
            var result = new List<double[]>(points.Count);
            // Works on a copy so the caller's segment list is not changed by the removals below.
            var unHandles = new List<int[]>(lines);
            if (unHandles.Count == 0)
            {
                return result;
            }

            // The first segment seeds the chain; its two ends are grown outward separately.
            var currentLine = unHandles[0];
            unHandles.RemoveAt(0);

            var p1 = points[currentLine[0]];
            var p2 = points[currentLine[1]];
            result.Add(p1);
            result.Add(p2);

            // The start end grows first by inserting at the front, then the other end by
            // appending, each consuming the segments it uses.
            this.findNext(p1, true, result, points, unHandles);
            this.findNext(p2, false, result, points, unHandles);



            //求解点的平均值（数学期望值），用于计算加密点。
            var xys = MathTool.GetMajorBaseVector(points.Select(t => t[0]).ToArray(), points.Select(t => t[1]).ToArray());
            // The direction and average are computed from every midpoint, including ones on
            // segments that were not chained.
            majorVector = xys[1] - xys[0];
            avgCenter = xys[0];
            // Stored for SplitLeftRight and GetCenterLineDisatance.
            centerLinesPts = result;
            return result;
        }

        /// <summary>
        /// 根据上一个点，找到符合条件的下一个点
        /// </summary>
        /// <param name="currentPoint"></param>
        /// <param name="isInsertFront"></param>
        /// <param name="orderPoints"></param>
        /// <param name="allPoints"></param>
        /// <param name="unHandles"></param>
        private void findNext(double[] currentPoint, bool isInsertFront, List<double[]> orderPoints, List<double[]> allPoints, List<int[]> unHandles)
        {
            // Each step takes the first remaining segment with an endpoint within isSame tolerance
            // of currentPoint; at a branch the other segments stay unhandled.
            for (int i = 0; i < unHandles.Count; i++)
            {
                var pI1 = allPoints[unHandles[i][0]];
                var pI2 = allPoints[unHandles[i][1]];
                if (isSame(currentPoint, pI1))
                {
                    // After removing the segment the method recurses and returns at once, so the
                    // index shift never affects this loop; recursion depth equals the number of
                    // segments chained in that direction.
                    unHandles.RemoveAt(i);
                    if (isInsertFront)
                    {
                        orderPoints.Insert(0, pI2);
                    }
                    else
                    {
                        orderPoints.Add(pI2);
                    }
                    findNext(pI2, isInsertFront, orderPoints, allPoints, unHandles);
                    return;
                }

                if (isSame(currentPoint, pI2))
                {
                    unHandles.RemoveAt(i);
                    if (isInsertFront)
                    {
                        orderPoints.Insert(0, pI1);
                    }
                    else
                    {
                        orderPoints.Add(pI1);
                    }
                    findNext(pI1, isInsertFront, orderPoints, allPoints, unHandles);
                    return;
                }
            }
        }
        /// <summary>
        /// Returns indices of the vertex nearest (x, y) and its successor, or its predecessor when
        /// the nearest is the last vertex; for five points with the nearest at index 4 it returns
        /// {3, 4}. Ties keep the earlier vertex because the comparison is strict. With fewer than
        /// two points the first index is -1.
        /// </summary>
        public static int[] GetClosestCenterLine(double x, double y, List<double[]> centerLinesPts)
        {
            var minIndex = 0;
            var minDist = double.MaxValue;
            for (int i = 0; i < centerLinesPts.Count; i++)
            {
                var dist = VectorTool.GetLenght(x - centerLinesPts[i][0], y - centerLinesPts[i][1]);
                if (dist < minDist)
                {
                    minDist = dist;
                    minIndex = i;
                }
            }

            if (minIndex < centerLinesPts.Count - 1)
            {
                return new[] { minIndex, minIndex + 1 };
            }
            else
            {
                return new[] { minIndex - 1, minIndex };
            }
        }
        /// <summary>
        /// Same search as the index version but returns the two points; on an empty or single-point
        /// list it indexes -1, which throws ArgumentOutOfRangeException.
        /// </summary>
        public static T[] GetClosestCenterLine<T>(double x, double y, List<T> centerLinesPts) where T : IXY
        {
            var minIndex = 0;
            var minDist = double.MaxValue;
            for (int i = 0; i < centerLinesPts.Count; i++)
            {
                var dist = VectorTool.GetLenght(x - centerLinesPts[i].X, y - centerLinesPts[i].Y);
                if (dist < minDist)
                {
                    minDist = dist;
                    minIndex = i;
                }
            }

            if (minIndex < centerLinesPts.Count - 1)
            {
                return new[] { centerLinesPts[minIndex], centerLinesPts[minIndex + 1] };
            }
            else
            {
                return new[] { centerLinesPts[minIndex - 1], centerLinesPts[minIndex] };
            }
        }
        /// <summary>
        /// For each vertex array, finds the first centre-line segment whose midpoint lies inside
        /// it, takes the edge most nearly parallel to that segment, files it as left or right of
        /// the segment, then chains each side's edges into an ordered point array.
        /// </summary>
        public static (T[], T[]) SpliteBothSize<T>(List<T[]> triangles, List<T> centerLines) where T : IXY
        {
            List<(T p1, T p2)> lineLeft = new List<(T p1, T p2)>(triangles.Count);
            List<(T p1, T p2)> lineRight = new List<(T p1, T p2)>(triangles.Count);


            for (int i = 0; i < triangles.Count; i++)
            {
                //三角形
                var triangle = triangles[i];
                // Copied to a List so VectorTool.IsPointInBorder and the edge loop can use it.
                List<T> vertex = new List<T>(triangle);

                //中线
                T[] centerLine = null;

                //找到改三角形对应的中线
                for (int k = 1; k < centerLines.Count; k++)
                {
                    var p1 = centerLines[k - 1];
                    var p2 = centerLines[k];

                    var midPt = new XY((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

                    //判断中线中点是否在当前三角形内
                    if (VectorTool.IsPointInBorder(vertex, midPt))
                    {
                        centerLine = new[] { p1, p2 };
                        break;
                    }

                }
                // Triangles containing no segment midpoint contribute no boundary edge.
                if (centerLine == null)
                {
                    continue;
                }

                //找到和当前中线最接近平行的三角形边，即为所求的边界

                //1、求当前三角形各边和中线的夹角

                //中线对应的2个端点
                var c1 = centerLine[0];
                var c2 = centerLine[1];


                // Direction from c2 to c1, used both for the angle test and for the side test.
                var vectorX = c1.X - c2.X;

                var vectorY = c1.Y - c2.Y;

                //记录下夹角最小的那一组。
                T minP1 = default(T), minP2 = default(T);
                double minValue = double.MaxValue;
                // The modulo closes the polygon, so a three-vertex array yields edges 0-1, 1-2 and
                // 2-0.
                for (int j = 0; j < vertex.Count; j++)
                {
                    var vertex1 = vertex[j];

                    var vertex2 = vertex[(j + 1) % vertex.Count];

                    //两个三角形顶点连成的线段和中线的夹角
                    double angle = VectorTool.GetAngle(vertex2.X - vertex1.X, vertex2.Y - vertex1.Y, vectorX, vectorY);

                    //方向变换
                    if (angle > 90)
                    {
                        // Folds the angle so edge direction does not matter; 150 degrees becomes
                        // 30.
                        angle = 180 - angle;
                    }

                    //角度越小，边和中线越接近平行
                    if (angle < minValue)
                    {
                        // Only a strictly smaller angle replaces the current best, so the first
                        // edge wins ties.
                        minP1 = vertex1;
                        minP2 = vertex2;
                        minValue = angle;
                    }
                }

                //2、得到夹角最小的那一组，判断顶点在中线的哪一侧
                if (VectorTool.IsAtRightSize(vectorX, vectorY, ((minP1.X + minP2.X) / 2 - c1.X), ((minP1.Y + minP2.Y) / 2) - c1.Y))
                {
                    // The side is judged from the chosen edge's midpoint relative to c1, against
                    // the direction c1 minus c2.
                    lineRight.Add((minP1, minP2));
                }
                else
                {
                    lineLeft.Add((minP1, minP2));
                }
            }


            //左右两侧的边界点分别排序
            return (sort(lineLeft), sort(lineRight));
        }

        /// <summary>
        /// 边界点排序
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lines"></param>
        /// <returns></returns>
        private static T[] sort<T>(List<(T p1, T p2)> lines) where T : IXY
        {
            // An empty side yields an empty array.
            if (lines.Count == 0)
                return new T[] { };
            //存储结果数组
            var result = new List<T>(lines.Count + 1);

            //找出所有的未处理的记录
            var unHandles = new List<(T p1, T p2)>(lines);

            // Chained the same way as SortLine: grow from the first edge in both directions; edges
            // not reachable from it are left out.
            var currentLine = unHandles[0];
            unHandles.RemoveAt(0);

            var p1 = currentLine.p1;
            var p2 = currentLine.p2;
            result.Add(p1);
            result.Add(p2);

            //沿着起点的2个方向
            findNext(p1, true, result, unHandles);
            // Each link adds only the far endpoint, so shared vertices appear once in the result.
            findNext(p2, false, result, unHandles);

            return result.ToArray();

        }

        /// <summary>
        /// 查找下一个节点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="currentPoint"></param>
        /// <param name="isInsertFront"></param>
        /// <param name="orderPoints"></param>
        /// <param name="unHandles"></param>
        private static void findNext<T>(T currentPoint, bool isInsertFront, List<T> orderPoints, List<(T p1, T p2)> unHandles) where T : IXY
        {
            // Takes the first remaining edge touching currentPoint within isSame tolerance and
            // recurses from its other end.
            for (int i = 0; i < unHandles.Count; i++)
            {
                //unhandle中缓存的记录的2个端点
                var pI1 = unHandles[i].p1;
                var pI2 = unHandles[i].p2;

                if (isSame(currentPoint, pI1))
                {
                    // Removed before recursing so an edge is never used twice; the immediate
                    // return makes the index shift harmless.
                    unHandles.RemoveAt(i);
                    if (isInsertFront)
                    {
                        orderPoints.Insert(0, pI2);
                    }
                    else
                    {
                        orderPoints.Add(pI2);
                    }
                    findNext(pI2, isInsertFront, orderPoints, unHandles);
                    return;
                }

                if (isSame(currentPoint, pI2))
                {
                    unHandles.RemoveAt(i);
                    if (isInsertFront)
                    {
                        orderPoints.Insert(0, pI1);
                    }
                    else
                    {
                        orderPoints.Add(pI1);
                    }
                    findNext(pI1, isInsertFront, orderPoints, unHandles);
                    return;
                }
            }
        }



        /// <summary>
        /// 给点集对应的中线增加半径方向的边界点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="pts"></param>
        /// <returns></returns>
        public (T[], T[]) SplitLeftRight<T>(List<T> pts) where T : IXY
        {
            //存储
            List<KeyValuePair<T, double>> ptLeftInfos = new List<KeyValuePair<T, double>>(pts.Count / 2);
            // For each point, computes its chainage along the stored polyline and its side.
            // Example: polyline (0,0), (10,0), (20,0) and point (12,3): the nearest vertex is
            // index 1, giving indices {1, 2}, a length of 10 to vertex 1 and a projection of 2, so
            // the chainage is 12.
            List<KeyValuePair<T, double>> ptRightInfos = new List<KeyValuePair<T, double>>(pts.Count / 2);

            // Requires the stored polyline to have at least two points, otherwise the lookup
            // returns index -1 and the vertex access throws.
            for (int i = 0; i < pts.Count; i++)
            {
                //道路点
                var pt = pts[i];

                //和道路点最近的两个中线
                var nearestLineIndex = GetClosestCenterLine(pt.X, pt.Y, centerLinesPts);

                //两个中点的min{ index}，可能为最近的中点，也可能为中点插值点
                var centerPt1 = centerLinesPts[nearestLineIndex[0]];

                //两个中点的max{ index }，可能为最近的中点，也可能为中点插值点
                var centerPt2 = centerLinesPts[nearestLineIndex[1]];

                //计算中点段距离起始端的长度 +道路点和中线的垂点距离中线起点的长度 = 最终长度

                //中点离初始点的长度
                var halfDist = GetCenterLineDisatance(nearestLineIndex[0]);

                //垂点和中点的
                var ptDis = VectorTool.DotProduct(pt.Reduce(centerPt1), VectorTool.GetUnit(VectorTool.Reduce(centerPt2, centerPt1)));

                //垂点距离初始点按中心线方向的距离
                var allDist = halfDist + ptDis;

                // IsOneRightSize compares the azimuth of the point with that of the local segment
                // centerPt1 to centerPt2; the chainage is kept with the point for ordering.
                if (IsOneRightSize(centerPt1, centerPt2, new[] { pt.X, pt.Y }))
                {
                    ptRightInfos.Add(new KeyValuePair<T, double>(pt, allDist));
                }
                else
                {
                    ptLeftInfos.Add(new KeyValuePair<T, double>(pt, allDist));
                }
            }

            //按照距离初始点的沿着中线方向的排序

            Func<KeyValuePair<T, double>, KeyValuePair<T, double>, bool> swapFun = (t1, t2) => t1.Value > t2.Value;
            var ptLeftInfosArray = ptLeftInfos.ToArray();
            var ptRightInfosArray = ptRightInfos.ToArray();

            // Both sides are ordered by MathTool.BubbleSort using the chainage in Value, so points
            // line up along the centre line.
            MathTool.BubbleSort(ptLeftInfosArray, swapFun);
            MathTool.BubbleSort(ptRightInfosArray, swapFun);



            // The chainage values are dropped; only the ordered points are returned.
            return
            (
                 ptLeftInfosArray.Select(t => t.Key).ToArray(),
                 ptRightInfosArray.Select(t => t.Key).ToArray()
                );
        }

        /// <summary>
        /// 得到中线的长度
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private double GetCenterLineDisatance(int index)
        {
            // Sums segment lengths from vertex 0 up to vertex index; index 0 gives 0, and for
            // (0,0), (3,4), (3,10) with index 2 it gives 5 + 6 = 11.
            double dis = 0;
            for (int j = 0; j < index; j++)
            {
                dis += VectorTool.GetDistance(centerLinesPts[j][0], centerLinesPts[j][1], centerLinesPts[j + 1][0], centerLinesPts[j + 1][1]);
            }

            return dis;
        }
        /// <summary>
        /// 判断点在道路边界的左边还，右边
        /// </summary>
        /// <param name="vectorP1"></param>
        /// <param name="vectorP2"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public bool IsOneRightSize(double[] vectorP1, double[] vectorP2, double[] pt)
        {
            // Both azimuths are measured from vectorP1 in degrees, passing element [1] before
            // element [0] for each point.
            var angle1 = AngCoordCaculater.GetAzimuth(vectorP1[1], vectorP1[0], vectorP2[1], vectorP2[0], OutPutFormat.Degree);
            var angle2 = AngCoordCaculater.GetAzimuth(vectorP1[1], vectorP1[0], pt[1], pt[0], OutPutFormat.Degree);

            // True when the point's azimuth is ahead of the segment's by less than 180 degrees,
            // counting the wrap past 360; angle1 350 with angle2 10 gives true, while equal angles
            // or a difference of exactly 180 give false.
            return angle2 > angle1 && angle2 - angle1 < 180 || (angle1 > angle2 && angle1 - angle2 > 180);
        }

        /// <summary>
        /// Linear search returning the first point within isSame tolerance, or -1, so building
        /// pointsRst costs quadratic time in its size.
        /// </summary>
        private static int getPointIndex(double[] pt, List<double[]> pts)
        {

            for (int i = 0; i < pts.Count; i++)
            {
                if (isSame(pt, pts[i]))
                {
                    return i;
                }
            }
            return -1;

        }

        /// <summary>
        /// Only the first two elements are compared; points closer than 0.00001 in the plane count
        /// as the same.
        /// </summary>
        private static bool isSame(double[] pt1, double[] pt2)
        {
            var dist = VectorTool.GetLenght(pt1[0] - pt2[0], pt1[1] - pt2[1]);
            if (dist < 0.00001) return true;

            return false;
        }

        /// <summary>
        /// Generic form of the same tolerance test on X and Y.
        /// </summary>
        private static bool isSame<T>(T pt1, T pt2) where T : IXY
        {
            var dist = VectorTool.GetLenght(pt1.X - pt2.X, pt1.Y - pt2.Y);
            if (dist < 0.00001) return true;

            return false;
        }

        /// <summary>
        /// 余弦值为负：也即点积，则取两个向量的角度的补角
        /// 余弦值为正：取两个向量的夹角的角度
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        private static double getAngle(double[] v1, double[] v2)
        {
            //余弦值
            var dotValue = VectorTool.DotProduct(v1, v2);
            // A dot product of exactly zero takes the negating branch; for perpendicular vectors
            // both branches measure the same angle.
            if (dotValue > 0)
            {
                return VectorTool.GetAngle(v1, v2);
            }
            else
            {
                return VectorTool.GetAngle(new[] { -1 * v1[0], -1 * v1[1] }, v2);
            }
        }
        /// <summary>
        /// 算出道路的宽度
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="linePoints"></param>
        public double GetRoadWidth(List<KeyValuePair<Triangle<IndexPoint>, int[]>> lines, List<double[]> linePoints)
        {
            // Each segment's width is twice the distance from its triangle's vertex A to the line
            // through the segment's endpoints, combined with the running result through
            // MathTool.GetAvg using the count h + 1; no segments gives 0.
            double resultWidth = 0;
            for (int h = 0; h < lines.Count; h++)
            {
                //三角形
                var tri = lines[h].Key;

                //中线
                var centerLine = lines[h].Value;

                var c1 = linePoints[centerLine[0]];
                var c2 = linePoints[centerLine[1]];

                //得到一个离道路中线最远的点
                var width = VectorTool.GetPointToLineDistance(tri.A.ToArray(), c1, c2) * 2;

                resultWidth = MathTool.GetAvg(resultWidth, width, h + 1);
            }

            return resultWidth;
        }

        /// <summary>
        /// 最大边索引间隔，默认值为12，考虑到三角网生成的特性，索引之间的间隔不小于该值的极为不是一个有用的三角网
        /// </summary>
        public int MaxIndexInterval { get; set; } = 12;

        /// <summary>
        /// 当前点三角形对应的最大内角的容限值，超过这个值三角符合就不是一个有用的三角形，比如sin15 = (26.6/100) =(8.23/30.94) 这样的三角形，这样的三角形
        /// 一方面号所代表他对应的实际意义就不是很清楚，一般此种狂欢下的三角形包含的一定点云数据太少。这个值弊端他也保证了少量边界点判定的必要。
        /// </summary>
        public double MaxInnerAngle { get; set; } = 145;

        /// <summary>
        /// All settings come from the property initializers, so a new instance uses
        /// MaxIndexInterval 12 and MaxInnerAngle 145.
        /// </summary>
        public PureEdgePointDesignTool()
        {

        }
    }
}

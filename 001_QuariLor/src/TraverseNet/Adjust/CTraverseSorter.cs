/*
 * Orders the stations of a traverse network and packs their observations into a TraverseDatas for
 * adjustment. GetTraverseDatas groups observations by station with GetDisOrderList, picks a start
 * station by priority with FindFirstStDatas, then walks depth-first with Arrange, using
 * ConnectCount when no station is sighted directly. The exclusion-list overload of
 * GetPureTraverseDatas works differently: it pairs reciprocal observations and grows candidate
 * paths from control-point stations with the recursive FindNext. It keeps the candidate paths in
 * the shared orderPaths field, which it clears on entry, and picks one closed or connecting path
 * with ChoosePath. OrderPaths exposes that field, so it reflects the last call of that overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

using static QuariLor.MathTool;
using static QuariLor.AngCoordCaculater;
using static QuariLor.TraverseNet.Adjust.TraverseNetAdjustTool;
using static QuariLor.TraverseNet.Adjust.BaseAdjustor;


namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// Holds no state except the message callback, LastException and the orderPaths working list,
    /// which the path-based overload rebuilds on every call.
    /// </summary>
    public class CTraverseSorter
    {
        /// <summary>
        /// 无其他异常最后的异常
        /// </summary>
        public Exception LastException { get; set; }

        #region BroadCast
        /// <summary>
        /// 一段话的广播
        /// </summary>
        public Action<string, Object> MsgBroadCast { get; set; }
        /// <summary>
        /// The sender argument is ignored; subscribers always receive this instance, and the text
        /// gets a trailing newline. Nothing happens when no handler is attached.
        /// </summary>
        protected void risMsgBroadCast(String str, Object sender = null)
        {
            if (MsgBroadCast != null)
            {
                MsgBroadCast(str + Environment.NewLine, this);
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// 获得导线计算数据
        /// </summary>
        /// <param name="avgDatas">平均数据</param>
        /// <param name="controlPoints">控制点</param>
        /// <returns></returns>
        public TraverseDatas GetTraverseDatas(IEnumerable<IAdjData> avgDatas, IEnumerable<IPointInfo> controlPoints, IEnumerable<StInstrPrecision> precisions, IEnumerable<IConstrainPair> coordDiffConstrains, IEnumerable<ICenralCorrection> centeringCorr)
        {
            TraverseDatas traverseDatas = new TraverseDatas();
            // Holds one entry per station in the order stations first appear in avgDatas, with
            // control-point and sight counts already filled in.
            List<StDatas> disOrderList = GetDisOrderList(avgDatas, controlPoints);//乱序列表
            List<StDatas> finalDatas = new List<StDatas>();
            // A separate copy is kept because Arrange removes every station it places from
            // disOrderList, and the later pass needs the full set.
            finalDatas.AddRange(disOrderList);
            StDatas first = FindFirstStDatas(disOrderList);
            // FindFirstStDatas falls back to the first element, so null comes back only for an
            // empty list; the result is then an empty ordering with a warning.
            if (first == null)
            {
                this.risMsgBroadCast("警告：没有找到一个有后视控制点的起始测站");
                traverseDatas.OrderStDatas.AddRange(disOrderList);
                return traverseDatas;
            }
            List<StDatas> OrderList = new List<StDatas>() { first };
            // The start station is removed before the walk so Arrange never offers it again as a
            // candidate.
            disOrderList.Remove(first);
            Arrange(first, OrderList, disOrderList, coordDiffConstrains, centeringCorr);

            Console.WriteLine("CTraverseSorter.GetTraverseDatas:");
            Console.WriteLine(string.Join(" ", OrderList.Select(t => t.StationName)));

            // Whatever is left in disOrderList could not be reached from the start station by
            // direct sights or shared points.
            if (disOrderList.Count > 0)
            {
                string unjoinedNames = string.Join(",", disOrderList.Select(s => s.StationName));
                string joinedNames = string.Join(",", OrderList.Select(s => s.StationName));
                if (OrderList.Count > 0)
                {
                    this.risMsgBroadCast("警告：以下测站和" + joinedNames + "测站不能相接\r\n" + unjoinedNames);
                }
                else
                {
                    this.risMsgBroadCast("警告：测站" + unjoinedNames + "没有测量公共点，也没有被其他测站测量，导致断开，不能推算。");
                }
            }
            // Stations left out of the walk are still appended when they sight at least two
            // control points, in their original order. For example, an isolated station that
            // sights control points K1 and K2 is added at the end, while one that sights only K1
            // is dropped.
            foreach (StDatas item in finalDatas)
            {
                if (!OrderList.Contains(item) && item.BackSightCpCount >= 2)
                {
                    OrderList.Add(item);
                }
            }
            traverseDatas.OrderStDatas.AddRange(OrderList);
            // Precision is matched by station name and the first match wins. Stations without a
            // matching entry keep whatever InstruPrecision they already had.
            if (precisions != null)
            {
                if (precisions.Count() > 0)
                {
                    foreach (StDatas item in traverseDatas.OrderStDatas)
                    {
                        StInstrPrecision current = precisions.FirstOrDefault(p => p.StationName == item.StationName);
                        if (current != null)
                        {
                            item.InstruPrecision = current.Precision;
                        }
                    }
                }
            }


            return traverseDatas;
        }


        /// <summary>
        /// Depth-first ordering. Stations directly sighted from current are preferred. Only when
        /// there are none does it fall back to stations that sight current or share points,
        /// constraints or centering corrections with it.
        /// </summary>
        private static void Arrange(StDatas current, List<StDatas> OrderList, List<StDatas> disOrderList, IEnumerable<IConstrainPair> coordDiffConstrains, IEnumerable<ICenralCorrection> centeringCorrs)
        {
            // First choice is stations whose names appear as targets of the current station, that
            // is, stations it sighted.
            List<StDatas> nextSt = new List<StDatas>();
            foreach (StDatas item in disOrderList)
            {
                if (current.Datas.Exists(p => p.POINT_NAME == item.StationName))
                {
                    nextSt.Add(item);
                }
            }
            // Only without direct sights does the search widen to any station with a positive
            // ConnectCount: a reverse sight, a common target, a constraint pair or a centering
            // correction.
            if (nextSt.Count < 1)
            {
                foreach (StDatas item in disOrderList)
                {
                    int count = ConnectCount(current.Datas, item.Datas,centeringCorrs , coordDiffConstrains);
                    if (count > 0)
                    {
                        nextSt.Add(item);
                    }
                }
            }
            // The first candidate that is not a control point is moved to the front, so the walk
            // goes through unknown stations before it returns to control stations.
            StDatas firstStation = nextSt.FirstOrDefault(s => !s.IsStControlPoint);
            if (firstStation != null)
            {
                nextSt.Remove(firstStation);
                nextSt.Insert(0, firstStation);
            }
            foreach (StDatas item in nextSt)
            {
                // Deeper recursion from an earlier candidate may already have taken this one. If A
                // sights B and C and B sights C, the walk places A, B, C, and C is skipped when
                // control returns to A.
                if (disOrderList.Contains(item))
                {
                    OrderList.Add(item);
                    disOrderList.Remove(item);
                    Arrange(item, OrderList, disOrderList, coordDiffConstrains, centeringCorrs);
                }
            }
        }

        /// <summary>
        /// 获得纯净的导线数据
        /// 铲除是碎步点
        /// </summary>
        /// <param name="traverseLinePoint"></param>
        /// <param name="msps"></param>
        [Description("去除碎步点，获得纯净的导线")]
        public TraverseDatas GetPureTraverseDatas(IEnumerable<IAdjData> traverseLinePoint, IEnumerable<IPointInfo> msps, IEnumerable<StInstrPrecision> instrumentPrecision)
        {
            //碎步点
            List<IPointInfo> ddps = msps.Where(c => c.IsDetailPoint).ToList();
            //从数据中剔除碎步点数据
            IEnumerable<IAdjData> pureAvgData = traverseLinePoint.Where(s => !ddps.Exists(t => t.POINT_NAME == s.POINT_NAME));
            // Every observation whose target is a detail point is removed. The path is then
            // delegated with empty constraint and centering-correction lists, so only direct
            // sights, reverse sights and common targets link stations.
            return GetTraverseDatas(pureAvgData, msps, instrumentPrecision, new List<TwoDCoordDiffConstrain>(), new List<BaseCenteringCorr>());
        }

        public TraverseDatas GetPureTraverseDatas(IEnumerable<IAdjData> datas, IEnumerable<IPointInfo> msps, IEnumerable<StInstrPrecision> instrumentPrecision,
          List<ExcludeData> harExcludeDatas, List<ExcludeData> hDExcludeDatas , PathChooseRule pathChooseRule= PathChooseRule.Auto)
        {
            // Names of control points; these serve as path start stations and as the end
            // conditions in ChoosePath.
            List<String> cpNames = msps.Where(t => t.IsControlPoint).Select(t => t.POINT_NAME).ToList();
            // An observation is dropped when its station and target pair appears in either
            // exclusion list.
            List<IAdjData> useFulData = datas.Where(t => isUseFulData(t, harExcludeDatas, hDExcludeDatas)).ToList();
            // Must be cleared first because FindNext and ChoosePath work on this field, and stale
            // paths from a previous call would otherwise compete.
            orderPaths.Clear();
            // Only station pairs observed in both directions become edges of the path search.
            List<OppositeObs> oppDatas = GetOppositeObs(useFulData);
            List<string> stations = GetStations(oppDatas);
            foreach (string st in stations)
            {
                // Paths are only started at stations that are control points. Each start gets its
                // own OrderPath, which FindNext may split into several.
                if (!cpNames.Contains(st)) continue;
                OrderPath path = new OrderPath();
                path.OrderStations.Add(new Station() { Name = st });
                this.orderPaths.Add(path);
                FindNext(path, oppDatas, useFulData);            
            }

            Console.WriteLine("CTraverseSorter.GetPureTraverseDatas:");
            foreach (OrderPath path in this.orderPaths)
            {
                Console.Write(string.Join(",", path.OrderStations.Select(t => t.Name)));
                Console.WriteLine($",{path.IsClose},{path.Lenght}");
            }


            OrderPath finalPath = ChoosePath(useFulData, cpNames, pathChooseRule);
            // No reciprocal pairs, or no path that passes the filters and the fallback, ends the
            // call with a null result rather than an empty TraverseDatas.
            if (finalPath == null) return null;

            IEnumerable<string> initialCps = msps.Where(s => s.IsControlPoint && s.IsInitialPoint).Select(s => s.POINT_NAME);
            TraverseDatas tvdatas = new TraverseDatas();
            for (int i = 0; i < finalPath.OrderStations.Count; i++)
            {
                // Neighbours wrap around. For a path [A, B, C], station A gets back neighbour C
                // and fore neighbour B, and C gets back B and fore A, so a closed path's closing
                // leg is kept.
                Station bstStation = finalPath.OrderStations[i > 0 ? i - 1 : (finalPath.OrderStations.Count - 1)];
                Station fstStation = finalPath.OrderStations[i < finalPath.OrderStations.Count - 1 ? i + 1 : 0];
                Station staionPoint = finalPath.OrderStations[i];

                StDatas stDatas = new StDatas();
                StInstrPrecision insPrecisin = instrumentPrecision.FirstOrDefault(t => t.StationName == staionPoint.Name);
                // A station without a matching precision entry gets a default-constructed
                // InstrumentPrecision.
                stDatas.InstruPrecision = insPrecisin?.Precision ?? new InstrumentPrecision();
                stDatas.StationName = staionPoint.Name;
                // Observations are read from the full datas collection rather than the filtered
                // useFulData list. Only sights to the path neighbours are kept.
                foreach (IAdjData data in datas.Where(t => t.StationName == staionPoint.Name))
                {
                    if (data.POINT_NAME == bstStation.Name || data.POINT_NAME == fstStation.Name)
                    {
                        stDatas.Datas.Add(data);
                    }

                    //第一个点，最后一个点，测其他导线点
                    else if ((i == 0 || i == finalPath.OrderStations.Count - 1) && cpNames.Contains(data.POINT_NAME))
                    {
                        stDatas.Datas.Add(data);
                    }
                }

                // Passes the initial control points, all control-point names and every station
                // that took part in a reciprocal pair.
                stDatas.SetPtCount( initialCps,cpNames,stations);
                tvdatas.OrderStDatas.Add(stDatas);
            }
            // TraverseNetPoints gathers station names from every candidate path, not only the
            // chosen one. It then adds every target observed by the chosen path's stations, and
            // duplicates are skipped.
            foreach (OrderPath path in this.orderPaths)
            {
                foreach (Station item in path.OrderStations)
                {
                    if (!tvdatas.TraverseNetPoints.Contains(item.Name))
                    {
                        tvdatas.TraverseNetPoints.Add(item.Name);
                    }
                }
            }
            foreach (StDatas item in tvdatas.OrderStDatas)
            {
                foreach (IAdjData obs in item.Datas)
                {
                    if (!tvdatas.TraverseNetPoints.Contains(obs.POINT_NAME))
                    {
                        tvdatas.TraverseNetPoints.Add(obs.POINT_NAME);
                    }
                }
            }

            return tvdatas;
        }
        private OrderPath ChoosePath(IEnumerable<IAdjData> useFulData, List<string> controlPoints,PathChooseRule pathChooseRule = PathChooseRule.LenghtFirst)
        {
            // A closed path and a connecting path are picked separately, each the longest of its
            // kind; Lenght ties go to the earlier path in orderPaths.
            double closePathMaxLenght = 0, connectPathMaxLenght = 0; OrderPath closePath = null, connectPath = null;

            List<OrderPath> filterCloseOdpath = GetClosePaths(useFulData, controlPoints);

            List<OrderPath> filterConnectOdpath = GetConnectPahts(useFulData, controlPoints);

            // When no path passes either filter, the longest path found so far is returned, even
            // if it neither closes nor ends on control points.
            if (filterCloseOdpath.Count == 0 && filterConnectOdpath.Count == 0)
            {
                if (orderPaths.Count == 0) // 通过高差观测的配对完全找不到路径
                {
                    return null;
                }
                double maxLenght = orderPaths.Max(t => t.Lenght);
                return orderPaths.FirstOrDefault(t => t.Lenght == maxLenght);
            }
            if (filterCloseOdpath.Count > 0)
            {
                closePathMaxLenght = filterCloseOdpath.Max(t => t.Lenght);
                closePath = filterCloseOdpath.FirstOrDefault(t => t.Lenght == closePathMaxLenght);
            }
            if (filterConnectOdpath.Count > 0)
            {
                connectPathMaxLenght = filterConnectOdpath.Max(t => t.Lenght);
                connectPath = filterConnectOdpath.FirstOrDefault(t => t.Lenght == connectPathMaxLenght);
            }
            if (closePath == null)
            {
                if (connectPath != null)
                {
                    return connectPath;
                }
                return null;
            }
            // Any rule other than LenghtFirst and Auto takes the closed path whenever one exists.
            if ((pathChooseRule != PathChooseRule.LenghtFirst)&& (pathChooseRule != PathChooseRule.Auto))
            {
                return closePath;
            }
            if (connectPath == null)//单一闭合导线
            {
                return closePath;
            }
            if (pathChooseRule == PathChooseRule.LenghtFirst)
            {
                // The comparison is strict, so a tie in length goes to the connecting path.
                return closePathMaxLenght > connectPathMaxLenght ? closePath : connectPath;
            }
            //路径最佳选择策略
            double deltaLenght = connectPathMaxLenght - closePathMaxLenght;
            if (deltaLenght <= 0) return closePath;


            double avr = (connectPathMaxLenght + closePathMaxLenght) / (closePath.OppositeObs.Count + connectPath.OppositeObs.Count);
            if (Math.Abs(deltaLenght) > avr)
            {
                //win
                return connectPath;
            }
            //too near choose close
            return closePath;
        }
        //单一附合导线
        private List<OrderPath> GetConnectPahts(IEnumerable<IAdjData> useFulData, List<string> controlPoints)
        {
            // Keeps open paths of more than two stations whose first and last stations are control
            // points and each observe at least one control point in the filtered data.
            List<OrderPath> ret = new List<OrderPath>(100);
            foreach (OrderPath item in orderPaths.Where(t => !t.IsClose))
            {
                Station firstStation = item.OrderStations[0];
                Station lastStation = item.OrderStations[item.OrderStations.Count - 1];
                bool firstValid = (useFulData.FirstOrDefault(t => t.StationName == firstStation.Name && controlPoints.Contains(t.POINT_NAME))) != null;
                bool lastValid = (useFulData.FirstOrDefault(t => t.StationName == lastStation.Name && controlPoints.Contains(t.POINT_NAME))) != null;
                if (controlPoints.Contains(firstStation.Name) && firstValid && controlPoints.Contains(lastStation.Name) && lastValid && item.OrderStations.Count > 2)
                {
                    ret.Add(item);
                }
            }
            return ret;
        }
        //单一闭合导线
        private List<OrderPath> GetClosePaths(IEnumerable<IAdjData> useFulData, List<string> controlPoints)
        {
            // Keeps closed paths that contain at least one control-point station with a kept
            // observation to a control point.
            List<OrderPath> ret = new List<OrderPath>(100);
            foreach (OrderPath item in orderPaths.Where(t => t.IsClose))
            {
                bool isClosePath = false;

                Station endSt = null;
                foreach (Station station in item.OrderStations)
                {
                    if (!controlPoints.Contains(station.Name)) continue;
                    Boolean isValide = (useFulData.FirstOrDefault(t => t.StationName == station.Name && controlPoints.Contains(t.POINT_NAME))) != null;
                    if (isValide)
                    {
                        isClosePath = true;
                        endSt = station;
                        break;
                    }
                }
                if (!isClosePath)
                {
                    continue;
                }
                ret.Add(item);
            }
            return ret;
        }
        private static bool isUseFulData(IAdjData data, List<ExcludeData> harExcludeDatas, List<ExcludeData> hDExcludeDatas)
        {
            ExcludeData harExlucde = harExcludeDatas.FirstOrDefault(t => t.StationName == data.StationName && t.TargetName == data.POINT_NAME);
            if (harExlucde != null)
            {
                return false;
            }
            ExcludeData distExlucde = hDExcludeDatas.FirstOrDefault(t => t.StationName == data.StationName && t.TargetName == data.POINT_NAME);
            if (distExlucde != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the live working list, so later calls of the path-based overload change what
        /// callers already hold.
        /// </summary>
        public List<OrderPath> OrderPaths => orderPaths;

        private void FindNext(OrderPath path, List<OppositeObs> oppositeObss, IEnumerable<IAdjData> useFulData)
        {
            // Remembers the length on entry, so that a single-neighbour step can tell whether the
            // path actually grew before it recurses again.
            int originCount = path.OrderStations.Count;
            Station currentSt = path.OrderStations[path.OrderStations.Count - 1];
            string currentStName = currentSt.Name;
            var thisOppObss = oppositeObss.Where(t => t.P1 == currentStName || t.P2 == currentStName);
            // Each reciprocal pair touching the current station gives the station at its other end
            // as a candidate.
            List<string> nextStNames = thisOppObss.Select(t => t.P1 == currentStName ? t.P2 : t.P1).ToList();

            //remove backward station 
            if (path.OrderStations.Count > 1)
            {
                // The station just left is dropped so the walk cannot step straight back.
                // List.Remove drops only its first occurrence.
                nextStNames.Remove(path.OrderStations[path.OrderStations.Count - 2].Name);
            }

            List<OrderPath> nextOrderPaths = new List<OrderPath>(nextStNames.Count);
            for (int i = 0; i < nextStNames.Count; i++)
            {
                String nextStName = nextStNames[i];

                // A candidate already on the path can only close a loop back to the start station,
                // and only if the closing leg crosses no earlier leg. The closed copy is inserted
                // after the path, while the open path itself goes on with the other candidates.
                Station testNextSt = path.OrderStations.FirstOrDefault(t => t.Name == nextStName);
                if (testNextSt != null)
                {
                    //解决重复问题
                    if (path.OrderStations[0].Name != nextStName) continue;
                    if (IsCrossToFrontPath(path.OrderStations, path.OrderStations[0])) continue;
                    var firstStCopy = path.Clone();
                    firstStCopy.OppositeObs.Add(thisOppObss.FirstOrDefault(t => t.P1 == nextStName || t.P2 == nextStName));
                    firstStCopy.IsClose = true;
                    orderPaths.Insert(orderPaths.IndexOf(path) + 1, firstStCopy);
                    continue;
                }

                // Provisional azimuth: at the start station the horizontal reading is used as is.
                // Later stations add an orientation equal to the computed azimuth back to the
                // previous station minus that station's reading. For example, back azimuth 90 with
                // back reading 30 gives orientation 60, so a forward reading of 200 becomes 260
                // before CastAzimuth.
                IAdjData nextAvgData = useFulData.FirstOrDefault(t => t.StationName == currentStName && t.POINT_NAME == nextStName);
                double nextDaZiMAngle = nextAvgData.dAvgHar;
                if (path.OrderStations.Count > 1)
                {
                    Station lastSt = path.OrderStations[path.OrderStations.Count - 2];
                    double lastAngle = GetAzimuth(currentSt.N, currentSt.E, lastSt.N, lastSt.E);
                    IAdjData lastAvgData = useFulData.FirstOrDefault(t => t.StationName == currentStName && t.POINT_NAME == lastSt.Name);
                    double lastDazimuth = lastAngle - lastAvgData.dAvgHar;
                    nextDaZiMAngle = AngCoordCaculater.CastAzimuth(nextAvgData.dAvgHar + lastDazimuth);
                }
                // Coordinates come from the previous station plus the horizontal distance resolved
                // along that azimuth. They are used only to test whether the new leg crosses
                // earlier legs.
                Station nextStation = new Station()
                {
                    Name = nextStName,
                    N = currentSt.N + CaldN(nextDaZiMAngle, nextAvgData.AvgHD),
                    E = currentSt.E + CaldE(nextDaZiMAngle, nextAvgData.AvgHD)
                };

                // A candidate whose leg would cross an earlier leg of the same path is skipped.
                if (IsCrossToFrontPath(path.OrderStations, nextStation)) continue;
                OrderPath nextPath = path;
                // With several candidates, each accepted one extends its own clone, inserted after
                // the parent. With a single candidate the path is extended in place.
                if (nextStNames.Count > 1)
                {
                    nextPath = nextPath.Clone();
                    orderPaths.Insert(orderPaths.IndexOf(path) + 1, nextPath);
                    nextOrderPaths.Add(nextPath);
                }
                nextPath.OrderStations.Add(nextStation);
                nextPath.OppositeObs.Add(thisOppObss.FirstOrDefault(t => (t.P1 == currentStName && t.P2 == nextStName) || (t.P2 == currentStName && t.P1 == nextStName)));
            }

            // After a split, every clone is grown recursively and the parent is removed, even when
            // no candidate was accepted; closed copies inserted earlier stay in the list.
            if (nextStNames.Count > 1)
            {
                foreach (OrderPath nextPath in nextOrderPaths)
                {
                    FindNext(nextPath, oppositeObss, useFulData);
                }
                orderPaths.Remove(path);
            }
            else
            {
                // A single-candidate step recurses only when a station was actually added. A loop
                // closure or a crossing rejection therefore ends this path.
                if (path.OrderStations.Count > originCount)
                {
                    FindNext(path, oppositeObss, useFulData);
                }
            }
        }

        private static Boolean IsCrossToFrontPath(List<Station> stations, Station nextStation)
        {
            // Tests the leg from the path's last station to nextStation against each earlier leg
            // (i-1, i) up to the second-to-last station. The leg ending at the last station shares
            // an endpoint and is not tested.
            Station statnBehond = stations[stations.Count - 1];
            XY xy1 = new XY(statnBehond.E, statnBehond.N);
            XY xy2 = new XY(nextStation.E, nextStation.N);
            for (int i = 1; i < stations.Count - 1; i++)
            {
                Station sa = stations[i];
                Station sb = stations[i - 1];
                // Legs that contain nextStation itself are skipped by reference. When the loop is
                // closed back to the start station, this leaves out the first leg, which shares
                // that point.
                if (sa == nextStation || sb == nextStation) continue;
                XY xy3 = new XY(sa.E, sa.N);
                XY xy4 = new XY(sb.E, sb.N);
                var ccr = GetIntersectPoint(xy3, xy4, xy1, xy2);
                if (ccr.IsSuccess)
                {
                    return true;
                }
            }
            return false;
        }
        private static List<OppositeObs> GetOppositeObs(IEnumerable<IAdjData> useFulDatas)
        {
            // One entry per unordered station pair seen in both directions. Its Lenght is the
            // horizontal distance of the direction met first.
            List<OppositeObs> ret = new List<OppositeObs>(useFulDatas.Count());
            foreach (IAdjData data in useFulDatas)
            {
                IAdjData find = useFulDatas.FirstOrDefault(t => t.StationName == data.POINT_NAME && t.POINT_NAME == data.StationName);
                if (find == null) continue;
                if (ret.FirstOrDefault(t => (t.P1 == data.StationName && t.P2 == data.POINT_NAME) || (t.P1 == data.POINT_NAME && t.P2 == data.StationName)) != null)
                {
                    continue;
                }
                ret.Add(new OppositeObs()
                {
                    P1 = data.StationName,
                    P2 = data.POINT_NAME,
                    Lenght = data.AvgHD
                });
            }
            return ret;
        }
        private static List<string> GetStations(List<OppositeObs> oppDatas)
        {
            // Distinct station names in first-seen order, drawn from both ends of each pair.
            List<string> ret = new List<string>(oppDatas.Count);
            foreach (OppositeObs item in oppDatas)
            {
                if (!ret.Contains(item.P1))
                {
                    ret.Add(item.P1);
                }
                if (!ret.Contains(item.P2))
                {
                    ret.Add(item.P2);
                }
            }
            return ret;
        }

        private static List<StDatas> FindCandidataNextSt(List<StDatas> disOrderList, StDatas currentSt)
        {
            // Candidates are stations that appear as targets of currentSt, the same rule as the
            // first step of Arrange.
            List<StDatas> nextSt = new List<StDatas>();
            foreach (StDatas item in disOrderList)
            {
                if (currentSt.Datas.Exists(p => p.POINT_NAME == item.StationName))
                {
                    nextSt.Add(item);
                }
            }
            return nextSt;
        }

        private static StDatas FindFirstStDatas(List<StDatas> disOrderList)
        {
            // Tries the rules in a fixed priority and returns the first station in list order that
            // meets the earliest rule. Control stations come first: those with both a
            // control-point sight and a station sight, then either one alone. Next come stations
            // with more than one control-point sight together with an initial-point sight or a
            // station sight, then any station with more than one control-point sight, then any
            // station that sights another station. The first element is returned if nothing
            // matches.
            if (disOrderList.Count == 0)
            {
                return null;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.IsStControlPoint && st.BackSightCpCount >= 1 && st.FontSightStCount >= 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.IsStControlPoint && st.BackSightCpCount >= 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.IsStControlPoint && st.FontSightStCount >= 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.BackSightCpCount > 1 && st.BackInitialCpCount >= 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.BackSightCpCount > 1 && st.FontSightStCount >= 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.BackSightCpCount > 1);
                if (item != null)
                    return item;
            }
            {
                StDatas item = disOrderList.FirstOrDefault(st => st.FontSightStCount >= 1);
                if (item != null)
                    return item;
            }
            return disOrderList[0];
        }

        private static List<string> getStationNames(IEnumerable<IAdjData> p)
        {
            // Distinct station names in first-appearance order; the grouping below is sorted by
            // this order.
            List<string> stNames_ = new List<string>();
            foreach (IAdjData avgData in p)
            {
                if (!stNames_.Contains(avgData.StationName))
                {
                    stNames_.Add(avgData.StationName);
                }
            }
            return stNames_;
        }

        /// <summary>
        /// 获得乱序的导线数据
        /// </summary>
        /// <param name="avgDatas">平均数据</param>
        /// <param name="controlPoints">控制点</param>
        /// <returns></returns>
        public static List<StDatas> GetDisOrderList(IEnumerable<IAdjData> avgDatas, IEnumerable<IPointInfo> controlPoints)
        {
            Console.WriteLine("CTraverseSorter.GetDisOrderList1:");
            Console.WriteLine(string.Join(" ", avgDatas.Select(t => t.POINT_NAME)));

            IEnumerable<string> cpNames = controlPoints.Where(t => t.IsControlPoint).Select(s => s.POINT_NAME);
            List<string> stNames_ = getStationNames(avgDatas);

            List<StDatas> stdatas = new List<StDatas>();
            // One StDatas per station holds all of its observations, in the order the station
            // first appears.
            foreach (var grpBySN in avgDatas.GroupBy(t => t.StationName).OrderBy(t => stNames_.IndexOf(t.Key)).ToList())
            {
                StDatas stdata = new StDatas()
                {
                    StationName = grpBySN.Key,
                    IsStControlPoint = (cpNames.Contains(grpBySN.Key))
                };
                stdata.Datas.AddRange(grpBySN);
                stdatas.Add(stdata);
            }

            Console.WriteLine("CTraverseSorter.GetDisOrderList2:");
            Console.WriteLine(string.Join(" ", stdatas.Select(t => t.StationName)));

            List<String> initialCpNames = controlPoints.Where(s => s.IsInitialPoint).Select(s => s.POINT_NAME).ToList();
            List<String> stNames = stdatas.Select(s => s.StationName).ToList();
            foreach (StDatas item in stdatas)
            {
                item.IsStControlPoint = cpNames.Contains(item.StationName);
                // The counts are per observation, not per distinct point: two sights of the same
                // control point count twice in BackSightCpCount.
                item.BackSightCpCount = item.Datas.Count(s => cpNames.Contains(s.POINT_NAME));
                // Counts sights whose target is itself a station in this data set, whether or not
                // that station is a control point.
                item.FontSightStCount = item.Datas.Count(s => stNames.Contains(s.POINT_NAME));
                item.BackInitialCpCount = item.Datas.Count(s => initialCpNames.Contains(s.POINT_NAME));
            }
            return stdatas;
        }


        [Description("测站是否和其他测站数据相连")]
        public static bool IsConnect(IEnumerable<IAdjData> oneStData, IEnumerable<IAdjData> otherStDatas, IEnumerable<ICenralCorrection> centeringCorrs, IEnumerable<IConstrainPair> constrains)
        {
            // Returns true at the first station group with a positive ConnectCount. An empty
            // otherStDatas gives false.
            List<string> sts = SelectDistinct(otherStDatas, t => t.StationName);
            foreach (var grp in otherStDatas.GroupBy(t => t.StationName).OrderBy(t => sts.IndexOf(t.Key)))
            {
                int count = ConnectCount(oneStData, grp, centeringCorrs, constrains);
                if (count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static int ConnectCount(IEnumerable<IAdjData> oneStData, IEnumerable<IAdjData> nextSt, IEnumerable<ICenralCorrection> centeringCorrs, IEnumerable<IConstrainPair> constrains)
        {
            // Both sequences must be non-empty, since First throws on an empty sequence. The
            // station names are taken from their first elements.
            string st1Name = oneStData.First().StationName;
            string st2Name = nextSt.First().StationName;
            int count = 0;
            // Direct links: each sight of the other station counts separately. If A sights B once
            // and B sights A twice, and both observe targets P and Q, the count is 3 + 2 = 5.
            count += oneStData.Count(t => t.POINT_NAME == st2Name);
            count += nextSt.Count(t => t.POINT_NAME == st1Name);

            //修正相互观测，去除重复。解决重复相互观测的问题
            List<string> distnctPoint = new List<string>(oneStData.Count());
            foreach (IAdjData st1CrossInfo in oneStData)
            {
                foreach (IAdjData st2CrossInfo in nextSt)
                {
                    if (st1CrossInfo.POINT_NAME == st2CrossInfo.POINT_NAME)
                    {
                        if (!distnctPoint.Contains(st1CrossInfo.POINT_NAME))
                        {
                            count++;
                            distnctPoint.Add(st1CrossInfo.POINT_NAME);
                        }
                    }
                    // A constraint links the two stations when one observes its P1 and the other
                    // its P2, in either order. Both names then count once unless they were already
                    // counted as common targets.
                    foreach (IConstrainPair item in constrains)
                    {
                        if ((item.P1Name == st1CrossInfo.POINT_NAME && item.P2Name == st2CrossInfo.POINT_NAME) || (item.P2Name == st1CrossInfo.POINT_NAME && item.P1Name == st2CrossInfo.POINT_NAME))
                        {
                            if (!distnctPoint.Contains(item.P1Name))
                            {
                                count++;
                                distnctPoint.Add(item.P1Name);
                            }
                            if (!distnctPoint.Contains(item.P2Name))
                            {
                                count++;
                                distnctPoint.Add(item.P2Name);
                            }
                            break;
                        }
                    }
                }
            }
            //统计归心改正连接
            List<string> corrs1 = GetCorrsCount(oneStData, nextSt, centeringCorrs);
            List<string> corrs2 = GetCorrsCount(nextSt, oneStData, centeringCorrs);
            foreach (string item in corrs1)
            {
                if (!distnctPoint.Contains(item))
                {
                    count++;
                    distnctPoint.Add(item);
                }
            }
            foreach (string item in corrs2)
            {
                if (!distnctPoint.Contains(item))
                {
                    count++;
                    distnctPoint.Add(item);
                }
            }
            // The result is the number of sights of one station from the other plus the number of
            // distinct points that link the two stations. Names are counted once whether they come
            // from common targets, coordinate-difference constraints or centering corrections.
            return count;
        }

        /// <summary>
        /// Each centering correction recorded at st1 links the two stations when st1 observes one
        /// of its two points and the other point is either st2 itself or a point st2 observes. Both
        /// point names are then returned once each.
        /// </summary>
        private static List<string> GetCorrsCount(IEnumerable<IAdjData> st1Datas, IEnumerable<IAdjData> st2Datas, IEnumerable<ICenralCorrection> centeringCorrs)
        {
            List<string> ret = new List<string>(st1Datas.Count());
            string st1 = st1Datas.First().StationName;
            string st2 = st2Datas.First().StationName;
            foreach (ICenralCorrection item in centeringCorrs.Where(t => t.StationName == st1))
            {
                #region 归心改正
                IAdjData p1Data = null, p2Data = null;
                foreach (IAdjData data in st1Datas)
                {
                    if (data.POINT_NAME == item.POINT_NAME)
                    {
                        p1Data = data;
                    }
                    if (data.POINT_NAME == item.ToTarget)
                    {
                        p2Data = data;
                    }
                }
                // A correction whose points st1 observes neither of cannot link anything, so it is
                // skipped.
                if (p1Data == null && p2Data == null)//都没找到
                {
                    continue;
                }
                // The other point of the correction is the second station itself, so no lookup in
                // st2Datas is needed.
                if ((p1Data != null && item.ToTarget == st2) || ((p2Data != null && item.POINT_NAME == st2)))
                {
                    if (!ret.Contains(item.POINT_NAME))
                    {
                        ret.Add(item.POINT_NAME);
                    }
                    if (!ret.Contains(item.ToTarget))
                    {
                        ret.Add(item.ToTarget);
                    }
                    continue;
                }
                foreach (IAdjData item2 in st2Datas)
                {
                    if (p1Data != null)//存在点，那么另一个点是否存在
                    {
                        if (item2.POINT_NAME == item.ToTarget)
                        {
                            if (!ret.Contains(item.POINT_NAME))
                            {
                                ret.Add(item.POINT_NAME);
                            }
                            if (!ret.Contains(item.ToTarget))
                            {
                                ret.Add(item.ToTarget);
                            }
                            break;
                        }
                    }
                    if (p2Data != null)
                    {
                        if (item2.POINT_NAME == item.POINT_NAME)
                        {
                            if (!ret.Contains(item.POINT_NAME))
                            {
                                ret.Add(item.POINT_NAME);
                            }
                            if (!ret.Contains(item.ToTarget))
                            {
                                ret.Add(item.ToTarget);
                            }
                            break;
                        }
                    }
                }
                #endregion
            }
            return ret;
        }
        #endregion
        /// <summary>
        /// Shared working list of candidate paths. FindNext inserts clones and removes split
        /// parents in it during recursion, and the path-based overload clears it on entry.
        /// </summary>
        private List<OrderPath> orderPaths = new List<OrderPath>(500);
    }
}

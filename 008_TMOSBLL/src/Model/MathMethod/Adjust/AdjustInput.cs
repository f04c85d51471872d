/*
 * Holds the inputs for one adjustment run: measured direction records, station and control point
 * lists, reference and adjusted coordinates, height-difference comparisons, and optional nested
 * inputs for the last and base cycles. SplitAjustInput cuts a full input down to chosen stations
 * or records. It copies only the coordinates and nested-cycle records those records need, and
 * carries whole-set lists over unchanged. The set methods promote points to control points until
 * RecoverSpareControlPointAsStudyPoint is called, and that call should follow every calculation.
 * ReadFromString fills an empty input from text: it marks stations, adds missing point entries and
 * shifts each station's directions by its sighting of a known station.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// Adds reference coordinates, per-cycle data and split, promote and restore helpers to the
    /// fields inherited from TsInferInput.
    /// </summary>
    public class AdjustInput : TsInferInput
    {
        #region 属性

        [Description("计算累计变化量用到的参考坐标。拟稳平差参考基准")]
        public List<IQusasiSteadyReferCoord> BaseReferCoords { get; set; } = new List<IQusasiSteadyReferCoord>(3000);

        [Description("计算本次变化量用到的参考坐标。拟稳平差参考基准")]
        public List<IQusasiSteadyReferCoord> LastReferCoords { get; set; } = new List<IQusasiSteadyReferCoord>(3000);

        [Description("基准周期平差后的坐标，用于计算变化量。即使分割后，依然是全部点")]
        public List<Cyc> BaseAjustCoords { get; set; } = new List<Cyc>(3000);

        [Description("上一周期平差后的坐标，用于计算变化量。即使分割后，依然是全部点")]
        public List<Cyc> LastAjustCoords { get; set; } = new List<Cyc>(3000);

        [Description("统一的坐标基")]
        public List<ICycCoordinateBase> UniteCoordBase { get; set; } = new List<ICycCoordinateBase>(3000);

        [Description("需要用于继承累计变化量的")]
        public List<Cyc> InheritedAcVariation { get; set; } = new List<Cyc>(3000);

        public List<IPointBaseCycInfo> PointBaseCycInfos { get; set; } = new List<IPointBaseCycInfo>(3000);

        [Description("断面设置")]
        public List<Section> Sections { get; } = new List<Section>(100);
        internal List<string> SteadyPointNoUseLastSts { get; } = new List<string>(10);

        [Description("当测站独立的时候才有用，例如：CZ9和CZ10有连接，那么仅仅选择CZ9，也会计算CZ10的")]
        public bool IsJustCalSpecificStations { get; set; } = false;
        /// <summary>
        /// Station ids that travel with IsJustCalSpecificStations; SplitAjustInput and Clone copy
        /// both together.
        /// </summary>
        public List<long> SpecificStations { get; set; } = new List<long>();
        public int BaseCyc { get; set; } = 1;

        public int LastCyc { get; set; } = 1;

        [Description("对比基准周期高差差")]
        public List<PointDvd> DvdToBase { get; set; } = new List<PointDvd>(3000);
        [Description("对比上一周期高差差")]
        public List<PointDvd> DvdToLast { get; set; } = new List<PointDvd>(3000);

        /// <summary>
        /// 在这个版本中的点的累计变化
        /// </summary>
        public List<PointSumThisVer> PointSumThisVers { get; set; } = new List<PointSumThisVer>(3000);
        /// <summary>
        /// Remembers every Csps entry a set call promoted, so that
        /// RecoverSpareControlPointAsStudyPoint can reset those same objects.
        /// </summary>
        [Description("计算的时候用到的临时列表，不属于数据源")]
        private List<IAdjIniPoint> SpareControlPoints = new List<IAdjIniPoint>(50);

        #endregion


        //调试用构造函数
        public AdjustInput()
        {
        }

        //实际使用
        public AdjustInput(CalParam cal)
        {
            // ReadFromString replaces this CalParam with its own fixed settings.
            CalParam = cal;               
        }

        #region 

        /// <summary>
        /// Both nested cycle inputs may be null; SplitAjustInput and Clone handle each of them only
        /// when it is present.
        /// </summary>
        [Description("基准周期数据")]
        public TsInferInput LastCycData { get; set; }
        [Description("上一周期数据")]
        public TsInferInput BaseCycData { get; set; }

        #endregion
        #region 接口方法


        [Description("获取导线连线点")]
        public List<CulCyc> GetTraverseLinePoint()
        {
            // Keeps each record whose point, looked up in Csps by ID, is a control point or a
            // station, and keeps the UnAdjustCycData order.
            List<CulCyc> allTraverse = new List<CulCyc>();
            foreach (var item in UnAdjustCycData)
            {
                var csp = Csps.FirstOrDefault(t => t.ID == item.PointId);
                if (csp.IsControlPoint || csp.IsStation)
                {
                    allTraverse.Add(item);
                }
            }
            return allTraverse;
        }


        #region 获取各测站的仪器精度

        public List<StInstrPrecision> GetStInstrPrecisions()
        {
            // Gives one entry per StInfo, in StInfos order, with a precision chosen from that
            // station's InstrumentType.
            var res = new List<StInstrPrecision>();
            foreach (var item in StInfos)
            {
                res.Add(new StInstrPrecision() { StationName = item.STATION_NAME, Precision = TsControl.Model.InstrumentPrecisionTool.GetInstrumentPrecision(item.InstrumentType) });
            }
            return res;
        }
        #endregion
          
        #endregion
        #region 分割数据

        /// <summary>
        /// 分割出给定测站的数据集
        /// </summary>
        /// <param name="stids">测站的id</param>
        /// <param name="allInput"></param>
        /// <returns></returns>
        public static AdjustInput SplitAjustInput(IEnumerable<long> stids, AdjustInput allInput)
        {
            // Records are gathered station by station in the order of stids, so the result is
            // grouped by station rather than in the original record order.
            var absdata = new List<CulCyc>(allInput.UnAdjustCycData.Count);
            foreach (var stid in stids)
            {
                absdata.AddRange(allInput.UnAdjustCycData.Where(t => t.StationId == stid));
            }

            return SplitAjustInput(absdata, allInput);

        }
        [Description("提取出仅仅unAdjustCycData需要的数据")]
        public static AdjustInput SplitAjustInput(IEnumerable<CulCyc> unAdjustCycData, AdjustInput allInput)
        {
            #region 处理sts信息和控制点信息
            //仅仅对仅有基准周期得做判断，仅有后测周期得，需要借助controlCalRule，处理
            if (allInput.LastCycData != null)
            {
                // This mutates the nested cycle inputs of allInput before they are split. Any
                // StInfo (matched by PointId) or Csp (matched by ID) that they lack is added, so
                // the split below can find them.
                foreach (var item in allInput.StInfos)
                {
                    if (allInput.LastCycData.StInfos.FirstOrDefault(t => t.PointId == item.PointId) == null)
                    {
                        allInput.LastCycData.StInfos.Add(item);
                    }
                }
                foreach (var item in allInput.Csps)
                {
                    if (allInput.LastCycData.Csps.FirstOrDefault(t => t.ID == item.ID) == null)
                    {
                        allInput.LastCycData.Csps.Add(item);
                    }
                }
            }
            if (allInput.BaseCycData != null)//添加现有的
            {
                foreach (var item in allInput.StInfos)
                {
                    if (allInput.BaseCycData.StInfos.FirstOrDefault(t => t.PointId == item.PointId) == null)
                    {
                        allInput.BaseCycData.StInfos.Add(item);
                    }
                }
                foreach (var item in allInput.Csps)
                {
                    if (allInput.BaseCycData.Csps.FirstOrDefault(t => t.ID == item.ID) == null)
                    {
                        allInput.BaseCycData.Csps.Add(item);
                    }
                }
            }
            #endregion

            #region 处理数据
            // The result is built by getAdjustInput from the chosen records and allInput, and the
            // cycle numbers and sections of the full input are then copied on.
            var res = getAdjustInput<AdjustInput>(unAdjustCycData, allInput);
            res.Cyc = allInput.Cyc;
            res.BaseCyc = allInput.BaseCyc;
            res.LastCyc = allInput.LastCyc;

            res.Sections.AddRange(allInput.Sections);
            List<CulCyc> preCycData = new List<CulCyc>();
            List<CulCyc> nextCycData = new List<CulCyc>();
            List<string> sts = new List<string>();

            //获取在unAdjustCycData中需要用到的参考坐标
            foreach (var item in unAdjustCycData)
            {
                // Height-difference comparisons and nested-cycle records are matched on the point
                // and station pair. Reference coordinates are matched on the point name only.
                PointDvd ivd = allInput.DvdToBase.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId);
                if (ivd != null)
                {
                    res.DvdToBase.Add(ivd);
                }
                var ivd1 = allInput.DvdToLast.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId);
                if (ivd1!=null)
                {
                    res.DvdToLast.Add(ivd1);
                }
                
                var qsc = allInput.BaseReferCoords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // Several records can sight the same point, so Contains stops a coordinate from
                // being added once per record.
                if (qsc != null && !res.BaseReferCoords.Contains(qsc))
                {
                    res.BaseReferCoords.Add(qsc);
                }
                var lsc = allInput.LastReferCoords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (lsc != null && !res.LastReferCoords.Contains(lsc))
                {
                    res.LastReferCoords.Add(lsc);
                }
                if (allInput.LastCycData != null)
                {
                    var pre = allInput.LastCycData.UnAdjustCycData.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId);
                    if (pre != null)
                    {
                        preCycData.Add(pre);
                    }
                }
                if (allInput.BaseCycData != null)
                {
                    var next = allInput.BaseCycData.UnAdjustCycData.FirstOrDefault(t => t.PointId == item.PointId && t.StationId == item.StationId);
                    if (next != null)
                    {
                        nextCycData.Add(next);
                    }
                }
                // Station names are collected once each, so that the loop below can add the
                // coordinates of the stations themselves.
                if (!sts.Contains(item.StationName))
                {
                    sts.Add(item.StationName);
                }
                var uni = allInput.UniteCoordBase.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (uni != null && !res.UniteCoordBase.Contains(uni))
                {
                    res.UniteCoordBase.Add(uni);
                }

            }


            //添加需要的测站的连接坐标
            foreach (var stName in sts)
            {
                // A station is looked up by using its name as a point name. For example, records
                // from station ST1 pull in the coordinates stored under point name ST1, even when
                // no record sights ST1.
                var qsc = allInput.BaseReferCoords.FirstOrDefault(t => t.POINT_NAME == stName);
                if (qsc != null && !res.BaseReferCoords.Contains(qsc))
                {
                    res.BaseReferCoords.Add(qsc);
                }
                var lsc = allInput.LastReferCoords.FirstOrDefault(t => t.POINT_NAME == stName);
                if (lsc != null && !res.LastReferCoords.Contains(lsc))
                {
                    res.LastReferCoords.Add(lsc);
                }
                var uni = allInput.UniteCoordBase.FirstOrDefault(t => t.POINT_NAME == stName);
                if (uni != null && !res.UniteCoordBase.Contains(uni))
                {
                    res.UniteCoordBase.Add(uni);
                }

            }
            //处理基准周期
            if (allInput.LastCycData != null)
            {
                // Each nested input is rebuilt only from the records of that cycle that share a
                // point and station with the chosen records.
                res.LastCycData = getAdjustInput<TsInferInput>(preCycData, allInput.LastCycData);
            }
            //处理操作周期
            if (allInput.BaseCycData != null)
            {
                res.BaseCycData = getAdjustInput<TsInferInput>(nextCycData, allInput.BaseCycData);
            }
            // These lists are copied whole and are not filtered to the chosen records, so adjusted
            // coordinates stay complete after a split.
            res.PointBaseCycInfos.AddRange(allInput.PointBaseCycInfos);
            res.BaseAjustCoords.AddRange(allInput.BaseAjustCoords);
            res.LastAjustCoords.AddRange(allInput.LastAjustCoords);
            res.PointSumThisVers.AddRange(allInput.PointSumThisVers);
            res.InheritedAcVariation.AddRange(allInput.InheritedAcVariation);
            res.IsJustCalSpecificStations = allInput.IsJustCalSpecificStations;
            res.SpecificStations.AddRange(allInput.SpecificStations);
            #endregion

            return res;
        }
        #endregion

        #region SetSpareControlPointAsControlPoint和RecoverSpareControlPointAsStudyPoint


        [Description("设置候选控制点为控制点，计算完毕后，需要调用RecoverSpareControlPointAsStudyPoint()以恢复")]
        public void SetSpareControlPointAsControlPoint()
        {
            // Only spare points that are not yet a control or vertical control point are promoted.
            // Each entry is replaced in Csps by its Clone result before its flags are set, and
            // that object is remembered for restoring.
            for (int i = 0; i < Csps.Count; i++)
            {
                if (Csps[i].IsSpareControlPoint && !Csps[i].IsControlPoint && !Csps[i].IsVerControlPoint)
                {

                    Csps[i] = Csps[i].Clone();
                    Csps[i].IsControlPoint = true;
                    Csps[i].IsVerControlPoint = true;
                    SpareControlPoints.Add(Csps[i]);
                }
            }
        }
        /// <summary>
        /// Promotes the entry at index without checking its flags, and overwrites its N, E and Z.
        /// IsVerControlPoint is left as it was, and a later recover clears both flags but keeps the
        /// new coordinates. The index must lie within Csps.
        /// </summary>
        public void SetAsCp(double N, double E, double Z, int index)
        {
            Csps[index] = Csps[index].Clone();
            Csps[index].IsControlPoint = true;
            Csps[index].N = N;
            Csps[index].E = E;
            Csps[index].Z = Z;
            SpareControlPoints.Add(Csps[index]);

        }
        /// <summary>
        /// Like the parameterless set but for one given index, with no spare-point check, so a
        /// point that is already a control point is still cloned and remembered.
        /// </summary>
        public void SetAsCp(int index)
        {
            Csps[index] = Csps[index].Clone();
            Csps[index].IsControlPoint = true;
            Csps[index].IsVerControlPoint = true;
            SpareControlPoints.Add(Csps[index]);

        }
        [Description("恢复候选控制点为学习点")]
        public void RecoverSpareControlPointAsStudyPoint()
        {
            // Both control flags are reset on the remembered clones, which Csps still holds, and
            // the list is emptied for the next set call.
            SpareControlPoints.ForEach(s => s.IsControlPoint = s.IsVerControlPoint = false);
            SpareControlPoints.Clear();
        }

        [Description("获取包括测站控制点在内的，所有控制点个数")]
        public int GetControlPointCount()
        {
            // Counts distinct point ids taken from the records and the station infos that have a
            // Csp marked as control point. For example, record points 1, 2, 2 and station point 3,
            // with Csps 2 and 3 marked, give 2.
            int count = 0;
            List<long> pointsId = new List<long>(UnAdjustCycData.Count + StInfos.Count);
            pointsId.AddRange(UnAdjustCycData.Select(p => p.PointId).Distinct());
            pointsId.AddRange(StInfos.Select(p => p.PointId).Distinct());

            foreach (long p in pointsId.Distinct())
            {
                bool containCp = Csps.Exists(c => c.ID == p && c.IsControlPoint);
                if (containCp)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion

        public override string ToString()
        {
            // Lists point, station and Csp names on three lines, for reading in logs or a
            // debugger.
            return "Point: " + string.Join(",", UnAdjustCycData.Select(p => p.POINT_NAME)) +
                       " \r\nSt: " + string.Join(",", StInfos.Select(p => p.STATION_NAME)) +
                       " \r\nCsp: " + string.Join(",", Csps.Select(p => p.POINT_NAME));
        }

        public AdjustInput Clone()
        {
            // Base-class state goes through cloneTo. The lists below are new lists that hold the
            // same elements, while the nested cycle inputs are cloned in turn. SpareControlPoints
            // and SteadyPointNoUseLastSts are not carried over.
            AdjustInput AdjustInput = new AdjustInput();
            this.cloneTo(AdjustInput);
            AdjustInput.BaseReferCoords.AddRange(BaseReferCoords);
            AdjustInput.LastReferCoords.AddRange(LastReferCoords);
            AdjustInput.BaseAjustCoords.AddRange(BaseAjustCoords);
            AdjustInput.LastAjustCoords.AddRange(LastAjustCoords);
            AdjustInput.UniteCoordBase.AddRange(UniteCoordBase);
            AdjustInput.InheritedAcVariation.AddRange(InheritedAcVariation);
            AdjustInput.PointBaseCycInfos.AddRange(PointBaseCycInfos);
            AdjustInput.IsJustCalSpecificStations = this.IsJustCalSpecificStations;
            AdjustInput.SpecificStations.AddRange(this.SpecificStations);
            AdjustInput.UnStablePoints.AddRange(UnStablePoints);
            AdjustInput.BaseCyc = this.BaseCyc;
            AdjustInput.LastCyc = this.LastCyc;
            AdjustInput.Sections.AddRange(Sections);
            if(LastCycData!=null)
            AdjustInput.LastCycData = LastCycData.Clone();
            if(BaseCycData!=null)
            AdjustInput.BaseCycData = BaseCycData.Clone();
            AdjustInput.DvdToBase.AddRange(DvdToBase);
            AdjustInput.DvdToLast.AddRange(DvdToLast);
            AdjustInput.PointSumThisVers.AddRange(PointSumThisVers);
            return AdjustInput;
        }
        #region IReadFromString 成员



        public CommonExecuteResult ReadFromString(IReadFromString reader, string fileContent)
        {
            // The reader fills the records, stations, points and both exclusion lists. On failure
            // its InnerException is passed on and nothing is added to this input.
            CommonExecuteResult res = reader.ReadFromString(fileContent, out List<CulCyc> AbsData, out List<StInfo> Sts, out List<Csp> Csps,
                out List<ExcludeData> harExcludeDatas, out List<ExcludeData> HDExcludeDatas);
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<AdjustInput>(res.InnerException);
            }
            // Fixed settings for data read from text: recalculate study points, do not use the
            // zero angle, adjust horizontal only.
            CalParam calParam = new CalParam() { ReCalStudyPoint = true, UseZeroAngle = false, IsOnlyAdjustHor = true };

            this.CalParam = calParam;
            this .StInfos.AddRange(Sts);
            this .Csps.AddRange(Csps);
            this.UnAdjustCycData.AddRange(AbsData);
            this.HarExcludeDatas.AddRange(harExcludeDatas);
            this.HDExcludeDatas.AddRange(HDExcludeDatas);
            // This is a lazy query over StInfos and is evaluated each time it is used in the
            // grouping below.
            var stationNames = this.StInfos.Select(t => t.STATION_NAME);


            // A Csp counts as a station when some StInfo has a STATION_NAME equal to its
            // POINT_NAME.
            foreach (var csp in this.Csps)
            {
                if (StInfos.FirstOrDefault(t => t.STATION_NAME == csp.POINT_NAME) != null)
                {
                    csp.IsStation = true;
                }
            }

                foreach (var cyc in this.UnAdjustCycData)
                {
                    bool isSt = StInfos.FirstOrDefault(t => t.STATION_NAME == cyc.POINT_NAME) != null;
                    cyc.IsStation = isSt;
                    // Every record point that has no Csp gets one built from the record's name, N,
                    // E and id, so later lookups by name or ID find it. Z is not set on it.
                    if (this.Csps.FirstOrDefault(t => t.POINT_NAME == cyc.POINT_NAME) == null)//当出现这种情况时，是该点为普通点，增加进pointInfo
                    {
                        Csp csp = new Csp()
                        {
                            POINT_NAME = cyc.POINT_NAME,
                            N = cyc.N,
                            E = cyc.E,
                            ID = cyc.PointId,
                            IsStation = isSt
                        };
                        this.Csps.Add(csp);
                    }
                }

                foreach(var groupBySt in UnAdjustCycData.GroupBy(t => t.StationName))
                { 
                // stCyc is the group's first record that sights a known station, and null when
                // none does.
                var stCyc = groupBySt.FirstOrDefault(t => stationNames.Contains(t.POINT_NAME));
                    // A group that sights no known station keeps the zero angles it was read with.
                    if (stCyc == null) { }
                    else
                    {
                        // Every direction in the group is reduced by that record's dAvgHar.
                        // For example, zero angle 10 with doo 30 passes -20 to CastAzimuth.
                        double doo = stCyc.dAvgHar;
                        foreach (var csp in groupBySt)
                        {
                            csp.dAvgZeroAng = AngCoordCaculater.CastAzimuth( csp.dAvgZeroAng-doo);
                        }
                    }
                }
                // Prints each record read, with station, point and zero angle to four decimals.
                // These are the same record objects that were added to UnAdjustCycData, so the
                // angles shown are the ones after the shift.
                Console.WriteLine("AdjustInput.ReadFromString:");
                foreach (var item in AbsData)
                {
                    Console.WriteLine(string.Join(" ",new string[] { item .StationName,item.POINT_NAME,string.Format("{0:F4}",item.dAvgZeroAng) }));
                }

                    // On success the result wraps this same, now filled, instance.
                    return new CommonExecuteResult<AdjustInput>(this);
        }

        #endregion
    }
}

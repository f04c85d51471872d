/*
 * Writes observations as plain-text blocks: one block per station, opened by "Start" and closed by
 * "End". FillDatas groups the observations by station and finds each group's station record. It
 * writes an instrument line, then calls SetStation for the station and orientation lines. It then
 * calls FillOrglDatas, which reorders the observations with the shared ArrangeByChMethod and
 * writes one Measure line each. The static IsUseSpCoord flag decides whether Measure lines carry
 * measured coordinates or study-point coordinates.
 */
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Model;
using TsControl.Model;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 输出成兼容深圳南方格式的操作类
    /// </summary>
    public abstract class BaseOrglDSaveToShenZhen : OrglDSaveAs
    {
        /// <summary>
        /// Marks this format as needing a user parameter. UserData is seeded from the current
        /// static IsUseSpCoord value, giving "1" when study-point coordinates are on and "0"
        /// otherwise, which matches the tip text.
        /// </summary>
        public BaseOrglDSaveToShenZhen()
        {
            this.NeedUserData = true;
            this.UserDataTips = "[0：使用测量值输出;1：使用学习点坐标输出;]";
            this.UserData = IsUseSpCoord ? "1" : "0";
            this.FileType = "txt";
        }

        /// <summary>
        /// FillDatas calls this for every station it writes, whatever the orientation method, so it
        /// must be assigned before FillDatas runs.
        /// </summary>
        protected IResectionRecordProvider ResectionRecordProvider { get; set; }

        /// <summary>
        /// Static, so one value is shared by every instance of every subclass. Changing it affects
        /// all later Measure output and the UserData default of instances built afterwards.
        /// </summary>
        protected static bool IsUseSpCoord { get; set; }
       
        //填充数据
        protected virtual void FillDatas(StringBuilder sb, IEnumerable<OriginalData> orglDatas, IEnumerable<CycInfo> stations, IEnumerable<IAdjIniPoint> studyPoints)
        {
            // Each station id group becomes one Start…End block. Groups whose station is not found
            // are skipped before anything of them is written.
            var datas = orglDatas.GroupBy(s => s.StationId);
            foreach (var stPoints in datas)
            {
                //得到测站信息
                var st = stations.FirstOrDefault(s => s.PointId == stPoints.Key);
                if (st == null)
                {
                    continue;
                }
                //添加头
                sb.AppendLine("Start");

                //仪器型号
                var oType = st.InstrumentType;
                // The instrument line has two forms. With a total-station name it holds brand,
                // instrument id and that name. Without one it holds brand, id and type, then the
                // precision looked up from the type, written as "fixed+proportional" distance
                // error followed by the horizontal angle accuracy.
                if (!String.IsNullOrEmpty(st.TsName))
                {
                    sb.AppendLine(InstrumentPrecisionTool.GetInstrumentBrandByTsName(st.TsName) + "," + st.InstrumentId + "," + st.TsName);
                }
                else
                {
                    var instrumentPre = InstrumentPrecisionTool.GetInstrumentPrecision(oType);
                    sb.AppendLine($"{InstrumentPrecisionTool.GetInstrumentBrand(oType)},{st.InstrumentId},{st.InstrumentType},{instrumentPre.InstruFixSdError }+{ instrumentPre.InstruProSdError},{instrumentPre.InstruHarAcc }");
                }
               

                //测站头信息
                SetStation(sb,st, stPoints.ToList(),ResectionRecordProvider.ProvideResectionRecords(st.ResectionRecordId));

                //观测值头
                FillOrglDatas(sb, stPoints.ToList(), studyPoints);
                //加入文件尾
                sb.AppendLine("End");
            }
        }

        //设置测站
        private void SetStation(StringBuilder sb, CycInfo st, IEnumerable<OriginalData> orglDatas,IEnumerable<BaseResectionRecord> records)
        {
            // Coordinates and instrument height are written to four decimals. The orientation line
            // or lines that follow depend on DirMethod; any other method leaves only this Station
            // line.
            sb.AppendLine($"Station,{st.STATION_NAME},{st.E:F4},{st.N:F4},{st.Z:F4},{st.STATION_HIGHT:F4}");

            //统一将后视点作为第一个点（如果本身是在此测站上采集的不重采，否则重采计算）
            if (st.DirMethod == DirMethod.KnownBs)
            {
                // Only a face-left (Var < 180) observation of the stored backsight point, taken at
                // this same station, counts as a measured backsight. Without one, the line is
                // built from the station's stored backsight name and angle instead.
                var backSight = orglDatas.FirstOrDefault(s => s.Var < 180 && s.StationId == st.PointId && s.PointId == st.BackSightId);
                bool canMeasure = backSight != null;

                var backSightName = canMeasure ? backSight.POINT_NAME : st.BACKSIGNT_NAME;
                var bakSightHar = canMeasure ? backSight.Har : st.BACKSIGNT_ANGLE;
                // With no measurement, the vertical angle is derived from the station and target
                // heights and the horizontal distance between station and backsight. The slope
                // distance is then derived from that distance and this vertical angle.
                var bakSightVar = canMeasure ? backSight.Var : AngCoordCaculater.GetTargetVarPosition(st.Z, st.STATION_HIGHT, st.BackSightZ, st.BackSightTargetHeight, AngCoordCaculater.GetHD(st.N, st.E, st.BackSightN, st.BackSightE));
                var bakSightSd = canMeasure ? backSight.SD : AngCoordCaculater.GetSDByHdVar(AngCoordCaculater.GetHD(st.N, st.E, st.BackSightN, st.BackSightE), bakSightVar);
                //写一行后视信息
                sb.AppendLine($"KnoBS,{backSightName},{st.BackSightE:F4},{st.BackSightN:F4},{st.BackSightZ:F4},{bakSightHar:F5},{bakSightVar:F5},{bakSightSd:F5},{st.BackSightTargetHeight:F5},1");
            }
            else if (st.DirMethod == DirMethod.SetAzimuth)
            {
                // The stored backsight angle fills both angle columns.
                sb.AppendLine($"SetAzi,{st.BACKSIGNT_NAME},{st.BACKSIGNT_ANGLE:F4},{st.BACKSIGNT_ANGLE:F4},1");
            }
            else if (st.DirMethod == DirMethod.Resection)
            {
                //后视定向量和反算信息
                foreach (var item in records)
                {
                    sb.AppendLine($"Rese,{item.POINT_NAME},{item.Har:F4},{item.Var:F4},{item.SD:F4},3");
                }
                // The resection records are walked a second time so that all observation lines
                // (Rese) come before all coordinate lines (ReseBS).
                foreach (var item in records)
                {
                    sb.AppendLine($"ReseBS,{item.POINT_NAME},{item.E:F4},{item.N:F4},{item.Z:F4},3D,{item.InversedE:F5},{item.InversedN:F5},{item.InversedZ:F5}");
                }
            }
        }

        //填充观测值
        protected void FillOrglDatas(StringBuilder sb, List<OriginalData> orglDatas, IEnumerable<IAdjIniPoint> studyPoints)
        {

            //布网观测时CH相同的数据不按测量顺序
            var orgls = ArrangeByChMethod(orglDatas);
            foreach (var obs in orgls)
            {
                var coord = new Coordinate() { N = obs.N, E = obs.E, Z = obs.Z };
                if (IsUseSpCoord)
                {
                    // Study points are matched by ID against the observation's PointId. When no
                    // study point matches, the measured coordinates are kept even with
                    // IsUseSpCoord on.
                    var adjPoint = studyPoints.FirstOrDefault(s => s.ID == obs.PointId);
                    if (adjPoint != null)
                    {
                        coord.E = adjPoint.E;
                        coord.N = adjPoint.N;
                        coord.Z = adjPoint.Z;
                    }
                }
                // The face column is 1 for face left (Var < 180) and 2 otherwise, so a vertical
                // angle of exactly 180 is written as face 2.
                sb.AppendLine($"Measure,{obs.POINT_NAME},{coord.E:F4},{coord.N:F4},{coord.Z:F4},{obs.Har:F5},{obs.Var:F5},{obs.SD:F5},{obs.TargetHeight:F5},{(obs.Var < 180?1:2)},{obs.SEARCH_TIME.ToString("yyyy-MM-dd HH:mm:ss")}");
            }
        }
    }
}

/*
 * Converts survey observations to and from a comma-separated text format made of a plane file
 * (.in2) and a height file. OutPut builds averaged per-target data (CulCyc) and points for the
 * start cycle. It writes the plane file through OutPutXYFile, then the height file through
 * OutPutZFile, and stops at the first failure. SaveAs computes the same averages from an in-memory
 * DataCollection but writes only the plane file. ReadFromString parses the plane-file layout back
 * into CulCyc, station, control-point and exclusion lists.
 */
using QuariLor;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet;
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public class ResultDataSaveToKeSha : ResultDSaveAs, IResultDSaveAs,
        IReadFromString, IPlatFormOrglDSaveAs
    {
        #region 定义成等价几种结果
        public ResultDataSaveToKeSha()
        {
            Name = "科傻";
            FileType = "in2";
        }
        /// <summary>
        /// Order matters here: the plane file is written first, and if it fails the height file is
        /// never attempted. Content then holds only FileName, even though the height file is
        /// written beside it.
        /// </summary>
        private CommonExecuteResult<List<string>> outPut()
        {

            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            var datares = GetCulCycAndUsefulSps(SelectStartCyc, out List<CulCyc> ResultDatas, out List<Csp> sps);
            if (!datares.IsSuccess)
            {
                res.InnerException = datares.InnerException;
                return res;
            }
            var r = OutPutXYFile(sps, ResultDatas, FileName);
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            var sts = GetStInfos(ResultDatas,SelectStartCyc);
            r = OutPutZFile(sps, ResultDatas, sts, FileName);
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            res.Content.Add(FileName);
            res.IsSuccess = true;
            return res;
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }
        /// <summary>
        /// Writes the plane file. It starts with a header line and one name,N,E line per control
        /// point used in the data. Then, for each station in the order CTraverseSorter returns, it
        /// writes the station name followed by an L (direction) line and an S (distance) line per
        /// target. Only control points are passed to the sorter as known points, and no precisions,
        /// constraints or centring corrections are given.
        /// </summary>
        public static CommonExecuteResult OutPutXYFile<T>(List<T> sps,List<CulCyc> ResultDatas,string FileName)
               where T : IAdjIniPoint
        {
            var res = new CommonExecuteResult();

            var stw = new StringBuilder();

            // ReadFromString treats a first line of three or more numbers as instrument precision,
            // so this header is read back as those values.
            stw.AppendLine("1,1,1");
            foreach (var sp in sps)
            {
                // A control point is listed if any record uses it either as target (PointId) or as
                // station (StationId). Points that are not control points never get a coordinate
                // line.
                if (sp.IsControlPoint && (ResultDatas.Exists(s => s.PointId == sp.ID) || ResultDatas.Exists(s => s.StationId == sp.ID)))
                    stw.AppendLine(string.Format("{0},{1:f4},{2:f4}", sp.POINT_NAME, sp.N, sp.E));
            }
            var traverseSorter = new CTraverseSorter();
            var resu = traverseSorter.GetTraverseDatas(
                ResultDatas.ToList<IAdjData>(),
                sps.Where(s => s.IsControlPoint).Select(t => (IPointInfo)t),
                new List<StInstrPrecision>(), new List<IConstrainPair>(),
                new List<ICenralCorrection>());
            foreach (var stdata in resu.OrderStDatas)
            {
                stw.AppendLine(stdata.StationName);
                // Targets are written in ascending dAvgZeroAng, so the lines at each station
                // follow increasing direction from zero.
                foreach (var dadata in stdata.Datas.OrderBy(s => s.dAvgZeroAng))
                {
                    // The angle is written as the text DegreeAngToStringAng returns, and
                    // ReadFromString reads it back with ParseAngleToDegree.
                    var srtHar = FormatHelper.DegreeAngToStringAng(dadata.dAvgZeroAng);
                    stw.AppendLine(string.Format("{0},L,{1:F4}", dadata.POINT_NAME, srtHar));
                    stw.AppendLine(string.Format("{0},S,{1:f4}", dadata.POINT_NAME, dadata.AvgHD));
                }
            }
            stw.AppendLine("\r\n");
            return FileHelper.AppendString(FileName, stw.ToString());
        }
        /// <summary>
        /// Writes the height file. It first writes name,Z lines for control points that appear as a
        /// target. It then writes one line per record, grouped by station name, giving station,
        /// target, height difference, horizontal distance and a constant 1. Groups whose station
        /// name is not found in Sts are skipped entirely.
        /// </summary>
        public static CommonExecuteResult OutPutZFile<T>(List<T> sps, List<CulCyc> ResultDatas, List<IStInfo> Sts, string FileName)
               where T : IAdjIniPoint
        {
            var res = new CommonExecuteResult();
            var stw = new StringBuilder();
            foreach (var sp in sps)
            {
                var Csp = ResultDatas.Find(d => d.PointId == sp.ID);
                if (Csp != null && sp.IsControlPoint)
                    stw.AppendLine(string.Format("{0},{1:f4}", sp.POINT_NAME, sp.Z));
            }
            var statResult = ResultDatas.GroupBy(m => m.StationName).Select(M => M);
            foreach (var oneStDatas in statResult)
            {
                var currentStation = Sts.Find(p => p.STATION_NAME == oneStDatas.Key);
                if(currentStation==null)
                {
                    continue;
                }
                foreach (var adjdata in oneStDatas)
                {
                    // Height difference = AvgVD + STATION_HIGHT - TargetHeight; for example, 1.2 +
                    // 1.5 - 1.6 gives 1.1000.
                    var oneLine = string.Format("{0},{1},{2:f4},{3:f4},1", adjdata.StationName,
                        adjdata.POINT_NAME, adjdata.AvgVD + currentStation.STATION_HIGHT - adjdata.TargetHeight,
                        adjdata.AvgHD);
                    stw.AppendLine(oneLine);
                }
            }

            // The height file sits beside the plane file: a FileName of a.in2 becomes a高程.in1.
            return FileHelper.AppendString(FileName.Replace(".in2", "高程.in1"), stw.ToString());
        }
        /// <summary>
        /// Uses the study-point records for the collection's task and cycle, averages
        /// dataCollection.Chs against them, and writes only the plane file to tempFile. No height
        /// file is produced here.
        /// </summary>
        public CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            var res = new CommonExecuteResult<List<string>>();
            res.Content = new List<string>();
            var statistics = new ChStatisticsBLL();
            var spbll = new StudyPointUpDateRecordBLL(dataCollection.TMOSProject.DBName);
            if (!spbll.ListALLSp(dataCollection.Task.ID, dataCollection.DataCyc, out List<Csp> sps))
            {
                res.InnerException = spbll.LastException;
                return res;
            }

            var ResultDatas = CycStatistics.GetAvgCYCbyStGroup(dataCollection.Chs,sps);
            var r = OutPutXYFile(sps, ResultDatas, tempFile);
            if (!r.IsSuccess)
            {
                res.InnerException = r.InnerException;
                return res;
            }
            res.Content.Add(tempFile);
            res.IsSuccess = true;
            return res;

        }
        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() => { return saveAs(tempFile, dataCollection); });
        }
        /// <summary>
        /// Parses text in the plane-file layout, classifying each line by its field count. The
        /// first line with three or more fields sets instrument precision. A line whose second
        /// field is L or S is a direction or distance for the most recent station. Any other line
        /// with three or more fields declares a control point as name,N,E. A single-field line
        /// starts a new station, and two-field lines are ignored. Any parse error returns a failed
        /// result with the outputs left partly filled.
        /// </summary>
        public CommonExecuteResult ReadFromString(string fileContent, out List<CulCyc> culCycs,
           out List<StInfo> cycInfos, out List<Csp> studyPoints,
           out List<ExcludeData> harExcludeDatas, out List<ExcludeData> hdExcludeDatas)
        {
            culCycs = new List<CulCyc>();

            cycInfos = new List<StInfo>();
            studyPoints = new List<Csp>();
            harExcludeDatas = new List<ExcludeData>();
            hdExcludeDatas = new List<ExcludeData>();
            char[] sep = { ',' };
            // Empty lines are dropped, so rowIndex counts non-blank lines from zero, and that
            // index is what the error messages report.
            var fileStrLines = fileContent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int rowIndex = 0;
            var instrprecision = new InstrumentPrecision();
            Dictionary<string, int> ids = new Dictionary<string, int>();
            while (rowIndex < fileStrLines.Length)
            {
                var onelineSp = fileStrLines[rowIndex].Split(sep, StringSplitOptions.RemoveEmptyEntries);
                // Only row 0 is read as precision. If it has fewer than three fields it is handled
                // by the branches below instead, and instrprecision keeps its default.
                if (rowIndex == 0 && onelineSp.Length >= 3)
                {
                    //修改仪器参数
                    if (!double.TryParse(onelineSp[0], out var harAcc))
                        return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                    if (!double.TryParse(onelineSp[1], out var fixvarAcc))
                        return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                    if (!double.TryParse(onelineSp[2], out var provarAcc))
                        return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                    instrprecision = new InstrumentPrecision()
                    {
                        InstruHarAcc = harAcc,
                        InstruVarAcc = harAcc,
                        InstruFixSdError = fixvarAcc,
                        InstruProSdError = provarAcc
                    };
                }
                else
                    
                if (onelineSp.Length >= 3)
                {
                    if (onelineSp[1] == "L" || onelineSp[1] == "S")
                    {
                        #region 处理观测数据
                        // An observation before any station line is an error, because each
                        // observation attaches to the last entry of cycInfos.
                        if (cycInfos.Count == 0)
                            return new CommonExecuteResult(new Exception(string.Format("第{0}行数据前没有标注测站", rowIndex)));
                        var currentPName = onelineSp[0].Trim();
                        var currentStInfo = cycInfos[cycInfos.Count - 1];
                        // There is one CulCyc per station and target name. An L line and an S line
                        // for the same pair fill the same record, and a repeated L or S overwrites
                        // the earlier value.
                        var onesp = culCycs.FirstOrDefault(t => t.StationName == currentStInfo.STATION_NAME && t.POINT_NAME == currentPName);
                        if (onesp == null)
                        {
                            // New records get a vertical angle of 90 by default, since this layout
                            // carries none.
                            onesp = new CulCyc() { POINT_NAME = currentPName,AvgVar="90",dAvgVar=90,
                                StationName = currentStInfo.STATION_NAME, StationId = currentStInfo.PointId };
                            if (ids.ContainsKey(currentPName))
                                onesp.PointId = ids[currentPName];
                            else
                            {
                                // ids hands out sequential numbers shared by stations, targets and
                                // control points, and a name seen before keeps its number. For
                                // example, control points A and B followed by station C get 0, 1
                                // and 2.
                                onesp.PointId = ids.Count;
                                ids.Add(currentPName, ids.Count);
                            }
                            // Coordinates are copied only from control points declared earlier in
                            // the text, and such targets are flagged as control points.
                            var stobj = studyPoints.FirstOrDefault(t => t.POINT_NAME == onesp.POINT_NAME);
                            if (stobj != null)
                            {
                                onesp.N = stobj.N;
                                onesp.E = stobj.E;
                                onesp.IsControlPoint = true;
                            }
                            culCycs.Add(onesp);
                        }
                        if (onelineSp[1] == "L")
                        {
                            var har = onelineSp[2];
                            onesp.AvgHar = har;
                            onesp.AdjustAngle = FormatHelper.ParseAngleToDegree(onesp.AvgHar);
                            onesp.dAvgHar = onesp.AdjustAngle;
                            onesp.dAvgZeroAng = onesp.AdjustAngle;
                            // A fourth field of exactly 0 marks this direction as excluded for the
                            // station and target. Distance lines below use the same rule.
                            if (onelineSp.Length >= 4 && onelineSp[3] == "0")
                            {
                                harExcludeDatas.Add(new ExcludeData(currentStInfo.STATION_NAME, onesp.POINT_NAME));
                            }
                        }
                        else
                        {
                            //距离
                            if (!double.TryParse(onelineSp[2], out var sd))
                                return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                            onesp.AvgHD = sd;
                            onesp.dAvgSD = sd;
                            if (onelineSp.Length >= 4 && onelineSp[3] == "0")
                            {
                                hdExcludeDatas.Add(new ExcludeData(currentStInfo.STATION_NAME, onesp.POINT_NAME));
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        //控制点

                        var currentPName = onelineSp[0].Trim();
                        if (!double.TryParse(onelineSp[1], out var n))
                            return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                        if (!double.TryParse(onelineSp[2], out var e))
                            return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                        // A control point name that is already in use, whether by another control
                        // point, a station or an observed target, is rejected. Control points must
                        // therefore be declared before they are referenced.
                        if (ids.ContainsKey(currentPName))
                            return new CommonExecuteResult(new Exception(string.Format("第{0}行数据格式错误", rowIndex)));
                        studyPoints.Add(new Csp() { N = n, E = e, POINT_NAME = currentPName, ID = ids.Count, IsControlPoint = true });
                        ids.Add(currentPName, ids.Count);
                    }

                }
                else if (onelineSp.Length == 1)
                {
                    var currentStPName = onelineSp[0].Trim();
                    // The InstrumentType is chosen from the first precision value: exactly 0.5
                    // gives one type, and any other value gives the other.
                    var st = new StInfo() { STATION_NAME = currentStPName, InstrumentType = instrprecision.InstruHarAcc == 0.5 ? TsControl.Model.InstrumentType.SokiaNET : TsControl.Model.InstrumentType.SokiaDX };
                    var stobj = studyPoints.FirstOrDefault(t => t.POINT_NAME == st.STATION_NAME);
                    if (stobj != null)
                    {
                        st.N = stobj.N;
                        st.E = stobj.E;
                    }
                    // Stations share the same id space, so a station named after a control point
                    // gets that point's id.
                    if (ids.ContainsKey(currentStPName))
                        st.PointId = ids[currentStPName];
                    else
                    {
                        st.PointId = ids.Count;
                        ids.Add(currentStPName, ids.Count);
                    }
                    cycInfos.Add(st);
                }


                rowIndex++;
            }
            // Afterwards, each control point whose name also appears as a station is flagged
            // IsStation.
            foreach (var sp in studyPoints)
            {
                if (cycInfos.FirstOrDefault(t => t.STATION_NAME == sp.POINT_NAME) != null)
                {
                    sp.IsStation = true;
                }
            }

            return CommonExecuteResult.Success;

        }

    }
    #endregion
}

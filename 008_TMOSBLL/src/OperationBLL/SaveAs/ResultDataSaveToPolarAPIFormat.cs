/*
 * Writes and reads a plain-text polar observation format with three record kinds. KnoBS lines hold
 * known control point coordinates, Station lines hold a station name and instrument height, and
 * Measure lines hold a target name, horizontal and vertical angle strings, slope distance and
 * target height. OutPut gathers cycle data and points for SelectStartCyc through
 * GetCulCycAndUsefulSps and station info through GetStInfos. OutPutFile then writes the known
 * points first, followed by each station and its measures. ReadFromString parses such text back
 * into measure records, station infos and points, and gives each distinct name a running integer
 * id.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using AlveTix;
using TMOS_DAL.MODEL;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.UpLoadToPlatFrom;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 极坐标API格式
    /// </summary>
    public class ResultDataSaveToPolarAPIFormat : ResultDSaveAs, IResultDSaveAs, ISaveAs, IPlatFormOrglDSaveAs, IOrglDSaveAs, IReadFromString
    {
        /// <summary>
        /// Record keys used by both the writer and ReadFromString, so changing one changes what the
        /// reader accepts.
        /// </summary>
        private const string KnoBS = "KnoBS";
        private const string Station = "Station";
        private const string Measure = "Measure";
        public ResultDataSaveToPolarAPIFormat()
        {
            NeedUserData = false;
            Name = "API格式";
            FileType = "txt";
        }
        public async Task<CommonExecuteResult<List<string>>> OutPut()
        {
            return await Task.Run(() =>
            {
                return outPut();
            });
        }

        /// <summary>
        /// On any failure it returns a result with IsSuccess left false and the inner exception
        /// copied in.
        /// </summary>
        private CommonExecuteResult<List<string>> outPut()
        {
            var result = new CommonExecuteResult<List<string>>();
            result.Content = new List<string>();
            var r = GetCulCycAndUsefulSps(SelectStartCyc, out var culCycs, out var sps);
            if (!r.IsSuccess)
            {
                result.InnerException = r.InnerException;
                return result;
            }
            var StInfos = GetStInfos(culCycs, SelectStartCyc);
            // Output goes to the instance's FileName, which is also the only entry placed in
            // Content.
            var fileName = FileName;
            r = OutPutFile(sps, culCycs, StInfos, fileName);
            if (!r.IsSuccess)
            {
                result.InnerException = r.InnerException;
                return result;
            }
            result.Content.Add(fileName);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 输出到文件
        /// </summary>
        /// <param name="sps"></param>
        /// <param name="ResultDatas"></param>
        /// <param name="StInfos"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static CommonExecuteResult OutPutFile(IEnumerable<IAdjIniPoint> sps, IEnumerable<Cyc> ResultDatas, IEnumerable<IStInfo> StInfos, string FileName)
        {
            var sb = new StringBuilder(10000);
            //已知点
            var ocsps = new List<IAdjIniPoint>(10);
            // Only control points that actually appear in the result data are written. Each is
            // written once, in the order it was first observed, because the Contains check skips
            // repeats.
            foreach (var resultData in ResultDatas)
            {
                // Points are matched by name, and only points flagged IsControlPoint qualify.
                var csp = sps.FirstOrDefault(t => t.POINT_NAME == resultData.POINT_NAME && t.IsControlPoint);
                if (csp != null && !ocsps.Contains(csp))
                {
                    ocsps.Add(csp);
                }
            }
            ocsps.ForEach(t => sb.AppendLine(string.Format("{0},{1},{2:F5},{3:F5},{4:F5}", KnoBS, t.POINT_NAME, t.E, t.N, t.Z)));
            // Stations are written in StInfos order. Each measure is listed under the station
            // whose name equals its StationName, so a measure whose station is not in StInfos is
            // not written at all.
            foreach (var st in StInfos)
            {
                sb.AppendLine(string.Format("{0},{1},{2:F5}", Station, st.STATION_NAME, st.STATION_HIGHT));
                foreach (var resultData in ResultDatas.Where(t => t.StationName == st.STATION_NAME))
                {
                    // FormatHelper.DegreeAngToStringAng turns decimal-degree angles into angle
                    // strings. ReadFromString turns these strings back into degrees with
                    // ParseAngleToDegree.
                    sb.AppendLine(string.Format("{0},{1:F5},{2},{3},{4:F5},{5}", Measure, resultData.POINT_NAME, FormatHelper.DegreeAngToStringAng(resultData.dAvgHar, 1, AngleStrFormat.NORMAL_ANGLE), FormatHelper.DegreeAngToStringAng(resultData.dAvgVar, 1, AngleStrFormat.NORMAL_ANGLE), resultData.dAvgSD, resultData.TargetHeight));
                }
            }
            return FileHelper.CreateFile(FileName, sb.ToString());
        }

        public async Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection)
        {
            return await Task.Run(() =>
            {
                return saveAs(tempFile, dataCollection);
            });
        }
        private CommonExecuteResult<List<string>> saveAs(string tempFile, DataCollection dataCollection)
        {
            var result = new CommonExecuteResult<List<string>>()
            {
                Content = new List<string>()
            };
            // Station infos are built from the collection's CycInfos. The temp file path is both
            // the output target and the single returned entry.
            var r = OutPutFile(dataCollection.AjdIniCsPoints, dataCollection.Cycs, dataCollection.CycInfos.Select(t => new StInfo(t)).ToList(), tempFile);
            if (!r.IsSuccess)
            {
                result.InnerException = r.InnerException;
                return result;
            }
            result.Content.Add(tempFile);
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// 从指定字符中读取储存的数据
        /// </summary>
        /// <param name="fileContent">字符串</param>
        /// <param name="culCycs"></param>
        /// <param name="cycInfos"></param>
        /// <param name="studyPoints"></param>
        /// <param name="harExcludeDatas"></param>
        /// <param name="hdExcludeDatas"></param>
        /// <returns></returns>
        public CommonExecuteResult ReadFromString(string fileContent, out List<CulCyc> culCycs, out List<StInfo> cycInfos, out List<Csp> studyPoints, out List<ExcludeData> harExcludeDatas, out List<ExcludeData> hdExcludeDatas)
        {
            // The two exclude-data lists are always returned empty.
            cycInfos = new List<StInfo>(10);
            harExcludeDatas = new List<ExcludeData>(0);
            hdExcludeDatas = new List<ExcludeData>(0);
            var charSpliter = new char[] { ',' };
            // Splitting on both CR and LF with RemoveEmptyEntries drops blank lines, so the index
            // i used in error messages counts non-empty lines only.
            var lines = fileContent.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            culCycs = new List<CulCyc>(lines.Length);
            studyPoints = new List<Csp>(lines.Length);
            #region 读取
            StInfo currentStInfo = null;
            //创建点名称到id的映射表
            var pn_Id = new Dictionary<string, int>();
            for (int i = 0; i < lines.Length; i++)
            {
                // RemoveEmptyEntries also drops empty fields, so "Measure,P1,,..." shifts the
                // later fields left, and the line is then checked against the reduced field count.
                var parts = lines[i].Split(charSpliter, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                switch (parts[0])
                {
                    case KnoBS:
                        {
                            // Any line with too few fields or a value that fails to parse stops
                            // the whole read. The out lists are then left holding whatever was
                            // parsed before that line.
                            if (parts.Length < 5)
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            string pn = parts[1];
                            if (!pn_Id.ContainsKey(pn))
                            {
                                pn_Id.Add(pn, pn_Id.Count);
                            }
                            var id = pn_Id[pn];
                            // A repeated KnoBS name reuses the existing point and overwrites its
                            // coordinates with the later values.
                            var p = studyPoints.FirstOrDefault(t => t.POINT_NAME == pn);
                            if (p == null)
                            {
                                p = new Csp()
                                {
                                    POINT_NAME = pn,
                                    ID = id,
                                    IsControlPoint = true,
                                    IsVerControlPoint = true,
                                    IsInitialPoint = true
                                };
                                studyPoints.Add(p);
                            }
                            if (!double.TryParse(parts[2], out var e))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            }
                            p.E = e;
                            if (!double.TryParse(parts[3], out var n))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            }
                            p.N = n;
                            if (!double.TryParse(parts[4], out var z))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            }
                            p.Z = z;
                        }
                        break;
                    case Station:
                        {
                            if (parts.Length < 3)
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            string pn = parts[1];
                            if (!pn_Id.ContainsKey(pn))
                            {
                                pn_Id.Add(pn, pn_Id.Count);
                            }
                            // A second Station line with a name already read is rejected as a
                            // duplicate.
                            var st = cycInfos.FirstOrDefault(t => t.STATION_NAME == pn);
                            if (st != null)
                            {
                                return new CommonErrorResult(string.Format("第{0}数据格式有误，测站{1}重复", i, pn));
                            }
                            if (!double.TryParse(parts[2], out var height))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            }
                            st = new StInfo();
                            st.STATION_NAME = pn;
                            st.PointId = pn_Id[pn];
                            st.STATION_HIGHT = height;
                            // When the station name was read earlier as a KnoBS point, that point
                            // is passed to the station info through SetValue and marked IsStation.
                            // Only KnoBS lines that come before this line are found.
                            var p = studyPoints.FirstOrDefault(t => t.POINT_NAME == pn);
                            if (p != null)
                            {
                                st.SetValue(p);
                            }
                            else
                            {
                                p = new Csp()
                                {
                                    POINT_NAME = pn,
                                    ID = pn_Id[pn]
                                };
                            }
                            p.IsStation = true;
                            cycInfos.Add(st);
                            // Measure lines that follow belong to this station until the next
                            // Station line.
                            currentStInfo = st;
                        }
                        break;
                    case Measure:
                        {
                            // A Measure line that comes before any Station line fails the read.
                            if (currentStInfo == null)
                                return new CommonErrorResult(string.Format("第{0}数据格式有误，没有设置测站", i));
                            if (parts.Length < 6)
                                return new CommonErrorResult(string.Format("第{0}数据格式有误", i));
                            string pn = parts[1];
                            if (!pn_Id.ContainsKey(pn))
                            {
                                pn_Id.Add(pn, pn_Id.Count);
                            }
                            var c = new CulCyc()
                            {
                                POINT_NAME = pn,
                                PointId = pn_Id[pn],
                                StationName = currentStInfo.STATION_NAME,
                                StationId = currentStInfo.PointId
                            };
                            // The angle text must first parse as a double and is then converted
                            // with ParseAngleToDegree. The raw text is kept in AvgHar, and the
                            // converted degrees are used for AdjustAngle, dAvgHar and dAvgZeroAng
                            // alike.
                            if (!double.TryParse(parts[2], out var har))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据,水平角格式有误", i));
                            }
                            c.AvgHar = parts[2];
                            c.AdjustAngle = FormatHelper.ParseAngleToDegree(c.AvgHar);
                            c.dAvgHar = c.AdjustAngle;
                            c.dAvgZeroAng = c.AdjustAngle;

                            if (!double.TryParse(parts[3], out var var))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据,水平角格式有误", i));
                            }
                            c.AvgVar = parts[3];
                            // The vertical angle is converted the same way, and the slope distance
                            // and target height must parse as plain doubles.
                            c.dAvgVar = FormatHelper.ParseAngleToDegree(c.AvgVar);
                            if (!double.TryParse(parts[4], out var sd))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据,斜距格式有误", i));
                            }
                            c.dAvgSD = sd;
                            // AngCoordCaculater derives the horizontal and vertical distances from
                            // the slope distance and the vertical angle.
                            c.AvgHD = AngCoordCaculater.GetHD(c.dAvgSD, c.dAvgVar);
                            c.AvgVD = AngCoordCaculater.GetVD(c.dAvgSD, c.dAvgVar);
                            if (!double.TryParse(parts[5], out var thigh))
                            {
                                return new CommonErrorResult(string.Format("第{0}数据,棱镜高格式有误", i));
                            }
                            c.TargetHeight = thigh;
                            // Only KnoBS points read before this line are found, because
                            // studyPoints is searched at this moment.
                            var p = studyPoints.FirstOrDefault(t => t.POINT_NAME == pn);
                            if (p != null)
                            {
                                c.SetValue(p);
                            }
                            else
                            {
                                p = new Csp()
                                {
                                    POINT_NAME = pn,
                                    ID = pn_Id[pn]
                                };
                            }
                            // The control flag comes from the matching KnoBS point. Targets that
                            // appear only in Measure lines get the default flag of a new Csp.
                            c.IsControlPoint = p.IsControlPoint;

                            culCycs.Add(c);
                        }
                        break;
                    // Lines that start with any other key are ignored without error.
                    default:
                        break;
                }
            }
            #endregion
            return CommonExecuteResult.Success;
        }
    }
}

/*
 * Turns the computed cycle of a monitoring collection into one measurement record per point and
 * posts them as a JSON array to the address in URL. SendResultD reloads Args from UserData and
 * reads study points and reflector definitions from the project database. For each usable cycle
 * point it averages the matching face-left and face-right observations into angles in radians and
 * slope distances, then adds prism, instrument and coordinate data. The post runs on a worker
 * thread, and the success flag in the JSON reply decides the result. Raw data upload only returns
 * an empty result.
 */
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad.EldaTor
{
    public class EldaTorPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// Settings kept in UserData; Brand starts as ZALTADEX, and an empty Brand also falls back
        /// to that value when records are built.
        /// </summary>
        public class UpLoadArgs
        {
            public string ProjectCode { get; set; }

            public string DeviceCode { get; set; }

            public string SiteCode { get; set; }

            public string Brand { get; set; } = "ZALTADEX";
        }
        public UpLoadArgs Args { get; set; } = new UpLoadArgs();
        /// <summary>
        /// Platform address; a setting so it can point elsewhere (tests: this machine).
        /// </summary>
        public static string URL = "http://203.0.113.10:18010/report-property";
        public EldaTorPlatform()
        {
            PlatformName = "华力方元监测平台";
            IsNeedInputHost = false;
            IsNeedUserNameAndPsw = false;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;
            IsNeedUrl = false;
            IsNeedUserData = false;

            PlatFormBuildDate = new DateTime(2026, 3, 2);
        }

        public override QuariLor.CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            return QuariLor.CommonExecuteResult.Success;
        }

        public override ISetArgsView GetSetArgsView(string userData)
        {
            Args = PlatFormTool.GetUserArgs<UpLoadArgs>(userData);
            return new EldaTorPlatformView(this);
        }

        protected override Task<QuariLor.CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            return Task.FromResult(new QuariLor.CommonExecuteResult<string>(""));
        }

        /// <summary>
        /// Serializes Args to JSON, encodes it as UTF-8 and returns it as base64 text.
        /// </summary>
        public override string GetBase64UserData()
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            string str = jss.Serialize(Args);
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        protected async override Task<QuariLor.CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
        {
            Args = AlveTix.OtherModel.PlatFormTool.GetUserArgs<UpLoadArgs>(UserData);
            var models = new List<MeasurementPoint>();
            // Precision and deviceCode are taken from the first cycle info only, so the collection
            // needs at least one entry in CycInfos.
            var sig = TsControl.Model.InstrumentPrecisionTool.GetInstrumentPrecision(dataCollection.CycInfos[0].InstrumentType);
            new TMOS_BLL.StudyPointBLL(dataCollection.TMOSProject.DBName).ListAll(out var pts);
            new TMOS_BLL.TMOSReflectorDefineBLL(dataCollection.TMOSProject.DBName).ListAll(out var reflectors);
            // Default reflectors are appended to the project's own, so a study point that refers
            // to a built-in reflector still finds its prism constant.
            reflectors.AddRange(TMOS_BLL.TMOSReflectorDefineBLL.DefaultReflectors);
            foreach (var cycPt in dataCollection.Cycs)
            {
                // Rows with a negative station id are skipped and produce no record.
                if (cycPt.StationId < 0)
                {
                    continue;
                }
                // While a debugger is attached, only the point named DQB000-1 is processed and
                // every other point is skipped.
                if (Debugger.IsAttached)
                {
                    if (cycPt.POINT_NAME != "DQB000-1")
                    {
                        continue;
                    }
                }
                // Points without a study point definition are dropped; a missing reflector falls
                // back to the mini prism, so prismConstant is always set.
                var sp = pts.FirstOrDefault(t => t.ID == cycPt.PointId);
                if (sp == null)
                {
                    continue;
                }
                var refl = reflectors.FirstOrDefault(t => t.ID == sp.ReflectorId);
                if (refl == null)
                {
                    refl = TMOSReflectorDefineBLL.L_MINI_PRISM;
                }
                var model = new MeasurementPoint();
                models.Add(model);
                model.projectCode = Args.ProjectCode;
                model.deviceCode = dataCollection.CycInfos[0].InstrumentType.ToString();  //仪器类型
                model.siteCode = string.IsNullOrEmpty(Args.DeviceCode) ? dataCollection.CycInfos[0].InstrumentId : Args.DeviceCode;
                model.brand = string.IsNullOrEmpty(Args.Brand) ? "ZALTADEX" : Args.Brand;
                model.pointCode = cycPt.POINT_NAME;
                // Horizontal readings for this station and point are parsed to degrees, combined
                // by AvgHar and then converted to radians.
                model.horizontalAngleLeft = QuariLor.MathTool.DegToRad(QuariLor.AngCoordCaculater.AvgHar(dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => QuariLor.FormatHelper.ParseAngleToDegree(t.L_Har)).ToArray()));
                model.horizontalAngleRight = QuariLor.MathTool.DegToRad(QuariLor.AngCoordCaculater.AvgHar(dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => QuariLor.FormatHelper.ParseAngleToDegree(t.R_Har)).ToArray()));
                // Vertical readings use a plain arithmetic mean; Enumerable.Average throws
                // InvalidOperationException when no observation row matches this station and
                // point.
                model.verticalAngleLeft = QuariLor.MathTool.DegToRad(dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => QuariLor.FormatHelper.ParseAngleToDegree(t.L_Var)).Average());
                model.verticalAngleRight = QuariLor.MathTool.DegToRad(dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => QuariLor.FormatHelper.ParseAngleToDegree(t.R_Var)).Average());
                model.verticalAngleType = 2;//上下丝读数制式：默认2 1-左略为坡度制式，0-左略为天顶距制式，2-左略为度分秒制式
                // Slope distances are plain means of the matching rows, so 10.001 and 10.003 give
                // 10.002.
                model.slopeDistanceLeft = dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => t.L_SD).Average();
                model.slopeDistanceRight = dataCollection.Chs.Where(t => t.StationId == cycPt.StationId && t.PointId == cycPt.PointId).Select(t => t.R_SD).Average();
                model.measureAngleAccuracy = sig.InstruHarAcc;
                model.measureDistanceAccuracy = sig.InstruFixSdError;
                // Prism height comes from the first matching observation row; with no match it
                // keeps its default of zero.
                var ch = dataCollection.Chs.FirstOrDefault(t => t.PointId == cycPt.PointId && t.StationId == cycPt.StationId);
                if (ch != null)
                {
                    model.prismHeight = ch.TargetHeight;
                }
                model.prismConstant = refl.Prism_Constant;
                // The station's cycle info is found by comparing its PointId with the station id;
                // without a match, instrumentHeight stays zero.
                var cycInfo = dataCollection.CycInfos.FirstOrDefault(t => t.PointId == cycPt.StationId);
                if (cycInfo != null)
                {
                    model.instrumentHeight = cycInfo.STATION_HIGHT;
                }
                model.measureTime = cycPt.Time.ToString("yyyy-MM-dd HH:mm:ss");
                if (dataCollection.Chs.Count > 0)
                {
                    // Rounds are the highest CH index plus one, so CH values 0, 1 and 2 give 3;
                    // this is taken over every row in the collection, not just this point's rows.
                    model.measureRounds = dataCollection.Chs.Max(t => t.CH) + 1;
                }
                // Set to 1 when all observation rows in the collection share one station id, and
                // to 2 when there are several.
                model.measureType = dataCollection.Chs.GroupBy(t => t.StationId).Count() == 1 ? 1 : 2; //1-单向观测,2-往返观测

                // Coordinates and change values are copied as the cycle holds them; the cumulative
                // values also feed the initial coordinates below.
                model.measureX = cycPt.E;
                model.measureY = cycPt.N;
                model.measureZ = cycPt.Z;
                model.changeX = cycPt.This_dE;
                model.changeY = cycPt.This_dN;
                model.changeZ = cycPt.This_dZ;
                model.cumulativeX = cycPt.Ac_dE;
                model.cumulativeY = cycPt.Ac_dN;
                model.cumulativeZ = cycPt.Ac_dZ;

                // Accumulated change is in mm, so it is divided by 1000 before being subtracted from the
                // coordinate; with E 100.0 and Ac_dE 2.0 this gives 99.998.
                model.initialX = cycPt.E - cycPt.Ac_dE / 1000;
                model.initialY = cycPt.N - cycPt.Ac_dN / 1000;
                model.initialZ = cycPt.Z - cycPt.Ac_dZ / 1000;
            }
            var json = jss.Serialize(models);

            string reContent = string.Empty;
            QuariLor.CommonExecuteResult<string> res = new QuariLor.CommonExecuteResult<string>();

            // UploadData blocks, so it runs inside Task.Run; an exception is caught there and
            // stored in res, and the false return hands it back to the caller.
            bool ok = await Task.Run(() =>
            {
                using (var wc = new JsonWebClient())
                {
                    try
                    {
                        var bytes = wc.UploadData(URL, System.Text.Encoding.UTF8.GetBytes(json));
                        reContent = System.Text.Encoding.UTF8.GetString(bytes);
                        res = new QuariLor.CommonExecuteResult<string>(reContent);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        res = new QuariLor.CommonExecuteResult<string>(ex);
                        return false;
                    }
                }
            });
            if (!ok)
            {
                return res;
            }

            Result reply = null;
            try
            {
                // A reply that is null, lacks a true success field or is not valid JSON becomes a
                // failure carrying the raw server text.
                reply = jss.Deserialize<Result>(reContent);          
                if (reply == null || !reply.success)
                {
                    return new QuariLor.CommonExecuteResult<string>(new Exception($"上传失败，服务器返回：{reContent}"));
                }
                else
                {
                    return new QuariLor.CommonExecuteResult<string>(reContent);
                }
            }
            catch
            {
                return new QuariLor.CommonExecuteResult<string>(new Exception($"上传失败，服务器返回：{reContent}"));
            }          
        }
        /// <summary>
        /// One serializer instance is shared by every upload in this class, for both the request
        /// body and the reply.
        /// </summary>
        private static JavaScriptSerializer jss = new JavaScriptSerializer();
        /// <summary>
        /// The shape read back from the platform; any other fields in the reply are ignored.
        /// </summary>
        class Result
        {
            public bool success { get; set; } = false;
        }
    }
}

/*
 * Plain data classes for upload messages and the replies to them, with a few builder methods that
 * turn TMOS_DAL records into these shapes. MonitorData.AddData turns each Cyc record into a raw
 * observation (oriData) and a computed result (resultData). PointBasicInfo.AddDeviceInfo turns a
 * station StudyPoint and its grouped points into one deviceInfo. InitData.AddPointInitInfo turns a
 * Cyc record into starting values. Every builder scales doubles by fixed factors and truncates
 * them to int, and takes timestamps from ShanghaiHttpsUploadIII.GetMiniSecond. The reply types
 * share a Head carrying result and reason, and each subclass adds its own body.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace FShanghaiUpLoad
{
    /// <summary>
    /// Each MonitorData creates its own Env, so these defaults hold unless the caller overwrites
    /// them.
    /// </summary>
    public class Env
    {
        public int temperature { get; set; } = 2300;
        public int pressure { get; set; } = 1013250;
    }

    public class resultData
    {
        public string pCode { get;  set; }
        public long dataTime { get;  set; }
        public int x { get;  set; }
        public int y { get;  set; }
        public int z { get;  set; }
        public int xOffset { get;  set; }
        public int yOffset { get;  set; }
        public int zOffset { get;  set; }
        public int xTotal { get;  set; }
        public int yTotal { get;  set; }
        public int zTotal { get;  set; }
    }

    public class oriData
    {
        public string pCode { get;  set; }
        public long dataTime { get;  set; }
        public int distance { get;  set; }
        public int hAngle { get;  set; }
        public int vAngle { get;  set; }
        public int loop { get;  set; }
        public int dir { get;  set; }
    }

    public class MonitorData
    {
        public Env env { get; set; } = new Env();
        /// <summary>
        /// The 200 is only the starting capacity, and the list grows past it as needed.
        /// </summary>
        public List<resultData> resultData { get; set; } = new List<resultData>(200);
        public List<oriData> oriData { get; set; } = new List<oriData>(200);

        /// <summary>
        /// Each item whose dAvgSD is not exactly zero adds one entry to oriData and one to
        /// resultData in the same step, so the same index in both lists refers to the same record.
        /// A negative dAvgSD still passes here, unlike InitData.AddPointInitInfo, which also skips
        /// values below zero.
        /// </summary>
        public void AddData(IEnumerable<TMOS_DAL.MODEL.Cyc> items)
        {
            foreach (var item in items)
            {
                if (item.dAvgSD == 0)
                    continue;
                // Distance is multiplied by 100000 and angles by 360000, and the int cast
                // truncates toward zero. For example, dAvgSD 12.34567 gives 1234567 and dAvgHar
                // 0.5 gives 180000. For the result to fit in an int, the distance must stay below
                // about 21474.8 in magnitude. loop and dir are always 1.
                oriData.Add(new oriData() { pCode = item.POINT_NAME, dataTime = ShanghaiHttpsUploadIII.GetMiniSecond(item.Time), distance = (int)(item.dAvgSD * 1000 * 100), hAngle = (int)(item.dAvgHar * 3600 * 100), vAngle = (int)(item.dAvgVar * 3600 * 100), loop = 1, dir = 1 });
                // Coordinates are multiplied by 100000, but offsets and totals only by 100. For
                // example, E 1.5 gives x 150000, while This_dE 1.234 gives xOffset 123.
                resultData.Add(new resultData() { pCode = item.POINT_NAME, dataTime = ShanghaiHttpsUploadIII.GetMiniSecond(item.Time), x = (int)(item.E * 1000 * 100), y = (int)(item.N * 1000 * 100), z = (int)(item.Z * 1000 * 100), xOffset = (int)(item.This_dE * 100), yOffset = (int)(item.This_dN * 100), zOffset = (int)(item.This_dZ * 100), xTotal = (int)(item.Ac_dE * 100), yTotal = (int)(item.Ac_dN * 100), zTotal = (int)(item.Ac_dZ * 100) });
            }
        }
        /// <summary>
        /// AddData never sets these header fields, so the caller must fill them.
        /// </summary>
        public string projectCode { get; set; }
        public long dataTime { get; set; }
        public string uid { get; set; }
        public string remark { get; set; }
    }

    public class PointBasicInfo
    {
        public string projectCode { get; set; }
        public List<deviceInfo> deviceInfo { get; } = new List<deviceInfo>();
        public bool isReplace { get; set; } = false;

        /// <summary>
        /// Each call appends one new deviceInfo and never merges with earlier ones, so calling it
        /// twice for the same station gives two devices. The station itself goes first in pArr as
        /// FuncTypeSt, followed by every point in groupBySt in enumeration order. If groupBySt
        /// contains the station, it appears twice.
        /// </summary>
        public void AddDeviceInfo(TMOS_DAL.MODEL.StudyPoint stp, IEnumerable<TMOS_DAL.MODEL.StudyPoint> groupBySt, int mainCatagory, int subCatagory, int railwayType)
        {
            // The code joins the instrument name and the point name with an underscore. Station
            // height is multiplied by 100000.
            var dMain = new deviceInfo() { code = $"{stp.Instrument_Name}_{stp.POINT_NAME}", height = (int)(stp.STATION_HIGHT * 1000 * 100), mainCatagory = mainCatagory };
            deviceInfo.Add(dMain);
            dMain.pArr.Add(new pArr() { pCode = stp.POINT_NAME, kiloMark = stp.Mileage, height = (int)(stp.TargetHeight * 1000 * 100), funcType = FShanghaiUpLoad.pArr.FuncTypeSt, mainCatagory = mainCatagory, subCatagory = subCatagory, railwayType = railwayType });
            foreach (var item in groupBySt)
            {
                var r = item.Reflector;
                // Control points get FuncTypeCp and all other points get FuncTypeSp. Every point
                // receives the same category and railway values as the station.
                var x = new pArr() { pCode = item.POINT_NAME, kiloMark = item.Mileage, height = (int)(item.TargetHeight * 1000 * 100), funcType = item.IsControlPoint ? FShanghaiUpLoad.pArr.FuncTypeCp : FShanghaiUpLoad.pArr.FuncTypeSp, mainCatagory = mainCatagory, subCatagory = subCatagory, railwayType = railwayType };
                // When a point has no reflector, lenConst keeps the 25400 default from pArr. When
                // it has one, Prism_Constant is multiplied by 1000 and truncated, so -0.0344 gives
                // -34.
                if (r != null)
                {
                    x.lenConst = (int)(r.Prism_Constant * 1000);
                }
                dMain.pArr.Add(x);
            }
        }
    }

    public class deviceInfo
    {
        public int mainCatagory { get; set; } = 1;
        public int deviceCatagory { get; set; } = 1;
        public int height { get; set; }
        public string code { get; set; }
        public string remark { get; set; }
        public List<pArr> pArr { get; set; } = new List<pArr>();
    }

    public class pArr
    {
        public const int FuncTypeSp = 1;
        public const int FuncTypeCp = 2;
        public const int FuncTypeSt = 16;

        public string pCode { get; set; }
        public int height { get; set; }
        public string kiloMark { get; set; }
        public string remark { get; set; }
        public List<string> subCodeArr { get; set; } = new List<string>();
        public int lenConst { get; set; } = 25400;
        public string Group { get; set; } = "1";
        public int funcAttr { get; set; } = 1;

        public int mainCatagory { get; set; } = 1;
        public int subCatagory { get; set; } = 99;
        public int railwayType { get; set; } = 99;

        [Description("1为学习点，2为控制点，4为公共点，16为测站点")]
        public int funcType { get; set; } = FuncTypeSp;
    }

    public class InitData
    {
        public string projectCode { get; set; }
        public List<pointInitInfo> pointInitInfo { get; set; } = new List<pointInitInfo>();
        public bool isReplace { get; set; } = false;

        /// <summary>
        /// Records with a dAvgSD of zero or below add nothing. Only offsetInit is filled, using the
        /// same scale factors as MonitorData.AddData. The other init objects keep their zeroed
        /// defaults.
        /// </summary>
        public void AddPointInitInfo(TMOS_DAL.MODEL.Cyc cyc)
        {
            if (cyc.dAvgSD <= 0)
                return;
            var p = new pointInitInfo() { };
            p.pCode = cyc.POINT_NAME;
            p.dataTime = ShanghaiHttpsUploadIII.GetMiniSecond( cyc.Time  );
            p.offsetInit = new offsetInit() { x = (int)(cyc.E * 1000 * 100), y = (int)(cyc.N * 1000 * 100), z = (int)(cyc.Z * 1000 * 100), hAngle = (int)(cyc.dAvgHar * 3600 * 100), vAngle = (int)(cyc.dAvgVar * 3600 * 100), distance = (int)(cyc.dAvgSD * 1000 * 100) };
            pointInitInfo.Add(p);
        }
    }

    public class pointInitInfo
    {
        public string pCode { get; set; }
        public long dataTime { get; set; }
        public offsetInit offsetInit { get; set; } = new offsetInit();
        public angleInit angleInit { get; set; } = new angleInit();
        public waterInit waterInit { get; set; } = new waterInit();
        public axisInit axisInit { get; set; } = new axisInit();
        public disInit disInit { get; set; } = new disInit();
        public trackGeo trackGeo { get; set; } = new trackGeo();
    }

    public class offsetInit
    {
        /// <summary>
        /// This field is a double, but the builder gives it a value already truncated to int.
        /// </summary>
        public double distance { get; set; }
        public int hAngle { get; set; }
        public int vAngle { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int z { get; set; }
    }

    public class angleInit
    {
        public int angle { get; set; }
        public int xAngle { get; set; }
        public int yAngle { get; set; }
    }

    public class waterInit
    {
        public int water { get; set; }
    }

    public class axisInit
    {
        public long xAxis { get; set; }
        public long yAxis { get; set; }
        public long zAxis { get; set; }
    }

    public class disInit
    {
        public int length { get; set; }
    }
    public class trackGeo
    {
        public int guage { get; set; }
        public int level { get; set; }
        public int baLevel { get; set; }
        public int leftZ { get; set; }
        public int rightZ { get; set; }
        public int leftX { get; set; }
        public int rightX { get; set; }
    }

    /// <summary>
    /// result and reason in head describe the outcome of a request, and each subclass adds a body
    /// typed for that reply.
    /// </summary>
    public class BaseExecuteRes
    {
        public Head head { get; set; }
    }
    public class Head
    {
        public int result { get; set; }
        public string reason { get; set; }
    }

    public class EmptyBody { }
    /// <summary>
    /// This class is internal to the assembly, unlike the other reply types, and its body carries
    /// no fields.
    /// </summary>
    class CommonResult : BaseExecuteRes
    {
        public EmptyBody body { get; set; }

    }
    public class TockenBody
    {
        public string token { get; set; }
    }
    /// <summary>
    /// The reply type whose body carries a token string.
    /// </summary>
    public class TockenResult : BaseExecuteRes
    {
        public TockenBody body { get; set; }
    }
}

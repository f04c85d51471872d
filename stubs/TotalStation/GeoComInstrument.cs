// Stand-in total station (not the vendor's firmware): a loopback TCP server answering the GeoCOM
// ASCII requests TsControlor sends ("%R1Q,<rpc>:<params>") with "%R1P,0,0:<RC>[,...]" lines.
// It stands at a station, points its telescope, and measures the targets it is set up with, so
// angles and distances come out of the geometry. Angles are sent in radians, distances in metres.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TotalStation
{
    /// <summary>A prism the stand-in can see, in station coordinates (metres).</summary>
    public class StandInTarget
    {
        public StandInTarget(double e, double n, double z)
        {
            E = e; N = n; Z = z;
        }

        public double E { get; set; }
        public double N { get; set; }
        public double Z { get; set; }
    }

    public class GeoComInstrument : LineServer
    {
        const double TwoPi = Math.PI * 2;
        /// <summary>How close the line of sight must be to a target to measure it (radians, about 20").</summary>
        const double AimTolerance = 1e-4;
        static readonly Regex request = new Regex(@"^%R1Q,(?<rpc>\d+)(,(?<seq>\d+))?:(?<args>.*)$");
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public GeoComInstrument(int port = 0) : base(port)
        {
        }

        public List<StandInTarget> Targets { get; } = new List<StandInTarget>();

        /// <summary>A sensor box on the instrument's line; its requests are answered by it.</summary>
        public SensorBox Sensors { get; set; }

        public double StationE { get; set; }
        public double StationN { get; set; }
        public double StationZ { get; set; }
        public double StationHeight { get; set; }

        /// <summary>Azimuth of the zero of the horizontal circle (radians): reading = azimuth - this.</summary>
        public double Orientation { get; set; }

        /// <summary>Where the telescope points: azimuth from north, clockwise, and zenith angle (radians).</summary>
        public double Azimuth { get; set; }
        public double Zenith { get; set; } = Math.PI / 2;

        /// <summary>Tilt of the instrument seen by the compensator (radians).</summary>
        public double CrossIncline { get; set; }
        public double LengthIncline { get; set; }

        public bool PoweredOn { get; set; } = true;
        public bool AtrOn { get; private set; }
        public bool LaserOn { get; private set; }
        public int EdmMode { get; private set; }
        public bool InclineSwitchOn { get; private set; }
        public string InstrumentId { get; set; } = "654321";
        public string InstrumentName { get; set; } = "TM50 0.5";
        /// <summary>Remaining battery capacity (%).</summary>
        public int BatteryPercent { get; set; } = 80;

        public double Lambda { get; set; } = 0.658;
        public double Pressure { get; set; } = 1013.25;
        public double DryTemperature { get; set; } = 20;
        public double WetTemperature { get; set; } = 15;

        /// <summary>Return code to answer a request with instead of doing it, by GeoCOM RPC number.</summary>
        public Dictionary<int, int> ForcedReturnCodes { get; } = new Dictionary<int, int>();

        bool distanceStarted;
        double searchHz = 10 * Math.PI / 180, searchV = 10 * Math.PI / 180;

        public double HzReading => norm(Azimuth - Orientation);

        public bool IsFaceTwo => Zenith > Math.PI;

        protected override IEnumerable<string> Answer(string line)
        {
            if (line == "c")
            {
                // break: stop measuring and motors, no answer
                distanceStarted = false;
                return new string[0];
            }
            if (Sensors != null && line.StartsWith("Request,"))
                return Sensors.Answer(line);
            var m = request.Match(line);
            if (!m.Success)
                return new string[0];
            int rpc = int.Parse(m.Groups["rpc"].Value, inv);
            string seq = m.Groups["seq"].Success ? m.Groups["seq"].Value : "0";
            var args = m.Groups["args"].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.Trim('"')).ToArray();
            string head = "%R1P,0," + seq + ":";
            if (!PoweredOn)
            {
                if (rpc != 111)
                    return new string[0];
                PoweredOn = true;
                return new[] { head + "0" };
            }
            if (ForcedReturnCodes.TryGetValue(rpc, out int forced))
                return new[] { head + forced.ToString(inv) };
            return new[] { head + execute(rpc, args) };
        }

        string execute(int rpc, string[] a)
        {
            switch (rpc)
            {
                case 111: return "0";
                case 112: PoweredOn = false; return "0";
                case 5003: return "0," + InstrumentId;
                case 5004: return "0,\"" + InstrumentName + "\"";
                case 5039: return "0," + BatteryPercent + ",1,0";               // CSV_CheckPower: capacity, internal, no suggestion
                case 9030: return "0,0";                                    // AUT_GetFineAdjustMode: normal mode
                case 9031: return "0";
                case 18005: AtrOn = arg(a, 0) == 1; return "0";            // AUT_SetUserAtrState
                case 18006: return "0," + (AtrOn ? 1 : 0);
                case 1004: LaserOn = arg(a, 0) == 1; return "0";           // EDM_Laserpointer
                case 2006: InclineSwitchOn = arg(a, 0) == 1; return "0";   // TMC_SetInclineSwitch
                case 2007: return "0," + (InclineSwitchOn ? 1 : 0);
                case 2020: EdmMode = (int)arg(a, 0); return "0";           // TMC_SetEdmMode
                case 2021: return "0," + EdmMode;
                case 2026: return "0," + (IsFaceTwo ? 1 : 0);              // TMC_GetFace
                case 2010:                                                 // TMC_SetStation: E,N,Z,height
                    StationE = arg(a, 0); StationN = arg(a, 1); StationZ = arg(a, 2); StationHeight = arg(a, 3);
                    return "0";
                case 2009:
                    return "0," + f(StationE) + "," + f(StationN) + "," + f(StationZ) + "," + f(StationHeight);
                case 2113: Orientation = norm(Azimuth - arg(a, 0)); return "0"; // TMC_SetOrientation
                case 2028:
                    Lambda = arg(a, 0); Pressure = arg(a, 1); DryTemperature = arg(a, 2); WetTemperature = arg(a, 3);
                    return "0";
                case 2029:
                    return "0," + f(Lambda) + "," + f(Pressure) + "," + f(DryTemperature) + "," + f(WetTemperature);
                case 2008:                                                 // TMC_DoMeasure
                    int prg = (int)arg(a, 0);
                    distanceStarted = prg == 1 || prg == 2 || prg == 6 || prg == 8;
                    return "0";
                case 2003:                                                 // TMC_GetAngle1
                    return "0," + f(HzReading) + "," + f(Zenith) + ",0.000005," + Environment.TickCount + ","
                        + f(CrossIncline) + "," + f(LengthIncline) + ",0.000005," + Environment.TickCount + "," + (IsFaceTwo ? 1 : 0);
                case 2107:                                                 // TMC_GetAngle5
                    return "0," + f(HzReading) + "," + f(Zenith);
                case 2108:                                                 // TMC_GetSimpleMea
                case 2117:                                                 // TMC_QuickDist
                    {
                        double sd = distance(rpc == 2117, out int rc);
                        return rc + "," + f(HzReading) + "," + f(Zenith) + "," + f(sd);
                    }
                case 2167:                                                 // TMC_GetFullMeas
                    {
                        double sd = distance(false, out int rc);
                        return rc + "," + f(HzReading) + "," + f(Zenith) + ",0.000005," + f(CrossIncline) + ","
                            + f(LengthIncline) + ",0.000005," + f(sd);
                    }
                case 9027:                                                 // AUT_MakePositioning: Hz,V,pos,atr
                    Azimuth = norm(arg(a, 0) + Orientation);
                    Zenith = arg(a, 1);
                    if (arg(a, 3) == 1 && AtrOn)
                        return aimAt(searchHz, searchV).ToString(inv);
                    return "0";
                case 9028:                                                 // AUT_ChangeFace
                    Azimuth = norm(Azimuth + Math.PI);
                    Zenith = TwoPi - Zenith;
                    return "0";
                case 9037:                                                 // AUT_FineAdjust: Hz area, V area
                case 9029:                                                 // AUT_Search: Hz area, V area
                    if (!AtrOn)
                        return "8714";
                    return aimAt(arg(a, 0), arg(a, 1)).ToString(inv);
                case 17020:                                                // BAP_SearchTarget
                    if (!AtrOn)
                        return "8714";
                    return aimAt(searchHz, searchV).ToString(inv);
                case 9041:                                                 // AUT_SetUserSpiral
                    searchHz = arg(a, 0); searchV = arg(a, 1);
                    return "0";
                case 9040:
                    return "0," + f(searchHz) + "," + f(searchV);
                case 6001:                                                 // MOT_StartController
                case 6002:                                                 // MOT_StopController
                case 6004:                                                 // MOT_SetVelocity
                    return "0";
                default:
                    // settings this stand-in keeps no state for (prism type, target type,
                    // user prism, tolerances, ...) are accepted
                    return "0";
            }
        }

        /// <summary>Aims exactly at the nearest target within the window around the line of sight.</summary>
        int aimAt(double hzArea, double vArea)
        {
            StandInTarget best = null;
            double bestOff = double.MaxValue;
            foreach (var t in Targets)
            {
                direction(t, out double az, out double zen);
                double dHz = Math.Abs(angleDiff(az, faceOneAzimuth()));
                double dV = Math.Abs(zen - faceOneZenith());
                if (dHz <= hzArea && dV <= vArea && dHz + dV < bestOff)
                {
                    best = t;
                    bestOff = dHz + dV;
                }
            }
            if (best == null)
                return 8710;                                               // GRC_AUT_NO_TARGET
            direction(best, out double a, out double z);
            if (IsFaceTwo)
            {
                Azimuth = norm(a + Math.PI);
                Zenith = TwoPi - z;
            }
            else
            {
                Azimuth = a;
                Zenith = z;
            }
            return 0;
        }

        /// <summary>Slope distance to the target in the line of sight; RC 1292 when there is none.</summary>
        double distance(bool measureNow, out int rc)
        {
            rc = 1292;                                                     // GRC_TMC_DIST_ERROR
            if (!measureNow && !distanceStarted)
                return 0;
            foreach (var t in Targets)
            {
                direction(t, out double az, out double zen);
                if (Math.Abs(angleDiff(az, faceOneAzimuth())) < AimTolerance && Math.Abs(zen - faceOneZenith()) < AimTolerance)
                {
                    rc = 0;
                    double dE = t.E - StationE, dN = t.N - StationN, dZ = t.Z - StationZ - StationHeight;
                    return Math.Sqrt(dE * dE + dN * dN + dZ * dZ);
                }
            }
            return 0;
        }

        void direction(StandInTarget t, out double azimuth, out double zenith)
        {
            double dE = t.E - StationE, dN = t.N - StationN, dZ = t.Z - StationZ - StationHeight;
            azimuth = norm(Math.Atan2(dE, dN));
            zenith = Math.Atan2(Math.Sqrt(dE * dE + dN * dN), dZ);
        }

        double faceOneAzimuth() => IsFaceTwo ? norm(Azimuth - Math.PI) : Azimuth;

        double faceOneZenith() => IsFaceTwo ? TwoPi - Zenith : Zenith;

        static double angleDiff(double a, double b)
        {
            double d = norm(a - b);
            return d > Math.PI ? d - TwoPi : d;
        }

        static double norm(double a)
        {
            a %= TwoPi;
            return a < 0 ? a + TwoPi : a;
        }

        static double arg(string[] a, int i)
        {
            return i < a.Length && double.TryParse(a[i], NumberStyles.Float, inv, out double v) ? v : 0;
        }

        static string f(double v) => v.ToString("0.##########", inv);
    }
}

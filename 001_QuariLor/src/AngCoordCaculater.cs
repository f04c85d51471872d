/*
 * Converts between total-station observations and N/E/Z coordinates, and supplies the angle
 * arithmetic around them. In the forward direction, the string-angle CulCoordinate overload parses
 * angles to degrees. The station overloads substitute a zero origin when no station is given. The
 * nine-argument overload turns face-right readings into face-left ones and splits the slope
 * distance into horizontal and vertical parts. The final overload adds the offsets to the station.
 * In the reverse direction, SetPointsAngleSD and CulTargetAnglePosition derive the expected
 * face-left and face-right angles and distances from known coordinates. Angles are in degrees
 * unless a parameter says otherwise, vertical angles are zenith angles, and differences are
 * wrapped into ±180.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 角度和坐标的相互转换类
    /// </summary>
    public static class AngCoordCaculater
    {
        /// <summary>
        /// Equals 180·3600/π, the arcseconds in one radian; it converts a radian quantity to
        /// arcseconds in GetHDWithSphericalAberration and an arcsecond error to a chord length in
        /// CulPositionError.
        /// </summary>
        const double errorDenominator = 206264.80624709636;
        /// <summary>
        /// Used only by getAzimuth to lift a negative Atan2 result into the range [0, 2π).
        /// </summary>
        const double _2PI = 2 * Math.PI;

        /// <summary>
        /// Reads distance and both angles from the ISd object and forwards them to the numeric
        /// overload; it returns the same point so calls can be chained.
        /// </summary>
        public static T CulCoordinate<T>(this T point,double TargetHeight,ISd sd,IBaseStData St=null) where T:ICoordinate
        {
            point.CulCoordinate(TargetHeight, sd.SD, sd.Har, sd.Var, St);
            return point;
        }

        /// <summary>
        /// The arithmetic works in millimetres when sd is in metres: sd·1000 plus the additive
        /// constant a plus b parts per million of sd, then divided back to metres; e.g. sd=1000,
        /// a=2, b=3 gives 1 000 005 mm, which is 1000.005 m.
        /// </summary>
        public static double HandleSDWithAddAndMultiplyConst(this double sd,double a,double b)
        {            
            sd = a + b * sd*0.001+sd*1000;
            return sd / 1000d;
        }

        /// <summary>
        /// 根据球形气差差改正距离
        /// </summary>
        /// <param name="sd">斜距</param>
        /// <param name="z">天顶距</param>
        /// <param name="k">大气折光系数</param>
        /// <param name="r">地球半径</param>
        /// <returns></returns>
        public static double GetHDWithSphericalAberration(this double sd,double z,double k,double r)
        {
            // The angle (1−k)·sd/(2·r·1e6) is treated as radians, turned into arcseconds by
            // errorDenominator and into degrees by /3600, and is then taken off the zenith angle
            // before the sine is applied.
            double dz = (1 - k) * sd / (2 * r*1000000) * errorDenominator / 3600d;
            z -= dz;
            double hd = sd * Math.Sin(z.DegToRad());
            return hd;
        }

        /// <summary>
        /// 平距投影改正
        /// </summary>
        /// <param name="hd"></param>
        /// <param name="hp"></param>
        /// <param name="hm"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public static double HandleHDProjectCorrection(this double hd,double hp,double hm,double r)
        {
            // Scale factor from the height difference between projection plane hp and mean height
            // hm over the radius in metres; e.g. hp=0, hm=100, r=6371 gives K≈−1.57e-5, so 1000 m
            // becomes about 999.984 m.
            double K = (hp - hm) / (r * 1000 + hm);
            hd *= (1.0f + K);
            return hd;
        }

        /// <summary>
        /// 球形气差改正垂距
        /// </summary>
        /// <param name="hd"></param>
        /// <param name="z"></param>
        /// <param name="stH"></param>
        /// <param name="targetH"></param>
        /// <param name="k"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public static double GetVDByHDCorrection(this double hd,double z,double stH,double targetH,double k,double r)
        {
            // At a zenith angle of 90° the cotangent is near zero, so the height difference comes
            // only from the instrument height, the target height and the curvature term.
            double cotZ = 1 / Math.Tan(z.DegToRad());
            // Height difference from the distance and zenith angle, plus instrument height, minus
            // target height, plus the combined curvature and refraction term (1-k)hd^2/2R; r is
            // in km.
            hd =hd* cotZ + stH - targetH + (1 - k) / (2 * r * 1000) * hd * hd;
            return hd;
        }

        /// <summary>
        /// Computes an atmospheric ppm figure from pressure p, temperature t and humidity h, using
        /// h as given and subtracting both the pressure term and the humidity term from 277.9734;
        /// the 10^b factor scales the humidity term with temperature.
        /// </summary>
        public static double GetPPM_(double p , double t , double h )
        {
            double temp = 1 + 0.0036609921288669233*t;
            double b = 7.5 * t / (237.3 + t) + 0.7857;
            double first = 0.294425 * p / temp;
            double second = 0.04126 * h / temp * Math.Pow(10 , b);
            double PPM =277.9734- (first+second  );
            return PPM;
        }
   

        /// <summary>
        /// Same terms as GetPPM_, except that h is first divided by 100 and the humidity term is
        /// added rather than subtracted.
        /// </summary>
        public static double GetPPM(double p, double t, double h)
        {
            h = h / 100;
            double temp = 1 + 0.0036609921288669233 * t;
            double b = 7.5 * t / (237.3 + t) + 0.7857;
            double tempPow = Math.Pow(10 , b);
            double temp1 = h * tempPow;
            double first = 0.294425 * p / temp;
            double second = 0.04126 * temp1 / temp;
            double PPM = 277.9734 - first + second;
            return PPM;
        }

        #region 整理类

        /// <summary>
        /// 两个方位角相减得到方位角之差
        /// </summary>
        /// <param name="cyc1Har"></param>
        /// <param name="cyc2Har"></param>
        /// <returns></returns>
        public static double SubAzimuth(this double cyc1Har,double cyc2Har)
        {
            // Argument order matters: a.SubAzimuth(b) returns b − a wrapped into ±180, not a − b.
            return GetdHar(cyc1Har, cyc2Har);
        }

        /// <summary>
        /// 返回val绝对值
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static double Absolute(this double val)
        {
            return Math.Abs(val);
        }

        /// <summary>
        /// 求两方位角之角差
        /// </summary>
        /// <param name="cyc1Har"></param>
        /// <param name="cyc2Har"></param>
        /// <returns></returns>
        public static double GetdHar(double cyc1Har, double cyc2Har)
        {
            // Wraps the difference into [−180, 180]; e.g. 350 then 10 gives −340, which becomes
            // 20, and 10 then 350 gives 340, which becomes −20. Exactly ±180 is returned
            // unchanged.
            double temp = cyc2Har - cyc1Har;
            if (Math.Abs(temp) > 180)
            {
                if (temp > 0)
                {
                    temp = -1 * (360 - temp);
                }
                else
                {
                    temp = 360 + temp;
                }
            }
            return temp;
        }

        /// <summary>
        /// <para>根据方位角和斜距计算相应的坐标</para>
        /// </summary>
        /// <returns></returns>
        public static Coordinate GetCoordinate(double TargetHeight,
            double SD, double har, double var, IBaseStData St = null)
        {
            // Creates a fresh Coordinate and fills it through the station-aware overload, which
            // falls back to a zero origin when St is null.
            var coordinate = new Coordinate();
            CulCoordinate(coordinate, TargetHeight, SD, har, var, St);
            return coordinate;
        }

        /// <summary>
        /// 转化测量得到的角度和距离为XYZ坐标
        /// var har为字符串
        /// </summary>
        ///<returns></returns>
        public static T CulCoordinate<T>(this T point , double targetHeight , double sd , string har , string va , IBaseStData St) where T : ICoordinate
        {
            // Both strings are converted to decimal degrees before the numeric overload does the
            // geometry.
            var V = FormatHelper.ParseAngleToDegree(va);
            var Har= FormatHelper.ParseAngleToDegree(har);
            
            point.CulCoordinate(targetHeight, sd, Har, V, St);

            return point;
        }

        /// <summary>
        /// 根据方位角和斜距计算目标投影在高程面的坐标
        ///  计算出来的PointX,PointY,PointH坐标为高程面投影的坐标
        ///  PointH坐标为z坐标
        ///  设站信息必须要传station
        /// </summary>
        public static void CulCoordinate(this ICoordinate point, double targetHeight, double sd, double har, double @var, IBaseStData st=null)
        {
            // Without a station the result is an offset from the instrument, computed with zero
            // station coordinates and zero instrument height.
            if (st == null)
            {
                CulCoordinate(point, targetHeight, sd, har, @var, 0, 0, 0 ,0);
            }
            else
            {
                CulCoordinate(point, targetHeight, sd, har, @var, st.N, st.E, st.Z, st.STATION_HIGHT);
            }
        }

        /// <summary>
        /// 计算目标投影在高差面的三位坐标
        /// </summary>
        /// <param name="point"></param>
        /// <param name="targetHeight"></param>
        /// <param name="sd"></param>
        /// <param name="har"></param>
        /// <param name="var"></param>
        /// <param name="stN"></param>
        /// <param name="stE"></param>
        /// <param name="stZ"></param>
        /// <param name="stH"></param>
        public static void CulCoordinate(this ICoordinate point, double targetHeight, double sd, double har, double @var, double stN, double stE, double stZ, double stH)
        {
            // A vertical reading above 180 marks face right; the horizontal angle is turned 180°
            // and the vertical one reflected, e.g. har=200, var=275 becomes har=20, var=85.
            var orglHar = GetLeftHar(har, var);
            var orglLVar = GetLeftVar(var);

            // With zenith 85° and sd=100, HD=|100·sin85°|≈99.62 and VD=100·cos85°≈8.72; GetHD
            // normalizes the angle again, which has no effect on values at or below 180.
            var hd = GetHD(sd, orglLVar);
            var vd = GetVD(sd, orglLVar);

            CulCoordinate(stN, stE, stZ, stH, point, targetHeight, orglHar, hd, vd);
        }

        /// <summary>
        /// 设定大地方位角范围0-360度
        /// </summary>
        /// <param name="Har"></param>
        /// <returns></returns>
        public static double CastAzimuth(this double Har)
        {
            // Shifts by only one 360° step, so inputs from −360 up to just below 720 end in [0,
            // 360); a value such as 725 comes back as 365.
            if (Har >= 360)
            {
                Har -= 360;
            }
            else if (Har < 0)
            {
                Har += 360;
            }
            return Har;
        }

        /// <summary>
        /// 计算目标坐标
        /// </summary>
        /// <param name="st"></param>
        /// <param name="point"></param>
        /// <param name="targetHeight"></param>
        /// <param name="har"></param>
        /// <param name="hd"></param>
        /// <param name="vd"></param>
        /// <returns></returns>
        public static void CulCoordinate(IBaseStData st, ICoordinate point, double targetHeight, double har, double hd, double vd)
        {
            // The same zero-origin fallback as the observation overload, for callers that already
            // have HD and VD.
            if (st == null)
            {
                CulCoordinate(0, 0, 0 ,0, point, targetHeight, har, hd, vd);
            }
            else
            {
                CulCoordinate(st.N, st.E, st.Z, st.STATION_HIGHT,point, targetHeight, har, hd, vd);
            }
        }

        /// <summary>
        /// 计算目标设站的坐标
        /// </summary>
        /// <param name="stN"></param>
        /// <param name="stE"></param>
        /// <param name="stZ"></param>
        /// <param name="stH"></param>
        /// <param name="point"></param>
        /// <param name="targetHeight"></param>
        /// <param name="har"></param>
        /// <param name="hd"></param>
        /// <param name="vd"></param>
        /// <returns></returns>
        public static void CulCoordinate(double stN, double stE, double stZ, double stH, ICoordinate point, double targetHeight, double har, double hd, double vd)
        {
            // Azimuth is measured clockwise from the N axis, so N takes the cosine and E the sine.
            // The Z result is station Z plus instrument height plus VD minus prism height; e.g.
            // 100 + 1.5 + 8.716 − 1.8 = 108.416.
            var dN = CaldN(har, hd);
            var dE = CaldE(har, hd);
            var dZ = vd - targetHeight;

            point.N = stN + dN;
            point.E = stE + dE;
            point.Z = stZ + stH + dZ;
        }

        /// <summary>
        /// 坐标转东西距离 需要传总方位角
        /// </summary>
        /// <param name="azimuth"></param>
        /// <returns></returns>
        public static double CaldE(double azimuth, double hd)
        {
            return hd * Math.Sin(azimuth.DegToRad());
        }
        /// <summary>
        /// 坐标转南北距离 需要传总方位角
        /// </summary>
        /// <param name="azimuth"></param>
        /// <returns></returns>
        public static double CaldN(double azimuth, double hd)
        {
            return hd * Math.Cos(azimuth.DegToRad());
        }

        /// <summary>
        /// 获取垂距
        /// </summary>
        /// <param name="SD">斜距</param>
        /// <param name="Var">左对比角</param>
        /// <returns></returns>
        public static double GetVD(double SD, double Var)
        {
            // No face normalization is needed here because cos(360−x)=cos(x), so face-right
            // readings give the same vertical distance.
            double dVAngle = Var.DegToRad();
            return SD * Math.Cos(dVAngle);
        }

        /// <summary>
        /// 根据测站坐标和垂高计算测站高程
        /// </summary>
        /// <param name="targetZ">目标Z坐标</param>
        /// <param name="prismHeight">棱镜高</param>
        /// <param name="vd">垂距</param>
        /// <returns></returns>
        public static double GetStationHeight(double targetZ, double prismHeight, double vd,double stationZ)
        {
            // Rearranges targetZ = stationZ + h + vd − prismHeight to solve for the instrument
            // height h.
            return targetZ + prismHeight - vd-stationZ;
        }

        /// <summary>
        /// 根据测站Z和垂直距离计算目标Z(棱镜与测站的Z坐标差 = 垂直距离)
        /// </summary>
        /// <param name="targetZ">目标Z坐标</param>
        /// <param name="prismHeight">棱镜高</param>
        /// <param name="vd">垂距</param>
        /// <param name="stationHeight">测站高程</param>
        /// <returns></returns>
        public static double GetStationZ(double targetZ, double prismHeight, double vd, double stationHeight)
        {
            // Uses the same rearrangement, solving for the station Z from a known instrument
            // height.
            return targetZ + prismHeight - vd - stationHeight;
        }

        /// <summary>
        /// 根据垂高和垂直角计算斜距
        /// </summary>
        /// <param name="VD"></param>
        /// <param name="Var"></param>
        /// <returns></returns>
        public static double GetSDByVdVar(double VD, double Var)
        {
            // Inverse of GetVD; near a zenith angle of 90° the cosine approaches zero and the
            // result grows without bound.
            double dVAngle = Var.DegToRad();
            return VD / Math.Cos(dVAngle);
        }

        /// <summary>
        /// 目标点与高处站点的垂高差 +高处点的高度-低处点的高度
        /// </summary>
        /// <param name="stationHeight">高处站点的高度</param>
        /// <param name="vdToTarget">垂高差</param>
        /// <param name="targetHeight">低处点为高处点的棱镜高</param>
        /// <returns></returns>
        public static double GetdZ(double stationHeight, double vdToTarget, double targetHeight)
        {
            // Instrument height plus the measured vertical distance minus the target height gives
            // the Z difference from the upper station's ground mark.
            return stationHeight + vdToTarget - targetHeight;
        }

        /// <summary>
        /// 根据垂高和斜距计算垂直角
        /// </summary>
        /// <param name="SD">斜距</param>
        /// <param name="VD">垂距</param>
        /// <returns>角度值</returns>
        public static double GetVarBySdVd(double SD, double VD)
        {
            // Math.Acos returns 0–180°, so both rising and falling sights are recovered; if |VD|
            // is greater than SD the result is NaN.
            return Math.Acos(VD / SD).RadToDeg();
        }

        /// <summary>
        /// 计算水平距离
        /// </summary>
        /// <param name="SD"></param>
        /// <param name="Var"></param>
        /// <returns></returns>
        public static double GetHD(this double SD, double Var)
        {
            // Face-right readings are folded first, so 275° and 85° give the same positive
            // distance.
            var dVAngle = GetLeftVar(Var).DegToRad();
            var Hd = Math.Abs(SD * Math.Sin(dVAngle));
            return Hd;
        }

        /// <summary>
        /// 计算水平距离
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double GetHD(ICoordinate p1,ICoordinate p2)
        {
            // Plan distance between two points, delegated to MathTool.
            return MathTool.GetHorizontalDistanceBetweenTwoPoint(p1, p2);
        }

        /// <summary>
        /// 计算垂直角
        /// </summary>
        /// <param name="SD"></param>
        /// <param name="HD"></param>
        /// <returns></returns>
        public static double GetVarBySdHd(double SD, double HD)
        {
            // Asin returns at most 90°, so a downward sight cannot be told apart from the matching
            // upward one; if HD is greater than SD the result is NaN.
            return Math.Asin(HD / SD).RadToDeg();

        }

        /// <summary>
        /// 计算斜距
        /// </summary>
        /// <param name="Hd"></param>
        /// <param name="Var"></param>
        /// <returns></returns>
        public static double GetSDByHdVar(double Hd, double Var)
        {
            // Inverse of GetHD; at a zenith angle of 0° or 180° the sine is zero and the result is
            // infinite.
            var dVAngle = GetLeftVar(Var).DegToRad();
            var SD = Math.Abs(Hd / Math.Sin(dVAngle));
            return SD;
        }

        /// <summary>
        /// 计算水平距离
        /// </summary>
        /// <param name="thisN"></param>
        /// <param name="thisE"></param>
        /// <param name="targetN"></param>
        /// <param name="targetE"></param>
        /// <returns></returns>
        public static double GetHD(double thisN, double thisE, double targetN, double targetE)
        {
            var dn = thisN - targetN;
            var de = thisE - targetE;
            return Math.Sqrt(dn * dn + de * de);
        }

        /// <summary>
        /// 计算水平角度
        /// </summary>
        /// <param name="orglHar"></param>
        /// <param name="orglVar"></param>
        /// <returns></returns>
        public static double GetLeftHar(double orglHar, double orglVar)
        {
            // Turns a face-right horizontal reading back by 180° and keeps it in [0, 360); e.g.
            // har=100, var=270 gives −80, which becomes 280.
            if (orglVar > 180)
            {
                orglHar -= 180;
                if (orglHar < 0)
                {
                    orglHar += 360;
                }
            }
            return orglHar;
        }

        /// <summary>
        /// Reflects face-right zenith angles, e.g. 270 → 90; values up to 180 pass through
        /// unchanged.
        /// </summary>
        public static double GetLeftVar(double orglVar)
        {
            if (orglVar > 180)
            {
                orglVar = 360 - orglVar;
            }
            return orglVar;
        }

        /// <summary>
        /// <para>根据测站坐标与镜站坐标求镜站棱镜中心的垂直角度</para>
        /// </summary>
        /// <param name="stationZ">测站Z</param>
        /// <param name="stationHight">测站高度</param>
        /// <param name="targetZ">目标站Z</param>
        /// <param name="targetH">目标站颗粒高度</param>
        /// <param name="HD">水平距离</param>
        /// <returns></returns>
        public static double GetTargetVarPosition(double stationZ, double stationHight, double targetZ, double targetH, double HD)
        {
            // When the prism centre is above the instrument centre, atan(HD/dh) gives a zenith
            // angle below 90°; otherwise 90° plus the depression angle is returned. For HD=100,
            // dh=+100 the result is 45, for dh=−100 it is 135, and for dh=0 it is 90. With HD=0
            // and dh=0 the result is NaN.
            if (targetH + targetZ - (stationZ + stationHight) > 0)
            {
                return Math.Atan(HD / (targetH + targetZ - (stationZ + stationHight))).RadToDeg();
            }
            else
            {
                return Math.Atan((stationHight + stationZ - (targetZ + targetH)) / HD).RadToDeg() + 90;
            }
        }
        

        /// <summary>
        /// 计算方位角
        /// 用于求方位角
        /// </summary>
        /// <param name="thisN">基线起点的X</param>
        /// <param name="thisE">基线起点的Y</param>
        /// <param name="fontN">基线终点的X</param>
        /// <param name="fontE">基线终点的Y</param>
        /// <returns>返回的是弧度值</returns>
        static double getAzimuth(double thisN, double thisE, double fontN, double fontE)
        {
            double value;
            // Atan2(dE, dN) measures clockwise from north; e.g. dN=0, dE=−1 gives −π/2, which is
            // lifted to 3π/2 (270°).
            value = Math.Atan2((fontE - thisE), (fontN - thisN));
            if (value < 0)
                value += _2PI;
            return value;
        }

        /// <summary>
        /// <para>计算方位角</para>
        /// </summary>
        /// <param name="format">输出格式</param>
        /// <returns></returns>
        public static double GetAzimuth(double thisN, double thisE, double fontN, double fontE, OutPutFormat format = OutPutFormat.Degree)
        {
            // Any format other than Degree returns radians.
            var rad = getAzimuth(thisN, thisE, fontN, fontE);
            return format == OutPutFormat.Degree ? rad.RadToDeg() : rad;
        }

        public static double GetAzimuth(this ICoordinate thisSt, ICoordinate fontSt, OutPutFormat fomat = OutPutFormat.Degree)
        {
            var rad = getAzimuth(thisSt.N, thisSt.E, fontSt.N, fontSt.E);
            return fomat == OutPutFormat.Degree ? rad.RadToDeg() : rad;
        }

        /// <summary>
        /// 计算两点间距离
        /// </summary>
        /// <param name="thisSt"></param>
        /// <param name="fontSt"></param>
        /// <returns></returns>
        public static double GetSd(ICoordinate thisSt, ICoordinate fontSt)
        {
            return VectorTool.GetTwoCoordinateDistance(thisSt, fontSt);
        }

        /// <summary>
        /// 计算左盘平均角度
        /// </summary>
        /// <remarks>判断相邻两个方位角之间的角差大于180°，则在方位角值小的方位角上加360°
        /// <para>左盘= Σ方位角/测回数</para></remarks>
        public static double AvgHar(double[] Hars)
        {
            // An empty array throws and a single value is returned as is.
            if (Hars.Length < 1)
            {
                throw new Exception(FormatHelper.GetWord("AngleMustMoreThanOneWhileCalAvg"));
            }
            if (Hars.Length < 2)
            {
                return Hars[0];
            }
            // Works on a copy so the caller's array is not changed. Whenever two values are more
            // than 180° apart, the smaller one gains 360° so that readings across north average
            // together; e.g. 359.9 and 0.1 become 359.9 and 360.1, whose mean of 360.0 is wrapped
            // to 0.
            var newHars = (double[])Hars.Clone();
            for (int i = 0; i < newHars.Length; i++)
            {
                for (int j = i + 1; j < newHars.Length; j++)
                {
                    if (Math.Abs(newHars[i] - newHars[j]) > 180)
                    {
                        if (newHars[i] > newHars[j])
                            newHars[j] += 360;
                        else
                            newHars[i] += 360;
                    }
                }
            }
            double tempValue = 0;
            for (int i = 0; i < newHars.Length; i++)
            {
                tempValue += newHars[i];
            }
            tempValue = tempValue / Hars.Length;
            return tempValue.CastAzimuth();
        }

        /// <summary>
        /// <para>计算两倍视准差</para>
        /// </summary>
        /// <param name="Lhar">左半式方位角</param>
        /// <param name="Rhar">右半式方位角</param>
        /// <returns></returns>
        public static double DoubleC(double Lhar, double Rhar)
        {
            // Readings within 90° of each other are taken as an unreversed face-right reading,
            // which is turned by 180°. The 2C value L+180−R is then wrapped to ±180 and returned
            // in arcseconds; e.g. L=10, R=190.002 gives −0.002°, which is −7.2″.
            if (Math.Abs(Lhar - Rhar) < 90)
            {
                Rhar = (Rhar + 180).CastAzimuth();
            }
            var temp = Lhar + 180 - Rhar;
            if (temp > 180)
            {
                temp -= 360;
            }
            else if (temp < -180)
            {
                temp += 360;
            }
            return temp * 60 * 60;
        }

        /// <summary>
        /// <para>计算指标差</para>
        /// </summary>
        /// <param name="LVar"></param>
        /// <param name="RVar"></param>
        /// <returns></returns>
        public static double IndexError(double LVar, double RVar)
        {
            #region 解决右式方位角可能会出现负数的情况
            // A right-face reading below 180 is reflected so that it lies above 180; e.g.
            // L=89.999, R=270.003 gives 0.5·0.002° = 3.6″.
            if (RVar < 180)
            {
                RVar = 360 - RVar;
            }

            #endregion

            return 0.5 * (LVar + RVar - 360) * 3600;
        }

        /// <summary>
        /// 计算多测回平均角度
        /// </summary>
        /// <param name="Hars"></param>
        /// <param name="Vars"></param>
        /// <returns></returns>
        public static double AvgHar(double[] Hars, double[] Vars)
        {
            // Vars must be at least as long as Hars; each reading is converted to face left before
            // the circular averaging.
            var leftHars = new double[Hars.Length];
            for (int i = 0; i < Hars.Length; i++)
            {
                leftHars[i] = GetLeftHar(Hars[i], Vars[i]);
            }
            return AvgHar(leftHars);
        }

        /// <summary>
        /// <para>计算平均垂直角</para>
        /// <para>平均左盘= Σ方位角/测回数</para>
        /// </summary>
        public static double AvgVar(double[] Vars)
        {
            // A single value is returned as given, and an empty array throws on Vars[0]; with two
            // or more values each is folded to face left before the arithmetic mean.
            if (Vars.Length < 2)
            {
                return Vars[0];
            }
            double temp = 0;
            foreach (var item in Vars)
            {
                temp += GetLeftVar(item);
            }
            return temp / Vars.Length;
        }

        /// <summary>
        /// <para>求方位角之差</para>
        /// </summary>
        /// <param name="Har1"></param>
        /// <param name="Har2"></param>
        /// <returns></returns>
        public static double GetdAzimuth(double Har1, double Har2)
        {
            // Har1 − Har2 wrapped into ±180, the reverse order of GetdHar; e.g. 10 and 350 give
            // −340, which becomes 20.
            var temp = Har1 - Har2;
            if (Math.Abs(temp) > 180)
            {
                if (Har1 > Har2)
                    temp -= 360;
                else
                    temp += 360;
            }
            return temp;
        }
        #endregion

        /// <summary>
        /// 将反射点投影到剖面上可以绘制出横断面的形状
        /// </summary>
        /// <param name="p"></param>
        /// <param name="s"></param>
        public static void CoordinateDealWithSection(ICoordinate p, BaseSection s)
        {
            double FangWeiJiao;
            // Changes p in place. The point is moved relative to the section's base point and then
            // rotated by the azimuth of the section line, so N runs along the section and E runs
            // across it.
            FangWeiJiao = GetAzimuth(s.BeginN, s.BeginE, s.EndN, s.EndE, OutPutFormat.Degree);
            p.N = p.N - s.BaseN;
            p.E = p.E - s.BaseE;
            double tN;
            double tE;
            CulBySection(p.N, p.E, out tN, out tE, FangWeiJiao);
            p.N = tN;
            p.E = tE;
        }

        public static void CulBySection(double N, double E, out double reN, out double reE, double FangWeiJiao)
        {
            FangWeiJiao = FangWeiJiao.DegToRad();
            // A rotation into axes aligned with the azimuth; for a line due east (90°) a point at
            // N=0, E=10 becomes reN=10, reE=0.
            reN = N * Math.Cos(FangWeiJiao) + E * Math.Sin(FangWeiJiao);
            reE = -1 * N * Math.Sin(FangWeiJiao) + E * Math.Cos(FangWeiJiao);
        }

        /// <summary>
        /// 为测点列表赋予角度距离信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="measurePoints"></param>
        /// <param name="station"></param>
        public static void SetPointsAngleSD<T>(List<T> measurePoints, IBaseStData station, bool removeVarZero = true) where T:IMeasurePoint
        {
            // A null list is ignored. The index advances only when an item is kept, because Remove
            // shifts the later items down one place.
            if (measurePoints == null)
            {
                return;
            }

            for (int i = 0; i < measurePoints.Count;)
            {
                var item = measurePoints[i];

                if (item == null)
                {
                    measurePoints.Remove(item);
                    continue;
                }

                SetPointsAngleSD(item, station);

                // Drops the station object itself, any point whose expected vertical angle is NaN
                // (same plan position and height as the instrument) and, when removeVarZero is
                // set, sights within 1° of the zenith.
                if ((object)item == station || double.IsNaN(item.ExpectedLVar) || (removeVarZero && Math.Abs(item.ExpectedLVar) < 1))
                {
                    measurePoints.Remove(item);
                }

                else
                { 
                    ++i;
                }
            }
            
        }

        public static void SetPointsAngleSD(IMeasurePoint measurePoint, IBaseStData station)
        { 
            // The station must also be usable as an ICoordinate for the plan distance. VD runs
            // from the instrument centre to the prism centre, and SD follows by Pythagoras.
            var hd = GetHD(measurePoint, station);
            var har = GetAzimuth(station.N, station.E, measurePoint.N, measurePoint.E);
            var var = GetTargetVarPosition(station.Z, station.STATION_HIGHT, measurePoint.Z, measurePoint.TargetHeight, hd);
            // Face-right expectations: har=30, var=85 gives rHar=210, rVar=275.
            var rHar = (180 + har).CastAzimuth();
            var rVar = 360 - var;
            var vd = measurePoint.Z + measurePoint.TargetHeight - (station.Z + station.STATION_HIGHT);
            var sd = Math.Sqrt(hd * hd + vd * vd);
            measurePoint.ExpectedSd = sd;
            measurePoint.ExpectedLHar = har;
            measurePoint.ExpectedLVar = var;
            measurePoint.ExpectedRHar = rHar;
            measurePoint.ExpectedRVar = rVar;
        }

        /// <summary>
        /// 为目标点赋予预期的角度距离信息
        /// </summary>
        /// <param name="St"></param>
        /// <param name="measurePoints"></param>
        public static void SetPointsAngleSD(IBaseStData St, params IMeasurePoint[] measurePoints)
        {
            if (measurePoints == null || measurePoints.Length == 0)
            {
                return;
            }
            // Copies the array into a new list so that removals made by the list overload never
            // touch the caller's array; the points themselves are still filled.
            SetPointsAngleSD(new List<IMeasurePoint>(measurePoints), St);
        }

        public static double CulTsHarPosition(double stN, double stE, double TargetN, double TargetE, double dAngle)
        {
            // Adds the orientation offset to the grid azimuth; e.g. 350 + 20 = 370, which wraps to
            // 10.
            var ANG = GetAzimuth(stN, stE, TargetN, TargetE);
            var har = ANG + dAngle;
            return har.CastAzimuth();
        }

        public static double CulTsVarPosition(
            double stN, double stE, double stZ, double stH,
            double TargetN, double TargetE, double TargetZ, double TargetH)
        {
            var D = TargetN - stN;
            var E = TargetE - stE;
            var dTemp = Math.Sqrt(D * D + E * E);
            var Var = GetTargetVarPosition(stZ, stH, TargetZ, TargetH, dTemp);
            return Var;
        }

        public static void CulTargetAnglePosition(IBaseStData ResultStation,
            ICoordinate MeasuringPoint, out double Har, out double Var, double dAng, double TargetHeight = 0)
        {
            // Uses the station's own instrument height.
            CulTargetAnglePosition(ResultStation, ResultStation.STATION_HIGHT, MeasuringPoint, out Har, out Var, dAng, TargetHeight);
        }

        public static void CulTargetAnglePosition(ICoordinate ResultStation,double stationHeight,
         ICoordinate MeasuringPoint, out double Har, out double Var, double dAng, double TargetHeight = 0)
        {
            Har = CulTsHarPosition(ResultStation.N, ResultStation.E, MeasuringPoint.N, MeasuringPoint.E, dAng);
            Var = CulTsVarPosition(
                ResultStation.N, ResultStation.E, ResultStation.Z, stationHeight,
                MeasuringPoint.N, MeasuringPoint.E, MeasuringPoint.Z, TargetHeight);
        }

        public static T CulTargetAnglePosition<T>(
            IBaseStData ResultStation,
            ICoordinate MeasuringPoint,
            double dAng = 0,
            double TargetHeight = 0) where T : BaseTargetPosition, new()
        {
            // A new position object copies the measuring point's coordinates and target height
            // before its expected angles and distances are filled.
            var t = new T
            {
                N = MeasuringPoint.N,
                E = MeasuringPoint.E,
                Z = MeasuringPoint.Z,
                TargetHeight = TargetHeight
            };

            CulTargetAnglePosition(ResultStation, t, dAng);
            return t;
        }

        public static void CulTargetAnglePosition<T>(IBaseStData ResultStation,T t,double dAng) where T:BaseTargetPosition
        {
            CulTargetAnglePosition(ResultStation, t, out var har, out var var, dAng, t.TargetHeight);

            t.ExpectedLHar = har;
            t.ExpectedLVar = var;
            // The plan distance is combined with the prism-to-instrument height difference to give
            // the expected slope distance.
            t.ExpectedHD = VectorTool.GetTwoCoordinateHD(ResultStation, t);
            t.ExpectedVD = t.Z + t.TargetHeight - ResultStation.Z - ResultStation.STATION_HIGHT;
            t.ExpectedSd = Math.Sqrt(t.ExpectedHD * t.ExpectedHD + t.ExpectedVD * t.ExpectedVD);
            t.ExpectedRHar = (har + 180).CastAzimuth();
            // Wrapping makes a zenith angle of 0 give a right reading of 0 rather than 360.
            t.ExpectedRVar = (360 - var).CastAzimuth();
        }

        #region 垂线偏差计算

        public static double GetCurvatureReftCorrection(double hdm ,double Rkm=6371, double K= 0.14)
        {
            // Combined curvature and refraction with R in km; hd=1000 m with the defaults gives
            // 0.86·1e6/12 742 000 ≈ 0.0675 m.
            return (1 - K) * (hdm * hdm) / (2 * Rkm * 1000);
        }

        public static double GetEarthCurvatureCorrection(double hdm, double Rkm = 6371)
        {
            // Curvature alone; hd=1000 m with R=6371 km gives about 0.0785 m.
            return (hdm * hdm) / (2 * Rkm * 1000);
        }

        /// <summary>
        /// 计算点到直线的距离
        /// </summary>
        /// <param name="xy">目标点</param>
        /// <param name="lineP1">直线第一点坐标(单位m)</param>
        /// <param name="lineP2">直线第二点坐标(单位m)</param>
        /// <param name="coordCenters">用于判断距离的正负，与目标点在直线同侧时为正，反之为负</param>
        /// <returns></returns>
        public static double GetDistanceToLine(double[] xy, double[] lineP1, double[] lineP2,double[] coordCenters)
        {
            // The perpendicular foot on the line is found first and the distance to it is
            // measured; the sign comes from the product of the point's and the reference centre's
            // offsets from that foot. A product of zero or less, including a point on the line,
            // gives the negative value.
            var proj = VectorTool.GetPointOnVectorProjection(new Coordinate(xy[0], xy[1]), new Coordinate(lineP1[0], lineP1[1]), new Coordinate(lineP2[0], lineP2[1]));
            var length = (new Coordinate(xy[0], xy[1]) -proj).GetLenght();
            var va1 = new Coordinate(xy[0], xy[1]) -proj;
            var va2 = new Coordinate(coordCenters[0], coordCenters[1]) -proj;
            var mixValue = va1 * va2;
            return mixValue > 0 ? length : -1 * length;
        }

        /// <summary>
        /// 此方法是将大地坐标转换为倾斜测量坐标
        /// </summary>
        /// <param name="cross">横断量值</param>
        /// <param name="len">纵断量值</param>
        /// <param name="har">方位角</param>
        /// <returns>返回两个量值，在同一方向下投影变换后的坐标,第一个值为E_Cross，第二个值为X_axis</returns>
        public static double[] GetInclineRefZeroAzimuth(double cross, double len, double har)
        {
            // Both inputs are divided by 60 and rotated by har; with har=0 the result is simply
            // [cross/60, len/60].
            var chang = cross / 60f;
            var kuan = len / 60f;
            var rad = har.DegToRad();
            var back1 = chang * Math.Cos(rad) + kuan * Math.Sin(rad);
            var back2 = kuan * Math.Cos(rad) - chang * Math.Sin(rad);
            return new double[] { back1, back2 };
        }

        #endregion

        /// <summary>
        /// 根据水平范围分区
        /// </summary>
        /// <param name="azimuths"></param>
        /// <param name="searchAreaCount"></param>
        /// <returns></returns>
        public static List<T> GetHorSearchArea<T>(IEnumerable<double> azimuths,int searchAreaCount) where T:BaseHorSearchArea,new()
        {
            // Max and Min throw on an empty sequence. If the spread exceeds 180° the set is taken
            // to cross north, and it starts from the smallest azimuth above 180.
            var areas = new List<T>();
            var maxAzimuth = azimuths.Max();
            var minAzimuth = azimuths.Min();

            if(maxAzimuth-minAzimuth>180)
            {
                minAzimuth = azimuths.Where(t=>t>180).Min();
            }

            double[] als_ = azimuths.ToArray();

            for (int i = 0; i < als_.Length; i++)
            {
                // Offsets from the start are split into equal slices; e.g. 350, 10 and 20 with 3
                // areas give offsets 0, 20 and 30 and areas 350–0, 0–10 and 10–20. A count of 0
                // yields an empty list.
                als_[i] = (als_[i] - minAzimuth).CastAzimuth();
            }
            
            maxAzimuth = als_.Max();

            double sa = maxAzimuth / searchAreaCount;

            for (int i = 0; i < searchAreaCount; i++)
            {
                var ori = i * sa;
                var end = (i + 1) * sa;
                
                var area = new T
                {
                    SearchEndAz =(end+minAzimuth).CastAzimuth(),
                    SearchStartAz=(ori+ minAzimuth).CastAzimuth()
                };

                areas.Add(area);
            }

            return areas;
        }

        /// <summary>
        /// 方位角是否在该范围内
        /// </summary>
        /// <param name="azimuth"></param>
        /// <returns></returns>
        public static bool IsCoverAzimuth<T>(this T area , double azimuth) where T:BaseHorSearchArea
        {
            // Measures both the azimuth and the area's end from the start, so areas crossing north
            // work; for area 350–0 the span is 10, so 355 (offset 5) is covered and 5 (offset 15)
            // is not.
            var temp = (azimuth - area.SearchStartAz).CastAzimuth();

            return temp >= 0 && temp <= (area.SearchEndAz - area.SearchStartAz).CastAzimuth();
        }

        /// <summary>
        /// 垂直范围分区
        /// </summary>
        /// <param name="searchAreaDefine"></param>
        /// <returns></returns>
        public static List<T> GetVerSearchAreas<T>(this SearchAreaDefine searchAreaDefine) where T:VerSearchArea,new()
        {
            // Splits the vertical range into equal slices, and each slice keeps a reference to its
            // defining object.
            var maxSearchVar = searchAreaDefine.SearchMaxVar;
            var minSearchVar = searchAreaDefine.SearchMinVar;
            var splitCount = searchAreaDefine.VerSplitCount;
            var sa = (maxSearchVar - minSearchVar) / splitCount;

            var areas = new List<T>();
            for (int i = 0; i < splitCount; i++)
            {
                double ori = minSearchVar + i * sa;
                double end = minSearchVar +(i+1) * sa;
                areas.Add(new T
                {
                     SearchMinVar=ori,
                     SearchMaxVar=end,
                     BelongSearchArea=searchAreaDefine
                });
            }

            return areas;
        }

        /// <summary>
        /// 转为坐标类型
        /// </summary>
        public static Coordinate ToCoordinate(ICoordinate coordinate)
        {
            return new Coordinate(coordinate.N, coordinate.E, coordinate.Z);
        }

        /// <summary>
        /// 根据目标角度基准位置和目标角度基准位置的方位角计算出望远镜的方位角
        /// </summary>
        /// <param name="targetHar"></param>
        /// <param name="targetAzimuth"></param>
        /// <param name="telescopeHar"></param>
        /// <returns></returns>
        public static double GetTelescopeAzimuth(double targetHar, double targetAzimuth,double telescopeHar)
        {
            // Applies the offset between the target's known azimuth and its reading to the
            // telescope reading; e.g. reading 30, azimuth 100 and telescope 300 give 370, which
            // wraps to 10.
            var dv = targetAzimuth - targetHar;
            return (telescopeHar + dv).CastAzimuth();
        }


        /// <summary>
        /// 计算方位值变动差
        /// </summary>
        /// <param name="currentAzimuth"></param>
        /// <param name="lastAzimuth"></param>
        /// <returns></returns>
        public static double GetdYaw(double currentAzimuth, double lastAzimuth)
        {
            // Current minus last, wrapped into ±180; e.g. 5 after 355 gives −350, which becomes
            // 10.
            var yaw = currentAzimuth - lastAzimuth;

            if (yaw < 0 && yaw < -180)
            {
                yaw+=360;
            }
            else if(yaw > 0 && yaw > 180)
            {
                yaw -= 360;
            }

            return yaw;
        }

        public static double SecToDeg(this double sec)
        {
            return sec / 3600;
        }

        /// <summary>
        /// 计算目标点角度误差引起的XY位置误差
        /// </summary>
        /// <param name="dis"></param>
        /// <param name="angleErrorSec">角度误差" 不需这里处理成弧度</param>
        /// <returns></returns>
        public static double CulPositionError(double dis,double angleErrorSec)
        {
            /*
                测量弦距计算公式，
                弧长= 经纬仪定向距离（单位米） * 角度误差" * pi/（180*60*60）
              */
            return angleErrorSec * dis * 1000 / errorDenominator;
        }
        #region 坡度误差计算
        /// <summary>
        /// 横滚角转左垂直角
        /// </summary>
        /// <param name="rollDeg">角度制横滚角</param>
        /// <returns></returns>
        public static double RollToLVar(this double rollDeg)
        {
            // A level line (roll 0) is zenith 90 on face left; face right is 270+roll, which
            // equals 360 minus the face-left value, matching GetLeftVar.
            return 90 - rollDeg;
        }
        /// <summary>
        /// 横滚角转右垂直角
        /// </summary>
        /// <param name="rollDeg">角度制横滚角</param>
        /// <returns></returns>
        public static double RollToRVar(this double rollDeg)
        {
            return 270+ rollDeg;
        }

        /// <summary>
        /// 左垂直角转为横滚角
        /// </summary>
        /// <param name="varDeg">角度制左垂直角</param>
        /// <returns></returns>
        public static double LVarToRoll(this double varDeg)
        {
            // Inverse of RollToLVar.
            return 90-varDeg;
        }

        /// <summary>
        /// 坡度转横滚角
        /// </summary>
        /// <param name="slopePercentage">百分比制横滚角</param>
        /// <returns></returns>
        public static double SlopeToRoll(this double slopePercentage)
        {
            // The percentage is a rise-over-run ratio times 100, so 100% gives 45°.
            var b= slopePercentage/ 100;
            return Math.Atan(b).RadToDeg();
        }

        /// <summary>
        /// 横滚角转坡度
        /// </summary>
        /// <param name="rollDeg">角度制横滚角</param>
        /// <returns></returns>
        public static double RollToSlopePercentage(this double rollDeg)
        {
            // Inverse of SlopeToRoll; near ±90° the value grows without bound.
            return Math.Tan(rollDeg.DegToRad())*100;
        }

        #endregion

        /// <summary>
        /// 检查方位角和给定的参考方位角是否一致，如果不一致则转180°
        /// </summary>
        /// <param name="azimuth"></param>
        /// <param name="referenceAzi"></param>
        /// <returns></returns>
        public static double CheckAzimuth(this double azimuth,double referenceAzi)
        {
            // Reverses the azimuth when it lies more than 90° from the reference; e.g. 200 against
            // 10 differs by 170, so it becomes 20.
            var dv = Math.Abs(GetdHar(azimuth, referenceAzi));
            if(dv>90)
            {
                azimuth = (azimuth + 180).CastAzimuth();
            }

            return azimuth;
        }
    }
}

/*
 * Converts between ellipsoidal geodetic coordinates, Earth-centred rectangular XYZ and
 * Gauss–Krüger plane coordinates. ToRectangularCoordinate and ToGeodeticCoordinate are a
 * closed-form forward and an iterative inverse between geodetic and XYZ. GaussCal and
 * GaussProjInvCal are the forward and inverse projection series about a central meridian, which
 * Getlongitude0 can pick from a longitude. The methods keep no state, take angles in degrees, and
 * describe the ellipsoid by semi-major axis a and flattening f, which default to the constants
 * here.
 */
using System;

namespace QuariLor.CoorConvert
{
    public static class GaussConvert
    {
        public const double a_WGS84 = 6378137.0;//椭球长半轴
        public const double f_WGS84 = 0.003352810664724998;//椭球扁率

        /// <summary>
        /// 大地转直角坐标
        /// </summary>
        /// <param name="L">经度</param>
        /// <param name="B">纬度</param>
        /// <param name="H">高</param>
        /// <param name="a"></param>
        /// <param name="f"></param>
        /// <returns>直角坐标（差分坐标，北天东顺序）</returns>
        public static double[] ToRectangularCoordinate(double L, double B, double H,
            double a = a_WGS84, double f = f_WGS84)
        {
            // n is the prime-vertical radius a / √(1 − e² sin²B), where e holds the squared
            // eccentricity. z uses n(1 − e²) because the polar axis is shorter. Example: L = 0, B
            // = 0, H = 0 gives [6378137, 0, 0]. The output order is X, Y, Z, with X toward
            // longitude 0 on the equator and Z toward the north pole.
            var degToRad = Math.PI / 180;
            var dLon = L * degToRad;
            var dLat = B * degToRad;

            //第一偏心率平方
            var e = 1 - (1 - f) * (1 - f);
            //卯酉圈曲率半径
            var v = Math.Sqrt(1 - e * Math.Sin(dLat) * Math.Sin(dLat));
            var n = a / v;

            var x = (n + H) * Math.Cos(dLat) * Math.Cos(dLon);
            var y = (n + H) * Math.Cos(dLat) * Math.Sin(dLon);
            var z = (n * (1 - e) + H) * Math.Sin(dLat);
            return new[] { x, y, z };
        }

        public static double[] GaussCal(double L, double B, double longitude0,
            double EPlusConstant = 500000,
            double a = a_WGS84, double f = f_WGS84)
        {
            // L reaches radianLongitude through North and B reaches radianLatitude through East,
            // both in degrees, as is longitude0.
            var North = L;
            var East = B;
            var result1 = 0.0;
            var result2 = 0.0;

            var degToRad = Math.PI / 180.0;
            longitude0 *= degToRad;
            var radianLatitude = East * degToRad;
            var radianLongitude = North * degToRad;

            var eccentricity2 = 2 * f - f * f;
            var eccentricityNextSquare = eccentricity2 / (1 - eccentricity2);
            var radiusOfCurvature = a / Math.Sqrt(1 - eccentricity2 * Math.Sin(radianLatitude) * Math.Sin(radianLatitude));

            var tSquare = Math.Tan(radianLatitude) * Math.Tan(radianLatitude);
            var ySquare = eccentricityNextSquare * Math.Cos(radianLatitude) * Math.Cos(radianLatitude);
            var l = (radianLongitude - longitude0) * Math.Cos(radianLatitude);
            // x is the meridian arc length from the equator to the latitude, a series in the
            // squared eccentricity up to the sin 6B term.
            var x = a * ((1 - eccentricity2 / 4 - 3 * eccentricity2 * eccentricity2 / 64 - 5 * eccentricity2 * eccentricity2 * eccentricity2 / 256) * radianLatitude
                - (3 * eccentricity2 / 8 + 3 * eccentricity2 * eccentricity2 / 32 + 45 * eccentricity2 * eccentricity2 * eccentricity2 / 1024) * Math.Sin(2 * radianLatitude)
                + (15 * eccentricity2 * eccentricity2 / 256 + 45 * eccentricity2 * eccentricity2 * eccentricity2 / 1024) * Math.Sin(4 * radianLatitude)
                - (35 * eccentricity2 * eccentricity2 * eccentricity2 / 3072) * Math.Sin(6 * radianLatitude));

            // result1 is the easting series in l = Δλ·cosB up to l⁵, and result2 is the northing:
            // the arc length plus terms up to l⁶. Only the easting gets EPlusConstant; the
            // northing offset stays 0. Example: a point on the central meridian at latitude 0
            // gives [EPlusConstant, 0], which is [500000, 0] by default.
            result1 = radiusOfCurvature * (l + (1 - tSquare + ySquare) * l * l * l / 6 + (5 - 18 * tSquare + tSquare * tSquare + 72 * ySquare - 58 * eccentricityNextSquare) * l * l * l * l * l / 120);
            result2 = x + radiusOfCurvature * Math.Tan(radianLatitude) * (l * l / 2 + (5 - tSquare + 9 * ySquare + 4 * ySquare * ySquare) * l * l * l * l / 24
                + (61 - 58 * tSquare + tSquare * tSquare + 600 * ySquare - 330 * eccentricityNextSquare) * l * l * l * l * l * l / 720);
            double e = EPlusConstant;
            double n = 0.0;

            result1 += e;
            result2 += n;

            // Returned as [easting, northing], while GaussProjInvCal takes its inputs in the order
            // (N, E).
            return new double[] { result1, result2 };
        }

        /// <summary>
        /// Returns the central meridian of the zone holding lon. 6-degree zones span 0-6, 6-12…
        /// and are centred on 3, 9, 15…; any other ZoneWide is treated as 3-degree, spanning 1.5
        /// either side of a multiple of 3. Examples: 121 gives 123 (6°) and 120 (3°); 117.5 gives
        /// 117 in both. The int cast truncates toward zero, so negative longitudes are not placed
        /// in their zone.
        /// </summary>
        public static double Getlongitude0(double lon, double ZoneWide = 3)
        {
            if (ZoneWide == 6)
            {
                int iAuxNum = (int)(lon / 6.0) + 1;
                return 6 * iAuxNum - 3;
            }
            else//(ZoneWide==3)
            {
                int iAuxNum = (int)((lon + 1.5) / 3.0);
                return 3 * iAuxNum;
            }
        }

        public static double[] GaussProjInvCal(double N, double E, double longitude0,
            double EPlusConstant = 500000,
            double a = a_WGS84, double f = f_WGS84)
        {
            int Zone = 0;
            double Easting;
            double e1, NorthingOffset;
            double x, y;
            double temp;
            double longitude, latitude;

            double degToRad = 0.0174532925199433;
            longitude0 *= degToRad;

            // Zone stays 0, so the false easting removed is just EPlusConstant and x is the
            // distance from the central meridian.
            Easting = Zone * 1000000L + EPlusConstant;
            NorthingOffset = 0;
            x = E - Easting;
            y = N - NorthingOffset;
            double eccentricity2 = 2 * f - f * f;
            e1 = (1.0 - Math.Sqrt(1 - eccentricity2)) / (1.0 + Math.Sqrt(1 - eccentricity2));

            var eccentricityNextSquare = eccentricity2 / (1 - eccentricity2);
            temp = y;
            // u is the rectifying latitude from northing y, and d is the footpoint latitude from a
            // series in e1. At d, v is the prime-vertical radius and e is the meridian radius a(1
            // − e²)/(1 − e² sin²d)^1.5.
            var u = temp / (a * (1 - eccentricity2 / 4 - 3 * eccentricity2 * eccentricity2 / 64 - 5 * eccentricity2 * eccentricity2 * eccentricity2 / 256));
            var d = u + (3 * e1 / 2 - 27 * e1 * e1 * e1 / 32) * Math.Sin(2 * u) + (21 * e1 * e1 / 16 - 55 * e1 * e1 * e1 * e1 / 32) * Math.Sin(4 * u)
                    + (151 * e1 * e1 * e1 / 96) * Math.Sin(6 * u) + (1097 * e1 * e1 * e1 * e1 / 512) * Math.Sin(8 * u);
            var y2 = eccentricityNextSquare * Math.Cos(d) * Math.Cos(d);
            var t2 = Math.Tan(d) * Math.Tan(d);
            var v = a / Math.Sqrt(1 - eccentricity2 * Math.Sin(d) * Math.Sin(d));
            var e = a * (1 - eccentricity2) / Math.Sqrt((1 - eccentricity2 * Math.Sin(d) * Math.Sin(d)) * (1 - eccentricity2 * Math.Sin(d) * Math.Sin(d)) * (1 - eccentricity2 * Math.Sin(d) * Math.Sin(d)));
            // D = x / v drives both series. Example: E = 500000 and N = 0 give x = 0 and u = d =
            // 0, so the result is [longitude0, 0].
            var D = x / v;
            longitude = longitude0 + (D - (1 + 2 * t2 + y2) * D * D * D / 6 + (5 - 2 * y2 + 28 * t2 - 3 * y2 * y2 + 8 * eccentricityNextSquare + 24 * t2 * t2) * D * D * D * D * D / 120) / Math.Cos(d);
            latitude = d - v * Math.Tan(d) / e * (D * D / 2 - (5 + 3 * t2 + 10 * y2 - 4 * y2 * y2 - 9 * eccentricityNextSquare) * D * D * D * D / 24
                    + (61 + 90 * t2 + 298 * y2 + 45 * t2 * t2 - 256 * eccentricityNextSquare - 3 * y2 * y2) * D * D * D * D * D * D / 720);
            var longititudeDegree = longitude / degToRad;
            var latitudeDegree = latitude / degToRad;
            // Returned as [longitude, latitude] in degrees, longitude first even though the inputs
            // come northing first.
            return new[] { longititudeDegree, latitudeDegree };
        }

        /// <summary>
        /// 直角转大地
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        /// <param name="a"></param>
        /// <param name="f"></param>
        /// <returns>顺序为经纬度高程</returns>
        public static double[] ToGeodeticCoordinate(double X, double Y, double Z,
            double a = a_WGS84, double f = f_WGS84)
        {
            // precision (−1e-7 rad) is the starting latitude guess and the height starts at 1.
            // Each pass recomputes n from the current latitude and gets a new latitude from Z(n +
            // h) / (p(n(1 − e²) + h)), with p = √(X² + Y²). It then sets the height to Z /
            // sin(latitude) − n(1 − e²), and the loop stops once the latitude moves by no more
            // than 1e-9 rad.
            var precision = -0.0000001;
            var longitude = Math.Atan(Y / X);
            var ellipsoidHeight = 1.0;

            //第一偏心率平方
            var e = 1 - (1 - f) * (1 - f);
            var curLati = precision;
            var preLati = precision;
            do
            {
                preLati = curLati;
                var v = Math.Sqrt(1 - e * Math.Sin(curLati) * Math.Sin(curLati));
                var n = a / v;
                curLati = Math.Atan(Z * (n + ellipsoidHeight) / (Math.Sqrt(X * X + Y * Y) * (n * (1 - e) + ellipsoidHeight)));
                ellipsoidHeight = (Z / Math.Sin(curLati)) - n * (1 - e);
            } while (Math.Abs(preLati - curLati) > 1.0e-9); //精度 
            // Atan returns −90° to 90°, and adding π to negative values puts the longitude in the
            // 0° to 180° range.
            if (longitude < 0)
                longitude = longitude + Math.PI;

            return new[] { longitude / Math.PI * 180, curLati / Math.PI * 180, ellipsoidHeight };
        }
    }
}

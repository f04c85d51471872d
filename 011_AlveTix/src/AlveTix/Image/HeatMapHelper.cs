/*
 * Renders a heat map bitmap from sampled points that carry values. HeatMap builds a screen
 * converter around the points and stores their screen bounding box in minX to maxY, which every
 * per-pixel step reads; it also fits a surface unless SurfaceParmeter is already set. It then
 * samples and clamps the surface at each pixel, normalises the values, maps them to colours, blurs
 * RGB with a 3×3 box, makes pixels outside a padded rectangle transparent, copies the result into
 * the bitmap and draws a sign marker and name for each point on top. Positive and negative values
 * get separate colour ramps unless IsSeparatePosNag is false, in which case one merged ramp is
 * used. XYPoint carries each sample's position, name and value.
 */
using QuariLor;
using QuariLor.CoorConvert;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using QuariLor.MultiFittor;
using QuariLor.Statistics;

namespace AlveTix.Image
{
    /// <summary>
    /// 热力图客户端。默认情况下，
    /// 不会显示图中没有颜色，以及负值是蓝绿红的图形。
    /// </summary>
    public class HeatMapHelper
    {

        /// <summary>
        /// 数值拟合
        /// </summary>
        public ISurfaceParmeter SurfaceParmeter { get; set; }

        private double minPositiveValue = 0;
        /// <summary>
        /// 颜色阈值的小值
        /// </summary>
        public double MinPositiveValue
        {
            get { return minPositiveValue; }
            set
            {
               // Only the magnitude is kept, and the negative band is mirrored: setting -5 stores
               // 5 and sets MaxNegaviteValue to -5, so in separate mode non-positive values are
               // clamped to at most -5.
               minPositiveValue =Math.Abs(value);
               MaxNegaviteValue = minPositiveValue * -1;
            }
        }

        private double maxPositiveValue = double.MaxValue;
        /// <summary>
        /// 颜色阈值的大值
        /// </summary>
        public double MaxPositiveValue
        {
            get { return maxPositiveValue; }
            set
            {
                // The upper bound is mirrored into MinNegaviteValue in the same way; the default
                // double.MaxValue leaves values effectively unclamped.
                maxPositiveValue =Math.Abs(value);
                MinNegaviteValue = maxPositiveValue * -1;
            }
        }

        /// <summary>
        /// 负颜色阈值的小值
        /// </summary>
        private double MinNegaviteValue { get; set; } = double.MinValue;

        /// <summary>
        /// 负颜色阈值的大值
        /// </summary>
        private double MaxNegaviteValue { get; set; } = 0;

        /// <summary>
        /// 是否要分别处理正负。
        /// isSeparatePosNag=true，则
        /// 最小，最大值分别对正负值映射。
        /// </summary>
        public bool IsSeparatePosNag { get; set; } = true;

        /// <summary>
        /// 是否忽略msk范围外的计算值
        /// </summary>
        public bool IsIgnoreOutRange { get; set; } = true;

        /// <summary>
        /// Screen bounding box of the points, set at the start of HeatMap; when IsIgnoreOutRange is
        /// true, pixels outside it are skipped, so the private steps only give meaningful results
        /// after HeatMap has set these.
        /// </summary>
        private int minX { get; set; }
        private int minY { get; set; }
        private int maxX { get; set; }
        private int maxY { get; set; }

        /// <summary>
        /// 生成热力图
        /// </summary>
        /// <param name="points">采样点</param>
        /// <param name="width">图像宽度</param>
        /// <param name="height">图像高度</param>
        /// <param name="converter">空间转换工具</param>
        /// <param name="unitRadius">单位有效半径</param>
        /// <returns>热力图</returns>
        public Bitmap HeatMap(List<XYPoint> points, double width, double height, out ScreenMapParmeties converter,double unitRadius = 2)
        {
            ///初始化转换器
            converter = InitialConverter(width, height, points);

            // Min and Max are taken per axis, so an empty point list throws; the converted corners
            // are reordered with Math.Min and Math.Max so the box is valid whichever way each
            // screen axis runs.
            double[] startScranPoint = converter.GetScreenPoint(points.Min(t => t.X), points.Min(t => t.Y));
            double[] endScranPoint = converter.GetScreenPoint(points.Max(t => t.X), points.Max(t => t.Y));
            minX = (int)Math.Min(startScranPoint[0], endScranPoint[0]);
            maxX = (int)Math.Max(startScranPoint[0], endScranPoint[0]);
            minY = (int)Math.Min(startScranPoint[1], endScranPoint[1]);
            maxY = (int)Math.Max(startScranPoint[1], endScranPoint[1]);

            // A 32-bit ARGB format lets trimmed pixels become fully transparent.
            Bitmap bitmap = new Bitmap((int)width, (int)height, PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);

            ///拟合得到计算需要使用的函数
            if (SurfaceParmeter == null)
            {
                // The fitted surface is kept in SurfaceParmeter, so later calls reuse it even for
                // different points until it is set back to null; each sample's Value becomes its
                // Z.
                EffectRadiusSumFittor fittor = new EffectRadiusSumFittor() { UnitEffectiveRadius = unitRadius };
                fittor.SamplePoints = points.Select(t => new Coordinate(t) { Z = t.Value }).ToList().Cast<ICoordinate>().ToList();
                fittor.Initial();
                SurfaceParmeter = fittor;
            }
            ///预先设置背景图颜色
            graphics.Clear(safeBg);
            // SetBitmap later assigns every pixel, so this background does not survive into the
            // finished image.
            graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            ///1 给图像的像素点赋值，并根据值设置像素点RGB值
            double[,,] pixels = SetPixelPColorsByValue(converter, bitmap.Width, bitmap.Height);
            ///2 模糊化图像
            pixels = Blur(bitmap.Width, bitmap.Height, pixels, 3);
            ///3 修剪图像，修剪区域外的图像设置为透明
            pixels = Trimming(points, converter, pixels, bitmap.Width, bitmap.Height);
            ///4 生成位图
            SetBitmap(pixels, bitmap, safeBg);

            ///画点和文字
            DrawPoints(points, converter,graphics);
            // Exceptions from Save are swallowed, the graphics object is disposed either way, and
            // the returned bitmap belongs to the caller.
            try { graphics.Save(); } catch { }
            finally { graphics.Dispose(); }
            return bitmap;
        }

        /// <summary>
        /// 构建颜色区域划分
        /// </summary>
        public Color[] PositiveColors { get { return positiveColors; } }
        /// <summary>
        /// Both getters return the palette arrays themselves, so changing their elements changes
        /// later renders.
        /// </summary>
        public Color[] NegativeColors { get { return negativeColors; } }

        /// <summary>
        ///根据值给像素点设置颜色
        /// </summary>
        /// <param name="converter">空间转换工具</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>设置好像素点值的数组</returns>
        private double[,,] SetPixelPColorsByValue(ScreenMapParmeties converter, int width, int height)
        {
            /// 给每个像素点设置值
            double[,] alphas = SetPixelWeight(converter, width, height);
            /// 设置颜色值
            Color[] negativeColor = NegativeColors;
            Color[] positiveColor = PositiveColors;
            // This flag chooses both the normalisation and the palette: separate ranges and
            // palettes for each sign, or one range over a merged ramp.
            if (IsSeparatePosNag)
            {
                normalize(width, height, alphas);
                ///放在这儿会因 positiveColor，  negativeColor引用被重置位置发生变动
                negativeColor = NegativeColors;
                positiveColor = PositiveColors;
            }
            else
            {
                normalize2(width, height, alphas);
                ///合并正负数的颜色
                List<Color> lc = new List<Color>(negativeColor.Length + positiveColor.Length - 1);
                // The merged ramp runs from the last negative colour down to index 1, then through
                // all positive colours; negative index 0 has the same value as the positive base
                // colour, so it is left out, giving seven entries from DeepPink through Blue, the
                // base colour and Yellow to Red.
                for (int i = NegativeColors.Length - 1; i > 0; i--)
                {
                    lc.Add(NegativeColors[i]);
                }
                lc.AddRange(PositiveColors);
                positiveColor = lc.ToArray();
            }
            // Indexed [x, y, channel] with channels A, R, G, B; pixels that are never assigned
            // stay all zero.
            double[,,] pPColors = new double[width, height, 4];
            // The flat-colour threshold comes from the four positive colours, 0.25, in both modes;
            // one RGB buffer is reused for every pixel and overwritten by GetRgb.
            double d = 1.0 / PositiveColors.Length;
            double[] rgbBuffer = new double[3];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        // Outside the box the pixel stays all zero, which SetBitmap turns into
                        // fully transparent black.
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            alphas[i, j] = 0;
                            continue;
                        }
                    }
                    double alpha = alphas[i, j];
                    // Values within the threshold of zero get the first palette entry with its own
                    // alpha, which in merged mode is DeepPink; all others get full opacity and an
                    // interpolated colour from GetRgb.
                    if (Math.Abs(alpha) <= d)
                    {
                        pPColors[i, j, 0] = positiveColor[0].A;
                        pPColors[i, j, 1] = positiveColor[0].R;
                        pPColors[i, j, 2] = positiveColor[0].G;
                        pPColors[i, j, 3] = positiveColor[0].B;
                    }
                    else
                    {
                        GetRgb(alpha, negativeColor, positiveColor, ref rgbBuffer);
                        pPColors[i, j, 0] = 255;
                        pPColors[i, j, 1] = rgbBuffer[0];
                        pPColors[i, j, 2] = rgbBuffer[1];
                        pPColors[i, j, 3] = rgbBuffer[2];
                    }
                }
            }
            return pPColors;
        }

        private Color[] positiveColors = new Color[]
            {
                Color.FromArgb(39,255,114),
                Color.GreenYellow,
                Color.Yellow,
                Color.Red
            };
        private Color[] negativeColors = new Color[]
            {
                Color.FromArgb(39,255,114),
                Color.FromArgb(42,255,172),
                Color.Blue,
                Color.DeepPink
            };

        /// <summary>
        /// Progress callback receiving the total pixel count and the number of pixels done so far.
        /// </summary>
        public Action<int, int> OnProcessChanged { get; set; }

        /// <summary>
        /// 设置像素点值
        /// </summary>
        /// <param name="converter"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        [Description("设置像素值")]
        private double[,] SetPixelWeight(ScreenMapParmeties converter, int width, int height)
        {
            // Pixels skipped outside the box keep the array default of 0.
            double[,] weigths = new double[width, height];
            int total = width * height;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            weigths[i, j] = 0;
                            continue;
                        }
                    }
                    // Each pixel inside the box is converted back to map coordinates and the
                    // fitted surface is sampled there.
                    double[] pPoint = converter.GetMapPoint(i, j);
                    double w = SurfaceParmeter.GetZValue(pPoint[0], pPoint[1], 0);
                    weigths[i, j] = w;
                }
                // Reported after each column as the pixels before that column, so the last report
                // inside the loop is one column short of the total; the (1, 1) call after the loop
                // signals completion.
                OnProcessChanged?.Invoke(total, i * height);
            }
            OnProcessChanged?.Invoke(1, 1);
            //此时的麻烦就在于，w过大，和w过小会导致颜色设置出现错误，产生本不应该出现的白斑。
            if (IsSeparatePosNag)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // In separate mode positive values are clamped to [MinPositiveValue,
                        // MaxPositiveValue] and zero or negative ones to [MinNegaviteValue,
                        // MaxNegaviteValue]; with MinPositiveValue 2 a zero, including pixels
                        // outside the box, becomes -2.
                        double nValue = weigths[i, j];
                        if (nValue > 0)
                        {
                            if (nValue < MinPositiveValue)
                            {
                                nValue = MinPositiveValue;
                            }
                            if (nValue > MaxPositiveValue)
                            {
                                nValue = MaxPositiveValue;
                            }
                        }
                        else
                        {
                            if (nValue < MinNegaviteValue)
                            {
                                nValue = MinNegaviteValue;
                            }
                            if (nValue > MaxNegaviteValue)
                            {
                                nValue = MaxNegaviteValue;
                            }
                        }
                        weigths[i, j] = nValue;
                    }
                }
            }
            else
            {
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // Without separation only the outer bounds apply, so values stay within
                        // [-MaxPositiveValue, MaxPositiveValue].
                        double nValue = weigths[i, j];
                        if (nValue < MinNegaviteValue)
                        {
                            nValue = MinNegaviteValue;
                        }
                        if (nValue > MaxPositiveValue)
                        {
                            nValue = MaxPositiveValue;
                        }
                        weigths[i, j] = nValue;
                    }
                }
            }
            return weigths;
        }

        /// <summary>
        /// val是归一化的值，ranges是例如[0, 0.25, 0.55, 0.85, 1]，分档次，colors的数量，比ranges元素个数少1
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="negativeColors"></param>
        /// <param name="positiveColors"></param>
        /// <param name="rgb"></param>
        [Description("val是归一化的值，ranges是例如[0, 0.25, 0.55, 0.85, 1]，分档次，colors的数量，比ranges元素个数少1,")]
        public static void GetRgb(double alpha, Color[] negativeColors, Color[] positiveColors, ref double[] rgb)
        {
            // The palette splits [0, 1] into as many bands as it has colours, d = 1 / length, and
            // index = floor(alpha / d) - 1; any magnitude below 2d therefore gives index 0 or less
            // and the flat positive base colour, even for negative input.
            Color startFore = positiveColors[0];
            int index = 0;
            double d = 0;
            bool isPositive= alpha >= 0;
            if (isPositive)
            {
                d = 1.0 /positiveColors.Length;
                index = (int)Math.Floor(alpha / d) - 1;
            }
            else
            {
                // Negative values are mirrored to positive and use the negative palette, so -0.6
                // with four colours lands between (42,255,172) and Blue.
                alpha  = -1 * alpha;
                d = 1.0 / negativeColors.Length;
                index = (int)Math.Floor(alpha / d) - 1;
            }

            Color endFore;
            if (index <= 0)
            {
                endFore= startFore = positiveColors[0];
            }
            else if (isPositive)
            {
                // Example with four positive colours: alpha 0.6 gives floor(2.4) - 1 = 1, so
                // endFore is GreenYellow and startFore is Yellow; at the last index both ends are
                // the last colour.
                endFore = positiveColors[index];
                if (index + 1 < positiveColors.Length)
                {
                    startFore = positiveColors[index + 1];
                }
                else
                {
                    startFore = positiveColors[index];
                }
            }
            else
            {
                endFore = negativeColors[index];
                if (index + 1 < negativeColors.Length)
                {
                    startFore = negativeColors[index + 1];
                }
                else
                {
                    startFore = negativeColors[index];
                }
            }

            // Each channel moves from endFore toward startFore by the fraction p / d of their
            // difference.
            int rDiff = startFore.R - endFore.R;
            int gDiff = startFore.G - endFore.G;
            int bDiff = startFore.B - endFore.B;
            double rStep = rDiff / d;
            double gStep = gDiff / d;
            double bStep = bDiff / d;

            // For alpha 0.6, p = 0.6 - 0.5 = 0.1, so each channel is endFore plus 0.4 of the
            // difference; at alpha 1, p is 0 and the result is pure Red.
            var p = alpha - (d * (index + 1));
            rgb[0] = endFore.R + (rStep * p);
            rgb[1] = endFore.G + (gStep * p);
            rgb[2] = endFore.B + (bStep * p);
        }

        /// <summary>
        /// 将得到的值进行归一化，缩放到（0，1）。
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alphas"></param>
        private void normalize(int width, int height, double[,] alphas)
        {
            // When ranges are gathered, zero counts as non-positive, and pixels outside the box
            // are reset to 0 first.
            double maxPositive = double.MinValue;
            double minPositive = double.MaxValue;
            double maxNegavite = double.MinValue;
            double minNegavite = double.MaxValue;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            alphas[i, j] = 0;
                            continue;
                        }
                    }
                    double alpha = alphas[i, j];
                    if (alpha > 0)
                    {
                        if (maxPositive < alpha)
                        {
                            maxPositive = alpha;
                        }
                        if (minPositive > alpha)
                        {
                            minPositive = alpha;
                        }
                    }
                    else
                    {
                        if (maxNegavite < alpha)
                        {
                            maxNegavite = alpha;
                        }
                        if (minNegavite > alpha)
                        {
                            minNegavite = alpha;
                        }
                    }
                }
            }
            // Each sign gets its own range: with positives from 2 to 10, 6 maps to 0.5, the
            // smallest positive to 0 and the largest to 1; a zero span is replaced by 1, so a
            // single value maps to 0.
            double diffPositive = maxPositive - minPositive;
            double diffnegavite = maxNegavite - minNegavite;

            if(diffPositive == 0)
            {
                diffPositive = 1; 
            }
            if (diffnegavite == 0)
            {
                diffnegavite = 1;
            }
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            alphas[i, j] = 0;
                            continue;
                        }
                    }
                    double orginalAlpha = alphas[i, j];
                    // Exact zeros stay 0; with negatives from -8 to -2, -5 becomes (-5 - (-2)) / 6
                    // = -0.5.
                    if (orginalAlpha == 0)
                    {
                        continue;
                    }
                    if (orginalAlpha > 0)
                    {
                        orginalAlpha = (orginalAlpha - minPositive) / diffPositive;
                    }
                    else
                    {
                        // Negative values end up in [-1, 0] here, so later steps use the
                        // negative colours for them.
                        orginalAlpha = (orginalAlpha - maxNegavite) / diffnegavite;
                    }
                    alphas[i, j] = orginalAlpha;
                }
            }
        }

        /// <summary>
        /// 将得到的值进行归一化，缩放到（0，1）。
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alphas"></param>
        private void normalize2(int width, int height, double[,] alphas)
        {
            // One range over all in-box values maps the minimum to 0 and the maximum to 1; with
            // values from -4 to 6, 1 becomes 0.5.
            double max = double.MinValue;
            double min = double.MaxValue;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            alphas[i, j] = 0;
                            continue;
                        }
                    }
                    double alpha = alphas[i, j];
                    if (max < alpha)
                    {
                        max = alpha;
                    }
                    if (min > alpha)
                    {
                        min = alpha;
                    }
                }
            }
            // When every value is equal, using 1 avoids division by zero, and every value maps
            // to 0.
            double diff = max - min;
            if (diff == 0)
            {
                diff = 1;
            }
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (IsIgnoreOutRange)
                    {
                        if (i < minX || i > maxX || j < minY || j > maxY)
                        {
                            alphas[i, j] = 0;
                            continue;
                        }
                    }
                    double orginalAlpha = alphas[i, j];
                    // Every in-box value, zeros included, is shifted by the minimum, so no
                    // negative results remain.
                    orginalAlpha = (orginalAlpha - min) / diff;
                    alphas[i, j] = orginalAlpha;
                }
            }
        }

        /// <summary>
        /// 对结果进行模糊化
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="pixels"></param>
        /// <param name="kSize"></param>
        /// <returns></returns>
        private static double[,,] Blur(int width, int height, double[,,] pixels, int kSize)
        {
            // Starts as a full copy, so a border half a kernel wide keeps its original colours.
            double[,,] result = new double[width, height, 4];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    result[i, j, 0] = pixels[i, j, 0];
                    result[i, j, 1] = pixels[i, j, 1];
                    result[i, j, 2] = pixels[i, j, 2];
                    result[i, j, 3] = pixels[i, j, 3];
                }
            }
            // For kSize 3, half is 1 and each interior pixel gets the mean of its 3×3
            // neighbourhood for R, G and B.
            int half = kSize / 2;
            int fullSize = kSize * kSize;
            for (int i = half; i < width - half; i++)
            {
                for (int j = half; j < height - half; j++)
                {
                    double a = 0;
                    double r = 0;
                    double g = 0;
                    double b = 0;
                    for (int ki = i - half; ki <= i + half; ki++)
                    {
                        for (int kj = j - half; kj <= j + half; kj++)
                        {
                            a += pixels[ki, kj, 0];
                            r += pixels[ki, kj, 1];
                            g += pixels[ki, kj, 2];
                            b += pixels[ki, kj, 3];
                        }
                    }
                    // The alpha channel keeps its copied value; only the colour channels are
                    // averaged.
                    result[i, j, 1] = r / fullSize;
                    result[i, j, 2] = g / fullSize;
                    result[i, j, 3] = b / fullSize;
                }
            }
            return result;
        }

        /// <summary>
        /// 对结果进行修剪。
        /// </summary>
        /// <param name="points"></param>
        /// <param name="converter"></param>
        /// <param name="pixels"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private double[,,] Trimming(List<XYPoint> points, ScreenMapParmeties converter, double[,,] pixels, int width, int height)
        {
            // Works on a copy, so the input array is left unchanged.
            double[,,] result = new double[width, height, 4];
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    //先复制pixels
                    result[i, j, 0] = pixels[i, j, 0];
                    result[i, j, 1] = pixels[i, j, 1];
                    result[i, j, 2] = pixels[i, j, 2];
                    result[i, j, 3] = pixels[i, j, 3];
                }
            }
            var minx = double.MaxValue;
            var miny = double.MaxValue;
            var maxx = double.MinValue;
            var maxy = double.MinValue;
            //求点区域
            foreach (var item in points)
            {
                // The rectangle starts as the screen bounds of the points.
                var temp = converter.GetScreenPoint(item.X, item.Y);
                var x = temp[0];
                var y = temp[1];
                if (x < minx)
                    minx = x;
                if (y < miny)
                    miny = y;
                if (x > maxx)
                    maxx = x;
                if (y > maxy)
                    maxy = y;

            }
            //给矩形区域增加范围
            var len = converter.GetScreenLenght(MapPadding / 2);
            // It is then widened on every side by the screen length of half of MapPadding.
            minx -= len;
            miny -= len;
            maxx += len;
            maxy += len;
            //求包含上面不为零的颜色区域，扩大矩阵范围
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Pixels that pass the base-colour comparison are skipped; any other pixel
                    // outside the rectangle widens it to include that pixel.
                    var r = result[i, j, 1];
                    var g = result[i, j, 2];
                    var b = result[i, j, 3];
                    if (r == positiveColors[0].R || g == positiveColors[0].B || b == positiveColors[0].B)
                        continue;
                    if (i < minx)
                        minx = i;
                    if (j < miny)
                        miny = j;
                    if (i > maxx)
                        maxx = i;
                    if (j > maxy)
                        maxy = j;
                }
            }
            //区域外设置为透明
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // Only pixels strictly inside the rectangle keep their colour; pixels on or
                    // beyond its edges are set to all zero, which is fully transparent.
                    if (i > minx && j > miny && i < maxx && j < maxy)
                        continue;
                    result[i, j, 0] = 0;
                    result[i, j, 1] = 0;
                    result[i, j, 2] = 0;
                    result[i, j, 3] = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Same ARGB as the first entry of both palettes; HeatMap clears the canvas with it.
        /// </summary>
        private Color safeBg = Color.FromArgb(39, 255, 114);

        /// <summary>
        /// 设置底图
        /// </summary>
        /// <param name="pixels">
        /// 长度为4的各个数值，分别表示a，r，g，b。
        /// </param>
        /// <param name="bitmap"></param>
        /// <param name="bg"></param>
        private static void SetBitmap(double[,,] pixels, Bitmap bitmap, Color bg)
        {
            for (int i = 0; i < bitmap.Width; i++)
            {
                for (int j = 0; j < bitmap.Height; j++)
                {
                    // Each channel is truncated to int and then clamped to 0–255, so 255.7 becomes
                    // 255 and -3.2 becomes 0.
                    int a = cast((int)pixels[i, j, 0]);
                    int r = cast((int)pixels[i, j, 1]);
                    int g = cast((int)pixels[i, j, 2]);
                    int b = cast((int)pixels[i, j, 3]);
                    Color color = Color.FromArgb(a, r, g, b);
                    bitmap.SetPixel(i, j, color);
                }
            }
        }

        /// <summary>
        /// 初始化转换器
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        private ScreenMapParmeties InitialConverter(double width, double height, List<XYPoint> points)
        {
            // Initial and ZoomCenter get the bitmap size minus MapPadding, and OnMove gets half
            // the padding; with width 800 and padding 50 these are 750 and 25.
            double padd = MapPadding;
            ScreenMapParmeties cv = new ScreenMapParmeties(120);
            cv.Initial(points, width - padd, height - padd, 0);
            cv.ZoomCenter(points, width - padd, height - padd);
            cv.OnMove(padd / 2, padd / 2);
            return cv;
        }

        /// <summary>
        /// 画点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="converter"></param>
        /// <param name="graphics"></param>
        private void DrawPoints(List<XYPoint> points, ScreenMapParmeties converter, Graphics graphics)
        {
            // The marker size is computed in map units from the point positions and converted to a
            // screen length.
            double pointRadius = VectorTool.GetFittestPointSize(points.Select(t => new XY() { X = t.X, Y = t.Y }).ToArray(), null);
            double pSize = converter.GetScreenLenght(pointRadius);
            // Sizes above 20 pixels are capped, so text stays small on sparse layouts.
            if(pSize>20)
            {
                pSize = 20;
            }
            //创建笔
            Pen p = new Pen(new SolidBrush(Color.Purple))
            {
                Width = 1
            };
            foreach (var item in points)
            {
                double[] temp = converter.GetScreenPoint(item.X, item.Y);
                var x = (float)(temp[0]);
                var y = (float)(temp[1]);
                if (DrawPointPosition)
                {
                    // Values above zero get "+" and zero or negative values get "-", drawn at
                    // twice the marker size and offset up and left by it.
                    graphics.DrawString(item.Value>0?"+":"-", new Font("YouYuan", (float)pSize * 2), new SolidBrush(Color.Purple), (int)(x - pSize), (int)(y - pSize));
                }
                if (DrawPointName)
                {
                    // Names are drawn in white at the marker size, to the upper right of the
                    // point.
                    graphics.DrawString(item.PointName, new Font("YouYuan", (float)pSize), new SolidBrush(Color.White), x + (int)pSize, y - (int)pSize);
                }
            }
            p.Dispose();
        }

        /// <summary>
        /// 是否绘制文字
        /// </summary>
        public bool DrawPointName { get; set; } = true;

        /// <summary>
        /// 是否绘制点的位置
        /// </summary>
        public bool DrawPointPosition { get; set; } = true;

        /// <summary>
        /// 地图四周留白
        /// </summary>
        public double MapPadding { get; set; } = 50;

        /// <summary>
        /// Clamps a channel to 0–255, so 300 becomes 255 and -5 becomes 0.
        /// </summary>
        private static int cast(int value)
        {
            if (value > 255)
            {
                return 255;
            }
            else if (value < 0)
            {
                return 0;
            }
            else
            {
                return value;
            }
        }
        /// <summary>
        /// The double overload clamps first and then truncates, so 12.9 becomes 12.
        /// </summary>
        private static int cast(double value)
        {
            if (value > 255)
            {
                return 255;
            }
            else if (value < 0)
            {
                return 0;
            }
            else
            {
                return (int)value;
            }
        }
    }

    /// <summary>
    /// 点
    /// </summary>
    public class XYPoint : IXY
    {
        /// <summary>
        /// 点位ID
        /// </summary>
        public long ID { get; set; }
        /// <summary>
        /// 点的坐标X
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// 点的坐标Y
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// 点名字称
        /// </summary>
        public string PointName { get; set; }

        /// <summary>
        /// 点的值
        /// </summary>
        public double Value { get; set; }
    }
}

/*
 * Renders scattered points that carry values as a heat map bitmap. HeatMap builds a screen
 * converter and fits a surface over the values, and SetPixelWeight samples that surface at every
 * pixel and clamps the result. The samples are then normalised, turned into ARGB through colour
 * bands (SetPixelPColorsByValue with GetRgb), box-blurred, cleared outside a box around the points
 * and written to the bitmap, and markers and names are drawn last. The pixel box of the points is
 * kept in minX to maxY for the per-pixel stages; with IsIgnoreOutRange, each stage treats pixels
 * outside it as zero. The fitted surface stays in SurfaceParmeter and is reused by later calls.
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

namespace AlveTix.Image
{
    /// <summary>
    /// 热力图创建工具
    /// <para>一个点，X、Y，还关联一个值</para>
    /// </summary>
    public class HeatMapHelper
    {
        /// <summary>
        /// 插值器。
        /// <para>提供插值器时，以插值器为准，不需要再使用points初始化</para>
        /// </summary>
        public ISurfaceParmeter SurfaceParmeter { get; set; }

        /// <summary>
        /// Setting the smallest positive value also sets the largest negative one to its mirror.
        /// For example, assigning −2 stores 2 and makes −2 the upper bound for negative samples.
        /// </summary>
        public double MinPositiveValue
        {
            get { return minPositiveValue; }
            set
            {
                minPositiveValue = Math.Abs(value);
                MaxNegaviteValue = minPositiveValue * -1;
            }
        }
        /// <summary>
        /// Likewise, the largest positive value mirrors the smallest negative one: 100 gives a
        /// clamping range of −100 to 100.
        /// </summary>
        public double MaxPositiveValue
        {
            get { return maxPositiveValue; }
            set
            {
                maxPositiveValue = Math.Abs(value);
                MinNegaviteValue = maxPositiveValue * -1;
            }
        }
        /// <summary>
        /// Pixel bounding box of the points. HeatMap fills it and the per-pixel stages read it, so
        /// those stages rely on HeatMap having set it first.
        /// </summary>
        int minX { get; set; }
        int minY { get; set; }
        int maxX { get; set; }
        int maxY { get; set; }

        /// <summary>
        /// 创建Png图片
        /// </summary>
        /// <param name="points"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="converter"></param>
        /// <param name="unitRadius"></param>
        public Bitmap HeatMap(List<XYPoint> points, double width, double height, out ScreenMapParmeties converter, double unitRadius = 2)
        {
            // The converter is also handed back through out, so callers can map their own
            // coordinates onto the returned image.
            converter = InitialConverter(width, height, points);

            // An empty point list throws here, because Enumerable.Min needs at least one element.
            double[] min = converter.GetScreenPoint(points.Min(t => t.X), points.Min(t => t.Y));
            double[] max = converter.GetScreenPoint(points.Max(t => t.X), points.Max(t => t.Y));
            // Min and max are taken across both converted corners, so the box stays ordered even
            // if the conversion reverses an axis.
            minX = (int)Math.Min(min[0], max[0]);
            maxX = (int)Math.Max(min[0], max[0]);
            minY = (int)Math.Min(min[1], max[1]);
            maxY = (int)Math.Max(min[1], max[1]);

            //画笔
            Bitmap bitmap = new Bitmap((int)width, (int)height, PixelFormat.Format32bppArgb);
            // This Graphics is used only to clear the image and to draw the markers; pixel colours
            // are written directly by SetBitmap.
            Graphics graphic = Graphics.FromImage(bitmap);

            // A surface is fitted only when none is set. Once fitted, it stays, so later calls
            // with other points keep sampling it until SurfaceParmeter is set back to null.
            if (SurfaceParmeter == null)
            {
                // Each point becomes a sample whose Z is its Value, with unitRadius (2 by default)
                // as the fitter's effective radius.
                EffectRadiusSumFittor fittor = new EffectRadiusSumFittor()
                {
                    UnitEffectiveRadius = unitRadius,
                    SamplePoints = points.Select(t => new Coordinate(t) { Z = t.Value }).ToList<ICoordinate>()
                };
                fittor.Initial();
                SurfaceParmeter = fittor;
            }

            //将背景色 设置为安全等级最高的颜色
            graphic.Clear(safeBg);
            graphic.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
            //按每个点出现概率设置颜色,生成色块区域
            double[,,] pColors = SetPixelPColorsByValue(converter, bitmap.Width, bitmap.Height);

            //对像素进行模糊处理,参数为自定义,平滑结果
            pColors = Blur(bitmap.Width, bitmap.Height, pColors, 3);

            // 去除色块多余边缘,让色块紧紧环绕着点
            pColors = Trimming(points, converter, pColors, bitmap.Width, bitmap.Height);

            //将像素的A,R,G,B写入图片
            SetBitmap(pColors, bitmap, safeBg);

            //写入
            DrawPoints(points, converter, graphic);

            // Markers are drawn after SetBitmap because SetBitmap overwrites every pixel. Errors
            // from Graphics.Save are ignored, the Graphics is disposed in every case, and the
            // returned bitmap belongs to the caller.
            try
            {
                graphic.Save();
            }
            catch { }
            finally
            {
                graphic.Dispose();
            }

            return bitmap;
        }

        /// <summary>
        /// Both properties return the internal arrays themselves, so changing an element changes
        /// later renders.
        /// </summary>
        public Color[] PositiveColors { get { return positiveColors; } }

        public Color[] NegativeColors { get { return negativeColors; } }

        /// <summary>
        /// 设置像素颜色, 根据基础颜色和概率计算渐进颜色
        /// 这里对渐染算法进行了修改,grayscale是array形状,
        /// grayscale上每一点是[0,1]之间的float值,值越大,说明这个点被toCube包围的次数越多
        /// 那么这个像素点也就更红一些,所以修改点就是判断alpha在哪两个PColor之间,然后求出一个渐进颜色
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private double[,,] SetPixelPColorsByValue(ScreenMapParmeties converter, int width, int height)
        {
            // The weights come back clamped and are normalised in place below before they are
            // mapped to colours.
            double[,] pWeights = SetPixelWeight(converter, width, height);

            Color[] negativeColors = NegativeColors;
            Color[] positiveColors = PositiveColors;

            // Separate mode maps positive samples to [0, 1] and negative ones to [−1, 0]. Each
            // side keeps its own palette, and GetRgb picks the palette by sign.
            if (IsSeparatePosNag)
            {
                normalize(width, height, pWeights);
                negativeColors = NegativeColors;
                positiveColors = PositiveColors;

            }
            else
            {
                // Combined mode maps all samples to [0, 1] and uses one palette: the negative
                // colours from the last down to index 1, then all the positive colours. With the
                // defaults that is seven entries, running from DeepPink up to Red.
                normalize2(width, height, pWeights);

                List<Color> allColors = new List<Color>(negativeColors.Length + positiveColors.Length - 1);
                for (int i = NegativeColors.Length - 1; i > 0; i--)
                {
                    allColors.Add(NegativeColors[i]);
                }
                allColors.AddRange(PositiveColors);

                positiveColors = allColors.ToArray();
            }

            double[,,] pColors = new double[width, height, 4];
            // The threshold is one band of the PositiveColors property, which is 1 / 4 = 0.25 with
            // the defaults, whichever palette is in use.
            double defaultValue = 1.0 / PositiveColors.Length;
            double[] rgb = new double[3];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        // Pixels outside the point box stay at 0 in all four channels, so they
                        // come out fully transparent.
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            pWeights[x, y] = 0;
                            continue;
                        }
                    }

                    double alpha = pWeights[x, y];

                    // Weak samples take the first palette colour with its own alpha. In combined
                    // mode that colour is DeepPink, the top negative colour.
                    if (Math.Abs(alpha) <= defaultValue)
                    {
                        pColors[x, y, 0] = positiveColors[0].A;
                        pColors[x, y, 1] = positiveColors[0].R;
                        pColors[x, y, 2] = positiveColors[0].G;
                        pColors[x, y, 3] = positiveColors[0].B;
                    }
                    else
                    {
                        GetRgb(alpha, negativeColors, positiveColors, ref rgb);

                        // Every other pixel is fully opaque, and its R, G and B come from GetRgb.
                        pColors[x, y, 0] = 255;
                        pColors[x, y, 1] = rgb[0];
                        pColors[x, y, 2] = rgb[1];
                        pColors[x, y, 3] = rgb[2];
                    }

                }
            }

            return pColors;
        }

        public Action<int, int> OnProcessChanged { get; set; }

        [Description("设置像素值")]
        private double[,] SetPixelWeight(ScreenMapParmeties converter, int width, int height)
        {
            //surface是一个等高线图
            double[,] alphas = new double[width, height];
            int pixelCount = width * height;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            alphas[x, y] = 0;
                            continue;
                        }
                    }

                    // Each pixel is mapped back to map coordinates and the surface is evaluated
                    // there, so SurfaceParmeter must already be set, as HeatMap ensures.
                    double[] worldCoor = converter.GetMapPoint(x, y);
                    double alpha = SurfaceParmeter.GetZValue(worldCoor[0], worldCoor[1]);
                    alphas[x, y] = alpha;
                }
                // Reports the total pixel count and the pixels done after each column, then (1, 1)
                // at the end. At width 200 and height 100 the calls run (20000, 0), (20000, 100) …
                // (20000, 19900).
                OnProcessChanged?.Invoke(pixelCount, x * height);
            }
            OnProcessChanged?.Invoke(1, 1);

            //对alpha做值域界定
            if (IsSeparatePosNag)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        var alpha = alphas[x, y];

                        // Positives are clamped to [MinPositiveValue, MaxPositiveValue] and
                        // everything else to [MinNegaviteValue, MaxNegaviteValue]. Zero takes the
                        // negative branch, so after MinPositiveValue = 2 a zero sample becomes −2.
                        if (alpha > 0)
                        {
                            if (alpha < MinPositiveValue)
                            {
                                alpha = MinPositiveValue;
                            }

                            if (alpha > MaxPositiveValue)
                            {
                                alpha = MaxPositiveValue;
                            }
                        }
                        else
                        {
                            if (alpha < MinNegaviteValue)
                            {
                                alpha = MinNegaviteValue;
                            }

                            if (alpha > MaxNegaviteValue)
                            {
                                alpha = MaxNegaviteValue;
                            }
                        }

                        alphas[x, y] = alpha;
                    }
                }
            }
            else
            {
                // Combined mode clamps only the outer ends, for example to [−100, 100] after
                // MaxPositiveValue = 100.
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        var alpha = alphas[x, y];
                        //阈值处理
                        if (alpha < MinNegaviteValue)
                        {
                            alpha = MinNegaviteValue;
                        }

                        if (alpha > MaxPositiveValue)
                        {
                            alpha = MaxPositiveValue;
                        }

                        alphas[x, y] = alpha;
                    }
                }
            }

            return alphas;
        }

        [Description("val是归一化的值，ranges是例如[0, 0.25, 0.55, 0.85, 1]，分档次，colors的数量，比ranges元素个数少1,")]
        public static void GetRgb(double alpha, Color[] negativeColors, Color[] positiveColors, ref double[] rgb)
        {
            //默认使用0的颜色
            Color low = positiveColors[0];

            int index;

            // alpha is a normalised sample. Each palette splits its half of the range into equal
            // bands of 1 / Length, and the sign picks the palette.
            bool isPositive = alpha >= 0;
            double minStep;

            if (isPositive)
            {
                minStep = 1.0 / positiveColors.Length;
                // With four colours, alpha 0.6 gives floor(2.4) − 1 = 1, so the blend runs from
                // colour 1 to colour 2. An alpha below one band gives −1.
                index = (int)Math.Floor(alpha / minStep) - 1;
            }
            else
            {
                // Negative samples are mirrored and then banded the same way over negativeColors.
                alpha *= -1;
                minStep = 1.0 / negativeColors.Length;
                index = (int)Math.Floor(alpha / minStep) - 1;

            }

            Color startlv;
            Color endlv;
            // Below the first step both ends are the base colour and the blend has no effect.
            if (index < 0)
            {
                endlv = positiveColors[0];
                startlv = positiveColors[0];
            }
            else
            {
                if (isPositive)
                {
                    startlv = positiveColors[index];
                    // In the top band there is no next colour, so the last colour is used alone.
                    // For example, alpha 1.0 with four colours gives index 3 and an offset of 0.
                    if (index + 1 < positiveColors.Length)
                    {
                        endlv = positiveColors[index + 1];

                    }
                    else
                    {
                        endlv = positiveColors[index];

                    }
                }
                else
                {
                    startlv = negativeColors[index];

                    if (index + 1 < negativeColors.Length)
                    {
                        endlv = negativeColors[index + 1];

                    }
                    else
                    {
                        endlv = negativeColors[index];
                    }
                }
            }

            var valR = endlv.R - startlv.R;
            var valG = endlv.G - startlv.G;
            var valB = endlv.B - startlv.B;

            var stepR = valR / minStep;
            var stepG = valG / minStep;
            var stepB = valB / minStep;

            // offsetInBand is the distance past the start of the band, and the step per unit alpha turns it
            // into a colour change; at alpha 0.5 with four colours offsetInBand is 0 and the start colour
            // is used as is.
            var offsetInBand = alpha - minStep * (index + 1);

            // Alpha 0.6 with four colours gives an offset of 0.6 − 0.5 = 0.1, which is 0.1 / 0.25
            // = 0.4 of the way from colour 1 to colour 2.
            rgb[0] = (startlv.R + stepR * offsetInBand);
            rgb[1] = (startlv.G + stepG * offsetInBand);
            rgb[2] = (startlv.B + stepB * offsetInBand);

        }

        /// <summary>
        /// 归一化（正、负轴各自最大）
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alphas"></param>
        private void normalize(int width, int height, double[,] alphas)
        {
            // Positive and negative values keep separate minimum and maximum, so each side is
            // stretched on its own, the positive to [0, 1] and the negative to [-1, 0].
            double maxPos = double.MinValue;
            double minPos = double.MaxValue;
            double maxNag = double.MinValue;
            double minNag = double.MaxValue;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            alphas[x, y] = 0;
                            continue;
                        }
                    }

                    double alpha = alphas[x, y];

                    // Zero samples fall into the negative branch, so maxNag is 0 whenever a zero
                    // exists inside the box.
                    if (alpha > 0)
                    {
                        if (maxPos < alpha)
                        {
                            maxPos = alpha;
                        }
                        if (minPos > alpha)
                        {
                            minPos = alpha;
                        }
                    }
                    else
                    {
                        if (maxNag < alpha)
                        {
                            maxNag = alpha;
                        }
                        if (minNag > alpha)
                        {
                            minNag = alpha;
                        }
                    }

                }
            }

            // If one side holds a single value, its range is replaced by 1 to avoid dividing by
            // zero. For example, positives from 2 to 6 put 4 at (4 − 2) / 4 = 0.5.
            var oriMaxPos = maxPos - minPos;
            var oriMaxNag = maxNag - minNag;

            if (oriMaxPos == 0)
            {
                oriMaxPos = 1;
            }
            if (oriMaxNag == 0)
            {
                oriMaxNag = 1;
            }
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            alphas[x, y] = 0;
                            continue;
                        }
                    }

                    double alpha = alphas[x, y];
                    //0表示无颜色
                    if (alpha == 0)
                    {
                        continue;
                    }
                    // The smallest positive becomes 0. Negatives from −8 to −2 put −5 at (−5 + 2)
                    // / 6 = −0.5.
                    if (alpha > 0)
                    {
                        alpha = (alpha - minPos) / oriMaxPos;
                    }
                    else
                    {
                        // Negative values are shifted by the negative maximum, so they end up in
                        // [-1, 0] and keep their sign.
                        alpha = (alpha - maxNag) / oriMaxNag;
                    }

                    alphas[x, y] = alpha;
                }
            }

        }

        /// <summary>
        /// 归一化（保证正、负轴的值可以相同颜色）
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="alphas"></param>
        private void normalize2(int width, int height, double[,] alphas)
        {
            // One min–max stretch covers all samples inside the box. With a range of −4 to 6, zero
            // maps to (0 + 4) / 10 = 0.4, so only a sample's place in the whole range counts.
            double max = double.MinValue;
            double min = double.MaxValue;

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            alphas[x, y] = 0;
                            continue;
                        }
                    }

                    double alpha = alphas[x, y];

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

            var oriMax = max - min;

            // If all samples are equal, the range becomes 1 and every sample maps to 0.
            if (oriMax == 0)
            {
                oriMax = 1;
            }

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    //忽略
                    if (IsIgnoreOutRange)
                    {
                        if (x >= minX && x <= maxX && y >= minY && y <= maxY)
                        {
                        }
                        else
                        {
                            alphas[x, y] = 0;
                            continue;
                        }
                    }

                    double alpha = alphas[x, y];
                    alpha = (alpha - min) / oriMax;

                    alphas[x, y] = alpha;
                }
            }
        }

        /// <summary>
        /// 对像素进行模糊处理,参数为自定义,平滑结果
        /// </summary>
        private static double[,,] Blur(int width, int height, double[,,] pixels, int kSize)
        {
            // Starts from a full copy, so the border, halfK pixels wide, keeps its unblurred
            // colours.
            double[,,] newPixels = new double[width, height, 4];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    newPixels[x, y, 0] = pixels[x, y, 0];
                    newPixels[x, y, 1] = pixels[x, y, 1];
                    newPixels[x, y, 2] = pixels[x, y, 2];
                    newPixels[x, y, 3] = pixels[x, y, 3];
                }
            }

            // kSize 3 gives a 3 × 3 window with halfK 1 and kCount 9. The sums read the source
            // array, so pixels already blurred never feed back.
            var halfK = kSize / 2;
            var kCount = kSize * kSize;

            // 去掉边缘没有完成模糊处理的像素
            for (int x = halfK; x < width - halfK; x++)
            {
                for (int y = halfK; y < height - halfK; y++)
                {
                    double rSum = 0;
                    double gSum = 0;
                    double bSum = 0;
                    double aSum = 0;
                    for (int i = x - halfK; i <= x + halfK; i++)
                    {
                        for (int j = y - halfK; j <= y + halfK; j++)
                        {
                            aSum += pixels[i, j, 0];
                            rSum += pixels[i, j, 1];
                            gSum += pixels[i, j, 2];
                            bSum += pixels[i, j, 3];
                        }
                    }
                    // Only R, G and B take the window average; alpha keeps the copied value.
                    newPixels[x, y, 1] = rSum / kCount;
                    newPixels[x, y, 2] = gSum / kCount;
                    newPixels[x, y, 3] = bSum / kCount;
                }
            }

            return newPixels;
        }

        /// <summary>
        /// 去掉一些多余的边缘,只保留存在散点的区域
        /// </summary>
        private double[,,] Trimming(List<XYPoint> points, ScreenMapParmeties converter, double[,,] pixels, int width, int height)
        {
            // Works on a copy, and the source array is left unchanged.
            double[,,] newPixels = new double[width, height, 4];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    newPixels[x, y, 0] = pixels[x, y, 0];
                    newPixels[x, y, 1] = pixels[x, y, 1];
                    newPixels[x, y, 2] = pixels[x, y, 2];
                    newPixels[x, y, 3] = pixels[x, y, 3];
                }
            }


            // 定义边界
            double top = double.MaxValue;
            double left = double.MaxValue;
            double right = double.MinValue;
            double bottom = double.MinValue;

            // Screen bounding box of the points, before padding.
            foreach (XYPoint p in points)
            {
                double[] sp = converter.GetScreenPoint(p.X, p.Y);
                var x = sp[0];
                var y = sp[1];
                if (x < left)
                {
                    left = x;
                }

                if (y < top)
                {
                    top = y;
                }

                if (x > right)
                {
                    right = x;
                }

                if (y > bottom)
                {
                    bottom = y;
                }
            }

            var mapPadding = converter.GetScreenLenght(MapPadding / 2);
            // 在区域上下左右各延伸半个边距,让可视的区域里包含完整的色块
            left -= mapPadding;
            top -= mapPadding;
            right += mapPadding;
            bottom += mapPadding;

            //判断边界。将边界调整到有颜色值的地方
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    double red = newPixels[x, y, 1];
                    double g = newPixels[x, y, 2];
                    double b = newPixels[x, y, 3];

                    // The box also grows to take in every pixel that passes this channel test
                    // against the first positive colour.
                    if (red != positiveColors[0].R && g != positiveColors[0].B && b != positiveColors[0].B)
                    {
                        if (x < left)
                        {
                            left = x;
                        }

                        if (y < top)
                        {
                            top = y;
                        }

                        if (x > right)
                        {
                            right = x;
                        }

                        if (y > bottom)
                        {
                            bottom = y;
                        }
                    }
                }
            }


            // 将边界以外的混色像素变成背景色
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // Only pixels strictly inside the box keep their colour. Pixels on its edges
                    // or beyond become 0 in every channel and are fully transparent.
                    if (x > left && y > top && x < right && y < bottom)
                    {
                        continue;
                    }

                    newPixels[x, y, 0] = 0;
                    newPixels[x, y, 1] = 0;
                    newPixels[x, y, 2] = 0;
                    newPixels[x, y, 3] = 0;
                }
            }

            return newPixels;
        }

        /// <summary>
        /// 将像素的A,R,G,B写入图片
        /// </summary>
        private static void SetBitmap(double[,,] pixels, Bitmap bitmap, Color bg)
        {
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // Channels are truncated to int and then clamped to 0–255, since blending and
                    // averaging give fractions.
                    int a = clampChannel((int)pixels[x, y, 0]);
                    int r = clampChannel((int)pixels[x, y, 1]);
                    int g = clampChannel((int)pixels[x, y, 2]);
                    int b = clampChannel((int)pixels[x, y, 3]);


                    Color newColor = Color.FromArgb(a, r, g, b);
                    bitmap.SetPixel(x, y, newColor);

                }
            }
        }

        /// <summary>
        /// 将颜色分量限制在0~255之间
        /// </summary>
        private static int clampChannel(int value)
        {
            if (value > 255)
            {
                return 255;
            }
            else if (value < 0)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// 将颜色分量限制在0~255之间
        /// </summary>
        private static int clampChannel(double value)
        {
            if (value > 255)
            {
                return 255;
            }
            else if (value < 0)
            {
                return 0;
            }

            return (int)value;
        }

        /// <summary>
        /// Subtracted from the image size when fitting the points, and halved to widen the trimming
        /// box.
        /// </summary>
        public double MapPadding { get; set; } = 50;

        private ScreenMapParmeties InitialConverter(double width, double height, List<XYPoint> points)
        {
            var padding = MapPadding;
            ScreenMapParmeties converter = new ScreenMapParmeties(120);
            converter.Initial(points, width - padding, height - padding, 0);
            //先缩放，后平移
            converter.ZoomCenter(points, width - padding, height - padding);
            // The fit gets the image size minus MapPadding and is then shifted by half of it. With
            // the default 50 and a width of 400, that means 350 and a shift of 25.
            converter.OnMove(padding / 2, padding / 2);
            return converter;
        }

        /// <summary>
        /// 绘制值
        /// </summary>
        /// <param name="points"></param>
        /// <param name="converter"></param>
        /// <param name="graphic"></param>
        private void DrawPoints(List<XYPoint> points, ScreenMapParmeties converter, Graphics graphic)
        {
            // The marker size comes from GetFittestPointSize over the points, converted to a
            // screen length and capped at 20 pixels.
            var xys = points.Select(t => new XY() { X = t.X, Y = t.Y }).ToArray();
            var radius = xys.GetFittestPointSize();

            double markerSize = converter.GetScreenLenght(radius);

            bool isBigger = markerSize > 20;
            if (isBigger)
            {
                markerSize = 20;
            }

            Pen pen = new Pen(new SolidBrush(Color.Purple));
            pen.Width = 1;
            foreach (XYPoint p in points)
            {
                double[] sp = converter.GetScreenPoint(p.X, p.Y);
                float ix = (float)sp[0];
                float iy = (float)sp[1];

                // A Value above 0 draws "+", and zero or below draws "-". The sign is purple, in a
                // font twice the marker size, moved up and left by the marker size.
                if (DrawPointPosition)
                {
                    graphic.DrawString(p.Value > 0 ? "+" : "-", new Font("YouYuan", (float)markerSize * 2), new SolidBrush(Color.Purple), (int)(ix - markerSize), (int)(iy - markerSize));
                }

                // The name is drawn in white, to the right of the point and above it, at the
                // marker size.
                if (DrawPointName)
                {
                    graphic.DrawString(p.PointName, new Font("YouYuan", (float)markerSize), new SolidBrush(Color.White), ix + (int)markerSize, iy - (int)markerSize);
                }

            }

            pen.Dispose();
        }

        #region 定义平滑后的背景颜色,区间颜色

        /// <summary>
        /// 热力图背景的颜色
        /// </summary>
        private Color safeBg = Color.FromArgb(39, 255, 114);

        /// <summary>
        /// 正轴颜色
        /// </summary>
        private Color[] positiveColors = new Color[] { Color.FromArgb(39, 255, 114), Color.GreenYellow, Color.Yellow, Color.Red };
        /// <summary>
        /// 负轴颜色
        /// </summary>
        private Color[] negativeColors = new Color[] { Color.FromArgb(39, 255, 114), Color.FromArgb(42, 255, 172), Color.Blue, Color.DeepPink };

        /// <summary>
        /// Clamping bounds read by SetPixelWeight. By default, positives have no upper limit,
        /// negatives have no lower limit, and 0 separates the two sides.
        /// </summary>
        private double minPositiveValue = 0;
        private double maxPositiveValue = double.MaxValue;

        private double MinNegaviteValue { get; set; } = double.MinValue;
        private double MaxNegaviteValue { get; set; } = 0;
        #endregion

        /// <summary>
        /// 正负轴取值区域分离
        /// </summary>
        public bool IsSeparatePosNag { get; set; } = true;

        /// <summary>
        /// When true, pixels outside the point box are zeroed during sampling and normalisation and
        /// left transparent during colouring.
        /// </summary>
        public bool IsIgnoreOutRange { get; set; } = true;

        /// <summary>
        /// 绘制点的名称
        /// </summary>
        public bool DrawPointName { get; set; } = true;

        /// <summary>
        /// 绘制点位置（以＋、－号表示）
        /// </summary>
        public bool DrawPointPosition { get; set; } = true;
    }
}

/*
 * Draws a set of coordinates as small dots on a GDI+ bitmap and hands the bitmap to WPF as an
 * ImageSource. Coordinates passed to AddPoints build up in PointSource. The shared converter turns
 * them into ScreenPoints, and each one is drawn through the Graphics bound to the current bitmap.
 * A bitmap must be assigned to ThisBitmap first, since that creates the Graphics. Clear, Scaling
 * and Refresh each replace the bitmap with a new blank one before redrawing. The converter gets
 * its size and border margin once, in the constructor; after that only Clear and Scaling change
 * its margin.
 */
using QuariLor;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;

namespace AlveTix.OtherModel
{
    public class BitMapProducter
    {
        private Bitmap thisBitmap;
        /// <summary>
        /// Graphics for thisBitmap, rebuilt by the ThisBitmap setter and null until a bitmap is
        /// assigned.
        /// </summary>
        private Graphics Gh;
        private CoordToScreenPointConveter CoordToScreenPointConveter
                                            = new CoordToScreenPointConveter();

        private int width = 1000;
        private int height = 500;
        private int intervalFromBorder = 5;
        private List<ICoordinate> pointSource = new List<ICoordinate>();
        private List<ScreenPoint> screenPoints = new List<ScreenPoint>();
        private System.Drawing.Color background = System.Drawing.Color.White;
        Color shapeColor = Color.Red;
        private System.Drawing.Font font = new System.Drawing.Font("YouYuan", 21);

        public BitMapProducter()
        {
            // The converter gets these values only here. Setting Width or Height later does not
            // reach it, and neither does Refresh resetting them.
            CoordToScreenPointConveter.ScreenHight = Height;
            CoordToScreenPointConveter.ScreenWith = Width;
            CoordToScreenPointConveter.IntervalFromBorder = IntervalFromBorder;
        }
        [System.ComponentModel.Browsable(false)]
        public Bitmap ThisBitmap
        {
            get { return thisBitmap; }
            set
            {
                thisBitmap = value;
                // Every later draw call goes through this Graphics, so the DrawPoint overload that
                // takes a point does nothing until a bitmap has been set.
                Gh = Graphics.FromImage(thisBitmap);
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public int IntervalFromBorder
        {
            get { return intervalFromBorder; }
            set { intervalFromBorder = value; }
        }
        [System.ComponentModel.Browsable(false)]
        public List<ICoordinate> PointSource
        {
            get { return pointSource; }
            set { pointSource = value; }
        }
        [System.ComponentModel.Browsable(false)]
        public List<ScreenPoint> ScreenPoints
        {
            get { return screenPoints; }
            set { screenPoints = value; }
        }

        public Color Background
        {
            get { return background; }
            set
            {
                background = value;
                // Fills the whole Width×Height area of the current bitmap, covering whatever was
                // drawn. Bitmaps created later by Clear, Scaling or Refresh are not filled with
                // this colour.
                Brush mybsh = new SolidBrush(value);
                //若操作进度已经开始，自动刷新背景图片
                Gh?.FillRectangle(mybsh, 0, 0, Width, Height);
            }
        }

        public Color ShapeColor
        {
            get { return shapeColor; }
            set { shapeColor = value; }
        }
        [System.ComponentModel.Editor("System.Drawing.Font", typeof(System.Drawing.Design.UITypeEditor))]
        public Font Font
        {
            get { return font; }
            set { font = value; }
        }
        public void DrawPoint(ScreenPoint Point)
        {
            if (Gh == null) return;
            Brush mybsh = new SolidBrush(shapeColor);
            // The 5×5 box has its top-left corner at the point, so the dot sits to the right of it
            // and below it.
            Gh.FillEllipse(mybsh, new Rectangle(Point.X, Point.Y, 5, 5));
        }
        public void DrawString(string Str, ScreenPoint Point)
        {
            Brush mybsh = new SolidBrush(shapeColor);
            int x = Point.X;
            int y = Point.Y;
            //当字符串位置靠近边界时调整位置
            int overflow = (int)(x + font.Size - Width);
            if (overflow > 0)
                x -= overflow;
            overflow = (int)(y + font.Size - Height);
            if (overflow > 0)
                y -= overflow;

            Gh.DrawString(Str, font, mybsh, x, y);
        }
        public void DrawLine(ScreenPoint startP, ScreenPoint endP)
        {
            Brush mybsh = new SolidBrush(shapeColor);
            // A Pen built from a brush alone has a width of 1.
            System.Drawing.Pen myPen = new System.Drawing.Pen(mybsh);
            Gh.DrawLine(myPen,
                new Point(startP.X, startP.Y),
                new Point(endP.X, endP.Y));
        }
        public ImageSource GetImageSource()
        {
            // The extension returns null when conversion fails. That includes the case where no
            // bitmap was ever assigned, because the failure is caught inside it.
            return ThisBitmap.ChangeBitmapToBitmapSource();
        }

        public void Clear()
        {
            // ScreenPoints is left as it is, so a Refresh before the next AddPoints or Scaling
            // redraws the old dots.
            PointSource.Clear();
            IntervalFromBorder = 5;
            CoordToScreenPointConveter.IntervalFromBorder = IntervalFromBorder;
            ThisBitmap = new Bitmap(Width, Height);
        }
        public void AddPoints(List<ICoordinate> pointSource)
        {
            PointSource.AddRange(pointSource);
            // The converter is given the whole accumulated list, not only the new points. Every
            // projected point is then drawn on the current bitmap without clearing it, so dots
            // from earlier calls stay.
            CoordToScreenPointConveter.SourcePoint = PointSource;
            ScreenPoints = CoordToScreenPointConveter.GetScreenPoint();
            DrawPoint();
        }

        private void DrawPoint()
        {
            foreach (var item in ScreenPoints)
            {
                DrawPoint(item);
            }
        }

        public void Move(int dX, int dY)
        {
        }

        public void Scaling(int Delta)
        {
            ThisBitmap = new Bitmap(Width, Height);

            // Integer division: Delta 120 adds 12 to the converter's margin, Delta -120 subtracts
            // 12, and any Delta from -9 to 9 leaves it unchanged. The IntervalFromBorder property
            // itself is not updated.
            CoordToScreenPointConveter.IntervalFromBorder += (Delta / 10);

            // Points are reprojected from the source list the converter already holds, then drawn
            // on the fresh bitmap.
            ScreenPoints = CoordToScreenPointConveter.GetScreenPoint();
            DrawPoint();
        }

        public void Refresh()
        {
            // Size returns to 1000×500. The stored ScreenPoints are redrawn as they are, without
            // being reprojected.
            Height = 500;
            Width = 1000;
            ThisBitmap = new Bitmap(Width, Height);
            DrawPoint();
        }
    }
}

/*
 * Extension helpers that convert between 0–255 byte colors and VTK's 0–1 actor colors. They also
 * turn planar or surveyed coordinates into three-element arrays with z set to zero.
 */
using Kitware.VTK;
using QuariLor;
using System.Windows.Media;

namespace WPF.VTK
{
    public static class ConvertTool
    {
        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="vtkActor"></param>
        /// <param name="color"></param>
        public static void SetColor(this vtkActor vtkActor, System.Drawing.Color color)
        {
            // Each channel is divided by 255.0, so 255,128,0 becomes 1.0, about 0.502 and 0.0;
            // alpha is ignored.
            vtkActor.GetProperty().SetColor(color.R / 255.0, color.G / 255.0, color.B / 255.0);
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        /// <param name="vtkActor"></param>
        /// <param name="color"></param>
        public static void SetColor(this vtkActor vtkActor, byte[] color)
        {
            // Reads the first three bytes as R, G, B, the same order GetBytes produces.
            vtkActor.GetProperty().SetColor(color[0] / 255.0, color[1] / 255.0, color[2] / 255.0);
        }

        /// <summary>
        /// 获取颜色
        /// </summary>
        /// <param name="vtkActor"></param>
        public static System.Drawing.Color GetColor(this vtkActor vtkActor)
        {
            var color = vtkActor.GetProperty().GetColor();
            // The cast truncates, so 0.1 gives 25 rather than 26. Alpha is fixed at 255, and a
            // component outside 0–1 yields a value FromArgb rejects.
            return System.Drawing.Color.FromArgb((int)(color[0] * 255), (int)(color[1] * 255), (int)(color[2] * 255));
        }

        public static byte[] GetBytes(this System.Drawing.Color color)
        {
            return new byte[]{color.R,color.G,color.B};
        }
        /// <summary>
        /// Overload for the WPF color type; alpha is dropped here too.
        /// </summary>
        public static byte[] GetBytes(this Color color)
        {
            return new byte[]{color.R,color.G,color.B};
        }

        /// <summary>
        /// XY坐标系转换
        /// </summary>
        /// <param name="csPoint"></param>
        public static double[] ToXYArray(this IXY csPoint)
        {
            return new double[] { csPoint.X, csPoint.Y, 0 };
        }
        /// <summary>
        /// XY坐标系转换
        /// </summary>
        /// <param name="csPoint"></param>
        public static double[] ToXYArray(this ICoordinate csPoint)
        {
            // E maps to x and N to y; any height the coordinate carries is discarded.
            return new double[] { csPoint.E, csPoint.N, 0 };
        }
    }
}

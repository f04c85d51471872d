/*
 * Holds the parts of one labelled 3D point: its ellipse, text block, text, 3D position and text
 * height.
 */
namespace JalvoNo.Visual3DModel
{
   public class TextBlockPoint
    {
        public System.Windows.Shapes.Ellipse Ellipse { get; set; }
        public System.Windows.Controls.TextBlock TextBlock { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// 坐标位置
        /// </summary>
        public System.Windows.Media.Media3D.Point3D position { get; set; }
        public double TextHeight { get; set; }

    }
}

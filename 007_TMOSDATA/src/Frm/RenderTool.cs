/*
 * Extension methods on IRender that draw angle markers for a normal vector in a 3D view.
 * DrawNormalVector turns the normal at a root point into pairs of arms, its horizontal projection
 * and then either the opposite horizontal direction or the vertical. It hands each pair to
 * DrawIncludeAngle, which scales both arms to the radius, draws the filled angle face and writes
 * the angle value as text.
 */
using QuariLor;
using VELVIVIK.Page;
using System.Windows.Media;
namespace TMOS_DATA.Frm
{
    public static class RenderTool
    {
        /// <summary>
        /// 绘制法向量视图辅助绘制视图
        /// </summary>
        public static void DrawNormalVector(this IRender renderView, Coordinate normalVector, Coordinate root, double Radius = 2)
        {
            // A vector with N and E both zero is vertical, so its horizontal projection would have
            // zero length and no angle could be drawn.
            if (normalVector.N == 0 && normalVector.E == 0)
            {
                return;
            }
            // A vector lying along the N axis alone also returns without drawing.
            if (normalVector.E == 0 && normalVector.Z == 0)
            {
                //此时不会自拉,根本无法确定方向
                return;
            }
            // A vector lying along the E axis alone returns as well; a zero vector is caught by
            // the first check.
            if (normalVector.N == 0 && normalVector.Z == 0)
            {
                return;
            }
            // A downward normal is flipped so the later angle against the up vector (0, 0, 1) is
            // measured from the upper side.
            if (normalVector.Z < 0)
            {
                normalVector = (-1) * normalVector;
                //取反方向向量
            }

            var vector1 = new Coordinate(0, 0, 1);
            var angle = VectorTool.GetAngleBetweenTwoVector(normalVector, vector1);

            var p0 = VectorTool.GetCoordinateAlongVector(normalVector, root, Radius);
            // Keeping p0's N and E at root's height projects the arm tip onto the horizontal plane
            // through root.
            var point = new Coordinate(p0.N, p0.E, root.Z);

            point = VectorTool.GetCoordinateAlongVector(point - root, root, Radius);
            renderView.DrawIncludeAngle(root, p0, point, Radius);
            // Small angles to vertical get a second marker towards the opposite horizontal
            // direction; otherwise the second marker is against the vertical and is drawn in red.
            if (angle < 45)
            {
                //绘制第二视图
                var pointsS = VectorTool.GetCoordinateAlongVector(root - point, root, Radius);
                renderView.DrawIncludeAngle(root, p0, pointsS, Radius);
            }
            else
            {
                //绘制第二视图
                var pointsS = new Coordinate(root.N, root.E, root.Z + Radius);
                renderView.DrawIncludeAngle(root, p0, pointsS, Radius, Colors.Red);
            }
        }

        /// <summary>
        /// 绘制夹角
        /// </summary>
        public static void DrawIncludeAngle(this IRender render, Coordinate pointCenter, Coordinate point1, Coordinate point2, double Radius = 2, Color? color = null)
        {
            // Both arms are re-placed from the center with the same Radius, so the face and label
            // don't depend on how far point1 and point2 were.
            var newpoint = VectorTool.GetCoordinateAlongVector(point1 - pointCenter, pointCenter, Radius);
            var newpoint1 = VectorTool.GetCoordinateAlongVector(point2 - pointCenter, pointCenter, Radius);
            //薨点文字
            var v = newpoint - pointCenter;
            var v2 = newpoint1 - pointCenter;
            // The label sits at the tip of the sum of the two arm vectors, on the diagonal between
            // the arms.
            var point = v + v2 + pointCenter;

            var angle = VectorTool.GetAngleBetweenTwoVector(v, v2);

            // Without a given color, angles above 90 are red and all others blue; the text shows
            // five decimals.
            if (color is null)
                color = angle > 90 ? Colors.Red : Colors.Blue;
            render.DrawAngleText(point.GetPoint3D(), angle.ToString("F5"), color.Value);
            render.DrawAngleFace(new ICoordinate[] { pointCenter, newpoint, newpoint1}, color.Value);
        }
    }
}

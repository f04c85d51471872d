namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 垂直方向（高程）的附加约束。平面约束残差的输出据此把它们排除在外。
    /// </summary>
    public interface IVerConstrain
    {
    }
}

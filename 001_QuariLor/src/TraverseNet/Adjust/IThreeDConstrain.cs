/*
 * Supplies two separate TNAppendConstrain objects: one from GetTowDConstrain, one from
 * GetVerConstrain.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 包含二维以及三维的两种约束数据
    /// </summary>
    public interface IThreeDConstrain
    {
        TNAppendConstrain GetTowDConstrain();
        TNAppendConstrain GetVerConstrain();
    }
}

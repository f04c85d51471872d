/*
 * Connect is 0, Close through CloseThree follow as 1 to 3, and NotDefine is fixed at 99.
 */
namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线名类型
    /// </summary>
    public enum TraverseType
    {
        Connect = 0,
        Close,
        Branch,
        CloseThree,
        NotDefine = 99
    }
}

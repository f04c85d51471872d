/*
 * Three settable flags that pick how approximate station coordinates and traverse inference are
 * run.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public interface ITraverseInferParmeter
    {
        [Description("是否使用额外的推算点计算测站近似值")]
        bool IsUseExtraBsToCulAppSt { get; set; }
        [Description("是否使用全组合方式计算测站近似值")]
        bool IsUseFullCmbToCulAppSt { get; set; }
        [Description("是否先进行导线推算")]
        bool InferTraverFirst { get; set; }
    }
}

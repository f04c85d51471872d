using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线推算相关的属性
    /// </summary>
    public interface ITraverseInferParmeter
    {
        #region 
        /// <summary>
        /// 是否使用额外的推算点计算测站近似值,如果CurrentInferLevel是Twice，当前这个选项才有效
        /// 此选项的意思是“不使用”额外的推算方式去计算测站近似值；如果“使用”则针对未知测站；对于多余的测站
        /// 只要推算成功就可以，而不必再考察它的相反数值。
        /// </summary>
        [Description("是否使用额外的推算点计算测站近似值")]
        bool IsUseExtraBsToCulAppSt { get; set; } 

        /// <summary>
        /// 是否使用全组合方式计算测站近似值
        /// </summary>
        [Description("是否使用全组合方式计算测站近似值")]
        bool IsUseFullCmbToCulAppSt { get; set; }

        /// <summary>
        /// 是否先进行导线推算
        /// </summary>
        [Description("是否先进行导线推算")]
        bool InferTraverFirst { get; set; } 
        #endregion
    }
}

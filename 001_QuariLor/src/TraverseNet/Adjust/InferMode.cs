namespace QuariLor.TraverseNet.Adjust
{
    using System.ComponentModel;

    /// <summary>
    /// 近似值推算的方式
    /// </summary>
    public enum InferMode
    {
        /// <summary>
        /// 当前为未知数据
        /// </summary>
        UnInfer,
        /// <summary>
        /// TNLib.Transforms.TransformConst.TN_InferMode_UseCpResection
        /// </summary>
        [Description("如果是测站，使用控制点进行后方交会")]
        UseCpResection,
        /// <summary>
        /// 如果使用此选项则需要实测的数据，以及已知的数据点。只要前后的测站全部为已知则使用此选项，目前已经知道了测站。
        /// 如果是这样的模式：
        /// Cur Obs Cmd
        ///      1   1 
        /// 且2， 3两个点是未知的，那么2点和测站1 应该使用这个模式，3号点应该使用Reslove模式（用已知点解算未知点）
        /// 这4个可取值是对测站点
        /// </summary>
        [Description("测站&观测值推算")]
        BySt,

        /// <summary>
        /// 测站&观测值推算：因为目前已经知道了测站。对应于上一种情况，此值是针对已知测站，表示已经确定下来的两个测站，对于已知测站
        /// 不仅仅可以观测控制点，控制点推算新点的一些方式，以及已知测站观测新点的方式均是ByKnownSt
        /// </summary>
        [Description("测站&观测值推算")]
        ByKnownSt,
        /// <summary>
        /// TNLib.Transforms.TransformConst.TN_InferMode_UsePublicPointResection
        /// </summary>
        [Description("如果是测站，使用公共点后方交会")]
        UsePublicPointResection,
        /// <summary>
        /// 控制点 本身为控制点，不需要推算
        /// </summary>
        [Description("控制点，本身为控制点，不需要推算")]
        IsControlPoint,
        /// <summary>
        /// 当前是稳定点，可以使用已知坐标计算当前点坐标
        /// </summary>
        /// 此方法进行近似值计算的时候不会区分是直接观测还是间接观测，那是因为观测数据记录里面已经记录了
        /// 已知基点
        /// 这样的状态应该是在数据有效性检查那里进行处理
        /// ByVirtualStation
        /// 不区分直接观测和间接观测，反正根据稳定点计算未知测站
        /// 使用坐标约束推算
        [Description("使用坐标约束推算")]
        UseCoordContrain,
        [Description("控制点测站直接推算，不平差")]
        UseCtpCulWithoutAdj
    }

}

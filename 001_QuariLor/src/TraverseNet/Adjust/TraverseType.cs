namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线类型
    /// </summary>
    /// 请注意  网内无八字，网内有八字，网内有八字且有多余边
    /// 这种情况要尽量的避免，避免出现网内复杂结构大于两个的情况，将非本质的图形进行自动标准化，不创建复杂的结构
    /// 
    /// 但是复杂结构有时候是必要的，能取得更加优良的结构。
    /// 
    public enum TraverseType
    {
        /// <summary>
        /// 两已知点间的附合导线（ TNLib.Transforms.TransformConst.TRAVERSE_TYPE_CONNECT）
        /// </summary>
        Connect,

        /// <summary>
        /// 闭合环符合导线（ TNLib.Transforms.TransformConst.TRAVERSE_TYPE_CLOSE）
        /// </summary>
        Close,

        /// <summary>
        /// 支导线（ TNLib.Transforms.TransformConst.TRAVERSE_TYPE_BRANCH）
        /// </summary>
        Branch,

        /// <summary>
        /// 两个已知点间包含一个封闭环 ，或者是1个已知点，一个已知边（两个已知点）
        /// （TNLib.Transforms.TransformConst.TRAVERSE_TYPE_CLOSE_THREE）
        /// 此类型是：内部位置相对比较劣势，但是两个外部的边是具有位置的优劣的
        /// 相对于TraverseType.Connect，
        /// 还有一种情况是有一个已知测站观测了两个封闭环，但是有一边没有和控制点相连，这样也属于Connect
        /// 
        /// TNLib.Transforms.TransformConst.TRAVERSE_TYPE_CLOSE
        /// 只要以已知边开始计算，则一定是一条Connect通路
        /// </summary>
        CloseThree,

        /// <summary>
        /// 单一导线（TraverseAdjustor：单一导线不再对未参与平差的点重新平差）
        /// </summary>
        SingleTraverse,

        /// <summary>
        /// 未定义
        /// </summary>
        NotDefine = 99
    }
}

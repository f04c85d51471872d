namespace QuariLor.RoadDesign
{
    public enum VerLineType
    {
        StraightLine,
        /// <summary>
        /// 竖曲线
        /// </summary>
        Curve
    }
    public enum HorLineType
    {
        StraightLine,
        /// <summary>
        /// 圆曲线
        /// </summary>
        CircleCurve,
        /// <summary>
        /// 缓和曲线
        /// </summary>
        EaseCurve
    }
    public enum TurnDirection
    {
        None,
        Left,
        Right
    }
    public enum TunnelSectionLineType
    {
        /// <summary>
        /// Straight segment or circular arc in a tunnel cross-section.
        /// </summary>
        StraightLine,//直线
        Circle//圆曲线
    }
}

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// describle the type of the horizontal line, it may be circle ,Straight line or the Ease curve
    /// </summary>
    public enum HorLineType
    {
        /// <summary>
        /// Horizontal alignment element kinds.
        /// </summary>
        StraightLine,
        CircleCurve,
        EaseCurve
    }

    /// <summary>
    /// describle the type of the Vertical line , it may be curve or Straight line
    /// </summary>
    public enum VerLineType
    {
        StraightLine,
        Curve
    }

    /// <summary>
    /// describle the type of the Tunnels,which may change in it's structure in different part of it.
    /// </summary>
    public enum TunnelSectionLineType
    {
        /// <summary>
        /// Section shape kinds used inside a tunnel.
        /// </summary>
        StraightLine,
        Circle
    }

    /// <summary>
    /// describle the derection of which the road may trun to.
    /// </summary>
    public enum TurnDirection
    {
        /// <summary>
        /// None covers elements that do not turn, such as straight lines.
        /// </summary>
        None,
        Left,
        Right
    }
}

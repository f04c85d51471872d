namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// One constraint given by two point names. It holds only the names, with no coordinates.
    /// </summary>
    public interface IConstrainPair
    {
        /// <summary>
        /// 点名P1
        /// </summary>
        string P1Name { get; }

        /// <summary>
        /// 点名P2
        /// </summary>
        string P2Name { get; }
    }
}

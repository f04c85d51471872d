namespace QuariLor.TIN
{
    public struct OrTriangle
    {
        public Point2d p0, p1, p2;
    }

    /// <summary>
    /// Triangle keeps vert IDs, but depends on an external struct to determin coordinates.
    /// </summary>
    public struct dTriangle
    {
        /// <summary>
        /// Indices into an external vertex store, not coordinates.
        /// </summary>
        public long vv0, vv1, vv2;
    }
}

/*
 * A value type that names a triangle by the indices of its three vertex points, with an optional
 * Index of its own.
 */
using System;

namespace QuariLor.TIN
{
    /// <summary>
    /// 三角形类，存储点的索引编号。
    /// </summary>
    public struct Triangle
    {
        public int P0Index;
        public int P1Index;
        public int P2Index;
        public int Index;
        public Triangle(int p0index, int p1index, int p2index)
        {
            this.P0Index = p0index;
            this.P1Index = p1index;
            this.P2Index = p2index;
            // When no index is passed in, Index is set to -1.
            this.Index = -1;
        }
        public Triangle(int p0index, int p1index, int p2index, int index)
        {
            this.P0Index = p0index;
            this.P1Index = p1index;
            this.P2Index = p2index;
            this.Index = index;
        }
    }
}

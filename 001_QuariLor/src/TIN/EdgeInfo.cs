using System.Collections.Generic;

namespace QuariLor.TIN
{
    /// <summary>
    /// 线段类，存储线段两端的点的索引编号，线段的其他信息。
    /// </summary>
    public struct EdgeInfo
    {
        /// <summary>
        /// -1 marks an empty edge. default(EdgeInfo) has P0Index 0 and a null AdjTriangle, so it
        /// counts as valid.
        /// </summary>
        private const int Default = -1;
        /// <summary>
        /// 线段的一个端点的索引值
        /// </summary>
        public int P0Index;
        /// <summary>
        /// 线段的另一个端点的索引值
        /// </summary>
        public int P1Index;
        /// <summary>
        /// 对边的三角形索引
        /// </summary>
        public List<int> AdjTriangle;//对边的三角形索引
        /// <summary>
        /// 此线段是否为Delaunay线段
        /// </summary>
        public bool Flag;//此线段是否为Delaunay线段
        /// <summary>
        /// 此条线的线段的长度
        /// </summary>
        public double Length;

        /// <summary>
        /// 获取此线段的类型
        /// </summary>
        /// <returns></returns>
        public int GetEdgeType()
        {
            return this.AdjTriangle.Count;
        }

        /// <summary>
        /// 判断此对象是否有效，P0Index != -1
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            return this.P0Index != EdgeInfo.Default;
        }

        /// <summary>
        /// Copies of this struct share the same AdjTriangle list. Length stays -1 until it is
        /// computed.
        /// </summary>
        public EdgeInfo(int d)
        {
            P0Index = -1;
            P1Index = -1;
            Flag = false;
            AdjTriangle = new List<int>();
            Length = -1f;
        }
    }
}

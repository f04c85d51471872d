/*
 * Holds what approximate-coordinate inference produces: each resection solution with its solved
 * station and the control points it used, plus two-direction intersection teams, derived edges and
 * the final approximate points. Every list is created with its object and is get-only, so callers
 * fill it in place and it is never null.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 后方交会结果
    /// </summary>
    [Description("后方交会结果")]
    public class ResectionResult
    {
        public Coordinate StOrglCoord { get; set; }

        public BaseApproximateValue Station { get; set; }

        /// <summary>
        /// 已知点近似坐标值
        /// </summary>
        public List<BaseApproximateValue> Cps { get; } = new List<BaseApproximateValue>();
    }

    /// <summary>
    /// Gathers all result tables of one inference run in one object.
    /// </summary>
    public class InferApproximateResult
    {
        /// <summary>
        /// 后方交会计算结果表
        /// </summary>
        public List<ResectionResult> ResectionResults { get; } = new List<ResectionResult>();

        /// <summary>
        /// 两方向交会结果表
        /// </summary>
        public List<HdOppTeam> HdOppTeams { get; } = new List<HdOppTeam>();

        /// <summary>
        /// 近似坐标已知边（推算的近似坐标边）
        /// </summary>
        public List<KnowEdge> KnowEdges { get; } = new List<KnowEdge>();

        /// <summary>
        /// 近似点结果
        /// </summary>
        public List<BaseApproximateValue> ApproximateValues { get; } = new List<BaseApproximateValue>();
    }
}

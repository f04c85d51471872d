/*
 * Append constraint tied to a task and stored in fmos_appendconstrain. It chooses the concrete
 * constraint from AppendConstrainType.
 */
using QuariLor.TraverseNet.Adjust;

namespace TMOS_DAL.MODEL
{
    [FreeSql.DataAnnotations.Table(Name = "fmos_appendconstrain")]
    public class TMOSAppendConstrain : BaseAppendConstrain
    {
        /// <summary>
        /// Only CoordDiffRestrict yields a coordinate-difference constraint. Every other type,
        /// including the DistanceRestrict default, yields a distance constraint, and each call
        /// returns a new instance.
        /// </summary>
        public override LenghtConstrain GetConstrain()
        {
            if (this.AppendConstrainType == AppendConstrainType.CoordDiffRestrict)//定死坐标差
            {
                return new ThreeDCoordDiffConstrain();
            }
            else
            {
                return new ThreeDDistanceConstrian();
            }
        }
        public long TaskId { get; set; } = -1;

        /// <summary>
        /// Shallow copy that includes TaskId and shares the point objects.
        /// </summary>
        public override BaseAppendConstrain Clone()
        {
            return (BaseAppendConstrain)this.MemberwiseClone();
        }
    }
}

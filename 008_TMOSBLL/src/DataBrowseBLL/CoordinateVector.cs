/*
 * Holds one study point with a color and two coordinate vectors; the point's name and measured
 * coordinates are read from that point, so StudyPoint must be set first.
 */
using QuariLor;

namespace TMOS_BLL.DataBrowseBLL
{
	/// <summary>
	/// 每一项坐标变换参数
	/// </summary>
	public class CoordinateVector
	{
	
		public TMOS_DAL.MODEL.StudyPoint StudyPoint { get; set; }
		public string POINT_NAME
		{
			get
			{
				return StudyPoint.POINT_NAME;
			}
		}
		public int Color { get; set; }
		
		
		public Coordinate ProjectVector { get; set; }
		
		public Coordinate VerVector { get; set; }
		
		/// <summary>
		/// 测量后变换前的坐标
		/// </summary>
		/// <returns></returns>
		public Coordinate CycCoordinate()
		{
			// A new Coordinate is built on each call, in N, E, Z order.
			return new Coordinate(StudyPoint.N, StudyPoint.E, StudyPoint.Z);
		}
	}
}

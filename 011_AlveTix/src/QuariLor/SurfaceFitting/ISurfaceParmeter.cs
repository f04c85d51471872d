/*
 * GetZValue takes x, y and an optional defaultZ, which is 0 when omitted.
 */
namespace QuariLor.SurfaceFitting
{
	public interface ISurfaceParmeter
	{
		double GetZValue(double x, double y, double defaultZ = 0);
		string Description { get; }
		LQSurfaceFitMethod LQSurfaceFitMethod { get; }
	}
}

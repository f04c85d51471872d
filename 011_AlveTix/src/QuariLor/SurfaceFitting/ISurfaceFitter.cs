/*
 * Turns sample coordinates into surface parameters and exposes a minimum sample count for callers.
 */
using System.Collections.Generic;

namespace QuariLor.SurfaceFitting
{
	public interface ISurfaceFitter
	{
		CommonExecuteResult<ISurfaceParmeter> GetParmeter<T>(IEnumerable<T> samplePoints)
			where T : ICoordinate;
		int MinSampleCount
		{
			get;
		}
	}
}

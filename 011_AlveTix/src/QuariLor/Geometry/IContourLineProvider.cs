/*
 * Declares a source of contour segments, each a pair of XYZ endpoints.
 */
using System;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    public interface IContourLineProvider
    {
        List<Tuple<XYZ, XYZ>> GetLines(double threshold);
    }
}

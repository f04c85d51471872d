/*
 * Pairs two PointDvd lists, ToBaseDvds and ToLastDvds, each preallocated for 50 entries.
 */
using System.Collections.Generic;

using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class CycDvd
    {
        public List<PointDvd> ToBaseDvds { get; } = new List<PointDvd>(50);
        public List<PointDvd> ToLastDvds { get; } = new List<PointDvd>(50);
    }
}

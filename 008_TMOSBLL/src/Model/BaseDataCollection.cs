/*
 * Holds one batch of observation records (OriginalDatas) and per-station cycle records (CycInfos),
 * identified by a GUID string created at construction. DeepClone builds a new collection from each
 * element's Clone() result and gives it the source's Guid. UpdateCycInfoTimes sets each cycle's
 * time range from the observations whose StationName equals the cycle's STATION_NAME. SetIds
 * matches records to study points by name, writes their IDs, and may replace cycle coordinates
 * with the study point's.
 */
namespace TMOS_BLL.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QuariLor;
    using TMOS_DAL.MODEL;

    public class BaseDataCollection
    {
        public List<OriginalData> OriginalDatas { get; } = new List<OriginalData>();

        public List<CycInfo> CycInfos { get; } = new List<CycInfo>();

        /// <summary>
        /// The setter is private, so only DeepClone changes it, making a clone share its source's
        /// identifier.
        /// </summary>
        public string Guid { get; private set; } = System.Guid.NewGuid().ToString();

        public BaseDataCollection DeepClone()
        {
            var clone = new BaseDataCollection();
            clone.OriginalDatas.AddRange(this.OriginalDatas.Select(t => t.Clone() as OriginalData));
            clone.CycInfos.AddRange(this.CycInfos.Select(t => t.Clone()));
            clone.Guid = this.Guid;
            return clone;
        }

        public void UpdateCycInfoTimes()
        {
            foreach (var cycinfo in this.CycInfos)
            {
                // Seeds for a min/max scan. If no observation matches the station,
                // DateTime.MaxValue and DateTime.MinValue are written to the cycle unchanged.
                var stime = DateTime.MaxValue;
                var etime = DateTime.MinValue;
                foreach (var o in this.OriginalDatas.Where(t => t.StationName == cycinfo.STATION_NAME))
                {
                    if (o.SEARCH_TIME < stime)
                    {
                        stime = o.SEARCH_TIME;
                    }

                    if (o.SEARCH_TIME > etime)
                    {
                        etime = o.SEARCH_TIME;
                    }
                }

                // Time and StartTime both take the earliest SEARCH_TIME. EndTime takes the latest.
                cycinfo.Time = stime;
                cycinfo.StartTime = stime;
                cycinfo.EndTime = etime;
            }
        }

        public void SetIds(List<TMOS_DAL.MODEL.StudyPoint> pointIds)
        {
            foreach (var item in this.OriginalDatas)
            {
                // The first study point with a matching name wins. When the point name has no
                // match, the record is skipped, so StationId is not set either, even if the
                // station name would match.
                var p = pointIds.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (p == null)
                {
                    continue;
                }
                item.PointId = p.ID;
                var p2 = pointIds.FirstOrDefault(t => t.POINT_NAME == item.StationName);
                if (p2 == null)
                {
                    continue;
                }
                item.StationId = p2.ID;
            }

            foreach (var item in this.CycInfos)
            {
                var p = pointIds.FirstOrDefault(t => t.POINT_NAME == item.STATION_NAME);
                if (p == null)
                {
                    continue;
                }
                item.PointId = p.ID;
                // The cycle's coordinates are replaced by the study point's only when GetHD
                // between the two exceeds 0.5. At 0.5 or below, the cycle keeps its own N, Z and
                // E.
                double d = AngCoordCaculater.GetHD(p, item);
                if (d > 0.5)
                {
                    item.N = p.N;
                    item.Z = p.Z;
                    item.E = p.E;
                }
            }
        }
    }
}

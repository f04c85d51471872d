/*
 * Upload payload for one cycle. The constructor copies the cycle number, the task name and every
 * cycle record of a DataCollection into flat PointData entries holding coordinates, per-cycle
 * changes and accumulated changes.
 */
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;

namespace FHttpUpLoad.AllaVoPlatform
{
    /// <summary>
    /// upload_cycle 上传的一个周期的成果数据
    /// </summary>
    public class DataModel
    {
        /// <summary>
        /// Leaves Cyc at 0, TaskName null and Points as an empty list.
        /// </summary>
        public DataModel() { }

        public DataModel(DataCollection dataCollection)
        {
            Cyc = dataCollection.DataCyc;
            // A collection without a task gives a null TaskName rather than an exception; Cycs
            // itself must not be null.
            TaskName = dataCollection.Task?.TaskName;
            // Each record maps one-to-one, in collection order, replacing the default empty list.
            // Time becomes text with a four-digit year and a 24-hour clock, so half past two in
            // the afternoon ends in 14:30:00.
            Points = dataCollection.Cycs.Select(t => new PointData
            {
                PointName = t.POINT_NAME,
                StationName = t.StationName,
                Time = t.Time.ToString("yyyy-MM-dd HH:mm:ss"),
                N = t.N,
                E = t.E,
                Z = t.Z,
                ThisdN = t.This_dN,
                ThisdE = t.This_dE,
                ThisdZ = t.This_dZ,
                AcdN = t.Ac_dN,
                AcdE = t.Ac_dE,
                AcdZ = t.Ac_dZ,
            }).ToList();
        }

        /// <summary>
        /// 周期号
        /// </summary>
        public int Cyc { get; set; }
        public string TaskName { get; set; }
        public List<PointData> Points { get; set; } = new List<PointData>();

        public class PointData
        {
            public string PointName { get; set; }
            public string StationName { get; set; }
            public string Time { get; set; }
            public double N { get; set; }
            public double E { get; set; }
            public double Z { get; set; }
            public double ThisdN { get; set; }
            public double ThisdE { get; set; }
            public double ThisdZ { get; set; }
            public double AcdN { get; set; }
            public double AcdE { get; set; }
            public double AcdZ { get; set; }
        }
    }
}

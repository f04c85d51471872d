/*
 * Key contracts for measured data. IDataId exposes point, station and task IDs as read-only.
 * IOrgldId makes them settable and adds a cycle number. Two interfaces extend IOrgldId, one adding
 * a search time and the other adding point and station names plus SuppleFromId.
 */
using QuariLor;
using System;

namespace TMOS_DAL.MODEL
{
    public interface IDataId
    {
        /// <summary>
        /// 点ID
        /// </summary>
        long PointId { get;}

        /// <summary>
        /// 测站ID
        /// </summary>
        long StationId { get;}

        /// <summary>
        /// 任务ID
        /// </summary>
        long TaskId { get; }
    }

    public interface IOrgldId
    {
        int CYC { get; set; }
        long TaskId { get; set; }
        long PointId { get; set; }
        long StationId { get; set; }
    }

    public interface IOrgldDataInfo:IOrgldId
    {
        DateTime SEARCH_TIME { get; set; }
    }

    public interface IOrglPointInfo:IOrgldId
    {
        long SuppleFromId { get; set; }
        string POINT_NAME { get; set; }
        string StationName { get; set; }
    }
}

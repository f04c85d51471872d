/*
 * Access to raw observation data by task and cycle: add, bulk add, delete a cycle, and query the
 * max cycle, distinct stations and max Ch. Results are bools, and a LastException property is
 * available.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 通过该类调取原始数据
    /// </summary>
    public interface IOriginalDataBLL
    {
        Exception LastException { get; }

        bool Add(OriginalData errorPoint);

        bool AddRange(IEnumerable<OriginalData> model);

        bool Delete(long TaskId, int Cyc);

        bool getMaxCYC(long TaskId, out int maxCyc);

        bool ListDistinctSt(long TaskId, int Cyc, out List<long> Sts);

        bool getMaxCh(long TaskId, int Cyc, long stId, out int MaxCh);
    }
}

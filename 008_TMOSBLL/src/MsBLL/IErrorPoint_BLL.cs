/*
 * Stores error point records one at a time or in bulk; each call returns a bool success flag.
 */
using QuariLor;
using System.Collections.Generic;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IErrorPoint_BLL
    {
        bool Add(ErrorPoint errorPoint);

        bool AddRange(IEnumerable<ErrorPoint> errorPoint);
    }
}

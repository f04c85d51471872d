using QuariLor;
using System.Collections.Generic;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// An export format for the original (raw) observations; found as a plug-in by OrglDOutputBLL.
    /// </summary>
    public interface IOrglDSaveAs : ISaveAs
    {
    }

    /// <summary>
    /// Returns the resection records stored under one record id; an unknown id may give an empty
    /// sequence.
    /// </summary>
    public interface IResectionRecordProvider
    {
        /// <summary>
        /// May be empty when no record matches.
        /// </summary>
        IEnumerable<BaseResectionRecord> ProvideResectionRecords(string ResectionRecordId);
    }
}

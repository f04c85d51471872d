/*
 * Bundles a cancel flag, false by default, with a list of InferApproCoord points that callers fill
 * in place.
 */
using QuariLor.TraverseNet;
using System.Collections.Generic;

namespace TMOS_BLL.OperationBLL
{
    public class ConfirmCpCoordArgs
    {
        public bool IsCancel { get; set; } = false;
        public List<InferApproCoord> InferApproCoords { get; } = new List<InferApproCoord>();
    }
}

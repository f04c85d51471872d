/*
 * Result whose content is a missing point, plus a list of original observations for supplying it,
 * empty by default.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    public class OnePointSuppleResult : QuariLor.CommonExecuteResult<MissingPoint>
    {
        public MissingPoint MissingPoint { get {
                return Content;
            } set {
                Content = value;
            } }

        public List<OriginalData> SuppleOrglDs { get; set; } = new List<OriginalData>();

    }
}

using QuariLor.TraverseNet.Model;
using System.Collections.Generic;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.QuickDb;

namespace TMOS_BLL.OperationBLL
{
    public class OrglDOutputBLL : BaseSaveAsBLL
    {
        public OrglDOutputBLL(IStudyPointProvider spProvider) : base(spProvider)
        {
            GetAllOrglDSaveAsType();
        }
        void GetAllOrglDSaveAsType()
        {
            AllSaveAs.AddRange(AlveTix.OtherModel.PlugInTool.GetInstances<IOrglDSaveAs>(Config.PlugInDllDir, Config.CoreDllPatterns));
        }
    }
}

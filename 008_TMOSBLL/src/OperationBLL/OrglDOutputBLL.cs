/*
 * Fills AllSaveAs with every IOrglDSaveAs export type the plug-in loader finds in the configured
 * plug-in directory for the core DLL patterns, once, at construction.
 */
using QuariLor.TraverseNet.Model;
using System.Collections.Generic;
using TMOS_BLL.OperationBLL.SaveAs;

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

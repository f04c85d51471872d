/*
 * Event data holding a list of projects, the project picked from it and a flag saying whether to
 * continue.
 */
using QuariLor;
using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class FinishInferEventArgs
    {
        public List<TMOSProject> TMOSProjects { get; } = new List<TMOSProject>();
        public TMOSProject SelectedProject { get; set; }
        public bool IsContinue { get; set; }
    }
}

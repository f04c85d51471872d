/*
 * Task-configuration class for tunnel detection that adds nothing to TaskInstruBLL.
 */
using System.Windows;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    public class TunnelDetectionTaskConfigBLL : TaskInstruBLL
    {
        public TunnelDetectionTaskConfigBLL()
        {
            
        }
    }
}

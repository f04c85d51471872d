/*
 * Power control that adds nothing to SouthPowerControl; all its behaviour is inherited.
 */
using System.Collections.Concurrent;
using System.Management.Instrumentation;
using QuataLor.Async;
using TsControlor;
using TsControlor.Manager;


namespace TMOS_BLL.Model
{
    public class FPowerControl : SouthPowerControl
    {
        public FPowerControl()
        {

        }
    }
}

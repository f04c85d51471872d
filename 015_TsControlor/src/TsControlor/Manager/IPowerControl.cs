/*
 * Describes a named instrument power switch: cancelable power on and off within a millisecond
 * timeout, configuration loaded by database and instrument name, and a settings window.
 */
using QuataLor.Async;
namespace TsControlor.Manager
{
    public interface IPowerControl
    {
        string Name { get; }
        string Description { get; }
        
        CancelableOperation<TSExecuteResult<Unit>> PowerOnAsync(int timeOutMs);
        
        CancelableOperation<TSExecuteResult<Unit>> PowerOffAsync(int timeOutMs);

        ICommManager CmdManager { get; set; }

        bool IsEnableShowSettingUI { get; }

        void LoadConfig(string dbName, string tsName);

        void ShowSettingUI();
    }
}

/*
 * Two IPowerControl implementations with fixed behaviour. SouthPowerControl reuses the
 * request-and-match logic of BytePowerControl but sets its four sequences to fixed ASCII strings,
 * where each request equals the response it waits for, and it turns off configuration.
 * TestPowerControl talks to no device: each power operation just waits one second and reports
 * success.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using QuariLor;
using QuataLor.Async;

namespace TsControlor.Manager
{

    public abstract class SouthPowerControl : BytePowerControl, IPowerControl
    {
        public const string NAME = "SouthPowerControl";

        /// <summary>
        /// These initialisers use constants, so declaring the constants further down does not
        /// change the values.
        /// </summary>
        readonly byte[] SupperPowerOn = Encoding.ASCII.GetBytes(CMDSupperPowerOn);
        readonly byte[] SupperPowerOnSymbol = Encoding.ASCII.GetBytes(CMDSupperPowerOnSymbol);
        readonly byte[] SupperPowerOff = Encoding.ASCII.GetBytes(CMDSupperPowerOff);
        readonly byte[] SupperPowerOffSymbol = Encoding.ASCII.GetBytes(CMDSupperPowerOffSymbol);
        private const string CMDSupperPowerOnSymbol = "oonn";
        private const string CMDSupperPowerOn = "oonn";
        private const string CMDSupperPowerOff = "ooff";
        private const string CMDSupperPowerOffSymbol = "ooff";
        /// <summary>
        /// Runs after the base field initialisers have set the four sequences to empty arrays, so
        /// these assignments are the ones in effect.
        /// </summary>
        public SouthPowerControl()
        {
            PowerOnRequestCmd = SupperPowerOn;
            PowerOnResponseCmd = SupperPowerOnSymbol;
            PowerOffRequestCmd = SupperPowerOff;
            PowerOffResponseCmd = SupperPowerOffSymbol;
            Name = NAME;
            IsEnableShowSettingUI = false;
            Description = FormatHelper.GetWord("SouthIControl");
        }
        /// <summary>
        /// Both overrides are empty, so the inherited loadConfig never replaces the fixed sequences
        /// with converted hex text.
        /// </summary>
        public override void ShowSettingUI()
        {

        }
        public override void LoadConfig(string dbName, string tsName)
        {

        }


    }

    public class TestPowerControl : IPowerControl
    {
        public string Name { get; } = nameof(TestPowerControl);

        public string Description => FormatHelper.GetWord("Test");

        public ICommManager CmdManager { get; set; }

        public bool IsEnableShowSettingUI => false;

        public void LoadConfig(string dbName, string tsName)
        {
        }

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOffAsync(int timeOutMs)
        {
            // The delay observes the operation's token; a cancellation surfaces as an exception
            // and comes back as a failed result. timeOutMs is not used.
            return new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(async token =>
            {
                try
                {
                    await Task.Delay(1000, token.Token);
                    return new TSExecuteResult<QuataLor.Async.Unit>(QuataLor.Async.Unit.Value);
                }
                catch (Exception ex)
                {
                    return new TSExecuteResult<QuataLor.Async.Unit>(ex);
                }
            });
        }

        public CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> PowerOnAsync(int timeOutMs)
        {
            return new CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>>(async token =>
            {
                try
                {
                    await Task.Delay(1000, token.Token);
                    return new TSExecuteResult<QuataLor.Async.Unit>(QuataLor.Async.Unit.Value);
                }
                catch (Exception ex)
                {
                    return new TSExecuteResult<QuataLor.Async.Unit>(ex);
                }
            });
        }

        public void ShowSettingUI()
        {
        }
    }
}

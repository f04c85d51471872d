/*
 * Supplies the base byte power control with ASCII request lines and the reply text that marks
 * success for switching power on and off. It registers its display format once per type and turns
 * the setting UI off, so only the fixed commands set in the constructor are used.
 */
using QuariLor;
using System.Text;

namespace TsControlor.Manager
{
    public class AllaVoPowerControl : BytePowerControl, IPowerControl
    {
        public const string NAME = "AllaVoPowerControl";
        static AllaVoPowerControl()
        {
            // Runs once, before the first instance or static member is used, so the format for
            // NAME exists before the constructor calls GetWord(NAME).
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }

        /// <summary>
        /// Requests end in CR LF; the matching response symbols are stored without a line ending.
        /// </summary>
        readonly byte[] SupperPowerOff = Encoding.ASCII.GetBytes("Request,poff\r\n");
        readonly byte[] SupperPowerOffSymbol = Encoding.ASCII.GetBytes("Response,poff");

        readonly byte[] SupperPowerOn = Encoding.ASCII.GetBytes("Request,pon\r\n");
        readonly byte[] SupperPowerOnSymbol = Encoding.ASCII.GetBytes("Response,pon");

        private const string CMDSupperPowerOn = "Request,pon\r\n";
        private const string CMDSupperPowerOnSymbol = "Response,pon";
        private const string CMDSupperPowerOff = "Request,poff\r\n";
        private const string CMDSupperPowerOffSymbol = "Response,poff";

        public AllaVoPowerControl()
        {
            // The inherited request and response slots are filled with the byte arrays, not the
            // string constants below.
            this.PowerOnRequestCmd = SupperPowerOn;
            this.PowerOnResponseCmd = SupperPowerOnSymbol;
            this.PowerOffRequestCmd = SupperPowerOff;
            this.PowerOffResponseCmd = SupperPowerOffSymbol;
            this.Name = NAME;
            this.IsEnableShowSettingUI = false;
            this.Description = FormatHelper.GetWord(NAME);
        }


        /// <summary>
        /// Empty on purpose: with IsEnableShowSettingUI false there is nothing to show, and the
        /// commands need no configuration.
        /// </summary>
        public override void ShowSettingUI()
        {
        }

        public override void LoadConfig(string dbName, string tsName)
        {
        }
    }
}

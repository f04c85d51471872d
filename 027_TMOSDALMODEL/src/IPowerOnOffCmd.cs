/*
 * Names an instrument and the command strings that switch it on and off.
 */
namespace TsControlor.CMD
{
    /// <summary>
    /// 仪器开关机命令
    /// </summary>
    public interface IPowerOnOffCmd
    {
        string InstrumentName { get; set; }

        string CMD_PowerOn { get; set; }

        string CMD_PowerOff { get; set; }
    }
}

/*
 * Reuses the NS10 sender but replaces CmdProductor with CMD_NS10_OLD; calls made through the
 * ns10Cmd field still use CMD_NS10.
 */
using AlveTix.GalrerenComunication;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 玛瑙有部分旧电池不支持NTS这个指令，兼容旧电池的指令处理
    /// </summary>
    public class NS10CMDSender_OlD : NS10CMDSender
    {
        public NS10CMDSender_OlD(ICommunicator Owner, BaseInstrument Setting) : base(Owner, Setting)
        {
            CmdProductor = new CMD_NS10_OLD();
        }
    }
}

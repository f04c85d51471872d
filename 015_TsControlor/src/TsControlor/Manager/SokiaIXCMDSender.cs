/*
 * Sends reflector settings through the IX command set and checks them: both constructors install a
 * CMD_SokiaIX judger, and the override writes the reflector constant and then queries it back for
 * comparison.
 */
using System;
using AlveTix.GalrerenComunication;
using TsControlor.CMD;
using QuariLor;
using TsControlor.Model;
namespace TsControlor.Manager
{
	public class SokiaIXCMDSender: SokiaCMDSender
    {
        public SokiaIXCMDSender(ICommunicator TSComunicationManager, BaseInstrument Setting)
            : base(TSComunicationManager, Setting)
        {
            SokiaCMDJudger = new CMD_SokiaIX();
        }
        public SokiaIXCMDSender():base()
        {
            SokiaCMDJudger = new CMD_SokiaIX();
        }
        /// <summary>
        /// https://www.sokkiaj.co.jp/library/support/document/manual/index.html
        /// </summary>
        protected override CommonExecuteResult setRefectorConst(ReflectorDefine reflector, Action<ExecuteResult, ReflectorDefine> DoAfterAnalyseDataReceive)
        {
                // A negative aperture counts as unset and becomes 20.
                int apt = reflector.Prism_Aperture < 0 ? 20 : reflector.Prism_Aperture;
                CommonExecuteResult val = WriteLine(SokiaCMDJudger.CMD_SetRelectorConstant(reflector.RefressType, reflector.Prism_Constant, apt), true);
                System.Threading.Thread.Sleep(1000);
                if (val.IsSuccess)
                {
                    Action<string> _action = (Data) =>
                      {
                          BCommand bdata = new BCommand();
                          if (SokiaCMDJudger.IsInstrumentContant(Data, bdata))
                          {
                              // The reported constant matches if it is within 1 of the requested
                              // one. For example, requested -30 and reported -30.4 differ by 0.4,
                              // which gives success; a reported -28 differs by 2, which gives
                              // PrismConst_NotMatch.
                              DoAfterAnalyseDataReceive?.Invoke((ExecuteResult)(Math.Abs(bdata.PrismConst - reflector.Prism_Constant)<1?YkCMDStatus.Execute_Success: YkCMDStatus.PrismConst_NotMatch), reflector);
                          }
                      };
                    // The callback is registered before "B" is written so that it can catch the
                    // reply. The method returns the write result at once, and the verdict arrives
                    // later through DoAfterAnalyseDataReceive.
                    SetCmdStringReceiveCallBack(_action, false);
                    WriteLine("B", true);
                    return val;
                }
                return val;
        }
    }
}

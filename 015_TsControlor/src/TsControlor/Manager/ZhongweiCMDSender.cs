using System;
using System.Threading;
using AlveTix.GalrerenComunication;
using QuariLor;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// Command sender of the Zhongwei (ZOOM) instruments: the Leica TM command set spoken through
    /// CMD_Zhongwei, which numbers every request with the sequence number this sender hands out.
    /// </summary>
    public class ZhongweiCMDSender : LeicaTMCMDSender, IZhongWeiTs, ISequenceNumberProvider
    {
        private int sequenceNumber = 0;

        public ZhongweiCMDSender()
        {
            CmdProductor = new CMD_Zhongwei(this);
        }

        public ZhongweiCMDSender(ICommunicator Owner, BaseInstrument Setting) : base(Owner, Setting)
        {
            CmdProductor = new CMD_Zhongwei(this);
        }

        /// <summary>Section ID the instrument reported in Initial.</summary>
        public string SectionId { get; private set; }

        /// <summary>Numbers run from 1 to 9999 and then start again.</summary>
        public bool ProvideSequenceNumber(ref int number)
        {
            number = Interlocked.Increment(ref sequenceNumber) % 10000;
            if (number == 0)
            {
                number = Interlocked.Increment(ref sequenceNumber) % 10000;
            }
            return true;
        }

        /// <summary>
        /// Asks the instrument for its section ID; the callback gets the instrument's answer.
        /// </summary>
        public CommonExecuteResult Initial(Action<CommonExecuteResult> DoAfterAnalyseDataReceive)
        {
            var cmd = (CMD_Zhongwei)CmdProductor;
            SetCmdStringReceiveCallBack(data =>
            {
                ExecuteResult er = ExecuteResult.OK;
                string sectionId = null;
                if (cmd.IsSectionId(data, ref er, ref sectionId))
                {
                    SetCmdStringReceiveCallBack(null, false);
                    SectionId = sectionId;
                    DoAfterAnalyseDataReceive?.Invoke(er == ExecuteResult.OK ? CommonExecuteResult.Success : new CommonExecuteResult(er.ToException()));
                }
            }, false);
            return WriteLine(CMD_Zhongwei.CMD_GetSectionId, true);
        }
    }
}

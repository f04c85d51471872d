/*
 * Communication module that picks heartbeat lines out of the instrument command stream and answers
 * them with the default filter's ACK. Every other line goes to the default filter, and lines that
 * filter rejects are echoed.
 */
using QuariLor;
using System;
using System.Linq;
using TMOS_TsControl.Manager;
using TsControlor.Manager;

namespace TMOS_BLL.Model
{
    public class IControlCommunicationModule : BaseCommunicationModule, ICommunicationModule, ITsConnectStateListener, ICmdFilter
    {
        public IControlCommunicationModule()
        {
           Alias = "IControl-I";
            Name = "IControlT";

        }
        /// <summary>
        /// "LY" is checked before "SOUTH", so a line containing both takes the first branch. The
        /// ACK is written only when Ts and its CmdManager exist, but the line is reported as
        /// non-command either way.
        /// </summary>
        public override bool IsTsCmd(string cmd)
        {
            if (cmd.Contains("LY"))//101报文
            {
                DisMsg(FormatHelper.GetWord("Received_heartbeat_response"));
                if (Ts!=null &&  Ts.CmdManager != null)
                {
                    Ts.CmdManager.Write(DefaultCmdFilter.ACK);
                }
                return false;//在这里分辨心跳指令
            }
            else if (cmd.Contains("SOUTH"))
            {
                DisMsg(FormatHelper.GetWord("Receive_heart_beat_content_format", cmd));
                if (Ts != null && Ts.CmdManager != null)
                {
                    Ts.CmdManager.Write(DefaultCmdFilter.ACK);
                }
                return false;//在这里分辨心跳指令
            }
            else
            {
                var r = base.IsTsCmd(cmd);
                if (r==false)
                {
                    DisMsg(">> "+cmd);
                }
                return r;
            }
            
        }
    }
}

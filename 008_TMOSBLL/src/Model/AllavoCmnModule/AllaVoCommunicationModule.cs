/*
 * Defines a communication module whose heartbeat is "Request,ID" plus CRLF. Any received buffer
 * containing "Response" counts as the heartbeat reply. Text containing Request, Response, From or
 * To is never passed on as a TS command.
 */
using QuariLor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TMOS_BLL.Model.AllavoCmnModule
{
    public class AllaVoCommunicationModule : BaseCommunicationModule, ICommunicationModule
    {
        private const string NAME = "AllaVoCommunicationModule";

        static AllaVoCommunicationModule()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));

        }

        public AllaVoCommunicationModule()
        {
            Alias = FormatHelper.GetWord(NAME);
            Name = NAME;
            HeartBeatContent = Encoding.UTF8.GetBytes("Request,ID\r\n");

        }

        protected override bool IsReceiveHeartBeat(List<byte> buffer)
        {


            string str = Encoding.UTF8.GetString(buffer.ToArray());
            // The whole buffer is decoded, so "Response" anywhere in it, even mixed with other
            // data, matches.
            if (str.Contains("Response"))
            {
                return true;
            }
            return false;
        }


        public override bool IsTsCmd(string cmd)
        {
            // These are case-sensitive substring checks, so "To" rejects any command containing
            // it, such as "GetTotal", while lowercase "to" passes.
            if (cmd.Contains("Request") || cmd.Contains("Response") || cmd.Contains("From") || cmd.Contains("To"))
            {
                return false;
            }

            return base.IsTsCmd(cmd);
        }
    }
}

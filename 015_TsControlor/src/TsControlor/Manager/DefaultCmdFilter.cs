/*
 * Filters received lines: a line containing GR, RD or NF is answered at once with a single ACK
 * byte 0x06 through the controller and reported as not a Ts command, so it never reaches the
 * string callback. Every other line passes.
 */
using QuariLor;
using System;
using System.Linq;
using TsControlor.CMD;
using TsControlor.Sensor;

namespace TsControlor.Manager
{
    public class DefaultCmdFilter : ICmdFilter
    {
        readonly ICmdSendAndReceiver Controller;
        public DefaultCmdFilter(ICmdSendAndReceiver controller)
        {
            Controller = controller;
        }
        /// <summary>
        /// ACK
        /// </summary>
        public static byte[] ACK = new byte[] { 0x06 };

        public bool IsTsCmd(string cmd)
        {
            if (cmd.Contains("GR"))
            {
                Controller.Write(ACK);
                return false;
            }
            if (cmd.Contains("RD"))
            {
                Controller.Write(ACK);
                return false;
            }
            if (cmd.Contains("NF"))
            {
                Controller.Write(ACK);
                return false;
            }
            return true;
        }
    }
}

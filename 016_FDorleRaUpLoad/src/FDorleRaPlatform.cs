/*
 * Packs the non-control points of one cycle into binary packets and sends them over a single TCP
 * connection, then reports the outcome as a CommonExecuteResult. SendResultData runs GetBytesArray
 * and then Send on a thread-pool task. UpLoadToPlatform first copies UserData into liushuihao and
 * then defers to the base upload. The liushuihao property is shared state: GetBytesArray puts it
 * into every packet, so it must be set through UserData or by a caller before sending. Original
 * data is not uploaded, because SendOrglD only reports success.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FDorleRaUpLoad
{
    public class FDorleRaPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        /// <summary>
        /// Serial number written into each packet. It is set from UserData by ExplainUserData, or
        /// assigned directly through the plug-in's Liushuihao property.
        /// </summary>
        public string liushuihao { set; get; }
        /// <summary>
        /// Fixed platform settings: no user name or password is needed, but user data is required
        /// because it carries the serial number, as the introduce text asks.
        /// </summary>
        public FDorleRaPlatform() : base()
        {
            PlatformName = "telnovo";
            DefaultIp = "203.0.113.10";
            DefaultPort = 5015;
            IsNeedUserNameAndPsw = false;
            IsNeedUserData = true;
            Introduce = "请在用户数据中填写流水号";
        }

        /// <summary>
        /// Virtual so a subclass can parse UserData differently; here the whole string is taken as
        /// the serial number.
        /// </summary>
        protected virtual void ExplainUserData()
        {
           liushuihao= UserData;
        }

        public override Task<CommonExecuteResult<string>> UpLoadToPlatform(UpLoadDataCollection DataCollection)
        {
            // Must run before the base upload so that any packing done during it sees the current
            // serial number.
            ExplainUserData();
            return base.UpLoadToPlatform(DataCollection);
        }

        /// <summary>
        /// Sends every buffer on one connection, then reads a single reply of at most 50 bytes and
        /// turns its code into the result. Connect, write and receive failures are returned as the
        /// result's inner exception rather than thrown.
        /// </summary>
        protected CommonExecuteResult<string> Send(byte[][] buffers)
        {
            CommonExecuteResult<string> ExecuteResult = new CommonExecuteResult<string>();
            TcpClient client = new TcpClient();
            try
            {
                client.Connect(Server, Port);
            }
            catch (Exception e)
            {
                return ExecuteResult.SetInnerExecption(e);
            }
            // Buffers are written in array order, and a failed write stops the loop so later
            // packets are not sent.
            for (int i = 0; i < buffers.GetLength(0); i++)
            {
                byte[] Buffer = buffers[i];
                try
                {
                 client.GetStream().Write(Buffer, 0, Buffer.Length);
                client.GetStream().Flush();
                }
                catch(Exception ex)
                {
                    MyTcpClient.CloseAndDisposeTcpClient(client);
                    return ExecuteResult.SetInnerExecption(ex);
                }
            }
            int length = 0;
            byte[] buffer = new byte[50];
            try
            {
                // Waits up to 30 seconds for the reply; a timeout comes out of Receive as an
                // exception and takes the catch path.
                client.Client.ReceiveTimeout = 30000;
                length = client.Client.Receive(buffer);
            }
            catch(Exception e)
            {
                MyTcpClient.CloseAndDisposeTcpClient(client);
                return ExecuteResult.SetInnerExecption(e);
            }
            // The connection is closed before the reply is judged, so judging works only on the
            // bytes already read into buffer.
            MyTcpClient.CloseAndDisposeTcpClient(client);
            // Zero bytes means the peer closed without replying, which is reported as a server
            // response timeout.
            if (length < 1)
                return ExecuteResult.SetInnerExecption(new Exception("服务器响应超时"));
            // JudgePack returns negative codes for failures, and each listed code maps to its own
            // message. Any other value, including unlisted negatives, falls through to success.
            int replyCode = G_DOT_PACK.JudgePack(buffer, length);
            switch (replyCode)
            {
                case -66:
                    return ExecuteResult.SetInnerExecption(new Exception("数据包异常(程序报错)"));
                case -15:
                    return ExecuteResult.SetInnerExecption(new Exception("数据格式错误"));
                case -1:
                    return ExecuteResult.SetInnerExecption(new Exception("CRC效验失败"));
                case -2:
                    return ExecuteResult.SetInnerExecption(new Exception("包头错误"));
                case -3:
                    return ExecuteResult.SetInnerExecption(new Exception("设备不存在"));
                case -4:
                    return ExecuteResult.SetInnerExecption(new Exception("流水号不存在"));
                case -5:
                    return ExecuteResult.SetInnerExecption(new Exception("数据格式错误"));
                case -6:
                    return ExecuteResult.SetInnerExecption(new Exception("版本异常"));
                case -7:
                    return ExecuteResult.SetInnerExecption(new Exception("未找到对应文件（测点或者桩号不存在）"));
                case -8:
                    return ExecuteResult.SetInnerExecption(new Exception("有字段为空"));
                case -9:
                    return ExecuteResult.SetInnerExecption(new Exception("数据包重复"));
                case -10:
                    return ExecuteResult.SetInnerExecption(new Exception("数据包重复"));
                default:
                    break;
            }
            ExecuteResult.IsSuccess = true;
            return ExecuteResult;
        }

        /// <summary>
        /// Builds the packet array from the points that are not control points, narrowing N to X
        /// and E to Y as float. Each full packet covers CX_DATA_PACK_PER points, plus one packet
        /// for any remainder. For example, with 10 per pack and 23 points, wholenum is 2, remnant
        /// is 3, and three packets start at indexes 0, 10 and 20. With fewer points than one pack,
        /// a single packet starts at index 0.
        /// </summary>
        public static void GetBytesArray(List<Cyc> List,string liushuihao, string instrID, out byte[][] buffers)
        {
            List<Dot> dotList = new List<Dot>();
            foreach (Cyc data in List)
            {
                if (!data.IsControlPoint)
                {
                    dotList.Add(new Dot()
                    {
                        strDotName = data.POINT_NAME,
                        fDotX = (float)data.N,
                        fDotY = (float)data.E
                    });
                }
            }
            if (dotList.Count < 1)
                buffers = new byte[1][];
            int wholenum = dotList.Count / Global.CX_DATA_PACK_PER;
            int remnant = dotList.Count % Global.CX_DATA_PACK_PER;
            // The counter, code and station values are always sent as zero.
            int liushuihaoNum = 0;
            int tellCode = 0, staName = 0;
            // The cycle number comes from the first element of the unfiltered list, so that list
            // must not be empty even when every point is a control point.
            int Cyc = List[0].CYC;
            if (wholenum > 0)
            {

                // The array gets one extra slot only when a partial pack remains.
                buffers = new byte[remnant > 0 ? wholenum + 1 : wholenum][];
                for (int i = 0; i < wholenum; i++)
                {
                    byte[] buffer;
                    // PackDotData receives the whole list and a start offset; the i-th packet
                    // starts at i * CX_DATA_PACK_PER.
                    G_DOT_PACK.PackDotData(out buffer, liushuihao, instrID, liushuihaoNum, tellCode, staName, dotList, i * Global.CX_DATA_PACK_PER, Cyc, "");
                    buffers[i] = buffer;
                }
                if (remnant > 0)
                {
                    byte[] buffer;
                    G_DOT_PACK.PackDotData(out buffer, liushuihao, instrID, liushuihaoNum, tellCode, staName, dotList, wholenum * Global.CX_DATA_PACK_PER, Cyc, "");
                    buffers[wholenum] = buffer;
                }
            }
            else
            {
                buffers = new byte[1][];
                byte[] buffer;
                G_DOT_PACK.PackDotData(out buffer, liushuihao, instrID, liushuihaoNum, tellCode, staName, dotList, 0, Cyc, "");
                buffers[0] = buffer;
            }
        }
        /// <summary>
        /// Runs the packing and the blocking socket work on a thread-pool thread so the awaiting
        /// caller is not blocked.
        /// </summary>
        public async Task<CommonExecuteResult<string>> SendResultData(DataCollection DataCollection)
        {
            return await Task.Run<CommonExecuteResult<string>>(() =>
            {
                string InstrID = "";
                byte[][] Buffers;

                GetBytesArray(DataCollection.Cycs,liushuihao, InstrID, out Buffers);
                return Send(Buffers);
               
            });

        }

        protected async override Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            return await SendResultData(DataCollection);
        }

        /// <summary>
        /// Returns a successful result without opening any connection, so original data is never
        /// sent.
        /// </summary>
        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            CommonExecuteResult<string> ExecuteResult = new CommonExecuteResult<string>();
            ExecuteResult.IsSuccess = true;
            return ExecuteResult.ToResult<CommonExecuteResult<string>>();
        }
    }
}

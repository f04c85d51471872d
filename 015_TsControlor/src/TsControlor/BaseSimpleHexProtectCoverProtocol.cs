/*
 * Implements a simple hex protocol for a protective cover. SetUserData parses JSON holding hex
 * strings for the rise and close request and response commands and stores them as byte arrays. The
 * request getters return the same stored bytes every round and call Reset on the first round. The
 * reply checks compare incoming bytes with the stored response through IsCmdReponse.
 */
using System;
using System.Web.Script.Serialization;
using QuataLor;
using AlveTix;
using QuariLor;

namespace TsControlor
{
    public abstract class BaseSimpleHexProtectCoverProtocol : BaseSimpleHexProtocol
    {
        /// <summary>
        /// Args is replaced first and the arrays are set one by one. A bad hex string after the
        /// first leaves the earlier values updated while the call reports failure with the
        /// exception message.
        /// </summary>
        public virtual CommonExecuteResult SetUserData(string json)
        {
            try
            {
                Args = js.Deserialize<SimpleProtectCoverHexProtocolArgs>(json);
                RiseCoverCmd = StringHelper.HexStrToBytes(Args.RiseCoverRequestCmd);
                RiseCoverResponseCmd = StringHelper.HexStrToBytes(Args.RiseCoverResponseCmd);
                CloseCoverRequestCmd = StringHelper.HexStrToBytes(Args.CloseCoverRequestCmd);
                CloseCoverResponseCmd = StringHelper.HexStrToBytes(Args.CloseCoverResponseCmd);
                return CommonExecuteResult.Success;
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProtectCoverProtocolDesializationFailedFormat", ex.Message)));
            }
        }


        /// <summary>
        /// One static serializer is shared by all instances.
        /// </summary>
        static JavaScriptSerializer js = new JavaScriptSerializer();

        /// <summary>
        /// 开闭指令最大发送次数
        /// </summary>
        public int MaxSendCmdCount { get; protected set; } = 3;

        /// <summary>
        /// 保护盖等待指令执行时间
        /// </summary>
        public int CoverOpationTimeuse { get; protected set; } = 30000;

        /// <summary>
        /// These arrays stay empty until SetUserData succeeds, so an unconfigured protocol sends
        /// empty requests and compares replies against empty responses.
        /// </summary>
        protected byte[] RiseCoverCmd { get; set; } = new byte[0];
        protected byte[] RiseCoverResponseCmd { get; set; } = new byte[0];
        protected byte[] CloseCoverRequestCmd { get; set; } = new byte[0];
        protected byte[] CloseCoverResponseCmd { get; set; } = new byte[0];

        public SimpleProtectCoverHexProtocolArgs Args { get; private set; } = new SimpleProtectCoverHexProtocolArgs();


        /// <summary>
        /// The index matters only at 0, where Reset runs; every index returns the same close
        /// request.
        /// </summary>
        public byte[] GetDeclineCoverCmd(int index)
        {
            if (index == 0)
                Reset();
            return CloseCoverRequestCmd;
        }

        public byte[] GetRiseCoverCmd(int index)
        {
            if (index == 0)
                Reset();
            return RiseCoverCmd;
        }

        /// <summary>
        /// lastSendCmd is unused; only the incoming bytes and the stored close response are
        /// compared.
        /// </summary>
        public bool IsCoverClose(byte[] cmd, int count, byte[] lastSendCmd)
        {
            return IsCmdReponse(cmd, count, CloseCoverResponseCmd);
        }

        /// <summary>
        /// Works the same way as IsCoverClose but compares against the rise response.
        /// </summary>
        public bool IsCoverRise(byte[] cmd, int count, byte[] lastSendCmd)
        {
            return IsCmdReponse(cmd, count, RiseCoverResponseCmd);
        }

        /// <summary>
        /// Returns the localized word for empty, not the JSON last passed to SetUserData.
        /// </summary>
        public virtual CommonExecuteResult<string> GetUserData()
        {
            return new CommonExecuteResult<string>(FormatHelper.GetWord("Empty"));
        }
    }

    /// <summary>
    /// 简单字节开关盖协议参数
    /// </summary>
    public class SimpleProtectCoverHexProtocolArgs
    {
        /// <summary>
        /// 打开递归发送指令（hex 格式）
        /// </summary>
        public string RiseCoverRequestCmd { get; set; }

        /// <summary>
        /// 打开主动回复指令（hex 格式）
        /// </summary>
        public string RiseCoverResponseCmd { get; set; }

        /// <summary>
        /// 关闭递归发送指令（hex 格式）
        /// </summary>
        public string CloseCoverRequestCmd { get; set; }

        /// <summary>
        /// 关闭主动回复指令（hex 格式）
        /// </summary>
        public string CloseCoverResponseCmd { get; set; }
    }

}

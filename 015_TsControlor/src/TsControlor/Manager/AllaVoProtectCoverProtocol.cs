/*
 * Gives the hex cover protocol base the UTF-8 request lines that raise and lower the cover and the
 * reply text that marks each as done. It also sets a send count of 4 and an operation time of
 * 45000, and ignores user data.
 */
using QuariLor;
namespace TsControlor.Manager
{
    /// <summary>
    /// 实现瑞得的防护罩升降协议
    /// </summary>
    public class AllaVoProtectCoverProtocol : BaseSimpleHexProtectCoverProtocol, IProtectCoverProtocol
    {
        static string NAME = "AllaVoProtectCoverProtocol";
        const string riseCmd = "Request,coveron\r\n";
        const string declineCmd = "Request,coveroff\r\n";
        static byte[] riseCmdBytes = System.Text.Encoding.UTF8.GetBytes(riseCmd);
        static byte[] riseSuccessSymbol = System.Text.Encoding.UTF8.GetBytes("Response,coveron");

        static byte[] declineCmdBytes = System.Text.Encoding.UTF8.GetBytes(declineCmd); 
        static byte[] declineSuccessSymbol = System.Text.Encoding.UTF8.GetBytes("Response,coveroff");

        static AllaVoProtectCoverProtocol()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }
        public AllaVoProtectCoverProtocol()
        {
            Name = NAME;
            Alias = FormatHelper.GetWord(NAME);
            // Both values are only stored here; the base class decides how the count and the time
            // are applied.
            MaxSendCmdCount=4;
            CoverOpationTimeuse=45000;

            RiseCoverCmd = riseCmdBytes;
            RiseCoverResponseCmd = riseSuccessSymbol;

            // Lowering uses the decline request and the "Response,coveroff" reply, which pair with
            // the raise command as coveron and coveroff.
            CloseCoverRequestCmd = declineCmdBytes;
            CloseCoverResponseCmd = declineSuccessSymbol;
        }
        /// <summary>
        /// Any JSON, even null or malformed, is accepted and ignored, and the result is always
        /// Success.
        /// </summary>
        public override CommonExecuteResult SetUserData(string json)
        {
            return CommonExecuteResult.Success;
        }
    }
}

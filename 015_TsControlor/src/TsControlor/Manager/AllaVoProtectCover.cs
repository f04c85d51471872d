/*
 * Protective cover driver that puts the cover protocol defined alongside it into the base binary
 * cover logic. Connect only builds a TSCommManager over the inherited ts and reports success
 * without exchanging any bytes.
 */
using System.Threading.Tasks;
using QuariLor;
namespace TsControlor.Manager
{
    public class AllaVoProtectCover : BaseBinaryProtectCover, IProtectCover
    {
        public const string NAME = "AllaVoProtectCover";
        static AllaVoProtectCover()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }
        public AllaVoProtectCover()
        {
            Name = NAME;
            Alias = FormatHelper.GetWord(NAME);
            this.ProtectCoverProtocol = new AllaVoProtectCoverProtocol();
        }


        public override Task<CommonExecuteResult> Connect()
        {
            // A new manager replaces any earlier one on each Connect.
            this.CommManager = new TSCommManager(ts);
            return CommonExecuteResult.Success.ToResult();
        }


    }
}

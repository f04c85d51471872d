/*
 * Wind-speed provider that registers its display text once per type in the static constructor,
 * then gives each instance its name, description and AllaVoWindSpeedProtocol, and reads only over
 * the TS connection.
 */
using QuariLor;
using System.Threading.Tasks;
using System.Windows.Forms;
using QuataLor.Async;
using TsControl.Manager.WindSpeedProvider;
using TsControlor;
using TsControlor.Manager;

namespace TsControl.Manager.AllaVo
{
    public class AllaVoWindSpeedProvider : BaseWindSpeedProvider, IWindSpeedProvider
    {
        public const string NAME = nameof(AllaVoWindSpeedProvider);

        static AllaVoWindSpeedProvider()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }


        public AllaVoWindSpeedProvider() : base()
        {
            Name = NAME;
            Description = FormatHelper.GetWord(NAME);
            SensorProtocol = new AllaVoWindSpeedProtocol();
        }

        /// <summary>
        /// Always succeeds without opening a port, because the manager wraps whatever TS holds when
        /// start runs.
        /// </summary>
        protected override Task<CommonExecuteResult<ICommManager>> start()
        {
            return new CommonExecuteResult<ICommManager>(
                   new TSCommManager(TS)).ToResult();
        }
    }
}

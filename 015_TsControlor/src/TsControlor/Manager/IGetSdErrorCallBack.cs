using System;
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// What a distance measurement needs from its caller: the reading-difference limits, whether
    /// to switch ATR on with the reflector, and where to report log lines and errors.
    /// </summary>
    public interface IGetSdErrorCallBack
    {
        CheckReadingDiffParam CheckReadingDiffParam { get; set; }

        bool AutoSetATR { get; set; }

        Action<TSComunicationManager, string> InnerLogDisplayCallBack { get; set; }

        /// <summary>Asked on an ignorable accuracy warning; true keeps the reading.</summary>
        Func<TSComunicationManager, ExecuteResult, Task<bool>> IsContinueWhileIgnorableErrorCallBack { get; set; }

        Action<TSComunicationManager, SdError> NotIgnorableErrorCallBack { get; set; }
    }
}

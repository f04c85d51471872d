/*
 * Declares a handler that acts on a command string using MainBLL.
 */
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Manager;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 命令类
    /// </summary>
    public interface ICmdHandler
    {

        void Handle(string cmd, MainBLL mainBLL);
    }
}

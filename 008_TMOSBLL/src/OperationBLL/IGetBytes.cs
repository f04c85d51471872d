/*
 * Declares an asynchronous source of a byte array wrapped in a result.
 */
using System.Threading.Tasks;
using AlveTix;
namespace TMOS_BLL.OperationBLL
{
    public interface IGetBytes
    {
        System.Threading.Tasks.Task<QuariLor.CommonExecuteResult<byte[]>> GetBytes();
    }
}

/*
 * Writes a byte array with a length and returns a CommonExecuteResult.
 */
using QuariLor;

namespace AlveTix.GalrerenComunication
{
    public interface IDataSender
    {
        QuariLor.CommonExecuteResult WriteBytes(byte[] content, int contentLenght);
    }
}

/*
 * Serial controller exposing whether its port exists, plus an I/O-error event that carries the
 * exception.
 */
using System;

namespace AlveTix.GalrerenComunication
{
    public interface IComManager : ISendReceiveController
    {
        bool IsComExist { get; }
        event Action<IComManager, Exception> OnIOError;
    }
}

namespace TSUI
{
    using System;

    /// <summary>
    /// Let: hands an object to a function and returns what it gives (the counterpart of
    /// QuariLor's Apply, which returns the object itself).
    /// </summary>
    internal static class ScopeExtend
    {
        public static R Let<T, R>(this T obj, Func<T, R> func)
        {
            return func(obj);
        }
    }
}

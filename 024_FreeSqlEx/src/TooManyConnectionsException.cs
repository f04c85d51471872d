/*
 * Exception with a fixed message about exceeding the server's connection limit.
 */
using System;

namespace FreeSqlEx
{
    public class TooManyConnectionsException : Exception
    {
        public TooManyConnectionsException() : base("Too Many Connection : 不能一次性操作过多的数据库，或修改【my.ini.max_connections】") { }
    }
}

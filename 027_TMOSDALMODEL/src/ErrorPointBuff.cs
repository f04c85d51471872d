/*
 * Stores ErrorPoint records in a separate buffer table, fmos_errorpointbuff, with no members of
 * its own.
 */
using FreeSql.DataAnnotations;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 错误点缓存
    /// </summary>
    [Table(Name = "fmos_errorpointbuff")]
    public class ErrorPointBuff : ErrorPoint
    {
        public ErrorPointBuff() : base()
        {
        }
    }
}

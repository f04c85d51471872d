/*
 * Declares an empty public class, TSCSTR, with no members.
 */
using System.Windows.Media.Media3D;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Entity;
using TsControlor.Manager;

namespace TsControlor
{
    public class TSCSTR
    {
    }
}

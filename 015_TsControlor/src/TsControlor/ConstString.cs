/*
 * Empty static class; declares no members.
 */
namespace TsControlor
{
    public static class ConstString
    {
    }
}

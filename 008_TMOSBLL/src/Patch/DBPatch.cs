namespace TMOS_BLL.Patch
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class DBPatch
    {
    }
}

namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// An export format for the adjusted results; found as a plug-in by ResultDSaveAsBLL.
    /// </summary>
    public interface IResultDSaveAs : ISaveAs
    {
    }
}

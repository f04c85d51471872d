/*
 * Exports Guangzhou-platform text files, one per cycle, using the rows as arranged by the round
 * method (CH).
 */
namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 导出原始数据，广州平台，测回法
    /// </summary>
    public class OrglDSaveToGuangZhouCh : BaseOrglDSaveAsGuangZhou, IOrglDSaveAs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OrglDSaveToGuangZhouCh()
        {
            MsMethod = TsControlor.Model.MsMethod.CH;
            Name = "广州平台(测回法)";
            FileType = "txt";
        }
    }
}

/*
 * Exports Guangzhou-platform text files, one per cycle, using the rows as arranged by the
 * full-circle method.
 */
namespace TMOS_BLL.OperationBLL.SaveAs
{
    /// <summary>
    /// 导出原始数据，广州平台，全圆法
    /// </summary>
    public class OrglDSaveToGuangZhouFillCircle : BaseOrglDSaveAsGuangZhou, IOrglDSaveAs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OrglDSaveToGuangZhouFillCircle()
        {
            MsMethod = TsControlor.Model.MsMethod.FullCircle;
            Name = "广州平台(全圆观测法)";
            FileType = "txt";
        }
    }
}

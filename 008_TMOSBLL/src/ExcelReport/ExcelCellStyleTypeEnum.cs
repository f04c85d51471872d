namespace GalrerenPublicModel.Excel
{
    /// <summary>
    /// The cell styles of EPPlusHelper.SetRangeCellStyle, by name (SeltebexExcel passes them as int).
    /// Written here from its one caller: the library that named it is not in the tree.
    /// </summary>
    public enum ExcelCellStyleTypeEnum
    {
        /// <summary>
        /// 默认样式：细边框，居中（EPPlusHelper 的 0）
        /// </summary>
        NONE = 0,
    }
}

namespace TMOS_BLL.Model
{
    using System.Collections.Generic;
    using AlveTix.OtherModel.APPTool;
    using TMOS_DAL.MODEL;

    /// <summary>
    /// 列名：the words the BLL's converters show (TaskTypeToStringConverter): each TaskType with the
    /// word of its TaskTypeDescription.
    /// </summary>
    public static class ColumnString
    {
        public static Dictionary<TaskType, string> TaskTypeDescriptions { get; } = new Dictionary<TaskType, string>();

        static ColumnString()
        {
            DescriptionHelper.GetDescription<TaskType, TaskTypeDescriptionAttribute>(TaskTypeDescriptions, new List<string>());
        }
    }
}

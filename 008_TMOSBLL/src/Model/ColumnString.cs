namespace TMOS_BLL.Model
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using AlveTix.OtherModel.APPTool;
    using QuariLor;
    using TMOS_DAL.MODEL;

    /// <summary>
    /// 列名：the words the BLL's converters show (TaskTypeToStringConverter): each TaskType with the
    /// word of its TaskTypeDescription; and the captions the views of T-MOS-DATA show for the columns of
    /// the BLL's tables and lists. A column's caption is the word of its property's [Pro] DisplayName;
    /// columns of no registered model keep their name.
    /// </summary>
    public static class ColumnString
    {
        public static Dictionary<TaskType, string> TaskTypeDescriptions { get; } = new Dictionary<TaskType, string>();

        /// <summary>
        /// column name → caption
        /// </summary>
        public static Dictionary<string, string> Columns { get; } = new Dictionary<string, string>();

        /// <summary>
        /// 计算方法 (the descriptions of the adjustors the tasks can use)
        /// </summary>
        public static List<string> CalMethods => TaskExtend.GetCalDescripitons().Select(t => FormatHelper.GetWord(t.Description)).ToList();

        /// <summary>
        /// 定权方法, in the order of SetWeightMethod
        /// </summary>
        public static List<string> SetWeightMethods => Enum.GetValues(typeof(QuariLor.TraverseNet.Adjust.SetWeightMethod)).Cast<Enum>()
            .Select(t => FormatHelper.GetWord(t.GetType().GetField(t.ToString()).GetCustomAttribute<DescriptionAttribute>()?.Description ?? t.ToString())).ToList();

        static ColumnString()
        {
            DescriptionHelper.GetDescription<TaskType, TaskTypeDescriptionAttribute>(TaskTypeDescriptions, new List<string>());
            RegistColumns<TMOS_DAL.MODEL.Cyc>();
        }

        /// <summary>
        /// 注册 T 的各属性的列名
        /// </summary>
        public static void RegistColumns<T>()
        {
            foreach (var pro in typeof(T).GetProperties())
            {
                var att = pro.GetCustomAttribute<ProAttribute>();
                if (att?.DisplayName == null)
                    continue;
                Columns[pro.Name] = FormatHelper.GetWord(att.DisplayName);
            }
        }

        /// <summary>
        /// 设置表格列标题
        /// </summary>
        public static void SetTableCaption(DataTable dt)
        {
            if (dt == null)
                return;
            foreach (DataColumn column in dt.Columns)
            {
                if (Columns.TryGetValue(column.ColumnName, out var caption))
                    column.Caption = caption;
            }
        }
    }
}

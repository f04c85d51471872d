/*
 * Stores the cycle a binding base starts from, on top of AccVarBaseInfo, in
 * fmos_cycbindingbaseadjkey. Its properties are plain auto-properties, so no change raises
 * PropertyChanged by itself; a bound view is refreshed only when RisPropertyChanged is called.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using System.ComponentModel;
using System.Reflection;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 拟稳平差坐标基
    /// </summary>
    [Table(Name = "fmos_cycbindingbaseadjkey")]
    [Index("selfdefineIndex1", "CYC,TaskId")]
    public class CycBindingBaseKey : AccVarBaseInfo, IDentity, INotifyPropertyChanged
    {
        /// <summary>
        /// 从哪个周期开始使用
        /// </summary>
        [Description("从哪个周期开始使用")]
        public int CYC { get; set; } = 0;
        /// <summary>
        /// 显示周期。
        /// </summary>
        [Column(IsIgnore = true)]
        public string DisplayCyc { get; set; }

        public CycBindingBaseKey()
        {
        }

        #region 通知

        public event PropertyChangedEventHandler PropertyChanged;

        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        #endregion

        /// <summary>
        /// Shallow copy; the backing field of PropertyChanged is copied too, so the copy starts
        /// with the same subscribers.
        /// </summary>
        public CycBindingBaseKey Clone()
        {
            return (CycBindingBaseKey)MemberwiseClone();
        }

        /// <summary>
        /// 通知所有属性值改变了。
        /// </summary>
        public void RisPropertyChanged()
        {
            // GetProperties returns the public properties, inherited ones included, so one event
            // fires for each of them.
            var propertyInfos = GetType().GetProperties();

            foreach (PropertyInfo item in propertyInfos)
            {
                risPropertyChanged(item.Name);
            }
        }
    }
}

/*
 * Stores, for one task and calculation cycle, the reference coordinate setting as text in
 * fmos_quasisteadyadjustorbase, together with an in-memory selection flag. The cycle defaults to 0
 * while the task ID defaults to -1. RisPropertyChanged raises a change event for every public
 * property through reflection.
 */
using System.ComponentModel;
using QuariLor;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_quasisteadyadjustorbase")]
    public class QuasiSteadyAdjustorBase : IDentity, INotifyPropertyChanged
    {


        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;

        /// <summary>
        /// 计算周期
        /// </summary>
        public int CYC { get; set; } = 0;

        /// <summary>
        /// 参考坐标
        /// </summary>
        public string ReferCoord { get; set; } = string.Empty;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void risPropertyChanged(string pro)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pro));
            }
        }

        public void RisPropertyChanged()
        {

            System.Reflection.PropertyInfo[] pArray = this.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo p in pArray)
            {
                risPropertyChanged(p.Name);
            }
        }
        #endregion
        /// <summary>
        /// Backing field for IsChoosed. It is neither stored nor announced on change, so views pick
        /// up a new value only through RisPropertyChanged.
        /// </summary>
        private bool isSelected;


        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }
    }
}

/*
 * Links one point, by name and ID, to a named section within a task, stored in fmos_pointsection.
 * Its setters raise no events. Instead, RisPropertyChanged raises one event for every public
 * property so bound views can refresh in a single call.
 */
using System.ComponentModel;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_pointsection")]
    public class PointSection : IDentity, INotifyPropertyChanged
    {

        /// <summary>
        /// Both names start as empty text rather than null.
        /// </summary>
        public PointSection() {
            this.SectionName = "";
            this.POINT_NAME = "";
        }
        #region INotifyPropertyChanged 成员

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

            // Walks every public property by reflection and raises one event per property,
            // covering the section name, point name, IDs and selection flag.
            System.Reflection.PropertyInfo[] pArray = this.GetType().GetProperties();
            foreach (System.Reflection.PropertyInfo p in pArray)
            {
                risPropertyChanged(p.Name);
            }
        }


        #endregion

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 点ID
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 本次选中的点名
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;
        /// <summary>
        /// section名称
        /// </summary>
        public string SectionName { get; set; } = string.Empty;
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        private bool isChoosed = false;
        /// <summary>
        /// 该点是否选中了记录
        /// </summary>
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get
            {
                return isChoosed;
            }
            // The selection flag lives only in memory. After setting it, call RisPropertyChanged
            // if a view must show the change.
            set
            {
                isChoosed = value;
            }
        }
    }
}

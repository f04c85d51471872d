/*
 * Describes a point missing from one cycle at a station of a task. SourceCyc defaults to -1, and
 * IsSuppled is true exactly when SourceCyc differs from -1. RisPropertyChanged raises a change for
 * every public property via reflection, since the auto-properties raise none themselves.
 */
using System.ComponentModel;
using System.Reflection;

namespace TMOS_BLL.DataBrowseBLL
{
    public class MissingPoint:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int CYC { get; set; }
        public long PointId { get; set; }
        public long StationId { get; set; }
        public string StationName { get; set; }
        public long TaskId { get; set; }
        public string POINT_NAME { get; set; }
        public int SourceCyc { get; set; } = -1;
        /// <summary>
        /// 缺失的点，是否已被补齐
        /// </summary>
        public bool IsSuppled { get {
                return SourceCyc != -1;
            } }

        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        public void RisPropertyChanged() {
            PropertyInfo[] pis = typeof(MissingPoint).GetProperties();
            foreach (var pi in pis)
                risPropertyChanged(pi.Name);
        }
    }
}

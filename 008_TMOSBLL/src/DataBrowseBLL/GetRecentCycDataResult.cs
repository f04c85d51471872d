/*
 * Wraps a RecentCycData result with display text for binding. SourceCyc shows the content's cycle,
 * or "无" on failure. Remark shows the error message, or the number of rounds chosen from and the
 * deviation from the mean to one decimal. RisPropertyChanged raises PropertyChanged for every
 * public property found by reflection, so a bound view refreshes all of them at once; IsChoosed
 * raises nothing itself.
 */
using System.ComponentModel;
using System.Reflection;

namespace TMOS_BLL.DataBrowseBLL
{
    public class GetRecentCycDataResult:QuariLor.CommonExecuteResult<RecentCycData>, INotifyPropertyChanged
    {
        public MissingPoint MissingPoint { get; set; }
        public string SourceCyc
        {
            get
            {
                if (!IsSuccess)
                    return "无";
                else
                    return RecentCycData.CYC.ToString() ;
            }
        }
        private bool isChoosed = false;
        public bool IsChoosed
        {
            get { return isChoosed; }
            set {
                    isChoosed = value;
            }
        }
        public string Remark
        {
            get
            {
                if (!IsSuccess)
                    return ErrorMessage;
                else
                    return string.Format("从{0}个测回中挑选，偏离均值{1}mm", RecentCycData.InvokeChCount, RecentCycData.DisToAvg.ToString("F1"));
            }
        }
        public RecentCycData RecentCycData {
            get { return Content; }
            set { Content = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        public void RisPropertyChanged()
        {
            PropertyInfo[] pis = typeof(GetRecentCycDataResult).GetProperties();
            foreach (var pi in pis)
                risPropertyChanged(pi.Name);
        }
    }
}

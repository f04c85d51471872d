/*
 * Holds an instrument precision for a named station. The auto-properties raise no events
 * themselves; RisPropertyChanged raises PropertyChanged once for every public property found by
 * reflection.
 */
using System.ComponentModel;
using System.Reflection;

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
    public class StationPrecision : INotifyPropertyChanged
    {
        public string StationName { get; set; }
        public QuariLor.TraverseNet.InstrumentPrecision Precision { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }
        public void RisPropertyChanged()
        {
            var pis = GetType().GetProperties();
            foreach (var pi in pis)
            {
                risPropertyChanged(pi.Name);
            }
        }

    }
}

/*
 * Stores per-point dN, dE and dZ correction values in fmos_spcentralcorrection.
 */
using System.ComponentModel;
using QuariLor.TraverseNet.Adjust;
using FreeSql.DataAnnotations;
namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_spcentralcorrection")]
    public class SpCentralCorrection : IDentity,INotifyPropertyChanged
    {
        /// <summary>
        /// ID
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public double dN { get; set; } 
        public double dE { get; set; } 
        public double dZ { get; set; } 
        public long PointId { get; set; } 
        public string POINT_NAME { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises change events only for dN, dE and dZ, because the setters raise nothing. Call
        /// this after changing them so a bound view refreshes. With no subscriber, each
        /// null-conditional call does nothing.
        /// </summary>
        public void NoticUi()
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("dN"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("dE"));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("dZ"));
        }
    }
}

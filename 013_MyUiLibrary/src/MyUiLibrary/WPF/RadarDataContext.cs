/*
 * Data holder for a radar chart: a collection of RadarItem entries and a FreezableCollection of
 * RadarSize radii, each replaceable through a setter that reports the new collection by name via
 * OnChanged from the Notify base.
 */
using System.Windows;
using System.Windows.Controls;

namespace MyUiLibrary.WPF
{
    public class RadarDataContext : Notify
    {
        /// <summary>
        /// Freezable requires this override; WPF calls it when cloning, so it must return a new
        /// instance of this exact type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RadarDataContext();
        }        

        /// <summary>
        /// 数据对象
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RadarItem> Items
        {
            get 
            {
                return this.radarItems; 
            }
            set
            {
                this.radarItems = value;
                this.OnChanged("Items");
            }
        }

        /// <summary>
        /// 半径长度
        /// </summary>
        public System.Windows.FreezableCollection<RadarSize> Size
        {
            get 
            {
                return this.size;
            }
            set 
            {
                this.size = value;
                this.OnChanged("Size");
            }
        }
       
        /// <summary>
        /// Both collections start empty rather than null, so bindings and callers can add entries
        /// without first assigning one.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<RadarItem> radarItems = new System.Collections.ObjectModel.ObservableCollection<RadarItem>(); 

        private System.Windows.FreezableCollection<RadarSize> size = new System.Windows.FreezableCollection<RadarSize>();
    }
}

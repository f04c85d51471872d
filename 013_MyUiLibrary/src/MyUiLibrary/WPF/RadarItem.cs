/*
 * Two bindable values for a radar chart: an item with a name and a value, and a ring size. Setters
 * store the field and always raise PropertyChanged, even when the value has not changed.
 */
namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 雷达图的一项：名称和值
    /// </summary>
    public class RadarItem : Notify
    {
        /// <summary>
        /// Freezable requires this factory; it returns a new, empty item.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RadarItem();
        }

        private string name;
        private double value;

        public string Name
        {
            get { return name; }
            set { name = value; this.OnChanged("Name"); }
        }

        public double Value
        {
            get { return value; }
            // this.value is the field, while plain value is the setter's argument.
            set { this.value = value; this.OnChanged("Value"); }
        }
    }

    /// <summary>
    /// 雷达图的一圈半径
    /// </summary>
    public class RadarSize : Notify
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RadarSize();
        }

        private double size;

        public double Size
        {
            get { return size; }
            set { size = value; this.OnChanged("Size"); }
        }
    }
}

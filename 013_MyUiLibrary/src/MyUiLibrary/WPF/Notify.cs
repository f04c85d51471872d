/*
 * Base for bindable Freezable data objects. Subclasses call OnChanged with the property's name
 * from their setters, and must still implement CreateInstanceCore.
 */
using System.ComponentModel;
using System.Windows;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// Freezable的数据对象基类，属性改变时通知绑定
    /// </summary>
    public abstract class Notify : Freezable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

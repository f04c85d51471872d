/*
 * Selectable item whose IsChoosed changes are observable through property-change notification.
 */
using System.ComponentModel;

namespace AlveTix.OtherModel
{
    public interface IChoosable : INotifyPropertyChanged
    {
        bool IsChoosed { get; set; }
    }
}

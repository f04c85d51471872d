/*
 * Base for change notification: subclasses raise PropertyChanged by name, or by a lambda such as
 * () => Name whose member name is used.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace System
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // A body that is not a member access leaves memberExpression null, and the next line
            // throws NullReferenceException.
            var memberExpression = propertyExpression.Body as MemberExpression;
            string propertyName = memberExpression.Member.Name;
            OnPropertyChanged(propertyName);
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;
    }
}

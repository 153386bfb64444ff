/*
 * Raises PropertyChanged with the member name read from a lambda such as () => Name; a body that
 * is not a member access fails the cast.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace renrelio.vbecs.Common
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }
    }
}

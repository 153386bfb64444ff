using System;
using System.Windows;

namespace renrelio.vbecs.Control
{
    public static class ClassImplementHelper
    {
        // This is a more versatile version of the "as' keyword with built-in validation
        // It is used to determine if a variable (content) is or inherits from (implements) Type T
        private static T Implementor<T>( object content ) where T : class
        {
            // A direct match wins; otherwise only a FrameworkElement's DataContext is tried, so
            // any other object yields null.
            if ( content is T implementor )
            {
                return implementor;
            }

            var el = content as FrameworkElement;
            return el?.DataContext as T;
        }

        public static bool Implements<T>( object content, Action<T> action ) where T : class
        {
            T implementor = Implementor<T>( content );
            if ( implementor == null )
            {
                return false;
            }

            // A null action is allowed, and the match is still reported as true.
            action?.Invoke( implementor );
            return true;
        }
    }
}

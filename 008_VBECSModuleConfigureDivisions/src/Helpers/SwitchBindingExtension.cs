/*
 * Extends a WPF Binding so that the bound source value picks one of two objects. The source is
 * converted with Convert.ToBoolean, and the nested converter returns ValueIfTrue or ValueIfFalse.
 * The converter keeps a reference to its extension, so it reads both values when each conversion
 * happens rather than when it is created.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace VBECS.Module.ConfigureDivisions.Helpers
{
    public class SwitchBindingExtension : Binding
    {
        private class SwitchConverter : IValueConverter
        {
            private SwitchBindingExtension _switch;

            public SwitchConverter(SwitchBindingExtension switchExtension)
            {
                _switch = switchExtension;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Convert.ToBoolean maps null to false and nonzero numbers to true. A value it
                // cannot convert, such as the string "yes", throws, and the converter returns
                // UnsetValue so the target falls back to its default.
                try { return System.Convert.ToBoolean(value) ? _switch.ValueIfTrue : _switch.ValueIfFalse; }
                catch { return DependencyProperty.UnsetValue; }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Values written from the target are dropped, so updates flow from the source to
                // the target only.
                return Binding.DoNothing;
            }
        }

        [ConstructorArgument("valueIfTrue")]
        public object ValueIfTrue
        {
            get;
            set;
        }

        [ConstructorArgument("valueIfFalse")]
        public object ValueIfFalse
        {
            get;
            set;
        }

        public SwitchBindingExtension()
        {
            Initialize();
        }

        public SwitchBindingExtension(string path)
            : base(path)
        {
            Initialize();
        }

        public SwitchBindingExtension(string path, object valueIfTrue, object valueIfFalse)
            : base(path)
        {
            // Initialize resets both values to DoNothing, so it must run before these assignments
            // or it would overwrite them.
            Initialize();
            ValueIfTrue = valueIfTrue;
            ValueIfFalse = valueIfFalse;
        }

        private void Initialize()
        {
            ValueIfTrue = Binding.DoNothing;
            ValueIfFalse = Binding.DoNothing;

            Converter = new SwitchConverter(this);
        }
    }
}

/*
 * Gives a ComboBoxBase its own default style key, so a style keyed to WindowUsersComboBox is
 * looked up; it adds no behavior.
 */
using System.Windows;

namespace veldania.med.vbecs.Control.Controls.CustComboBox
{
    public class WindowUsersComboBox : ComboBoxBase
    {
        static WindowUsersComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowUsersComboBox), new FrameworkPropertyMetadata(typeof(WindowUsersComboBox)));
        }

        public WindowUsersComboBox()
        {
        }
    }
}

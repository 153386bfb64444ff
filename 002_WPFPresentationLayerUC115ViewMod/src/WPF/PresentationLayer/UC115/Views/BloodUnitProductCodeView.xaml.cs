/*
 * Code-behind of the blood unit product code view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WPF.PresentationLayer.UC115.Views
{
    public partial class BloodUnitProductCodeView : UserControl
    {
        public BloodUnitProductCodeView()
        {
            InitializeComponent();
        }
    }
}

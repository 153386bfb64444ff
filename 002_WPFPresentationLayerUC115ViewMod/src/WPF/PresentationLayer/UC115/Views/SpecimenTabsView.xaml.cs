/*
 * Code-behind of the specimen tabs view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace WPF.PresentationLayer.UC115.Views
{
    public partial class SpecimenTabsView : UserControl
    {
        public SpecimenTabsView()
        {
            InitializeComponent();
        }
    }
}

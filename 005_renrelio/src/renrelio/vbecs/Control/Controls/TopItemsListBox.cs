using System.Windows.Controls;

namespace renrelio.vbecs.Control.Controls
{
    /// <summary>
    /// The list box of the list pages.
    /// </summary>
    public class TopItemsListBox : ListBox
    {
    }
}

/*
 * Code-behind for the items view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.Common
{
    public partial class ItemsView : UserControl
    {
        public ItemsView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the map sidebar view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools
{
    public partial class MapSidebarView : UserControl
    {
        public MapSidebarView()
        {
            InitializeComponent();
        }
    }
}

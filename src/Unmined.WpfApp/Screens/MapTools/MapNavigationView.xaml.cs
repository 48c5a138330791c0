/*
 * Code-behind for the map navigation view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools
{
    public partial class MapNavigationView : UserControl
    {
        public MapNavigationView()
        {
            InitializeComponent();
        }
    }
}

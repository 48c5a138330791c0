/*
 * Code-behind for the map settings view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools
{
    public partial class MapSettingsView : UserControl
    {
        public MapSettingsView()
        {
            InitializeComponent();
        }
    }
}

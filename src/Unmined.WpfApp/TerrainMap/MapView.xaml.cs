/*
 * Code-behind for the map view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.TerrainMap
{
    public partial class MapView : UserControl
    {
        public MapView()
        {
            InitializeComponent();
        }
    }
}

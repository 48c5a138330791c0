/*
 * Code-behind for the block filter view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.BlockFilter
{
    public partial class BlockFilterView : UserControl
    {
        public BlockFilterView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the block filter item view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.BlockFilter
{
    public partial class BlockFilterItemView : UserControl
    {
        public BlockFilterItemView()
        {
            InitializeComponent();
        }
    }
}

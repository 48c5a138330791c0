/*
 * Code-behind for the level blocks item view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.Blocks
{
    public partial class LevelBlocksItemView : UserControl
    {
        public LevelBlocksItemView()
        {
            InitializeComponent();
        }
    }
}

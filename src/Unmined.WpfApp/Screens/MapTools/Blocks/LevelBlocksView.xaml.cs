/*
 * Code-behind for a WPF user control; InitializeComponent builds its layout from XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.Blocks
{
    public partial class LevelBlocksView : UserControl
    {
        public LevelBlocksView()
        {
            InitializeComponent();
        }
    }
}

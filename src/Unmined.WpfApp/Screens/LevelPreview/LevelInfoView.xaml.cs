/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public partial class LevelInfoView : UserControl
    {
        public LevelInfoView()
        {
            InitializeComponent();
        }
    }
}

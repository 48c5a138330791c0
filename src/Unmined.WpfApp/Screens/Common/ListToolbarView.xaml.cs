/*
 * Code-behind for a WPF user control whose layout is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.Common
{
    public partial class ListToolbarView : UserControl
    {
        public ListToolbarView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the GoogleMapsView control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.Export
{
    public partial class GoogleMapsView : UserControl
    {
        public GoogleMapsView()
        {
            InitializeComponent();
        }
    }
}

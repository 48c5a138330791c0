/*
 * Code-behind for the save image view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.MapTools.Export
{
    public partial class SaveImageView : UserControl
    {
        public SaveImageView()
        {
            InitializeComponent();
        }
    }
}

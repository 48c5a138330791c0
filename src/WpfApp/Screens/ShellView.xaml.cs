using System.Windows.Controls;

namespace Unmined.WpfApp.Screens
{
    public partial class ShellView : UserControl
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}

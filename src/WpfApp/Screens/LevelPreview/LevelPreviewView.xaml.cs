using System.Windows.Controls;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public partial class LevelPreviewView : UserControl
    {
        public LevelPreviewView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control that passes key events from its handler directly to the view
 * model.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public partial class LevelPreviewView : UserControl
    {
        public LevelPreviewView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DataContext must be a LevelPreviewViewModel, or the cast throws.
        /// </summary>
        private void GoToLocationTextOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ((LevelPreviewViewModel)DataContext).GoToLocationTextPreviewKeyDown(e);
        }
    }
}

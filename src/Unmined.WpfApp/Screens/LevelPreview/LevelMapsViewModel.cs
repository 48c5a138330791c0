/*
 * Empty Caliburn.Micro screen with no state beyond the base Screen.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class LevelMapsViewModel : Screen
    {
        public LevelMapsViewModel()
        {

        }
    }
}

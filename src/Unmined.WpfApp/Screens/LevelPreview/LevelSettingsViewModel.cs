/*
 * Empty Caliburn.Micro screen with no state beyond the base Screen.
 */
using Caliburn.Micro;
using Unmined.Core;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class LevelSettingsViewModel : Screen
    {
        public LevelSettingsViewModel()
        {

        }
    }
}

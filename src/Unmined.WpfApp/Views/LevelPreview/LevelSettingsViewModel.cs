/*
 * Declares no state or logic beyond what Caliburn.Micro's Screen provides.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.LevelPreview
{
    public class LevelSettingsViewModel : Screen
    {
    }
}

/*
 * Empty Screen subclass whose behaviour comes entirely from Caliburn.Micro's base Screen.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.LevelPreview
{
    public class LevelBlocksViewModel : Screen
    {
    }
}

/*
 * Empty subclass of Screen; every behaviour it has is inherited.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.LevelPreview
{
    public class LevelStylesViewModel : Screen
    {
    }
}

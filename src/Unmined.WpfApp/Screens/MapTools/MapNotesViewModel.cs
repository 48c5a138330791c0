/*
 * Empty Caliburn.Micro screen that adds no members to Screen.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Screens.MapTools
{
    public class MapNotesViewModel : Screen
    {
    }
}

/*
 * Declares a map notes Caliburn.Micro Screen with an empty constructor and no members.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using System.Windows;
using Unmined.Minecraft;
using Unmined.Minecraft.Geometry;

namespace Unmined.WpfApp.Views.MapTools
{
    public class MapNotesViewModel : Screen
    {
    	public MapNotesViewModel() {
    		
    	}

    }
}

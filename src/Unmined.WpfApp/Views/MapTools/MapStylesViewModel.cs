/*
 * Declares a map styles screen as a Caliburn.Micro Screen with only an empty constructor and no
 * state of its own.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Microsoft.Win32;
using Unmined.Core;
using Unmined.Core.Instance;
using Unmined.Core.Render;
using Unmined.Core.Render.Terrain;
using Unmined.WpfApp.TerrainMap;
using Unmined.WpfApp.Views;

namespace Unmined.WpfApp.Views.MapTools
{
    public class MapStylesViewModel : Screen
    {
    	public MapStylesViewModel()
    	{
    		
    	}
    }
}

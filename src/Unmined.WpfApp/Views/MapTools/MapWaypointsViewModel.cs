/*
 * Declares a map waypoints screen as a Caliburn.Micro Screen with only an empty constructor and no
 * state of its own.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using System.Windows;
using Unmined.Minecraft;
using Unmined.Minecraft.Geometry;
using Unmined.Core.Instance;
using Unmined.Minecraft.World;
using Unmined.Core.Render;
using Unmined.Core.Render.Terrain;
using Unmined.WpfApp.TerrainMap;
namespace Unmined.WpfApp.Views.MapTools
{
	public class MapWaypointsViewModel: Screen
	{

		public MapWaypointsViewModel() {
		}
	}
}

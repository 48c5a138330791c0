using BizKit.Wpf.Caliburn.Extensions;
using BizKit.Wpf.Extensions;
using Caliburn.Micro;
using Common.Logging;
using Microsoft.Win32;
using ParallelExtensionsExtras.Tasks;
using System.Windows;
using Unmined.Core.ChunkCaching;
using Unmined.Minecraft;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World.ChunkData;
using Unmined.WpfApp.Dialogs;
using Unmined.Core.Db;
using Unmined.Core.Instance;
using Unmined.Minecraft.World;
using Unmined.Core.Render;
using Unmined.Core.Render.Terrain;
using Unmined.WpfApp.TerrainMap;
using Unmined.Core.Render.ProgressiveRendering;
using Unmined.WpfApp.Dialogs.Progress;
using Unmined.Core.Db.QueryTasks;
using Unmined.Core.Entities;
namespace Unmined.WpfApp.Views.MapTools
{
	public class MapPlayersViewModel: Screen
	{

		public MapPlayersViewModel() {
		}
	}
}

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

namespace Unmined.WpfApp.Views.MapTools
{
    public class MapNotesViewModel : Screen
    {
    	public MapNotesViewModel() {
    		
    	}

    }
}

/*
 * Exports a rectangle of map regions as a folder of zoomable web map tiles and, optionally, an
 * index page with its scripts. Generate runs the render as a long-running task on a background
 * scheduler. It builds slices from the dimension's chunk source using the dimension's slice
 * options and block info, and publishes progress through RenderProgress and RenderProgressMax.
 * Abort and the error handler both go through the shared GeneratorCts. ProjectDimension must be
 * assigned before the screen is initialized and before Generate, since both dereference it. The
 * Region* edge properties present RegionArea's exclusive right and bottom edges as inclusive
 * values for editing.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Core.Export;
using Unmined.Core.Instance;
using Unmined.Core.Render;
using Unmined.Core.Render.Terrain;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Unmined.WpfApp.TerrainMap;
using Unmined.WpfApp.Views;

namespace Unmined.WpfApp.Views.MapTools
{
    public class GoogleMapsViewModel : Screen
    {
        private bool _done;
        private bool _generateIndex;
        private bool _generating;
        private int _maxZoom;
        private int _minZoom;
        private string _outputFolder;
        private RegionRect _regionArea;
        private int _renderProgress;
        private int _renderProgressMax;

        /// <summary>
        /// Index generation defaults to on and MinZoom to 4 zoom-out levels. OutputFolder defaults
        /// to an "Output" folder beside the executing assembly.
        /// </summary>
        public GoogleMapsViewModel()
        {
            GenerateIndex = true;
            MinZoom = 4;
            // GetDirectoryName returns null when the location has no directory part; OutputFolder
            // then stays null.
            var assemblyFolder = System.IO.Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location
            );
            if(assemblyFolder != null)
                OutputFolder = System.IO.Path.Combine(assemblyFolder, "Output");
        }

        /// <summary>
        /// Generate resets this at the start of each run. It becomes true only after tiles and the
        /// optional index are written without an exception.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            set
            {
                if(value.Equals(_done))
                    return;
                _done = value;
                NotifyOfPropertyChange(() => Done);
            }
        }

        [Import]
        public IFactory Factory { get; set; }

        public bool GenerateIndex
        {
            get { return _generateIndex; }
            set
            {
                if(value.Equals(_generateIndex))
                    return;
                _generateIndex = value;
                NotifyOfPropertyChange(() => GenerateIndex);
            }
        }

        /// <summary>
        /// Guards Generate against re-entry. It is cleared in the task's finally block whether the
        /// run completes, fails or is cancelled.
        /// </summary>
        public bool Generating
        {
            get { return _generating; }
            set
            {
                if(value.Equals(_generating))
                    return;
                _generating = value;
                NotifyOfPropertyChange(() => Generating);
            }
        }

        /// <summary>
        /// A new source is created for each run. Abort cancels whichever source is current, and the
        /// catch block reads it to tell a cancellation from a real error.
        /// </summary>
        public CancellationTokenSource GeneratorCts { get; set; }
        public int MaxZoom
        {
            get { return _maxZoom; }
            set
            {
                if(value == _maxZoom)
                    return;
                _maxZoom = value;
                NotifyOfPropertyChange(() => MaxZoom);
            }
        }

        /// <summary>
        /// Entered as a positive number of zoom-out levels; Generate negates it, so the default 4
        /// becomes tile zoom -4.
        /// </summary>
        public int MinZoom
        {
            get { return _minZoom; }
            set
            {
                if(value == _minZoom)
                    return;
                _minZoom = value;
                NotifyOfPropertyChange(() => MinZoom);
            }
        }

        public string OutputFolder
        {
            get { return _outputFolder; }
            set
            {
                if(value == _outputFolder)
                    return;
                _outputFolder = value;
                NotifyOfPropertyChange(() => OutputFolder);
            }
        }

        public ProjectDimension ProjectDimension { get; set; }

        /// <summary>
        /// The four edge properties are computed from this rectangle, so their change notifications
        /// are raised here too.
        /// </summary>
        public RegionRect RegionArea
        {
            get { return _regionArea; }
            set
            {
                if(value.Equals(_regionArea))
                    return;
                _regionArea = value;
                NotifyOfPropertyChange(() => RegionArea);
                NotifyOfPropertyChange(() => RegionLeft);
                NotifyOfPropertyChange(() => RegionTop);
                NotifyOfPropertyChange(() => RegionRight);
                NotifyOfPropertyChange(() => RegionBottom);
            }
        }

        /// <summary>
        /// RegionArea's Right and Bottom are exclusive, so the getters subtract 1 and each setter
        /// adds 1 back when rebuilding through FromLtrb. For example, an exclusive Right of 3 shows
        /// as RegionRight 2, and setting RegionRight to 5 stores Right 6.
        /// </summary>
        public int RegionBottom
        {
            get { return RegionArea.Bottom - 1; }
            set { RegionArea = RegionRect.FromLtrb(RegionLeft, RegionTop, RegionRight + 1, value + 1); }
        }

        public int RegionLeft
        {
            get { return RegionArea.Left; }
            set { RegionArea = RegionRect.FromLtrb(value, RegionTop, RegionRight + 1, RegionBottom + 1); }
        }

        public int RegionRight
        {
            get { return RegionArea.Right - 1; }
            set { RegionArea = RegionRect.FromLtrb(RegionLeft, RegionTop, value + 1, RegionBottom + 1); }
        }

        public int RegionTop
        {
            get { return RegionArea.Top; }
            set { RegionArea = RegionRect.FromLtrb(RegionLeft, value, RegionRight + 1, RegionBottom + 1); }
        }

        public int RenderProgress
        {
            get { return _renderProgress; }
            set
            {
                if(value == _renderProgress)
                    return;
                _renderProgress = value;
                NotifyOfPropertyChange(() => RenderProgress);
            }
        }

        public int RenderProgressMax
        {
            get { return _renderProgressMax; }
            set
            {
                if(value == _renderProgressMax)
                    return;
                _renderProgressMax = value;
                NotifyOfPropertyChange(() => RenderProgressMax);
            }
        }

        public TerrainRenderOptions RendererOptions { get; set; }
        public IHaveChunks<ISliceTile> SliceSource { get; set; }

        /// <summary>
        /// GeneratorCts is read once so the null check and Cancel act on the same source; before
        /// any run it is null and nothing happens.
        /// </summary>
        public void Abort()
        {
            var glc = GeneratorCts;
            if(glc != null)
                glc.Cancel();
        }

        public void Generate()
        {
            // A call made while a run is in progress is ignored.
            if(Generating)
                return;
            // The source exists before Generating turns true, so an Abort issued as soon as the
            // run is visible reaches this run. CancellationToken.None means the task itself is not
            // cancelled before its body runs, so the finally block that clears Generating is
            // reached.
            GeneratorCts = new CancellationTokenSource();
            Generating = true;
            Done = false;
            Task.Factory.StartNew(delegate
            {
                try
                {
                    // Per-block settings come from the dimension's block info, one entry for each
                    // of the BlockCount block ids.
                    var options = new SliceTileGeneratorOptions();
                    options.MaxY = ProjectDimension.SliceOptions.MaxY;
                    options.UseUndergroundXRay = ProjectDimension.SliceOptions.UseUndergroundXRay;
                    options.BlockTypes = new BlockType[SliceTileGeneratorOptions.BlockCount];
                    options.NonCoveringBlocks = new bool[SliceTileGeneratorOptions.BlockCount];
                    for(int i = 0; i < SliceTileGeneratorOptions.BlockCount; i++)
                    {
                        // An id with no block info falls back to BlockType.Block and counts as
                        // covering.
                        BlockInfo bi = ProjectDimension.BlockInfoDictionary.GetBlockInfo(i, null);
                        options.BlockTypes[i] = bi != null ? bi.BlockType : BlockType.Block;
                        options.NonCoveringBlocks[i] = bi != null && bi.IsNonCovering;
                    }
                    var maxZoom = MaxZoom;
                    // MinZoom is stored as a positive count, so here it is negated into a tile
                    // zoom level at or below the default zoom 0.
                    var minZoom = -MinZoom;
                    var defaultZoom = 0;
                    // The block rectangle is derived from RegionArea via its chunk rectangle.
                    // Slices are built on demand from the dimension's chunk source with the
                    // options above, backed by a new SliceStore.
                    var generator = new MapTileGenerator(new MapTileGeneratorOptions
                    {
                        BlockRect = RegionArea.ToChunkRect().ToBlockRect(),
                        DefaultZoom = defaultZoom,
                        MaxZoom = maxZoom,
                        MinZoom = minZoom,
                        OutputPath = OutputFolder,
                        SliceSource =
                            new AutoUpdatedSliceSource(new SliceStore(null), new DbChunkWrapperSource(ProjectDimension.ChunkSource),
                                options),
                        RendererOptions = RendererOptions
                    });
                    // The handler runs from the generator, so the maximum is re-read on each
                    // report rather than set once beforehand.
                    generator.Progress += delegate(object sender, int i)
                    {
                        RenderProgressMax = generator.ProgressMax;
                        RenderProgress = i;
                    };
                    // This blocks the background task until rendering ends; the token lets Abort
                    // stop it.
                    generator.RenderTiles(GeneratorCts.Token);
                    // The script renumbers zoom levels so the lowest one is 0. With MinZoom 4 and
                    // MaxZoom 0 it writes minZoom -4, maxZoom 4, defaultZoom min(4, max(0, 0 + 4))
                    // = 4 and standardZoom 4. standardZoom is the renumbered position of tile zoom
                    // 0.
                    if(GenerateIndex)
                    {
                        var sb = new StringBuilder();
                        sb.AppendLine("var minZoom = " + minZoom);
                        sb.AppendLine("var maxZoom = " + (maxZoom - minZoom));
                        sb.AppendLine("var defaultZoom = " + Math.Min(maxZoom - minZoom, Math.Max(0, defaultZoom - minZoom)));
                        sb.AppendLine("var standardZoom = " + (-minZoom));
                        sb.AppendLine("var tileImageFormat = \"jpg\"");
                        // Region bounds are written inclusive, matching RegionRight and
                        // RegionBottom.
                        sb.AppendLine("var minRegionX = " + RegionArea.Left);
                        sb.AppendLine("var minRegionZ = " + RegionArea.Top);
                        sb.AppendLine("var maxRegionX = " + (RegionArea.Right - 1));
                        sb.AppendLine("var maxRegionZ = " + (RegionArea.Bottom - 1));
                        File.WriteAllText(System.IO.Path.Combine(OutputFolder, "unmined.options.js"), sb.ToString());
                        // The script and page are copied from resources embedded in the assembly
                        // that contains MapTileGenerator.
                        SaveResourceToFile("Resources.GoogleMaps.unmined.js", System.IO.Path.Combine(OutputFolder, "unmined.js"));
                        SaveResourceToFile("Resources.GoogleMaps.index.html",
                            System.IO.Path.Combine(OutputFolder, "index.html"));
                    }
                    Done = true;
                }
                catch(Exception e)
                {
                    // An exception raised after cancellation was requested is swallowed. Any other
                    // failure is shown in a message box from this background task, and Done stays
                    // false.
                    if(!GeneratorCts.IsCancellationRequested)
                        System.Windows.Forms.MessageBox.Show(e.GetBaseException().Message, "Web export");
                }
                finally
                {
                    Generating = false;
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning,
                TerrainTileSource.BackgroundTaskScheduler);
        }

        /// <summary>
        /// Opens index.html with the shell's default handler; that file is written only when
        /// GenerateIndex was on.
        /// </summary>
        public void OpenResult()
        {
            System.Diagnostics.Process.Start(System.IO.Path.Combine(OutputFolder, "index.html"));
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The export area starts as the dimension's full region bounds, so ProjectDimension
            // must already be set when the screen is activated.
            RegionArea = ProjectDimension.Dimension.BoundsRegionRect;
        }

        /// <summary>
        /// The resource is looked up under the assembly's simple name plus a dot plus resourceName.
        /// A missing resource throws, and Generate reports that error in its message box. The whole
        /// stream is read in one call, with Length cast to int.
        /// </summary>
        private static void SaveResourceToFile(string resourceName, string fileName)
        {
            Assembly a = Assembly.GetAssembly(typeof (MapTileGenerator));
            using(Stream stream = a.GetManifestResourceStream(a.GetName().Name + "." + resourceName))
            {
                if(stream == null)
                    throw new Exception(string.Format("Resource named {0} not found", resourceName));
                File.WriteAllBytes(fileName, new BinaryReader(stream).ReadBytes((int) (stream.Length)));
            }
        }
    }
}

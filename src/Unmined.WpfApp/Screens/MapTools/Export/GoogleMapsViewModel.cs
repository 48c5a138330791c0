/*
 * Exports the selected regions of a dimension as a folder of map tiles that can be browsed in a
 * web page. Generate starts a background task that renders tiles for RegionRect into OutputFolder
 * and reports progress through RenderProgress and RenderProgressMax. If GenerateIndex is set, it
 * then writes an options script and copies two embedded resources next to the tiles. Generating
 * stops runs from overlapping, GeneratorCts is shared with Abort for cancelling, and Done is set
 * only after a run succeeds. ProjectDimension, SlicerSettings, TerrainRenderer and
 * BlockFilterOptions must be assigned before initialization and before Generate.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Export;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.WpfApp.TerrainMap;

namespace Unmined.WpfApp.Screens.MapTools.Export
{
    public class GoogleMapsViewModel : Screen
    {
        private bool _done;
        private bool _generateIndex;
        private bool _generating;
        private int _maxZoom;
        private int _minZoom;
        private string _outputFolder;
        private RegionRect _regionRect;
        private int _renderProgress;
        private int _renderProgressMax;

        public GoogleMapsViewModel()
        {
            // Defaults: the index is generated, tiles go four levels below zoom 0, and output goes
            // to an "Output" folder beside the executing assembly.
            GenerateIndex = true;
            MinZoom = 4;
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // GetDirectoryName can return null, and then OutputFolder stays unset.
            if (path != null) OutputFolder = Path.Combine(path, "Output");
        }

        public bool Done
        {
            get { return _done; }
            set
            {
                if (value.Equals(_done)) return;
                _done = value;
                NotifyOfPropertyChange(() => Done);
            }
        }

        [Import] public IFactory Factory { get; set; }
        public bool GenerateIndex
        {
            get { return _generateIndex; }
            set
            {
                if (value.Equals(_generateIndex)) return;
                _generateIndex = value;
                NotifyOfPropertyChange(() => GenerateIndex);
            }
        }

        public bool Generating
        {
            get { return _generating; }
            set
            {
                if (value.Equals(_generating)) return;
                _generating = value;
                NotifyOfPropertyChange(() => Generating);
            }
        }

        public CancellationTokenSource GeneratorCts { get; set; }

        public int MaxZoom
        {
            get { return _maxZoom; }
            set
            {
                if (value == _maxZoom) return;
                _maxZoom = value;
                NotifyOfPropertyChange(() => MaxZoom);
            }
        }

        public int MinZoom
        {
            get { return _minZoom; }
            set
            {
                if (value == _minZoom) return;
                _minZoom = value;
                NotifyOfPropertyChange(() => MinZoom);
            }
        }

        public string OutputFolder
        {
            get { return _outputFolder; }
            set
            {
                if (value == _outputFolder) return;
                _outputFolder = value;
                NotifyOfPropertyChange(() => OutputFolder);
            }
        }

        public ProjectDimension ProjectDimension { get; set; }
        public RegionRect RegionRect
        {
            get { return _regionRect; }
            set
            {
                if (value.Equals(_regionRect)) return;
                _regionRect = value;
                NotifyOfPropertyChange(() => RegionRect);
                // The four Region* properties are derived from RegionRect and do not raise
                // notifications of their own, so each change to the rectangle raises all of them.
                NotifyOfPropertyChange(() => RegionLeft);
                NotifyOfPropertyChange(() => RegionTop);
                NotifyOfPropertyChange(() => RegionRight);
                NotifyOfPropertyChange(() => RegionBottom);
            }
        }

        /// <summary>
        /// RegionRect keeps Right and Bottom exclusive, while the Region* properties show inclusive
        /// bounds. For example, a rect with Left 0 and Right 3 shows RegionRight as 2. Each setter
        /// rebuilds the rect from the other three current values and adds 1 back to the far edges,
        /// so setting RegionRight to 5 gives FromLtrb(Left, Top, 6, Bottom).
        /// </summary>
        public int RegionBottom
        {
            get { return RegionRect.Bottom - 1; }
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, RegionTop, RegionRight + 1, value + 1); }
        }

        public int RegionLeft
        {
            get { return RegionRect.Left; }
            set { RegionRect = RegionRect.FromLtrb(value, RegionTop, RegionRight + 1, RegionBottom + 1); }
        }

        public int RegionRight
        {
            get { return RegionRect.Right - 1; }
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, RegionTop, value + 1, RegionBottom + 1); }
        }

        public int RegionTop
        {
            get { return RegionRect.Top; }
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, value, RegionRight + 1, RegionBottom + 1); }
        }

        public int RenderProgress
        {
            get { return _renderProgress; }
            set
            {
                if (value == _renderProgress) return;
                _renderProgress = value;
                NotifyOfPropertyChange(() => RenderProgress);
            }
        }

        public int RenderProgressMax
        {
            get { return _renderProgressMax; }
            set
            {
                if (value == _renderProgressMax) return;
                _renderProgressMax = value;
                NotifyOfPropertyChange(() => RenderProgressMax);
            }
        }

        public void Abort()
        {
            // The source is copied to a local before the check. Calling Abort when no run has
            // started does nothing.
            var cts = GeneratorCts;
            if (cts != null) cts.Cancel();
        }

        public void Generate()
        {
            // A call made while a run is still in progress returns without starting another.
            if (Generating) return;

            GeneratorCts = new CancellationTokenSource();
            Generating = true;
            Done = false;
            // The task is started with CancellationToken.None, so it always runs. Cancelling is
            // left to the GeneratorCts token passed to RenderTiles.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var sliceGeneratorOptions = SliceTileGeneratorOptionsGenerator.Generate(
                        ProjectDimension.BlockInfoDictionary, SlicerSettings.MaxY,
                        SlicerSettings.UseUndergroundXRay, BlockFilterOptions);

                    var maxZoom = MaxZoom;
                    // MinZoom holds a positive number of zoom-out levels and is negated here. For
                    // example, MinZoom 4 gives minZoom -4.
                    var minZoom = -MinZoom;
                    const int defaultZoom = 0;
                    var generator = new MapTileGenerator(new MapTileGeneratorOptions
                    {
                        BlockRect = RegionRect.ToChunkRect().ToBlockRect(),
                        DefaultZoom = defaultZoom,
                        MaxZoom = maxZoom,
                        MinZoom = minZoom,
                        OutputPath = OutputFolder,
                        SliceSource = new AutoUpdatedSliceSource(new SliceStore(null), new DbChunkWrapperSource(ProjectDimension.ChunkSource), sliceGeneratorOptions),
                        RendererOptions = TerrainRenderer.Options
                    });
                    generator.Progress += (sender, i) =>
                    {
                        // ProgressMax is read again on every progress event, so the maximum shown
                        // follows the generator's current value.
                        RenderProgressMax = generator.ProgressMax;
                        RenderProgress = i;
                    };

                    generator.RenderTiles(GeneratorCts.Token);

                    if (GenerateIndex)
                    {
                        var sb = new StringBuilder();
                        // minZoom is written raw, while the other zoom values are shifted so the
                        // lowest level becomes 0. For example, with maxZoom 2 and minZoom -4, the
                        // script gets maxZoom 6, defaultZoom min(6, max(0, 0+4)) = 4 and
                        // standardZoom 4.
                        sb.AppendLine("var minZoom = " + minZoom);
                        sb.AppendLine("var maxZoom = " + (maxZoom - minZoom));
                        sb.AppendLine("var defaultZoom = " + Math.Min(maxZoom - minZoom, Math.Max(0, defaultZoom - minZoom)));
                        sb.AppendLine("var standardZoom = " + -minZoom);
                        sb.AppendLine("var tileImageFormat = \"jpg\"");
                        sb.AppendLine("var minRegionX = " + RegionRect.Left);
                        sb.AppendLine("var minRegionZ = " + RegionRect.Top);
                        // Right and Bottom are exclusive, so 1 is subtracted to write the last
                        // region included.
                        sb.AppendLine("var maxRegionX = " + (RegionRect.Right - 1));
                        sb.AppendLine("var maxRegionZ = " + (RegionRect.Bottom - 1));
                        File.WriteAllText(Path.Combine(OutputFolder, "unmined.options.js"), sb.ToString());

                        SaveResourceToFile("Resources.GoogleMaps.unmined.js", Path.Combine(OutputFolder, "unmined.js"));
                        SaveResourceToFile("Resources.GoogleMaps.index.html", Path.Combine(OutputFolder, "index.html"));
                    }
                    // Done is reached only after tiles and the optional index files are written
                    // without an exception, so a failed or cancelled run leaves it false.
                    Done = true;
                }
                catch (Exception e)
                {
                    // If cancellation was requested, any exception is dropped without a message.
                    // Otherwise the innermost exception's message is shown in a Windows Forms
                    // message box.
                    if (!GeneratorCts.IsCancellationRequested)
                        System.Windows.Forms.MessageBox.Show(e.GetBaseException().Message, "Web export");
                }
                finally
                {
                    // Generating is cleared on success, on failure and on cancel, so a new run can
                    // always start afterwards.
                    Generating = false;
                }
                
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TerrainTileSource.BackgroundTaskScheduler);
        }

        public IBlockFilterOptions BlockFilterOptions { get; set; }

        public ISlicerSettings SlicerSettings { get; set; }
        public TerrainRenderer TerrainRenderer { get; set; }

        public void OpenResult()
        {
            // Opens index.html with the default handler. The file is written only by a successful
            // run with GenerateIndex set.
            System.Diagnostics.Process.Start(Path.Combine(OutputFolder, "index.html"));
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The editable region starts as the dimension's full bounds.
            RegionRect = ProjectDimension.Dimension.BoundsRegionRect;
            DisplayName = "Web export";
        }

        private static void SaveResourceToFile(string resourceName, string fileName)
        {
            // Resources are read from the assembly that holds MapTileGenerator, and the lookup
            // name is that assembly's simple name plus "." plus the given name.
            var assembly = Assembly.GetAssembly(typeof (MapTileGenerator));
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + "." + resourceName))
            {
                // A missing resource throws here, and Generate's catch then shows the message.
                if (stream == null) throw new Exception(string.Format("Resource named {0} not found", resourceName));
                // The whole stream is read in one call, using its length cast to int.
                File.WriteAllBytes(fileName, new BinaryReader(stream).ReadBytes((int) stream.Length));
            }
        }
    }
}

/*
 * Exports a chosen rectangle of map regions as one PNG and reports the pixel size and memory the
 * export needs. The user picks the rectangle, and `SaveImageAs` asks for a path. It then renders
 * tile after tile on background threads into one shared bitmap and writes that bitmap with a PNG
 * encoder. The renderer and slice options are copied from the live map's settings when the export
 * starts. `Generating`, `Done`, `RenderProgress` and `RenderProgressMax` report the export's state
 * to the view, and `Abort` stops the export through `GeneratorCts`.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Unmined.WpfApp.TerrainMap;
using System.Threading.Tasks;
using System;
using System.ComponentModel.Composition;
using System.Windows;

namespace Unmined.WpfApp.Views.MapTools
{
    public class SaveImageViewModel
        : Screen
    {
        private bool _done;
        private string _fileName;
        private bool _generating;
        private int _imageHeight;
        private int _imageWidth;
        private int _memoryRequired;
        private ProjectDimension _projectDimension;
        private RegionRect _regionArea;
        private int _renderProgress;
        private int _renderProgressMax;

        /// <summary>
        /// Supplies the tile edge length, in blocks and pixels, that splits the export into render
        /// jobs and places each job in the bitmap.
        /// </summary>
        public DbStore DbStore { get; set; }

        /// <summary>
        /// Set to false when an export starts, and set to true only once the PNG has been fully
        /// written.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            set
            {
                if (value.Equals(_done))
                {
                    return;
                }
                _done = value;
                NotifyOfPropertyChange(() => Done);
            }
        }

        [Import]
        public IFactory Factory { get; set; }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (value == _fileName)
                {
                    return;
                }
                _fileName = value;
                NotifyOfPropertyChange(() => FileName);
            }
        }

        /// <summary>
        /// True from the moment an export starts until its background task ends, whether it
        /// succeeds, fails or is cancelled.
        /// </summary>
        public bool Generating
        {
            get { return _generating; }
            set
            {
                if (value.Equals(_generating))
                {
                    return;
                }
                _generating = value;
                NotifyOfPropertyChange(() => Generating);
            }
        }

        /// <summary>
        /// Holds the cancellation source of the most recently started export, which lets Abort
        /// cancel the render loop from the UI.
        /// </summary>
        public CancellationTokenSource GeneratorCts { get; set; }

        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (value == _imageHeight)
                {
                    return;
                }
                _imageHeight = value;
                NotifyOfPropertyChange(() => ImageHeight);
            }
        }

        public int ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                if (value == _imageWidth)
                {
                    return;
                }
                _imageWidth = value;
                NotifyOfPropertyChange(() => ImageWidth);
            }
        }

        /// <summary>
        /// Estimated size of the full bitmap in decimal megabytes, at 4 bytes per Pbgra32 pixel,
        /// recomputed whenever RegionArea changes.
        /// </summary>
        public int MemoryRequired
        {
            get { return _memoryRequired; }
            set
            {
                if (value == _memoryRequired)
                {
                    return;
                }
                _memoryRequired = value;
                NotifyOfPropertyChange(() => MemoryRequired);
            }
        }

        public ProjectDimension ProjectDimension
        {
            get { return _projectDimension; }
            set
            {
                if (Equals(value, _projectDimension))
                {
                    return;
                }
                _projectDimension = value;
                NotifyOfPropertyChange(() => ProjectDimension);
            }
        }

        /// <summary>
        /// Stored with exclusive Right and Bottom edges. The setter also raises change events for
        /// the four edge properties, because their values are derived from this rectangle.
        /// </summary>
        public RegionRect RegionArea
        {
            get { return _regionArea; }
            set
            {
                if (value.Equals(_regionArea))
                {
                    return;
                }
                _regionArea = value;
                NotifyOfPropertyChange(() => RegionArea);
                NotifyOfPropertyChange(() => RegionLeft);
                NotifyOfPropertyChange(() => RegionTop);
                NotifyOfPropertyChange(() => RegionRight);
                NotifyOfPropertyChange(() => RegionBottom);
            }
        }

        /// <summary>
        /// Inclusive bottom edge: one less than the rectangle's exclusive Bottom. The setter adds
        /// the one back when it rebuilds the rectangle.
        /// </summary>
        public int RegionBottom
        {
            get { return RegionArea.Bottom - 1; }
            set { RegionArea = RegionRect.FromLtrb(RegionLeft, RegionTop, RegionRight + 1, value + 1); }
        }

        public int RegionLeft
        {
            get { return RegionArea.Left; }
            // The edge setters rebuild the whole rectangle, turning inclusive edges back into
            // exclusive ones. For example, with Left 0 and Right 3 shown, setting RegionLeft to 1
            // gives FromLtrb(1, top, 4, bottom + 1).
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

        public Dimension Regions { get; set; }

        public int RenderProgress
        {
            get { return _renderProgress; }
            set
            {
                if (value == _renderProgress)
                {
                    return;
                }
                _renderProgress = value;
                NotifyOfPropertyChange(() => RenderProgress);
            }
        }

        public int RenderProgressMax
        {
            get { return _renderProgressMax; }
            set
            {
                if (value == _renderProgressMax)
                {
                    return;
                }
                _renderProgressMax = value;
                NotifyOfPropertyChange(() => RenderProgressMax);
            }
        }

        public SliceStore SliceStore { get; set; }

        public TerrainRenderer TerrainRenderer { get; set; }

        /// <summary>
        /// The setters' lambda overloads arrive here with the property name. Recomputing in this
        /// one place keeps the size figures in step with every path that changes RegionArea.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "ZoomLevel" || propertyName == "RegionArea")
            {
                // Region rectangle to chunk rectangle to block rectangle, so one image pixel is
                // one block at zoom level 0, the level SaveImageAs renders at.
                ImageWidth = RegionArea.ToChunkRect().ToBlockRect().Width;
                ImageHeight = RegionArea.ToChunkRect().ToBlockRect().Height;
                // Widened to long before the multiplication so large areas do not overflow int.
                // For example, 4096 × 2048 × 4 = 33,554,432 bytes, which comes to 33.
                MemoryRequired = (int)(((long)ImageWidth*ImageHeight*4)/1000/1000);
            }
        }

        /// <summary>
        /// Reads the property once into a local, so the null check and the Cancel call act on the
        /// same source. When no export has started, this does nothing.
        /// </summary>
        public void Abort()
        {
            var generatorCts = GeneratorCts;
            if (generatorCts != null)
            {
                generatorCts.Cancel();
            }
        }

        /// <summary>
        /// FileName is assigned only after an export has written its file, so this opens the last
        /// saved PNG.
        /// </summary>
        public void OpenImage()
        {
            Process.Start(FileName);
        }

        /// <summary>
        /// Runs on the UI thread: it shows the dialog, creates the bitmap there and later hands
        /// bitmap writes back to the application dispatcher.
        /// </summary>
        public void SaveImageAs()
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.DefaultExt = ".png";
            sfd.Filter = "PNG (*.png)|*.png|All files (*.*)|*.*";
            sfd.FilterIndex = 0;
            sfd.CheckPathExists = true;
            sfd.OverwritePrompt = true;
            var result = sfd.ShowDialog();
            // A cancelled dialog returns before any state changes, so Generating and Done keep
            // their values.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // A separate renderer with copied options, including new arrays from ToArray, lets the
            // export proceed with the settings as they were at the start even if the live map's
            // options change meanwhile.
            var renderer = new TerrainRenderer();
            renderer.Options = new TerrainRenderOptions
                               {
                                   DarkUnderground = this.TerrainRenderer.Options.DarkUnderground,
                                   NightMode = this.TerrainRenderer.Options.NightMode,
                                   HighlightMode = this.TerrainRenderer.Options.HighlightMode,
                                   SurfaceBlocks = this.TerrainRenderer.Options.SurfaceBlocks.ToArray(),
                                   UndergroundBlocks = this.TerrainRenderer.Options.UndergroundBlocks.ToArray()
                               };
            renderer.ZoomLevel = 0;
            var fileName = sfd.FileName;
            var regionRect = this.RegionArea;
            // The block area converted to tile coordinates. Each point it enumerates is one
            // TileSize × TileSize render job.
            IntRect tileArea = RegionArea.ToChunkRect().ToBlockRect().ToIntRect(DbStore.TileSize);
            // A new source for each export. It is stored in GeneratorCts so Abort and OnDeactivate
            // can reach it.
            var cts = new CancellationTokenSource();
            this.GeneratorCts = cts;
            BlockRect imageSize = regionRect.ToChunkRect().ToBlockRect();
            // One bitmap for the whole area, held in memory until it is encoded. Its size is what
            // MemoryRequired estimates.
            WriteableBitmap bitmap = new WriteableBitmap(imageSize.Width, imageSize.Height, 96.0, 96.0,
                PixelFormats.Pbgra32, null);
            // Builds slice options from the project dimension: the height limit, the underground
            // X-ray flag and a per-block-number table of block type and non-covering flag.
            var tempSliceSourceGeneratorOptions = new SliceTileGeneratorOptions();
            tempSliceSourceGeneratorOptions.MaxY = ProjectDimension.SliceOptions.MaxY;
            tempSliceSourceGeneratorOptions.UseUndergroundXRay = ProjectDimension.SliceOptions.UseUndergroundXRay;
            tempSliceSourceGeneratorOptions.BlockTypes = new Core.GameRegistry.Blocks.BlockType[SliceTileGeneratorOptions.BlockCount];
            tempSliceSourceGeneratorOptions.NonCoveringBlocks = new bool[SliceTileGeneratorOptions.BlockCount];
            // Block numbers with no info default to an ordinary, covering block. Info is looked up
            // with data value 0 only.
            for (int i = 0; i < SliceTileGeneratorOptions.BlockCount; i++)
            {
                Core.GameRegistry.Blocks.BlockInfo bi = ProjectDimension.BlockInfoDictionary.GetBlockInfo(i, 0);
                tempSliceSourceGeneratorOptions.BlockTypes[i] = (bi != null) ? bi.BlockType : Core.GameRegistry.Blocks.BlockType.Block;
                tempSliceSourceGeneratorOptions.NonCoveringBlocks[i] = (bi != null) && bi.IsNonCovering;
            }
            // A new slice store wrapped around the project's chunk source, so the export builds
            // its own slices instead of using the view model's SliceStore property.
            var sliceSource = new AutoUpdatedSliceSource(new SliceStore(null), new DbChunkWrapperSource(ProjectDimension.ChunkSource), tempSliceSourceGeneratorOptions);

            // Set before the task starts, so the view shows the export as busy right after the
            // dialog closes.
            Generating = true;
            Done = false;
            // CancellationToken.None keeps the task from being skipped before it runs, so the
            // catch and finally blocks always run and Generating is always reset. Cancellation is
            // observed inside through cts.
            Task.Factory.StartNew(() =>
                                  {
                                      try
                                      {
                                          RenderProgress = 0;
                                          // One progress step per tile. For example, a tile area 3
                                          // wide and 2 high gives a maximum of 6.
                                          RenderProgressMax = tileArea.Width*tileArea.Height;
                                          Parallel.ForEach(tileArea.EnumPoints(), new ParallelOptions { TaskScheduler = TerrainTileSource.BackgroundTaskScheduler }, tilePoint =>
                                                                                                                        {
                                                                                                                            // Checked before any work, so once cancelled, tiles
                                                                                                                            // that have not started yet stop at once.
                                                                                                                            cts.Token.ThrowIfCancellationRequested();
                                                                                                                            // A new buffer for each tile, because tiles render
                                                                                                                            // in parallel. Each int is one Pbgra32 pixel.
                                                                                                                            var tileData = new int[DbStore.TileSize*DbStore.TileSize];
                                                                                                                            var tileBlockRect =
                                                                                                                                tilePoint.ToBlockRect(DbStore.TileSize);
                                                                                                                            var tileChunkRect = tileBlockRect.ToChunkRect();
                                                                                                                            // The tile's chunks grown by one chunk on each side,
                                                                                                                            // turned back into blocks, so chunks along the
                                                                                                                            // tile's border have their neighbours loaded.
                                                                                                                            var inflateTileChunkRect = tileChunkRect.Inflate(1).ToBlockRect();
                                                                                                                            // Make sure we have neighbour chunks for proper lighting
                                                                                                                            sliceSource.HoldArea(inflateTileChunkRect);
                                                                                                                            // HoldArea and ReleaseArea are paired through
                                                                                                                            // finally, so the held area is released even when
                                                                                                                            // rendering throws or is cancelled.
                                                                                                                            try
                                                                                                                            {
                                                                                                                                cts.Token.ThrowIfCancellationRequested();
                                                                                                                                renderer.Render(sliceSource, null, tilePoint.ToBlockRect(DbStore.TileSize), tileData, DbStore.TileSize, 0, 0, 0, cts.Token);
                                                                                                                            }
                                                                                                                            finally
                                                                                                                            {
                                                                                                                                sliceSource.ReleaseArea(inflateTileChunkRect);
                                                                                                                            }
                                                                                                                            // WriteableBitmap is a DispatcherObject tied to the
                                                                                                                            // thread that created it, so writes are marshalled
                                                                                                                            // to the dispatcher. Invoke waits until the write is
                                                                                                                            // done.
                                                                                                                            Application.Current.Dispatcher.Invoke(() =>
                                                                                                                                                                  {
                                                                                                                                                                      // Copies the tile into place with a stride of
                                                                                                                                                                      // TileSize × 4 bytes, offset from the area's origin
                                                                                                                                                                      // tile. For example, with TileSize 256, tileArea.X
                                                                                                                                                                      // -2 and tilePoint.X 0, the x offset is 512 pixels.
                                                                                                                                                                      bitmap.WritePixels(
                                                                                                                                                                          new Int32Rect(0,
                                                                                                                                                                                        0,
                                                                                                                                                                                        DbStore.
                                                                                                                                                                                            TileSize,
                                                                                                                                                                                        DbStore.
                                                                                                                                                                                            TileSize),
                                                                                                                                                                          tileData,
                                                                                                                                                                          DbStore.TileSize*4,
                                                                                                                                                                          (tilePoint.X - tileArea.X)*DbStore.TileSize,
                                                                                                                                                                          (tilePoint.Z - tileArea.Z)*DbStore.TileSize);
                                                                                                                                                                      // Incremented on the dispatcher thread only, so
                                                                                                                                                                      // parallel tiles never race on the counter.
                                                                                                                                                                      RenderProgress ++;
                                                                                                                                                                  }, DispatcherPriority.Normal);                                                                
                                                                                                                        });
                                          // FileMode.Create creates the file or truncates an
                                          // existing one. The file is opened only after every tile
                                          // has rendered, because a cancellation or failure in the
                                          // loop throws before this point.
                                          using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
                                          {
                                              // Freezing on the owning thread makes the bitmap
                                              // readable from this background thread, where the
                                              // encoder reads it.
                                              Application.Current.Dispatcher.Invoke(bitmap.Freeze, DispatcherPriority.Normal);
                                              var encoder = new PngBitmapEncoder
                                                            {
                                                                Interlace = PngInterlaceOption.Off
                                                            };
                                              encoder.Frames.Add(BitmapFrame.Create(bitmap));
                                              encoder.Save(fs);
                                              // Set only after encoding has finished, so OpenImage
                                              // never points at a partly written file.
                                              FileName = fileName;
                                          }
                                          Done = true;
                                      }
                                      catch (Exception e)
                                      {
                                          // Parallel.ForEach wraps errors, including cancellation,
                                          // in an AggregateException, and GetBaseException reaches
                                          // the inner error. Errors caused by a user abort are not
                                          // shown.
                                          if (!cts.IsCancellationRequested)
                                              System.Windows.Forms.MessageBox.Show(e.GetBaseException().Message, "Image export");
                                      }
                                      finally
                                      {
                                          Generating = false;
                                      }
                                  }, CancellationToken.None, TaskCreationOptions.LongRunning, TerrainTileSource.BackgroundTaskScheduler);
        }

        /// <summary>
        /// Closing the screen cancels any running export, so the background rendering does not
        /// continue after the window has gone.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
            {
                Abort();
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // ProjectDimension must be assigned before the screen initializes. Setting the area
            // here also fills ImageWidth, ImageHeight and MemoryRequired through the
            // NotifyOfPropertyChange override.
            RegionArea = ProjectDimension.Dimension.BoundsRegionRect;
        }
    }
}

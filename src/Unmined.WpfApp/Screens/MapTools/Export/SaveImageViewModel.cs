/*
 * Exports a rectangle of regions from a project dimension as a PNG, with one pixel per block. The
 * Region* properties edit RegionRect, and each change recomputes the image size and the memory
 * estimate through the NotifyOfPropertyChange override. SaveImageAs asks for a file name, then
 * renders the tiles in parallel on a background scheduler. Each finished tile is copied into a
 * shared WriteableBitmap on the UI thread, and the frozen bitmap is then encoded to the file.
 * Generating, Done, RenderProgress and FileName report progress to the view, and Abort or closing
 * the screen cancels the render through GeneratorCts.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Unmined.WpfApp.TerrainMap;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

#endregion

namespace Unmined.WpfApp.Screens.MapTools.Export
{
    /// <summary>
    /// Allows the user to export the image of a dimension or a region thereof, to a file on disk. 
    /// Currently only generates PNG images.
    /// </summary>
    public class SaveImageViewModel : Screen
    {
        private bool _done;

        private string _fileName;

        private bool _generating;

        private int _imageHeight;

        private int _imageWidth;

        /// <summary>
        /// Estimated size of the 32-bit bitmap in millions of bytes, recomputed whenever RegionRect
        /// changes.
        /// </summary>
        private int _memoryRequired;

        private ProjectDimension _projectDimension;

        /// <summary>
        /// Region-unit rectangle to export; its Right and Bottom edges are one past the last region
        /// included, as the RegionRight and RegionBottom accessors show.
        /// </summary>
        private RegionRect _regionRect;

        private int _renderProgress;

        private int _renderProgressMax;

        /// <summary>
        /// Supplies TileSize, which sets both the tile grid that SaveImageAs iterates over and the
        /// pixel size of each rendered tile.
        /// </summary>
        public DbStore DbStore { get; set; }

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

        [Import]
        public IFactory Factory { get; set; }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (value == _fileName) return;
                _fileName = value;
                NotifyOfPropertyChange(() => FileName);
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

        /// <summary>
        /// Source of the token for the render in progress; SaveImageAs replaces it on each export,
        /// so Abort only cancels the latest one.
        /// </summary>
        public CancellationTokenSource GeneratorCts { get; set; }

        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (value == _imageHeight) return;
                _imageHeight = value;
                NotifyOfPropertyChange(() => ImageHeight);
            }
        }

        public int ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                if (value == _imageWidth) return;
                _imageWidth = value;
                NotifyOfPropertyChange(() => ImageWidth);
            }
        }

        public int MemoryRequired
        {
            get { return _memoryRequired; }
            set
            {
                if (value == _memoryRequired) return;
                _memoryRequired = value;
                NotifyOfPropertyChange(() => MemoryRequired);
            }
        }

        public ProjectDimension ProjectDimension
        {
            get { return _projectDimension; }
            set
            {
                if (Equals(value, _projectDimension)) return;
                _projectDimension = value;
                NotifyOfPropertyChange(() => ProjectDimension);
            }
        }

        public RegionRect RegionRect
        {
            get { return _regionRect; }
            set
            {
                // The four edge properties are derived from RegionRect, so they are notified here
                // to refresh any bound editors.
                if (value.Equals(_regionRect)) return;
                _regionRect = value;
                NotifyOfPropertyChange(() => RegionRect);
                NotifyOfPropertyChange(() => RegionLeft);
                NotifyOfPropertyChange(() => RegionTop);
                NotifyOfPropertyChange(() => RegionRight);
                NotifyOfPropertyChange(() => RegionBottom);
            }
        }

        public int RegionBottom
        {
            // RegionRect.Bottom is exclusive, so the view sees the last included region; for
            // example, Bottom 4 shows as 3.
            get { return RegionRect.Bottom - 1; }
            // Each edge setter adds 1 back to RegionRight and RegionBottom to rebuild exclusive
            // edges; for example, typing 5 as the bottom gives FromLtrb(..., 6).
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, RegionTop, RegionRight + 1, value + 1); }
        }

        public int RegionLeft
        {
            get { return RegionRect.Left; }
            set { RegionRect = RegionRect.FromLtrb(value, RegionTop, RegionRight + 1, RegionBottom + 1); }
        }

        public int RegionRight
        {
            // Right is exclusive, so Right 3 shows as 2. RegionRight's setter below rebuilds the
            // rect from the inclusive values of the other three edges.
            get { return RegionRect.Right - 1; }
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, RegionTop, value + 1, RegionBottom + 1); }
        }

        public int RegionTop
        {
            get { return RegionRect.Top; }
            set { RegionRect = RegionRect.FromLtrb(RegionLeft, value, RegionRight + 1, RegionBottom + 1); }
        }

        public Dimension Regions { get; set; }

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

        public TerrainRenderer TerrainRenderer { get; set; }

        /// <summary>
        /// Caliburn's lambda overload forwards the property name to this virtual method, so the
        /// RegionRect setter's notification reaches it. The ImageWidth, ImageHeight and
        /// MemoryRequired notifications raised inside the branch do not match either name, so there
        /// is no recursion.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "ZoomLevel" || propertyName == "RegionRect")
            {
                // Sizes are in blocks because the exported bitmap uses one pixel per block.
                ImageWidth = RegionRect.ToChunkRect().ToBlockRect().Width;
                ImageHeight = RegionRect.ToChunkRect().ToBlockRect().Height;
                // The long cast keeps the 4-byte-per-pixel product from overflowing int. For
                // example, 32768 × 32768 × 4 is 4,294,967,296, which exceeds int. A 4096 × 4096
                // image gives 67,108,864 bytes, shown as 67.
                MemoryRequired = (int)((long)ImageWidth*ImageHeight*4/1000/1000);
            }
        }

        /// <summary>
        /// The render loop checks the token before and during each tile. The cancellation exception
        /// ends up in SaveImageAs's catch, which shows no message because cancellation was
        /// requested.
        /// </summary>
        public void Abort()
        {
            if (GeneratorCts != null)
            {
                GeneratorCts.Cancel();
            }
        }

        public void OpenImage()
        {
            // FileName is only set after a successful save, so this opens the last exported file
            // with its default shell handler.
            Process.Start(FileName);
        }

        public void SaveImageAs()
        {
            var dialog = new SaveFileDialog
            {
                    DefaultExt = ".png",
                    Filter = @"PNG (*.png)|*.png|All files (*.*)|*.*",
                    FilterIndex = 0,
                    CheckPathExists = true,
                    OverwritePrompt = true
            };

            var dialogResult = dialog.ShowDialog();

            // A cancelled dialog leaves the view-model state untouched.
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
                return;

            // A separate renderer takes the shared options but is pinned to zoom level 0, so each
            // block becomes one pixel whatever the view's zoom.
            var generator = new TerrainRenderer();
            generator.Options = TerrainRenderer.Options;
            generator.ZoomLevel = 0;

            var fileName = dialog.FileName;
            var regionRect = RegionRect;
            // Converts the export area into tile coordinates; every tile in this rect is rendered
            // and placed relative to its X and Z origin.
            var tileRect = RegionRect.ToChunkRect().ToBlockRect().ToIntRect(DbStore.TileSize);

            var cts = new CancellationTokenSource();
            GeneratorCts = cts;

            var blockRect = regionRect.ToChunkRect().ToBlockRect();
            // Sized one pixel per block. It is created here on the UI thread, which is why the
            // background work later writes to it and freezes it through the dispatcher.
            var bitmap = new WriteableBitmap(blockRect.Width, blockRect.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

            var options = SliceTileGeneratorOptionsGenerator.Generate(ProjectDimension.BlockInfoDictionary,
                                                                      SlicerSettings.MaxY,
                                                                      SlicerSettings.UseUndergroundXRay,
                                                                      BlockFilterOptions);

            // Slices are built on demand from the dimension's chunk source, filtered by the Y
            // limit, X-ray and block filter settings.
            var sliceSource = new AutoUpdatedSliceSource(new SliceStore(null), new DbChunkWrapperSource(ProjectDimension.ChunkSource), options);

            // Set before the task starts so the view switches to progress mode at once; the task's
            // finally block always clears Generating.
            Generating = true;
            Done = false;

            Task.Factory.StartNew(() =>
                                      {
                                          try
                                          {
                                              RenderProgress = 0;
                                              // Progress counts tiles, so the maximum is the
                                              // number of tiles in tileRect.
                                              RenderProgressMax = tileRect.Width*tileRect.Height;

                                              // render the terrain colors
                                              Parallel.ForEach(tileRect.EnumPoints(),
                                                               new ParallelOptions
                                                               {
                                                                       TaskScheduler = TerrainTileSource.BackgroundTaskScheduler
                                                               },
                                                               tilePoint =>
                                                                   {
                                                                       cts.Token.ThrowIfCancellationRequested();

                                                                       var destPixels = new int[DbStore.TileSize*
                                                                                                DbStore.TileSize];

                                                                       // The tile's block rect is grown by one chunk on
                                                                       // each side. That whole area is held during the
                                                                       // render and released in finally, even when
                                                                       // rendering throws or is cancelled.
                                                                       var tileBlockRect =
                                                                               tilePoint.ToBlockRect(
                                                                                                     DbStore.
                                                                                                             TileSize);
                                                                       var expanded =
                                                                               tileBlockRect.ToChunkRect()
                                                                                            .Inflate(1)
                                                                                            .ToBlockRect();
                                                                       sliceSource.HoldArea(expanded);
                                                                       try
                                                                       {
                                                                           cts.Token.ThrowIfCancellationRequested();

                                                                           generator.Render(sliceSource, null,
                                                                               tilePoint
                                                                                   .ToBlockRect(
                                                                                                DbStore.
                                                                                                        TileSize),
                                                                               destPixels
                                                                               , DbStore.TileSize,
                                                                               0, 0, 0, cts.Token);
                                                                       }
                                                                       finally
                                                                       {
                                                                           sliceSource.ReleaseArea(expanded);
                                                                       }

                                                                       // WriteableBitmap belongs to the UI thread, so each
                                                                       // tile is copied in through Invoke. That also keeps
                                                                       // RenderProgress increments from racing between
                                                                       // parallel tiles.
                                                                       Application.Current.Dispatcher.Invoke(
                                                                                                              () =>
                                                                                                                  {
                                                                                                                      // The tile lands at its offset from the tileRect
                                                                                                                      // origin. For example, with TileSize 256 and
                                                                                                                      // tileRect.X = -2, the tile at X 0 is written at
                                                                                                                      // pixel 512.
                                                                                                                      bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, DbStore.TileSize, DbStore.TileSize), destPixels, DbStore.TileSize*4,
                                                                                                                                         ((tilePoint.X - tileRect.X)*DbStore.TileSize),
                                                                                                                                         ((tilePoint.Z - tileRect.Z)*DbStore.TileSize));

                                                                                                                      RenderProgress++;
                                                                                                                  }, DispatcherPriority.Normal);
                                                                   });


                                              // write the bitmap to the image file
                                              using (var output = new FileStream(fileName, FileMode.Create))
                                              {
                                                  // Freezing on the UI thread lets the encoder read
                                                  // the bitmap from this background thread.
                                                  Application.Current.Dispatcher.Invoke(bitmap.Freeze, DispatcherPriority.Normal);

                                                  var encoder = new PngBitmapEncoder();
                                                  encoder.Interlace = PngInterlaceOption.Off;
                                                  encoder.Frames.Add(BitmapFrame.Create(bitmap));
                                                  encoder.Save(output);

                                                  // Set only after Save succeeds, so OpenImage never
                                                  // points at a partly written export.
                                                  FileName = fileName;
                                              }

                                              Done = true;
                                          }
                                          catch (Exception e)
                                          {
                                              // Cancellation is silent. Any other failure, such as
                                              // a file error or a render error, is reported in a
                                              // message box, and Done stays false.
                                              if (!cts.IsCancellationRequested)
                                                  System.Windows.Forms.MessageBox.Show(e.GetBaseException().Message, "Image export");
                                          }
                                          finally
                                          {
                                              Generating = false;
                                          }
                                      }, CancellationToken.None, TaskCreationOptions.LongRunning, TerrainTileSource.BackgroundTaskScheduler);
        }

        public IBlockFilterOptions BlockFilterOptions { get; set; }

        public ISlicerSettings SlicerSettings { get; set; }

        /// <summary>
        /// Closing the screen cancels any export in progress. Merely deactivating it lets the
        /// export continue.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (close)
                Abort();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            DisplayName = "Image export";

            // ProjectDimension must be set before activation. This assignment also triggers the
            // first size and memory calculation.
            RegionRect = ProjectDimension.Dimension.BoundsRegionRect;
        }
    }
}

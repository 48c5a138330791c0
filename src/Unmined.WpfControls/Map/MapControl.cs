// A plain stand-in for the map control: draws the layers of a map, pans, zooms and reports the mouse.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.WpfControls.Map.Model;

namespace Unmined.WpfControls.Map
{
    /// <summary>
    /// Draws the visible layers of an IMap in order and caches loaded tile bitmaps. It turns mouse
    /// drags, clicks and wheel turns into changes of the map's content location, focus location,
    /// click location and zoom level.
    /// </summary>
    public class MapControl : FrameworkElement
    {
        /// <summary>
        /// Every change of Map runs OnMapChanged, which moves the event subscriptions and rebuilds
        /// the layer state.
        /// </summary>
        public static readonly DependencyProperty MapProperty = DependencyProperty.Register(
            "Map", typeof(IMap), typeof(MapControl), new PropertyMetadata(null, OnMapChanged));

        /// <summary>
        /// When the cache holds more than this many tiles after a layer is drawn, that layer's
        /// tiles not visible in that draw are dropped; other layers' tiles stay.
        /// </summary>
        private const int MaxCachedTiles = 1024;

        /// <summary>
        /// Keyed by layer, zoom level, tile column and tile row, so each zoom level keeps its own
        /// tiles.
        /// </summary>
        private readonly Dictionary<Tuple<TileLayer, int, int, int>, Tile> _tiles = new Dictionary<Tuple<TileLayer, int, int, int>, Tile>();
        private readonly List<TileSource> _tileSources = new List<TileSource>();
        private readonly List<Layer> _layers = new List<Layer>();
        /// <summary>
        /// Pointer position in control pixels at the press; pans are measured from here.
        /// </summary>
        private Point _dragStart;
        /// <summary>
        /// The map's content location at the press, which each pan offsets from.
        /// </summary>
        private Point _dragStartLocation;
        /// <summary>
        /// Set once the pointer has moved more than 3 pixels from the press, and kept until the
        /// next press.
        /// </summary>
        private bool _dragMoved;
        /// <summary>
        /// True while a stale-marking pass is queued on the dispatcher.
        /// </summary>
        private bool _refreshPending;

        public MapControl()
        {
            ClipToBounds = true;
            // Lets a press on the map take keyboard focus.
            Focusable = true;
        }

        public IMap Map
        {
            get { return (IMap)GetValue(MapProperty); }
            set { SetValue(MapProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var map = Map;
            // Black covers the whole control first, so any area without a tile bitmap shows black.
            dc.DrawRectangle(Brushes.Black, null, new Rect(RenderSize));
            if (map == null || map.ViewportSize.IsEmpty) return;

            var viewport = map.ContentViewport;
            // Layers are drawn in collection order, later ones on top; a layer of any other type
            // draws nothing.
            foreach (var layer in map.Layers.Where(layer => layer.Visible))
            {
                if (layer is BackgroundLayer)
                    DrawBackground(dc, ((BackgroundLayer)layer).TileSize);
                else if (layer is TileLayer)
                    DrawTiles(dc, (TileLayer)layer, viewport);
                else if (layer is GridLayer)
                    DrawGrid(dc, viewport);
                else if (layer is NavigationLayer)
                    DrawCross(dc);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Keeps the map's viewport size equal to the control's size.
            if (Map != null) Map.ViewportSize = sizeInfo.NewSize;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (Map == null) return;
            Focus();
            // Capture keeps move and release events coming even when the pointer leaves the
            // control during a drag.
            CaptureMouse();
            _dragStart = e.GetPosition(this);
            _dragStartLocation = Map.ContentLocation;
            _dragMoved = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Map == null) return;
            var position = e.GetPosition(this);
            if (IsMouseCaptured)
            {
                var delta = position - _dragStart;
                // Movement within 3 pixels still counts as a click. A 2-pixel wiggle followed by a
                // release sets ClickContentLocation, while a 4-pixel move starts panning.
                _dragMoved |= delta.Length > 3;
                if (_dragMoved)
                {
                    var scale = Map.ContentViewport.Scale;
                    // Content moves against the pointer in content units: at scale 2, dragging 10
                    // pixels right moves the location 5 units left. Offsets are taken from the
                    // press point, so rounding does not pile up.
                    Map.ContentLocation = new Point(_dragStartLocation.X - delta.X / scale, _dragStartLocation.Y - delta.Y / scale);
                }
            }
            // Updated on every move, whether or not a drag is in progress.
            Map.FocusContentLocation = Map.ContentViewport.ViewportToContent(position);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured) return;
            ReleaseMouseCapture();
            // A release after a drag only ends the capture and sets no click location.
            if (!_dragMoved && Map != null) Map.ClickContentLocation = Map.ContentViewport.ViewportToContent(e.GetPosition(this));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each wheel event changes the zoom by exactly one, whatever the delta's size: a delta
            // of 120 gives +1, and -240 gives -1.
            if (Map != null) Map.ZoomLevel += Math.Sign(e.Delta);
        }

        /// <summary>
        /// Moves subscriptions from the old map to the new one and gives a new map the current size
        /// once the control is arranged. The layer state is then rebuilt even when Map becomes
        /// null, which empties the tile cache.
        /// </summary>
        private static void OnMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (MapControl)d;
            var oldMap = e.OldValue as IMap;
            if (oldMap != null)
            {
                oldMap.PropertyChanged -= control.MapOnPropertyChanged;
                oldMap.Layers.CollectionChanged -= control.LayersOnCollectionChanged;
            }
            var newMap = e.NewValue as IMap;
            if (newMap != null)
            {
                newMap.PropertyChanged += control.MapOnPropertyChanged;
                newMap.Layers.CollectionChanged += control.LayersOnCollectionChanged;
                if (control.IsArrangeValid) newMap.ViewportSize = control.RenderSize;
            }
            control.LayersOnCollectionChanged(null, null);
        }

        private void MapOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a ContentViewport change redraws; other map properties are ignored here.
            if (e.PropertyName == "ContentViewport") InvalidateVisual();
        }

        /// <summary>
        /// Rebuilds all layer and tile source subscriptions from the current collection and empties
        /// the tile cache. Unsubscribing first stops a handler from being attached twice when this
        /// runs again.
        /// </summary>
        private void LayersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var tileSource in _tileSources) tileSource.TilesChanged -= TileSourceOnTilesChanged;
            foreach (var layer in _layers) layer.PropertyChanged -= LayerOnPropertyChanged;
            _tileSources.Clear();
            _layers.Clear();
            _tiles.Clear();
            if (Map != null)
            {
                _layers.AddRange(Map.Layers);
                foreach (var layer in _layers) layer.PropertyChanged += LayerOnPropertyChanged;
                _tileSources.AddRange(Map.Layers.OfType<TileLayer>().Select(layer => layer.TileSource));
                foreach (var tileSource in _tileSources) tileSource.TilesChanged += TileSourceOnTilesChanged;
            }
            InvalidateVisual();
        }

        private void LayerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void TileSourceOnTilesChanged(object sender, EventArgs e)
        {
            // A burst of TilesChanged events queues only one pass.
            if (_refreshPending) return;
            _refreshPending = true;
            // At Background priority the pass runs after pending input and render work. Tiles are
            // only marked stale, so their old bitmaps stay on screen until the reloads finish.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _refreshPending = false;
                foreach (var tile in _tiles.Values) tile.IsStale = true;
                InvalidateVisual();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void DrawBackground(DrawingContext dc, int tileSize)
        {
            // The checker is tiled in a fixed pixel grid anchored at the control's top left, so it
            // does not move when the content pans.
            var brush = new ImageBrush(CheckerBitmaps.GetBitmap(tileSize, 16))
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, tileSize, tileSize),
                ViewportUnits = BrushMappingMode.Absolute,
            };
            dc.DrawRectangle(brush, null, new Rect(RenderSize));
        }

        private void DrawTiles(DrawingContext dc, TileLayer layer, ContentViewport viewport)
        {
            var source = layer.TileSource;
            // Content units covered by one tile: the tile's pixel size divided by the viewport
            // scale.
            var tileContentSize = source.TileSize / viewport.Scale;
            var contentRect = viewport.ContentRect;
            // An empty ContentBounds means the layer has no bounds.
            if (!layer.ContentBounds.IsEmpty) contentRect.Intersect(layer.ContentBounds);
            if (contentRect.IsEmpty) return;

            var visible = new HashSet<Tuple<TileLayer, int, int, int>>();
            // Covers every row that is at least partly visible. With a tile size of 256 content
            // units, a top of -100 and a bottom of 300, rows -1, 0 and 1 are drawn.
            for (var y = (int)Math.Floor(contentRect.Top / tileContentSize); y < contentRect.Bottom / tileContentSize; y++)
            {
                for (var x = (int)Math.Floor(contentRect.Left / tileContentSize); x < contentRect.Right / tileContentSize; x++)
                {
                    var key = Tuple.Create(layer, viewport.ZoomLevel, x, y);
                    visible.Add(key);
                    Tile tile;
                    if (!_tiles.TryGetValue(key, out tile))
                        _tiles.Add(key, tile = new Tile { IsStale = true });
                    // Only a tile that is stale and not already loading is loaded; drawing carries
                    // on with whatever bitmap the tile holds now.
                    if (tile.IsStale && !tile.IsLoading) LoadTile(key, tile);
                    if (tile.Bitmap == null) continue;
                    var topLeft = viewport.ContentToViewport(new Point(x * tileContentSize, y * tileContentSize));
                    // Drawn at the source's pixel size, with the top left rounded to whole pixels.
                    dc.DrawImage(tile.Bitmap, new Rect(Math.Round(topLeft.X), Math.Round(topLeft.Y), source.TileSize, source.TileSize));
                }
            }

            if (_tiles.Count > MaxCachedTiles)
            {
                // The keys are copied to a list first, because removing entries while enumerating
                // the dictionary's keys would throw.
                foreach (var key in _tiles.Keys.Where(key => key.Item1 == layer && !visible.Contains(key)).ToList())
                {
                    _tiles[key].Cancellation.Cancel();
                    _tiles.Remove(key);
                }
            }
        }

        /// <summary>
        /// Runs GetTile in a task and builds the bitmap in a continuation on the UI synchronization
        /// context, so the bitmap is created and drawn on the UI thread.
        /// </summary>
        private void LoadTile(Tuple<TileLayer, int, int, int> key, Tile tile)
        {
            // IsStale is cleared before the load starts, so a TilesChanged arriving during the
            // load marks the tile stale again and it reloads later.
            tile.IsStale = false;
            tile.IsLoading = true;
            var source = key.Item1.TileSource;
            var ct = tile.Cancellation.Token;
            Task.Factory
                .StartNew(() => source.GetTile(key.Item2, key.Item3, key.Item4, ct), ct)
                .ContinueWith(task =>
                {
                    tile.IsLoading = false;
                    // After a cancelled or failed load the tile keeps its previous bitmap and is
                    // not stale, so it is not tried again until it is marked stale.
                    if (task.Status != TaskStatus.RanToCompletion) return;
                    if (task.Result == null)
                    {
                        // A null result from the source clears the bitmap, so nothing is drawn for
                        // this tile.
                        tile.Bitmap = null;
                    }
                    else
                    {
                        // Pbgra32 matches the premultiplied BGRA pixels the tile source returns;
                        // the stride is TileSize times 4 bytes.
                        var bitmap = new WriteableBitmap(source.TileSize, source.TileSize, 96, 96, PixelFormats.Pbgra32, null);
                        bitmap.WritePixels(new Int32Rect(0, 0, source.TileSize, source.TileSize), task.Result, source.TileSize * 4, 0);
                        tile.Bitmap = bitmap;
                    }
                    InvalidateVisual();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void DrawGrid(DrawingContext dc, ContentViewport viewport)
        {
            // Lines every 512 content units are always drawn; lines every 16 units are added only
            // at scale 1 or more.
            DrawGridLines(dc, viewport, 512, new Pen(Brushes.White, 1));
            if (viewport.Scale >= 1) DrawGridLines(dc, viewport, 16, new Pen(new SolidColorBrush(Color.FromArgb(96, 255, 255, 255)), 1));
        }

        private void DrawGridLines(DrawingContext dc, ContentViewport viewport, int step, Pen pen)
        {
            var contentRect = viewport.ContentRect;
            // The first line sits on the first multiple of step at or right of the left edge. With
            // step 512 and a left edge of -700, that is Math.Ceiling(-1.37) * 512 = -512.
            for (var x = Math.Ceiling(contentRect.Left / step) * step; x <= contentRect.Right; x += step)
            {
                // Adding 0.5 to a rounded position centres the 1-pixel line on a pixel, so it is
                // not spread over two.
                var px = Math.Round(viewport.ContentToViewport(new Point(x, 0)).X) + 0.5;
                dc.DrawLine(pen, new Point(px, 0), new Point(px, RenderSize.Height));
            }
            for (var y = Math.Ceiling(contentRect.Top / step) * step; y <= contentRect.Bottom; y += step)
            {
                var py = Math.Round(viewport.ContentToViewport(new Point(0, y)).Y) + 0.5;
                dc.DrawLine(pen, new Point(0, py), new Point(RenderSize.Width, py));
            }
        }

        private void DrawCross(DrawingContext dc)
        {
            var pen = new Pen(Brushes.Red, 1);
            // Both arms reach 8 pixels out from the pixel-centred middle of the control.
            var center = new Point(Math.Round(RenderSize.Width / 2) + 0.5, Math.Round(RenderSize.Height / 2) + 0.5);
            dc.DrawLine(pen, new Point(center.X - 8, center.Y), new Point(center.X + 8, center.Y));
            dc.DrawLine(pen, new Point(center.X, center.Y - 8), new Point(center.X, center.Y + 8));
        }

        /// <summary>
        /// One cache entry: its bitmap, its loading and stale flags, and a cancellation source that
        /// is cancelled when the entry is evicted.
        /// </summary>
        private class Tile
        {
            public readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
            public ImageSource Bitmap;
            public bool IsLoading;
            public bool IsStale;
        }
    }
}

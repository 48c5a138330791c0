/*
 * Holds the map's view state and passes its changes on. Each setter ignores an unchanged value and
 * raises notifications for its own property and, where it feeds it, for the derived
 * ContentViewport. The NotifyOfPropertyChange override hands every notification to each active
 * layer. ZoomLevel is clamped between the min and max levels, and changing either bound applies
 * the clamp again. Layers are activated when added to Layers and deactivated when removed.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Unmined.WpfControls.Map.Infrastructure;

namespace Unmined.WpfControls.Map.Model
{
    public class Map : PropertyChangedBase, IMap
    {
        private Point _clickContentLocation;
        private Point _contentLocation;
        private Point _focusContentLocation;
        /// <summary>
        /// Together with the minimum below, zoom defaults to a range of 1/16 to 16 pixels per
        /// block.
        /// </summary>
        private int _maxZoomLevel = 4;
        private int _minZoomLevel = -4;
        /// <summary>
        /// The size stays empty until it is set, so ContentViewport's rectangles stay empty too.
        /// </summary>
        private Size _viewportSize = Size.Empty;
        private int _zoomLevel;

        public Map()
        {
            Layers = new ObservableCollection<Layer>();
            Layers.CollectionChanged += LayersOnCollectionChanged;
        }

        public ObservableCollection<Layer> Layers { get; }

        public ContentViewport ContentViewport
        {
            // Each read builds a new snapshot, so it must be read again after any change.
            get { return new ContentViewport(ContentLocation, ZoomLevel, ViewportSize); }
        }

        public Point ContentLocation
        {
            get { return _contentLocation; }
            set
            {
                if (value == _contentLocation) return;
                _contentLocation = value;
                NotifyOfPropertyChange(() => ContentLocation);
                // ContentViewport is derived, so its notification goes out with each input that
                // feeds it.
                NotifyOfPropertyChange(() => ContentViewport);
            }
        }

        public int ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                // The value is clamped before the compare: with bounds -4..4, setting 7 stores 4,
                // or does nothing if zoom is already 4. If the minimum exceeds the maximum, the
                // minimum wins.
                value = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, value));
                if (value == _zoomLevel) return;
                _zoomLevel = value;
                NotifyOfPropertyChange(() => ZoomLevel);
                NotifyOfPropertyChange(() => ContentViewport);
            }
        }

        public int MinZoomLevel
        {
            get { return _minZoomLevel; }
            set
            {
                if (value == _minZoomLevel) return;
                _minZoomLevel = value;
                NotifyOfPropertyChange(() => MinZoomLevel);
                // Reassigning ZoomLevel runs the clamp again; for example, raising the minimum to
                // 0 at zoom -2 moves zoom to 0 and notifies.
                ZoomLevel = ZoomLevel;
            }
        }

        public int MaxZoomLevel
        {
            get { return _maxZoomLevel; }
            set
            {
                if (value == _maxZoomLevel) return;
                _maxZoomLevel = value;
                NotifyOfPropertyChange(() => MaxZoomLevel);
                ZoomLevel = ZoomLevel;
            }
        }

        public Size ViewportSize
        {
            get { return _viewportSize; }
            set
            {
                if (value == _viewportSize) return;
                _viewportSize = value;
                NotifyOfPropertyChange(() => ViewportSize);
                NotifyOfPropertyChange(() => ContentViewport);
            }
        }

        public Point FocusContentLocation
        {
            get { return _focusContentLocation; }
            set
            {
                if (value == _focusContentLocation) return;
                _focusContentLocation = value;
                NotifyOfPropertyChange(() => FocusContentLocation);
            }
        }

        public Point ClickContentLocation
        {
            get { return _clickContentLocation; }
            set
            {
                // There is no equality check, so setting the same point again still notifies.
                _clickContentLocation = value;
                NotifyOfPropertyChange(() => ClickContentLocation);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            // Layers hear of the change after normal subscribers. ToList snapshots the active
            // layers, so a layer may change Layers from its callback.
            foreach (var layer in Layers.Where(layer => layer.IsActive).ToList())
                layer.MapPropertyChange(this, propertyName);
        }

        private void LayersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace carries both lists, so the outgoing layer is deactivated before the new
            // one is activated.
            if (e.OldItems != null)
                foreach (Layer layer in e.OldItems)
                    layer.Deactivate(this);
            if (e.NewItems != null)
                foreach (Layer layer in e.NewItems)
                    layer.Activate(this);
        }
    }
}

/*
 * The base for map layers. It holds visibility with change notification, content bounds that only
 * subclasses can set, and an IsActive flag that Map sets through Activate and Deactivate when
 * layers are added or removed. TileLayer adds a fixed TileSource.
 */
using System.Windows;
using Caliburn.Micro;

namespace Unmined.WpfControls.Map.Infrastructure
{
    public abstract class Layer : PropertyChangedBase
    {
        private bool _visible = true;

        public bool IsActive { get; private set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value == _visible) return;
                _visible = value;
                NotifyOfPropertyChange(() => Visible);
            }
        }

        public Rect ContentBounds { get; protected set; } = Rect.Empty;

        public virtual void Activate(IMap map)
        {
            // Overrides should call this base method, because Map forwards property changes only
            // to layers whose IsActive is true.
            IsActive = true;
        }

        public virtual void Deactivate(IMap map)
        {
            IsActive = false;
        }

        public virtual void MapPropertyChange(Model.Map map, string propertyName)
        {
        }
    }

    public abstract class TileLayer : Layer
    {
        protected TileLayer(TileSource tileSource)
        {
            TileSource = tileSource;
        }

        public TileSource TileSource { get; }
    }

    public class ImageTileLayer : TileLayer
    {
        public ImageTileLayer(TileSource tileSource)
            : base(tileSource)
        {
        }
    }
}

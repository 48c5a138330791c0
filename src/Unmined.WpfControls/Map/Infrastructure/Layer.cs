using System.ComponentModel;
using System.Windows;

namespace Unmined.WpfControls.Map.Infrastructure
{
    /// <summary>
    /// A layer of a map. The map activates a layer when it is added and deactivates it when it is removed,
    /// and tells its active layers about each change of its properties.
    /// </summary>
    public abstract class Layer : INotifyPropertyChanged
    {
        private bool _visible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsActive { get; private set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value == _visible) return;
                _visible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Visible)));
            }
        }

        /// <summary>The content the layer can draw; Rect.Empty when it is not bounded.</summary>
        public Rect ContentBounds { get; protected set; } = Rect.Empty;

        public virtual void Activate(IMap map)
        {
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

    /// <summary>
    /// A layer drawn as square tiles of its tile source.
    /// </summary>
    public abstract class TileLayer : Layer
    {
        protected TileLayer(TileSource tileSource)
        {
            TileSource = tileSource;
        }

        public TileSource TileSource { get; }
    }

    /// <summary>
    /// A tile layer whose tiles are images.
    /// </summary>
    public class ImageTileLayer : TileLayer
    {
        public ImageTileLayer(TileSource tileSource)
            : base(tileSource)
        {
        }
    }
}

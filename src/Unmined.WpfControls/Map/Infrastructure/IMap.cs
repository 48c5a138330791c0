using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Unmined.WpfControls.Map.Infrastructure
{
    /// <summary>
    /// A map: a stack of layers seen through a viewport centred on a content location, at a zoom level
    /// (content units are blocks; one block is 2^ZoomLevel pixels).
    /// </summary>
    public interface IMap : INotifyPropertyChanged
    {
        Point ContentLocation { get; set; }

        int ZoomLevel { get; set; }

        int MinZoomLevel { get; set; }

        int MaxZoomLevel { get; set; }

        /// <summary>The size of the control that shows the map; Size.Empty while none does.</summary>
        Size ViewportSize { get; set; }

        ContentViewport ContentViewport { get; }

        /// <summary>The content location under the mouse.</summary>
        Point FocusContentLocation { get; set; }

        /// <summary>The content location of the last click.</summary>
        Point ClickContentLocation { get; set; }

        ObservableCollection<Layer> Layers { get; }
    }
}

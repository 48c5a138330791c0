using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Stylesheets
{
    /// <summary>Map colours: named colours, gradients, curves and the items that give blocks their colours.</summary>
    public interface ITerrainStylesheet : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        ICollection<ITerrainColor> Colors { get; set; }

        ICollection<ITerrainColorGradient> Gradients { get; set; }

        ICollection<ITerrainCurve> Curves { get; set; }

        ICollection<ITerrainStylesheetItem> Items { get; set; }
    }

    /// <summary>A named HSL colour: hue in degrees, saturation and lightness in percent.</summary>
    public interface ITerrainColor : INotifyPropertyChanged
    {
        string Id { get; set; }

        int Hue { get; set; }

        int Saturation { get; set; }

        int Lightness { get; set; }
    }

    public interface ITerrainColorGradient : INotifyPropertyChanged
    {
        string Id { get; set; }

        ICollection<ITerrainColorGradientStep> Steps { get; set; }
    }

    public interface ITerrainColorGradientStep : INotifyPropertyChanged
    {
        /// <summary>0-255.</summary>
        double Position { get; set; }

        /// <summary>A literal colour (#rrggbb) or the id of a colour of the stylesheet.</summary>
        string ColorId { get; set; }
    }

    public interface ITerrainCurve : INotifyPropertyChanged
    {
        string Id { get; set; }

        ICollection<ITerrainCurvePoint> Points { get; set; }
    }

    public interface ITerrainCurvePoint : INotifyPropertyChanged
    {
        /// <summary>0-255.</summary>
        double Position { get; set; }

        /// <summary>-1..1.</summary>
        double Value { get; set; }
    }

    /// <summary>The colours of the blocks it applies to (block ids or #tags).</summary>
    public interface ITerrainStylesheetItem : INotifyPropertyChanged
    {
        ICollection<string> AppliesTo { get; set; }

        /// <summary>A literal colour (#rrggbb) or the id of a colour of the stylesheet.</summary>
        string BaseColorId { get; set; }

        string ElevationColorsId { get; set; }

        string DepthColorsId { get; set; }

        string ElevationLightnessAdjustmentsId { get; set; }

        string DepthLightnessAdjustmentsId { get; set; }
    }
}

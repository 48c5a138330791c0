/*
 * Observable model of a terrain stylesheet. It holds named HSL colours, gradients of colour steps,
 * curves of value points, and items that give blocks a base colour plus gradient and curve ids.
 * UnminedInstance passes every loaded stylesheet to the render options generator.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Stylesheets
{
    public interface ITerrainStylesheet : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        ICollection<ITerrainColor> Colors { get; set; }

        ICollection<ITerrainColorGradient> Gradients { get; set; }

        ICollection<ITerrainCurve> Curves { get; set; }

        ICollection<ITerrainStylesheetItem> Items { get; set; }
    }

    // Hue in degrees, saturation and lightness in percent.
    public interface ITerrainColor : INotifyPropertyChanged
    {
        string Id { get; set; }

        /// <summary>
        /// These are whole degrees and percent, unlike HslColor, which takes saturation and
        /// lightness as 0-1 fractions.
        /// </summary>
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
        // 0-255.
        double Position { get; set; }

        // A literal colour (#rrggbb) or the id of a colour of the stylesheet.
        string ColorId { get; set; }
    }

    public interface ITerrainCurve : INotifyPropertyChanged
    {
        string Id { get; set; }

        ICollection<ITerrainCurvePoint> Points { get; set; }
    }

    public interface ITerrainCurvePoint : INotifyPropertyChanged
    {
        // 0-255.
        double Position { get; set; }

        // -1..1.
        double Value { get; set; }
    }

    public interface ITerrainStylesheetItem : INotifyPropertyChanged
    {
        ICollection<string> AppliesTo { get; set; }

        // A literal colour (#rrggbb) or the id of a colour of the stylesheet.
        string BaseColorId { get; set; }

        /// <summary>
        /// These four ids may be null or blank; the Resolver classes turn such ids into null
        /// without a lookup.
        /// </summary>
        string ElevationColorsId { get; set; }

        string DepthColorsId { get; set; }

        string ElevationLightnessAdjustmentsId { get; set; }

        string DepthLightnessAdjustmentsId { get; set; }
    }
}

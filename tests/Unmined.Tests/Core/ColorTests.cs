/*
 * Checks colour parsing, HSL to RGB conversion and the two lookup tables that
 * TerrainRenderOptionsGenerator builds: a colour gradient and a value curve, each filled per
 * index. The gradient and curve tests add their points out of order, so they also check that the
 * generator sorts them by position. They read indices below the first point and above the last to
 * check that the table stays flat there, and they read one index between points to check linear
 * blending.
 */
using System.Linq;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using Xunit;

namespace Unmined.Tests.Core
{
    public class ColorTests
    {
        [Theory]
        [InlineData("#1e1428", "#1e1428")]
        [InlineData("#fA0", "#ffaa00")]
        public void ParsesGoodText(string text, string expected)
        {
            RgbColor color;
            Assert.True(ColorParser.TryParse(text, out color));
            Assert.Equal(expected, color.ToString());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("#12345")]
        [InlineData("1e14280")]
        [InlineData("#12345g")]
        public void RejectsBadText(string text)
        {
            RgbColor color;
            Assert.False(ColorParser.TryParse(text, out color));
        }

        [Theory]
        [InlineData(0, 1, 0.5, "#ff0000")]
        [InlineData(120, 1, 0.25, "#008000")]
        [InlineData(240, 1, 0.5, "#0000ff")]
        [InlineData(300, 0.5, 0.5, "#bf40bf")]
        [InlineData(200, 0, 1, "#ffffff")]
        public void ConvertsHslToRgb(double hue, double saturation, double lightness, string expected)
        {
            Assert.Equal(expected, new HslColor(hue, saturation, lightness).ToRgb().ToString());
        }

        [Fact]
        public void GradientIsLinearBetweenSortedStepsAndFlatBeyond()
        {
            // The steps go in with 192 first, and night resolves to a freshly created colour,
            // which the expected values treat as black.
            var gradient = ShippedData.Factory.Create<ITerrainColorGradient>();
            gradient.Steps.Add(Step(192, "#ffffff"));
            gradient.Steps.Add(Step(64, "night"));
            var night = ShippedData.Factory.Create<ITerrainColor>();
            var resolver = new ColorResolver(id => id == "night" ? night : null);

            var colors = TerrainRenderOptionsGenerator.GenerateGradient(gradient, resolver, 256);

            // Index 128 lies halfway between the steps at 64 and 192, so it expects 127.5 per
            // channel, written as #808080. Index 0 lies below the first step and 255 above the
            // last, so each copies the nearest step.
            Assert.Equal(new[] { "#000000", "#000000", "#808080", "#ffffff", "#ffffff" },
                new[] { 0, 64, 128, 192, 255 }.Select(i => colors[i].ToString()));
            // A null gradient is expected to fill the whole table with black, here a table of 4
            // entries.
            Assert.All(TerrainRenderOptionsGenerator.GenerateGradient(null, resolver, 4), color => Assert.Equal("#000000", color.ToString()));
        }

        [Fact]
        public void CurveIsLinearBetweenSortedPointsAndFlatBeyond()
        {
            var curve = ShippedData.Factory.Create<ITerrainCurve>();
            // The point at 100 goes in first, and each value is its position divided by 100, so
            // the points are (0, 0) and (100, 1).
            foreach (var position in new[] { 100, 0 })
            {
                var point = ShippedData.Factory.Create<ITerrainCurvePoint>();
                point.Position = position;
                point.Value = position / 100d;
                curve.Points.Add(point);
            }

            var mapping = TerrainRenderOptionsGenerator.GenerateCurveMapping(curve);

            // Index 50 lies midway between the points, so it gives 0.5, and index 255 lies past
            // the last point, so it stays at 1.
            Assert.Equal(new[] { 0, 0.5, 1, 1 }, new[] { 0, 50, 100, 255 }.Select(i => mapping[i]));
            // A curve with no points is expected to map every index to 0.
            Assert.All(TerrainRenderOptionsGenerator.GenerateCurveMapping(ShippedData.Factory.Create<ITerrainCurve>()), value => Assert.Equal(0, value));
        }

        private static ITerrainColorGradientStep Step(double position, string colorId)
        {
            var step = ShippedData.Factory.Create<ITerrainColorGradientStep>();
            step.Position = position;
            step.ColorId = colorId;
            return step;
        }
    }
}

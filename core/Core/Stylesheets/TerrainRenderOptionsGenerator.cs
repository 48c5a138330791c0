/*
 * Builds the per-block colour tables that the terrain renderer reads, from the block registry and
 * a list of terrain stylesheets, and offers static helpers that turn stylesheet colours, gradients
 * and curves into plain arrays. Generate merges all stylesheet items into one lookup keyed by
 * block id or tag, with later items winning. It then finds an item for each non-air block,
 * resolves that item's base colour and writes it into the surface and underground tables. Colours
 * are tried first as literal colour text, then by id among the stylesheets' named colours.
 * Gradients and curves share one piecewise-linear interpolation that clamps beyond the end points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BizKit.Data.Model;
using Unmined.Common.Graphics;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;

namespace Unmined.Core.Stylesheets
{
    public class TerrainRenderOptionsGenerator
    {
        /// <summary>
        /// Used for a block with no matching item, or whose item's base colour cannot be resolved.
        /// </summary>
        private static readonly RgbColor UnstyledColor = new RgbColor(128, 128, 128);

        private readonly IBlockInfoDictionary _blockInfoDictionary;
        private readonly IRendererSettings _rendererSettings;
        /// <summary>
        /// Starts empty, so calling Generate before WithStyleSheets gives every non-air block the
        /// grey fallback.
        /// </summary>
        private List<ITerrainStylesheet> _stylesheets = new List<ITerrainStylesheet>();

        public TerrainRenderOptionsGenerator(IBlockInfoDictionary blockInfoDictionary, IFactory factory, IRendererSettings rendererSettings)
        {
            _blockInfoDictionary = blockInfoDictionary;
            _rendererSettings = rendererSettings;
        }

        public void WithStyleSheets(IEnumerable<ITerrainStylesheet> stylesheets)
        {
            // ToList reads the sequence once and keeps its order, which decides which item and
            // which colour wins in Generate.
            _stylesheets = stylesheets.ToList();
        }

        public TerrainRenderOptions Generate()
        {
            // The flags are read from the settings at the time of the call; a later settings
            // change shows up only in the result of another Generate call.
            var options = new TerrainRenderOptions
            {
                NightMode = _rendererSettings.NightMode,
                DarkUnderground = _rendererSettings.DarkUnderground,
                HighlightMode = _rendererSettings.HighlightMode,
            };

            // Later stylesheets, and later items within one sheet, overwrite earlier entries for
            // the same key. If two sheets both list the same block id, the second sheet's item is
            // used.
            var items = new Dictionary<string, ITerrainStylesheetItem>();
            foreach (var item in _stylesheets.SelectMany(stylesheet => stylesheet.Items))
            {
                foreach (var key in item.AppliesTo)
                {
                    items[key] = item;
                }
            }

            // Each lookup searches the colours of every stylesheet and takes the last one with a
            // matching id, so later sheets override earlier colour definitions.
            var resolver = new ColorResolver(id => _stylesheets.SelectMany(stylesheet => stylesheet.Colors).LastOrDefault(color => color.Id == id));

            // Air is skipped, so air entries in both tables keep the values TerrainRenderOptions
            // starts with.
            foreach (var info in _blockInfoDictionary.GetAllBlockInfo().Where(info => info.BlockType != BlockType.Air))
            {
                var item = FindItem(info, items);
                RgbColor color;
                if (item == null || !LookupColor(item.BaseColorId, resolver, out color))
                {
                    color = UnstyledColor;
                }

                // With DarkUnderground each channel is halved by integer division, so (200, 101,
                // 50) becomes (100, 50, 25); without it both tables get the same colour.
                var underground = options.DarkUnderground ? new RgbColor(color.Red / 2, color.Green / 2, color.Blue / 2) : color;
                // Tables are indexed by block number times 16 plus data value. An entry with null
                // BlockData fills all 16 slots of its number: block number 3 fills indexes 48 to
                // 63, while data 5 fills only index 53. A later registry entry for the same index
                // overwrites an earlier one.
                var first = info.BlockNumber * 16 + (info.BlockData ?? 0);
                var last = info.BlockData == null ? first + 15 : first;
                for (var index = first; index <= last; index++)
                {
                    options.SurfaceBlocks[index] = color.ToBgra32();
                    options.UndergroundBlocks[index] = underground.ToBgra32();
                }
            }

            return options;
        }

        /// <summary>
        /// Returns false when the id is neither literal colour text nor known to the resolver; a
        /// null resolver counts as no match. On false, color holds whatever the failed parse wrote
        /// into it.
        /// </summary>
        public static bool LookupColor(string colorId, IColorResolver resolver, out RgbColor color)
        {
            if (ColorParser.TryParse(colorId, out color))
            {
                return true;
            }

            var terrainColor = resolver?.Resolve(colorId);
            if (terrainColor == null)
            {
                return false;
            }

            // Saturation and lightness are stored in percent and scaled to 0 to 1, so 50 and 25
            // become 0.5 and 0.25; hue is passed on unchanged.
            color = new HslColor(terrainColor.Hue, terrainColor.Saturation / 100d, terrainColor.Lightness / 100d).ToRgb();
            return true;
        }

        /// <summary>
        /// Returns count colours sampled evenly over positions 0 to 255 along the steps sorted by
        /// position. A null gradient, or one with no steps, yields an array of default colours. A
        /// step whose colour cannot be resolved still adds whatever LookupColor left in its out
        /// value.
        /// </summary>
        public static RgbColor[] GenerateGradient(ITerrainColorGradient gradient, IColorResolver resolver, int count)
        {
            var colors = new RgbColor[count];
            var steps = gradient?.Steps.OrderBy(step => step.Position).ToArray();
            if (steps == null || steps.Length == 0)
            {
                return colors;
            }

            var positions = steps.Select(step => step.Position).ToArray();
            var stepColors = steps.Select(step =>
            {
                RgbColor color;
                LookupColor(step.ColorId, resolver, out color);
                return color;
            }).ToArray();
            var reds = stepColors.Select(color => (double)color.Red).ToArray();
            var greens = stepColors.Select(color => (double)color.Green).ToArray();
            var blues = stepColors.Select(color => (double)color.Blue).ToArray();
            for (var i = 0; i < count; i++)
            {
                // Sample i sits at i*255/(count-1), so with count 5 the positions are 0, 63.75,
                // 127.5, 191.25 and 255. A count of 1 samples only position 0, and a count of 0
                // returns an empty array.
                var position = count > 1 ? i * 255d / (count - 1) : 0;
                // Each channel is interpolated on its own and rounded to the nearest integer.
                colors[i] = new RgbColor(
                    (int)Math.Round(Interpolate(positions, reds, position)),
                    (int)Math.Round(Interpolate(positions, greens, position)),
                    (int)Math.Round(Interpolate(positions, blues, position)));
            }

            return colors;
        }

        /// <summary>
        /// Entry i of the 256-entry table is the curve's value interpolated at position i between
        /// its points sorted by position. A null curve, or one with no points, gives all zeros.
        /// </summary>
        public static double[] GenerateCurveMapping(ITerrainCurve curve)
        {
            var mapping = new double[256];
            var points = curve?.Points.OrderBy(point => point.Position).ToArray();
            if (points == null || points.Length == 0)
            {
                return mapping;
            }

            var positions = points.Select(point => point.Position).ToArray();
            var values = points.Select(point => point.Value).ToArray();
            for (var i = 0; i < mapping.Length; i++)
            {
                mapping[i] = Interpolate(positions, values, i);
            }

            return mapping;
        }

        /// <summary>
        /// Tries the exact block id first. Otherwise each tag is shortened one dotted segment at a
        /// time from the right until a key matches, or until no dot is left. Among the matches the
        /// key with the most dots wins, and on a tie the earlier tag is kept. For tag "a.b.c" with
        /// items for "a" and "a.b", the result is the item for "a.b". Returns null when nothing
        /// matches.
        /// </summary>
        private static ITerrainStylesheetItem FindItem(BlockInfo info, Dictionary<string, ITerrainStylesheetItem> items)
        {
            ITerrainStylesheetItem item;
            if (items.TryGetValue(info.BlockId, out item))
            {
                return item;
            }

            string best = null;
            foreach (var tag in info.Tags)
            {
                var key = tag;
                while (!items.ContainsKey(key) && key.Contains("."))
                {
                    key = key.Substring(0, key.LastIndexOf('.'));
                }

                if (items.ContainsKey(key) && (best == null || Depth(key) > Depth(best)))
                {
                    best = key;
                }
            }

            return best == null ? null : items[best];
        }

        /// <summary>
        /// Counts the dots in a matched key, which FindItem uses as its specificity.
        /// </summary>
        private static int Depth(string tag)
        {
            return tag.Count(c => c == '.');
        }

        /// <summary>
        /// Interpolates linearly between positions sorted ascending and clamps to the first or last
        /// value at or beyond the ends; it needs at least one point. With positions (0, 100) and
        /// values (10, 30), position 25 gives 10 + 20 * 25 / 100 = 15.
        /// </summary>
        private static double Interpolate(double[] positions, double[] values, double position)
        {
            var last = positions.Length - 1;
            if (position <= positions[0])
            {
                return values[0];
            }

            if (position >= positions[last])
            {
                return values[last];
            }

            var i = 0;
            // Stops at the first position strictly above the input, and the end checks above keep
            // i + 1 in range. Because of this, duplicate positions never yield a zero-width
            // segment in the division below.
            while (positions[i + 1] <= position)
            {
                i++;
            }

            return values[i] + (values[i + 1] - values[i]) * (position - positions[i]) / (positions[i + 1] - positions[i]);
        }
    }
}

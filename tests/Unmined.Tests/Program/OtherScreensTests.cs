/*
 * Opens settings and stylesheet screens directly through Composition, the way a caller would, and
 * checks their effect on the models they are given. Terrain colours are built through the shared
 * factory with hue, saturation and lightness values. The texture test writes empty jar files under
 * the user's application-data folder before the settings screen is opened.
 */
using System;
using System.IO;
using System.Linq;
using BizKit.Data.Model;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Screens.Settings;
using Unmined.WpfApp.Screens.Stylesheets;
using Xunit;

namespace Unmined.Tests.Program
{
    // Screens that the program does not open, opened as a caller would. The metapack blocks, the gradient editors,
    // the block list and the block finder hold or build WPF types and do not load or initialize under Mono.
    public class OtherScreensTests
    {
        private static readonly IFactory Factory = Composition.Get<IFactory>();

        [Fact]
        public void AStylesheetColourIsEditedThroughTheColourPickerAndDeleted()
        {
            var red = Color("red", 0, 100, 50);
            var grey = Color("grey", 0, 0, 50);
            var stylesheet = Factory.Create<ITerrainStylesheet>();
            stylesheet.Colors.Add(red);
            stylesheet.Colors.Add(grey);

            var editor = Composition.Get<StylesheetColorViewModel>();
            editor.TerrainColor = red;
            Composition.Activate(editor);
            Assert.Equal(new[] { 0, 100, 50 }, new[] { editor.ColorPicker.Hue, editor.ColorPicker.Saturation, editor.ColorPicker.Lightness });
            // HSL hue 0, saturation 100, lightness 50 is pure red, #ff0000; at hue 120 the same
            // values give pure green, #00ff00.
            Assert.Equal("#ff0000", editor.Color);
            editor.ColorPicker.Hue = 120;
            // The picker writes straight into the ITerrainColor it was given, so the stylesheet's
            // entry changes without a separate save.
            Assert.Equal(120, red.Hue);
            Assert.Equal("#00ff00", editor.Color);

            var colors = Composition.Get<StylesheetColorsViewModel>();
            colors.Stylesheet = stylesheet;
            colors.SelectedItems = new[] { red };
            colors.DeleteItems();
            // Only the selected colour leaves the stylesheet; grey stays in its place.
            Assert.Equal(new[] { grey }, stylesheet.Colors);
        }

        [Fact]
        public void TheTextureSettingsListTheGameJarsNewestFirst()
        {
            var versions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "versions");
            // The folders are created out of order so that text order (1.10, 1.8.9, 1.9) differs
            // from version order; the expected list is by version, newest first.
            foreach (var version in new[] { "1.8.9", "1.10", "1.9" })
            {
                Directory.CreateDirectory(Path.Combine(versions, version));
                File.WriteAllText(Path.Combine(versions, version, version + ".jar"), "");
            }

            var settings = Composition.Activate(Composition.Get<SettingsViewModel>());
            // The settings screen is expected to hold exactly one item; selecting it makes it the
            // active item.
            settings.SelectedItem = settings.Items.Single();

            var textures = Assert.IsType<TextureSettingsViewModel>(settings.ActiveItem);
            // The paths are listed relative to the application-data folder.
            Assert.Equal(new[] { "1.10", "1.9", "1.8.9" }.Select(version => Path.Combine(".minecraft", "versions", version, version + ".jar")), textures.MinecraftJarFiles);
        }

        private static ITerrainColor Color(string id, int hue, int saturation, int lightness)
        {
            var color = Factory.Create<ITerrainColor>();
            color.Id = id;
            color.Hue = hue;
            color.Saturation = saturation;
            color.Lightness = lightness;
            return color;
        }
    }
}

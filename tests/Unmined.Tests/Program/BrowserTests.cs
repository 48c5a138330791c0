/*
 * Drives the WPF app's browser view models through the shared Composition with no window. Screens
 * are activated and deactivated by hand, as a conductor would. The tests check the shared parts
 * the container hands out, that registered folders survive a deactivation and a new activation
 * through the settings file, and that a folder lists its worlds and a world its dimensions. They
 * also check that selecting items switches the active screen.
 */
using System.IO;
using System.Linq;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.WpfApp;
using Unmined.WpfApp.Screens;
using Unmined.WpfApp.Screens.Browser;
using Unmined.WpfApp.Screens.Browser.BrowserItems;
using Unmined.WpfApp.Screens.LevelPreview;
using Xunit;

namespace Unmined.Tests.Program
{
    // The shell itself does not load under Mono: it handles App.AppOnActivatedMessage, a class nested in the WPF
    // Application.
    public class BrowserTests
    {
        [Fact]
        public void TheBrowserStartsOnTheWelcomeScreenWithTheSharedParts()
        {
            var browser = Composition.Activate(Composition.Get<BrowserViewModel>());

            // The browser must receive the container's single factory, and the level screen its
            // single UnminedInstance.
            Assert.Same(Composition.Get<IFactory>(), browser.Factory);
            Assert.Same(Composition.Get<UnminedInstance>(), Composition.Get<LevelViewModel>().UnminedInstance);
            var welcome = Assert.IsType<WelcomeViewModel>(browser.ActiveItem);
            Assert.True(welcome.IsActive);
            var version = typeof(AppBootstrapper).Assembly.GetName().Version;
            // The welcome screen's version is Major.Minor.Build of the app assembly with "dev"
            // appended.
            Assert.Equal(version.Major + "." + version.Minor + "." + version.Build + "dev", welcome.Version);
            Assert.Equal(BuildInfo.BuildDate, welcome.BuildDate);
        }

        [Fact]
        public void RegisteredFoldersAreKeptInTheSettingsFileAcrossAStart()
        {
            var first = Composition.Activate(Composition.Get<BrowserViewModel>());
            var saves = Assert.Single(first.BrowserSettings.RegisteredFolders);
            Assert.Equal("(Minecraft saves)", saves.DisplayName);
            // Adding the Minecraft saves folder is offered only while that folder is not
            // registered.
            Assert.False(first.CanAddMinecraftSaveFolder);

            first.BrowserSettings.RegisteredFolders.Remove(saves);
            Assert.True(first.CanAddMinecraftSaveFolder);
            first.BrowserSettings.RegisteredFolders.Add(Folder("Worlds", "/worlds"));
            ((IDeactivate)first).Deactivate(true);

            // A new activation must load the list saved when the first browser was deactivated,
            // which now holds only the Worlds folder.
            var second = Composition.Activate(Composition.Get<BrowserViewModel>());
            var item = Assert.Single(second.Items);
            Assert.Equal("Worlds", item.DisplayName);
            Assert.Equal("/worlds", item.FullPathName);
        }

        [Fact]
        public void AFolderListsItsWorldsAndAWorldItsDimensions()
        {
            var folder = Path.Combine(Path.GetTempPath(), "unmined-worlds-" + System.Guid.NewGuid().ToString("N"));
            // Other/Inside is a plain folder, Alpha a world with a nether, and Beta a world with
            // only the overworld.
            Directory.CreateDirectory(Path.Combine(folder, "Other", "Inside"));
            Directory.Move(TestWorld.Create(), Path.Combine(folder, "Alpha"));
            Directory.Move(TestWorld.Create(false), Path.Combine(folder, "Beta"));
            var browser = Composition.Activate(Composition.Get<BrowserViewModel>());
            ((IDeactivate)browser).Deactivate(false);
            browser.BrowserSettings.RegisteredFolders.Add(Folder("Worlds", folder));
            var worlds = browser.Items.Single(item => item.FullPathName == folder);

            // Items are sorted by name, and the plain folder is listed alongside the worlds.
            Assert.Equal(new[] { "Alpha", "Beta", "Other" }, worlds.Items.Select(item => item.DisplayName));
            var alpha = (MinecraftLevelBrowserItem)worlds.Items[0];
            Assert.Equal(new[] { "(Overworld)", "DIM-1" }, alpha.Items.Select(item => item.DisplayName));
            // A world with only the overworld lists no dimension items.
            Assert.Empty(((MinecraftLevelBrowserItem)worlds.Items[1]).Items);

            var before = worlds.Items.ToList();
            Directory.Move(TestWorld.Create(false), Path.Combine(folder, "Gamma"));
            // The folder doesn't see Gamma until RefreshItems runs.
            Assert.Equal(3, worlds.Items.Count);
            worlds.RefreshItems();
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Other" }, worlds.Items.Select(item => item.DisplayName));
            // Refreshing must keep the existing item objects and only insert the new one.
            Assert.Equal(before, worlds.Items.Where(item => item.DisplayName != "Gamma"));

            // Selecting a dimension opens a level screen on that world's path and dimension id.
            // Only a registered folder can be removed, and selecting one returns to the welcome
            // screen.
            browser.SelectedItem = alpha.Items[1];
            var level = Assert.IsType<LevelViewModel>(browser.ActiveItem);
            Assert.Equal(Path.Combine(folder, "Alpha"), level.PathName);
            Assert.Equal("DIM-1", level.DimensionId);
            Assert.False(browser.CanRemoveSelectedFolder);
            browser.SelectedItem = worlds;
            Assert.IsType<WelcomeViewModel>(browser.ActiveItem);
            Assert.True(browser.CanRemoveSelectedFolder);
        }

        /// <summary>
        /// Creates a registered folder through the container's factory, so it has the same model
        /// type as folders the settings load.
        /// </summary>
        private static IRegisteredFolder Folder(string displayName, string pathName)
        {
            var folder = Composition.Get<IFactory>().Create<IRegisteredFolder>();
            folder.DisplayName = displayName;
            folder.PathName = pathName;
            return folder;
        }
    }
}

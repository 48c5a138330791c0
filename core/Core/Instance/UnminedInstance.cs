/*
 * Loads the program's shared state from a data folder: JSON metapacks and stylesheets from the
 * Metapacks and Stylesheets subfolders, and the BlockIds.txt table. The order matters. Enabled
 * metapacks feed the block dictionary; the dictionary, stylesheets and renderer settings feed the
 * options generator; and its output colours the global block renderer.
 */
using System.IO;
using System.Linq;
using BizKit.Data.Model;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;
using Unmined.Core.Persist;
using Unmined.Core.Render.Satellite;
using Unmined.Core.Stylesheets;

namespace Unmined.Core.Instance
{
    public class UnminedInstance
    {
        public UnminedInstance(IFactory factory, string dataPath)
        {
            Factory = factory;
            GlobalMetapackStore = new FilePersistentStore<IMetapack>(factory, Path.Combine(dataPath, "Metapacks"));
            GlobalStylesheetStore = new FilePersistentStore<ITerrainStylesheet>(factory, Path.Combine(dataPath, "Stylesheets"));
            // The enabled filter runs while the dictionary reads it here, so toggling a metapack
            // later does not change this dictionary.
            GlobalBlockInfoDictionary = new BlockInfoDictionary(Path.Combine(dataPath, "BlockIds.txt"),
                GlobalMetapackStore.Items.Where(item => item.IsEnabled).Select(item => item.Entity));
            var optionsGenerator = new TerrainRenderOptionsGenerator(GlobalBlockInfoDictionary, factory, factory.Create<IRendererSettings>());
            optionsGenerator.WithStyleSheets(GlobalStylesheetStore.Items.Select(item => item.Entity));
            GlobalBlockRenderer = new ColorBlockRenderer(optionsGenerator.Generate());
        }

        public IFactory Factory { get; }

        public IBlockInfoDictionary GlobalBlockInfoDictionary { get; }

        public IBlockRenderer GlobalBlockRenderer { get; }

        public IFilePersistentStore<ITerrainStylesheet> GlobalStylesheetStore { get; }

        public IFilePersistentStore<IMetapack> GlobalMetapackStore { get; }

        /// <summary>
        /// Each call builds a new Project; nothing is cached.
        /// </summary>
        public Project GetProject(string path)
        {
            return new Project(this, path);
        }
    }
}

/*
 * Loads the shipped data files once into static fields that the tests share: the block id table
 * path, the vanilla metapack, the default terrain stylesheet and a block dictionary built from
 * both. Every path resolves under the Data folder beside the test assembly, and JSON is read
 * through the one model factory.
 */
using System;
using System.IO;
using BizKit.Data.Model;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;
using Unmined.Core.Stylesheets;

namespace Unmined.Tests.Core
{
    internal static class ShippedData
    {
        public static readonly IFactory Factory = new ModelFactory();

        public static readonly string BlockIdTable = PathOf("BlockIds.txt");

        public static readonly IMetapack Vanilla = Read<IMetapack>("Metapacks", "Vanilla.json");

        public static readonly ITerrainStylesheet DefaultStylesheet = Read<ITerrainStylesheet>("Stylesheets", "Default.json");

        /// <summary>
        /// This must stay below BlockIdTable and Vanilla. Static initializers run in textual order,
        /// so declared earlier it would receive nulls.
        /// </summary>
        public static readonly BlockInfoDictionary Blocks = new BlockInfoDictionary(BlockIdTable, new[] { Vanilla });

        private static T Read<T>(params string[] path)
        {
            return Factory.DeserializeFromJson<T>(File.ReadAllText(PathOf(path)));
        }

        private static string PathOf(params string[] path)
        {
            var folder = Path.GetDirectoryName(new Uri(typeof(ShippedData).Assembly.CodeBase).LocalPath);
            return Path.Combine(folder, "Data", Path.Combine(path));
        }
    }
}

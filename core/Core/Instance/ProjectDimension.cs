/*
 * Gathers the per-dimension objects of a project. These are the world's dimension, a region chunk
 * source over it, new DB and slice stores, the instance-wide block dictionary, and slicer settings
 * made by the instance's factory.
 */
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.World;

namespace Unmined.Core.Instance
{
    public class ProjectDimension
    {
        public ProjectDimension(Project project, string dimensionId)
        {
            Project = project;
            DimensionId = dimensionId;
            Dimension = project.World.GetDimension(dimensionId);
            ChunkSource = new RegionChunkSource(Dimension);
            DbStore = new DbStore();
            BlockInfoDictionary = project.UnminedInstance.GlobalBlockInfoDictionary;
            SliceStore = new SliceStore(null);
            SliceOptions = project.UnminedInstance.Factory.Create<ISlicerSettings>();
            // New slicer settings start with MaxY 255 and underground x-ray on.
            SliceOptions.MaxY = 255;
            SliceOptions.UseUndergroundXRay = true;
        }

        public Project Project { get; }

        public string DimensionId { get; }

        public Dimension Dimension { get; }

        public RegionChunkSource ChunkSource { get; }

        public DbStore DbStore { get; }

        public IBlockInfoDictionary BlockInfoDictionary { get; }

        public SliceStore SliceStore { get; }

        public ISlicerSettings SliceOptions { get; }
    }
}

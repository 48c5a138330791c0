/*
 * Opens a world from a folder and hands out one ProjectDimension per dimension id, creating each
 * on first request and returning the same one afterwards.
 */
using System.Collections.Generic;
using Unmined.Minecraft.World;

namespace Unmined.Core.Instance
{
    public class Project
    {
        private readonly Dictionary<string, ProjectDimension> _dimensions = new Dictionary<string, ProjectDimension>();

        public Project(UnminedInstance unminedInstance, string path)
        {
            UnminedInstance = unminedInstance;
            World = new World(path);
        }

        public UnminedInstance UnminedInstance { get; }

        public World World { get; }

        public ProjectDimension GetDimension(string dimensionId)
        {
            // The lock makes the check and the insert one step, so callers on several threads
            // cannot create two dimensions for one id.
            lock (_dimensions)
            {
                ProjectDimension dimension;
                if (!_dimensions.TryGetValue(dimensionId, out dimension))
                    _dimensions[dimensionId] = dimension = new ProjectDimension(this, dimensionId);
                return dimension;
            }
        }
    }
}

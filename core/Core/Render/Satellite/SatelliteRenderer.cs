// A plain stand-in for the satellite (texture) renderer: declared only, the program always passes null.

namespace Unmined.Core.Render.Satellite
{
    /// <summary>
    /// A renderer of block textures; not provided: callers pass null.
    /// </summary>
    public class SatelliteRenderer
    {
    }
}

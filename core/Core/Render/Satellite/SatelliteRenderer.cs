namespace Unmined.Core.Render.Satellite
{
    /// <summary>
    /// A renderer of block textures; not provided: callers pass null.
    /// </summary>
    public class SatelliteRenderer
    {
    }
}

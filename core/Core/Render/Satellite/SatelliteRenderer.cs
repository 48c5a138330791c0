// A plain stand-in for the satellite (texture) renderer: declared only, the program always passes null.

namespace Unmined.Core.Render.Satellite
{
    public class SatelliteRenderer
    {
    }
}

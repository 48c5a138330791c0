using System;

namespace Unmined.Core.Stylesheets
{
    public interface IColorResolver
    {
        /// <summary>The colour of the id; null when unknown.</summary>
        ITerrainColor Resolve(string id);
    }

    public interface IGradientResolver
    {
        /// <summary>The gradient of the id; null when unknown.</summary>
        ITerrainColorGradient Resolve(string id);
    }

    public interface ICurveResolver
    {
        /// <summary>The curve of the id; null when unknown.</summary>
        ITerrainCurve Resolve(string id);
    }

    /// <summary>Finds stylesheet parts by id with a look-up function.</summary>
    public abstract class Resolver<T> where T : class
    {
        private readonly Func<string, T> _lookup;

        protected Resolver(Func<string, T> lookup)
        {
            _lookup = lookup;
        }

        public T Resolve(string id) => string.IsNullOrWhiteSpace(id) ? null : _lookup(id);
    }

    public class ColorResolver : Resolver<ITerrainColor>, IColorResolver
    {
        public ColorResolver(Func<string, ITerrainColor> lookup) : base(lookup)
        {
        }
    }

    public class GradientResolver : Resolver<ITerrainColorGradient>, IGradientResolver
    {
        public GradientResolver(Func<string, ITerrainColorGradient> lookup) : base(lookup)
        {
        }
    }

    public class CurveResolver : Resolver<ITerrainCurve>, ICurveResolver
    {
        public CurveResolver(Func<string, ITerrainCurve> lookup) : base(lookup)
        {
        }
    }
}

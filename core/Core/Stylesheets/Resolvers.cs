/*
 * Resolves stylesheet colours, gradients and curves by id. Resolver<T> wraps a lookup delegate,
 * and the three subclasses only bind it to a type and its interface.
 */
using System;

namespace Unmined.Core.Stylesheets
{
    public interface IColorResolver
    {
        ITerrainColor Resolve(string id);
    }

    public interface IGradientResolver
    {
        ITerrainColorGradient Resolve(string id);
    }

    public interface ICurveResolver
    {
        ITerrainCurve Resolve(string id);
    }

    public abstract class Resolver<T> where T : class
    {
        private readonly Func<string, T> _lookup;

        protected Resolver(Func<string, T> lookup)
        {
            _lookup = lookup;
        }

        public T Resolve(string id)
        {
            // A null, empty or whitespace id returns null without calling the delegate; any other
            // id returns whatever the delegate gives, null included.
            return string.IsNullOrWhiteSpace(id) ? null : _lookup(id);
        }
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

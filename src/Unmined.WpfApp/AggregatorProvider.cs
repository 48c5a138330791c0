/*
 * Holds a single process-wide Caliburn.Micro event aggregator in a public static field that any
 * code can replace.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp
{
    internal static class AggregatorProvider
    {
        public static EventAggregator Aggregator = new EventAggregator();
    }
}

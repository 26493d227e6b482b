using Xunit;

// The tests share one device (Application.Context, its DisplayMetrics) and the loaders' static
// language and counters, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

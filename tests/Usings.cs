// The engine's scene, clock and plug-in flags are shared, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

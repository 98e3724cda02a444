using Xunit;

// The engine's stand-in keeps one world of objects, as Unity does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
